namespace BriteZo.iOS
{
    /// <summary>
    /// A slice of a funnel between two fractions of its height.
    /// </summary>
    public class FTFunnelSegment : FTPyramidSegment
    {
        internal override void Draw(Drawing drawing, float[] points)
        {
            drawing.DrawFunnelPath(Paint, points, false);
        }
    }
}
