namespace BriteZo.iOS
{
    /// <summary>
    /// Bar series: a horizontal rectangle per point from the origin (0) to its value, a column series on
    /// transposed axes.
    /// </summary>
    public class FTBarSeries : FTColumnSeries
    {
        internal override bool IsActualTransposed => !this.Transposed;

        protected override BriteZoSegment CreateSegment()
        {
            return new FTBarSegment();
        }
    }
}
