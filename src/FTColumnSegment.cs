/*
 * Holds one column's rectangle in axis values and turns it into a screen rectangle that it draws
 * and hit-tests. SetData stores the edges and widens the series ranges. OnLayout converts the
 * corners into X1..Y2 and SegmentBounds, and OnDraw, SetGradientBoundRect and GetDataPointIndex
 * read what the last layout left.
 */
using System;
using System.Drawing;
using CoreGraphics;

namespace BriteZo.iOS
{
    /// <summary>
    /// A column: the rectangle from Left to Right along X and from Bottom to Top along Y, placed through the
    /// series' axes (so a transposed series draws it as a bar). SetData takes { left, right, top, bottom, x }.
    /// </summary>
    public class FTColumnSegment : BriteZoSegment
    {
        internal double Left { get; set; }

        internal double Right { get; set; }

        internal double Top { get; set; }

        internal double Bottom { get; set; }

        internal double XValue { get; set; }

        internal float X1 { get; set; }

        internal float Y1 { get; set; }

        internal float X2 { get; set; }

        internal float Y2 { get; set; }

        internal ChartCornerRadius CornerRadius { get; set; } = ChartCornerRadius.Empty();

        internal override void SetData(double[] values)
        {
            Left = values[0];
            Right = values[1];
            Top = values[2];
            Bottom = values[3];
            XValue = values[4];
            // Only the four edges decide emptiness, and the x range grows by the centre XValue
            // rather than by Left and Right.
            Empty = double.IsNaN(Left) || double.IsNaN(Right) || double.IsNaN(Top) || double.IsNaN(Bottom);
            Series.XRange += new DoubleRange(XValue, XValue);
            Series.YRange += DoubleRange.Union(Top, Bottom);
        }

        public override void OnLayout()
        {
            // A column that is empty or lies wholly outside the visible x range keeps zero
            // corners, giving a zero-size bound at the origin.
            X1 = Y1 = X2 = Y2 = 0;
            DoubleRange visible = Series.ActualXAxis.VisibleRange;
            if (!Empty && Left <= visible.End && Right >= visible.Start)
            {
                X1 = Series.TransformToVisibleX(Left, Top);
                Y1 = Series.TransformToVisibleY(Left, Top);
                X2 = Series.TransformToVisibleX(Right, Bottom);
                Y2 = Series.TransformToVisibleY(Right, Bottom);
            }

            // Min and Abs make the width and height positive even when Top is below Bottom (a
            // negative value) or the axes are transposed; corners (40, 120) and (60, 200) give x
            // 40, y 120, width 20, height 80.
            SegmentBounds = new RectangleF(Math.Min(X1, X2), Math.Min(Y1, Y2), Math.Abs(X2 - X1), Math.Abs(Y2 - Y1));
        }

        internal override void OnDraw(Drawing drawing)
        {
            if (Empty)
            {
                return;
            }

            CornerRadius = (Series as FTColumnSeries)?.CornerRadius ?? (Series as FTStackingColumnSeries)?.CornerRadius ?? (Series as FTStackingBarSeries)?.CornerRadius ?? ChartCornerRadius.Empty();
            RectangleF bounds = SegmentBounds;
            // While the series animates, the rectangle is drawn at the origin with the layout
            // size, matching the gradient bounds set below.
            if (EnableAnimation && Series.CanAnimate())
            {
                drawing.DrawRect(0, 0, bounds.Width, bounds.Height, Paint);
                return;
            }

            drawing.DrawRect(bounds.Left, bounds.Top, bounds.Right, bounds.Bottom, Paint);
        }

        internal override int GetDataPointIndex(float x, float y)
        {
            return IsRectContains(X1, Y1, X2, Y2, x, y) ? Series.Segments.IndexOf(this) : -1;
        }

        internal override void SetGradientBoundRect()
        {
            RectangleF bounds = SegmentBounds;
            GradientBounds = EnableAnimation && Series.CanAnimate() ? new RectangleF(0, 0, bounds.Width, bounds.Height) : bounds;
        }

        internal override RectangleF SegmentBoundRect()
        {
            // Layout runs first so the bounds reflect the current axes and data.
            OnLayout();
            return SegmentBounds;
        }
    }
}
