using System;
using System.Drawing;
using CoreGraphics;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// One scatter point drawn as a shape of the series' scatter width and height, centred on the
    /// point. SetData stores the values and widens the series ranges, OnLayout maps the point to
    /// its visible centre and bounds, and OnDraw draws the shape there.
    /// </summary>
    public class FTScatterSegment : BriteZoSegment
    {
        #region Properties

        /// <summary>
        /// Gets the x value of the point.
        /// </summary>
        public double X { get; internal set; }

        /// <summary>
        /// Gets the y value of the point.
        /// </summary>
        public double Y { get; internal set; }

        /// <summary>
        /// Gets the visible x-coordinate of the centre of the shape.
        /// </summary>
        public float CenterX { get; internal set; }

        /// <summary>
        /// Gets the visible y-coordinate of the centre of the shape.
        /// </summary>
        public float CenterY { get; internal set; }

        /// <summary>
        /// Gets or sets the shape drawn for the point.
        /// </summary>
        internal ChartScatterShapeType ShapeType { get; set; }

        #endregion

        #region Methods

        internal override void SetData(double xValue, double yValue)
        {
            X = xValue;
            Y = yValue;
            Empty = double.IsNaN(X) || double.IsNaN(Y);

            // NaN coordinates add an empty range, so they do not stretch the axis ranges.
            Series.XRange += double.IsNaN(X) ? DoubleRange.Empty : DoubleRange.Union(X);
            Series.YRange += double.IsNaN(Y) ? DoubleRange.Empty : DoubleRange.Union(Y);
        }

        /// <summary>
        /// Maps the point to its visible centre and the shape bounds around it.
        /// </summary>
        public override void OnLayout()
        {
            var series = Series as FTScatterSeries;
            float width = series != null ? series.ScatterWidth : 0;
            float height = series != null ? series.ScatterHeight : 0;

            CenterX = Series.TransformToVisibleX(X, Y);
            CenterY = Series.TransformToVisibleY(X, Y);

            // For example, centre (100, 50) with an 8 by 8 shape gives bounds (96, 46, 8, 8).
            SegmentBounds = new RectangleF((float.IsNaN(CenterX) ? 0 : CenterX) - width / 2, (float.IsNaN(CenterY) ? 0 : CenterY) - height / 2, width, height);
        }

        /// <summary>
        /// Called when the chart has to draw the segment.
        /// </summary>
        internal override void OnDraw(Drawing drawing)
        {
            if (Empty)
                return;

            var bounds = SegmentBounds;

            // An animating segment draws in its own layer, whose origin is the corner of the
            // bounds.
            if (EnableAnimation && ActualAnimationLayer != null)
                bounds = new RectangleF(0, 0, bounds.Width, bounds.Height);

            drawing.DrawScatterType(ShapeType, bounds, Paint);
        }

        /// <summary>
        /// A touch counts inside the shape bounds widened by the stroke width.
        /// </summary>
        internal override int GetDataPointIndex(float x, float y)
        {
            if (Empty)
                return -1;

            var bounds = SegmentBounds;
            if (IsRectContains(bounds.Left, bounds.Top, bounds.Right, bounds.Bottom, x, y, StrokeWidth))
                return Series.Segments.IndexOf(this);

            return -1;
        }

        internal override RectangleF SegmentBoundRect()
        {
            OnLayout();
            return SegmentBounds;
        }

        /// <summary>
        /// An animating shape draws in bounds-local coordinates, so its gradient rectangle starts at
        /// the origin.
        /// </summary>
        internal override void SetGradientBoundRect()
        {
            if (EnableAnimation && Series.CanAnimate())
                GradientBounds = new RectangleF(0, 0, SegmentBounds.Width, SegmentBounds.Height);
            else
                GradientBounds = SegmentBounds;
        }

        #endregion
    }
}
