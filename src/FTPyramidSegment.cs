/*
 * A pyramid slice keeps only its two height fractions and its value. Whenever it is laid out,
 * drawn or hit-tested, it asks the owning triangular series for its corner points, so each pass
 * reflects the series' current geometry and explode state. One SlicePoints array gives the bounds,
 * the four corners of the drawn path and the left and right edges of the hit test.
 */
using System.Drawing;

namespace BriteZo.iOS
{
    /// <summary>
    /// A slice of a pyramid between two fractions of its height.
    /// </summary>
    public class FTPyramidSegment : BriteZoSegment
    {
        /// <summary>
        /// The fraction of the height where the slice starts.
        /// </summary>
        internal double Top { get; set; }

        /// <summary>
        /// The fraction of the height where the slice ends.
        /// </summary>
        internal double Bottom { get; set; }

        /// <summary>
        /// The fraction of the height at the slice's middle.
        /// </summary>
        internal double YValue => (Top + Bottom) / 2;

        internal double Value { get; set; }

        internal bool Exploded
        {
            get
            {
                var series = (FTTriangularSeries)Series;
                // The segment's own position in Segments is compared with ExplodeIndex, so the
                // check follows the segment if the list is reordered.
                return series.ExplodeAll || series.ExplodeIndex == series.Segments.IndexOf(this);
            }
        }

        /// <summary>
        /// Top and Bottom come in as the first two floats; a NaN value marks the slice Empty, which
        /// skips drawing.
        /// </summary>
        internal override void SetData(float top, float bottom, float value)
        {
            Top = top;
            Bottom = bottom;
            Value = value;
            Empty = float.IsNaN(value);
        }

        internal RectangleF GetActualBounds(int index)
        {
            // The index is not used; every slice reports the bounds of the whole triangle.
            return ((FTTriangularSeries)Series).TriangleBounds();
        }

        public override void OnLayout()
        {
            float[] points = ((FTTriangularSeries)Series).SlicePoints(Top, Bottom, Exploded);
            // The bounds take the left edge from points[8], the top from points[1], the right from
            // points[4] and the bottom from points[5].
            SegmentBounds = RectangleF.FromLTRB(points[8], points[1], points[4], points[5]);
        }

        internal override void OnDraw(Drawing drawing)
        {
            if (Empty)
            {
                return;
            }

            float[] points = ((FTTriangularSeries)Series).SlicePoints(Top, Bottom, Exploded);
            Draw(drawing, points);
        }

        internal virtual void Draw(Drawing drawing, float[] points)
        {
            drawing.DrawPyramidPath(Paint, new[] { points[0], points[1], points[2], points[3], points[4], points[5], points[8], points[9] });
        }

        internal override int GetDataPointIndex(float x, float y)
        {
            float[] p = ((FTTriangularSeries)Series).SlicePoints(Top, Bottom, Exploded);
            // A touch above or below the slice misses before any edge is worked out.
            if (y < p[1] || y > p[5])
            {
                return -1;
            }

            // The slanted edges are interpolated at the touch height. For example, p[1]=0,
            // p[5]=100 and y=25 give t=0.25, and with p[0]=40 and p[8]=20 the left edge is 35. A
            // zero-height slice uses t=0 to avoid dividing by zero.
            float t = p[5] == p[1] ? 0 : (y - p[1]) / (p[5] - p[1]);
            float left = p[0] + (p[8] - p[0]) * t;
            float right = p[2] + (p[4] - p[2]) * t;
            return x >= left && x <= right ? Series.Segments.IndexOf(this) : -1;
        }
    }
}
