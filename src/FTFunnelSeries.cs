namespace BriteZo.iOS
{
    /// <summary>
    /// Funnel series: a triangle, widest at the top, cut into a slice per point.
    /// </summary>
    public class FTFunnelSeries : FTTriangularSeries
    {
        internal override bool IsInverted => true;

        protected override BriteZoSegment CreateSegment()
        {
            return new FTFunnelSegment();
        }
    }
}
