/*
 * Adds no members, so it behaves exactly like FTStackingBarSeries.
 */
namespace BriteZo.iOS
{
    public class FTStackingBar100Series : FTStackingBarSeries
    {
    }
}
