/*
 * A stacked column series that adds no members of its own.
 */
namespace BriteZo.iOS
{
    public class FTStackingColumn100Series : FTStackingColumnSeries
    {
    }
}
