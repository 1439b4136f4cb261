namespace BriteZo.iOS
{
    /// <summary>
    /// Pyramid series: a triangle, apex at the top, cut into a slice per point.
    /// </summary>
    public class FTPyramidSeries : FTTriangularSeries
    {
        internal override bool IsInverted => false;

        protected override BriteZoSegment CreateSegment()
        {
            return new FTPyramidSegment();
        }
    }
}
