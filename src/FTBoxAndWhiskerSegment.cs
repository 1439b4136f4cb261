using System;
using System.Drawing;

namespace BriteZo.iOS
{
    /// <summary>
    /// A box and whisker: a box from the lower to the upper quartile across the slot from left to right, a
    /// median line across it, whiskers from the box to the minimum and the maximum with caps at their ends,
    /// the average as a symbol when the series shows it, and the outlier as a symbol when it shows those.
    /// SetData takes { left, right, outlier, minimum, lower quartile, median, upper quartile, maximum,
    /// centre x, average }; with eleven values the low outlier is at 2 and the high one at 8, the centre at 9
    /// and the average at 10.
    /// </summary>
    public class FTBoxAndWhiskerSegment : BriteZoSegment
    {
        private double left;
        private double right;
        private double outlier;
        private double minimum;
        private double lowerQuartile;
        private double median;
        private double upperQuartile;
        private double maximum;
        private double center;
        private double average;

        /// <summary>
        /// Screen edges of the box: Left and Top at the upper quartile's corner, Right and Bottom at the lower
        /// quartile's, so a transposed box has the upper quartile at Left and the lower one at Right.
        /// </summary>
        internal float Left { get; private set; }

        internal float Top { get; private set; }

        internal float Right { get; private set; }

        internal float Bottom { get; private set; }

        internal PointF MinimumPoint { get; private set; }

        internal PointF MaximumPoint { get; private set; }

        internal PointF MedianPoint { get; private set; }

        internal PointF AveragePoint { get; private set; }

        internal PointF OutlierPoint { get; private set; }

        internal override void SetData(double[] values)
        {
            left = values[0];
            right = values[1];
            minimum = values[3];
            lowerQuartile = values[4];
            median = values[5];
            upperQuartile = values[6];
            maximum = values[7];
            if (values.Length > 10)
            {
                outlier = values[2] != minimum ? values[2] : values[8] != maximum ? values[8] : double.NaN;
                center = values[9];
                average = values[10];
            }
            else
            {
                outlier = values[2];
                center = values[8];
                average = values[9];
            }

            Empty = double.IsNaN(minimum) || double.IsNaN(maximum) || double.IsNaN(lowerQuartile) || double.IsNaN(upperQuartile);
            if (!Empty)
            {
                Series.XRange += DoubleRange.Union(left, right);
                Series.YRange += DoubleRange.Union(minimum, maximum, outlier);
            }
        }

        public override void OnLayout()
        {
            Left = Series.TransformToVisibleX(left, upperQuartile);
            Top = Series.TransformToVisibleY(left, upperQuartile);
            Right = Series.TransformToVisibleX(right, lowerQuartile);
            Bottom = Series.TransformToVisibleY(right, lowerQuartile);
            MinimumPoint = Point(minimum);
            MaximumPoint = Point(maximum);
            MedianPoint = Point(median);
            AveragePoint = Point(average);
            OutlierPoint = Point(outlier);
            SegmentBounds = RectangleF.FromLTRB(Math.Min(Left, Right), Math.Min(Top, Bottom), Math.Max(Left, Right), Math.Max(Top, Bottom));
        }

        internal override void OnDraw(Drawing drawing)
        {
            if (Empty)
            {
                return;
            }

            OnLayout();
            var series = (FTBoxAndWhiskerSeries)Series;
            bool transposed = Series.IsActualTransposed;
            PointF lower = Point(lowerQuartile);
            PointF upper = Point(upperQuartile);
            drawing.DrawLine(MinimumPoint.X, MinimumPoint.Y, lower.X, lower.Y, Paint);
            drawing.DrawLine(upper.X, upper.Y, MaximumPoint.X, MaximumPoint.Y, Paint);
            float halfCap = (transposed ? SegmentBounds.Height : SegmentBounds.Width) / 4;
            foreach (PointF end in new[] { MinimumPoint, MaximumPoint })
            {
                if (transposed)
                {
                    drawing.DrawLine(end.X, end.Y - halfCap, end.X, end.Y + halfCap, Paint);
                }
                else
                {
                    drawing.DrawLine(end.X - halfCap, end.Y, end.X + halfCap, end.Y, Paint);
                }
            }

            drawing.DrawRect(SegmentBounds.Left, SegmentBounds.Top, SegmentBounds.Right, SegmentBounds.Bottom, Paint);
            if (transposed)
            {
                drawing.DrawLine(MedianPoint.X, SegmentBounds.Top, MedianPoint.X, SegmentBounds.Bottom, Paint);
            }
            else
            {
                drawing.DrawLine(SegmentBounds.Left, MedianPoint.Y, SegmentBounds.Right, MedianPoint.Y, Paint);
            }

            float symbol = Math.Min(SegmentBounds.Width, SegmentBounds.Height) / 4;
            if (series.ShowMedian && !double.IsNaN(average))
            {
                drawing.DrawSymbolType(series.SymbolType, new RectangleF(AveragePoint.X - symbol / 2, AveragePoint.Y - symbol / 2, symbol, symbol), Paint);
            }

            if (series.ShowOutlier && !double.IsNaN(outlier))
            {
                drawing.DrawSymbolType(series.SymbolType, new RectangleF(OutlierPoint.X - symbol / 2, OutlierPoint.Y - symbol / 2, symbol, symbol), Paint);
            }
        }

        internal override int GetDataPointIndex(float x, float y)
        {
            RectangleF whole = RectangleF.Union(SegmentBounds, RectangleF.FromLTRB(Math.Min(MinimumPoint.X, MaximumPoint.X), Math.Min(MinimumPoint.Y, MaximumPoint.Y), Math.Max(MinimumPoint.X, MaximumPoint.X), Math.Max(MinimumPoint.Y, MaximumPoint.Y)));
            return whole.Contains(x, y) ? Series.Segments.IndexOf(this) : -1;
        }

        internal override RectangleF SegmentBoundRect()
        {
            OnLayout();
            return SegmentBounds;
        }

        private PointF Point(double value)
        {
            return new PointF(Series.TransformToVisibleX(center, value), Series.TransformToVisibleY(center, value));
        }
    }
}
