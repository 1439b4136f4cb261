/*
 * A stacked line series that adds no members of its own.
 */
namespace BriteZo.iOS
{
    public class FTStackingLine100Series : FTStackingLineSeries
    {
    }
}
