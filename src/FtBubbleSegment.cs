/*
 * Holds one bubble's x, y and size values plus a pixel radius computed by the series, and turns
 * them into a circle on the plot. SetData stores the values and widens the series ranges. OnLayout
 * maps the point to a screen center and bounds, and OnDraw paints the circle scaled by the series
 * animation value. GetDataPointIndex allows the stroke width as slack around the circle, while
 * HitTest uses the bare radius and also requires the point to be inside the series layer.
 */
using System;
using ObjCRuntime;
using CoreGraphics;
using UIKit;
using BriteZo.iOS;
using System.Drawing;

namespace BriteZo.iOS
{
    /// <summary>
    /// Represents that segment will be created using scatter points.
    /// </summary>
    public class FTBubbleSegment : BriteZoSegment
    {
        #region Fields

        private double xData;

        private double yData;

        private double size;

        #endregion

        #region Public Properties

        public float Radius { get;internal set; }

        public float CenterX { get; internal set; }

        public float CenterY { get; internal set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="FTBubbleSegment"/> class.
        /// </summary>
        public FTBubbleSegment() 
        {

        }
        #endregion

        #region Internal Method

        /// <summary>
        /// Called when [draw].
        /// </summary>
        /// <param name="drawing">The canvas.</param>
        internal override void OnDraw(Drawing drawing)
        {
            // Empty is set by SetData when x, y or size is NaN, so such points draw nothing.
            if (this.Empty)
                return;

            // With animation the circle is drawn at the middle of its own bounds, in coordinates
            // whose origin is the bounds' corner, not at the plot position from OnLayout. This
            // overwrites CenterX and CenterY until the next layout.
            if (EnableAnimation && Series.CanAnimate())
            {
                CenterX = this.SegmentBounds.Width / 2;
                CenterY = this.SegmentBounds.Height / 2;
            }
            // AnimationValue scales the radius, so a value of 0.5 with Radius 20 draws a circle of
            // radius 10.
            drawing.DrawCircle(this.CenterX, this.CenterY, this.Radius * (float)Series.AnimationValue, Paint);
        }

        internal override void SetData(double[] values)
        {
            this.xData = values[0];
            this.yData = values[1];
            this.size = values[2];
            this.Empty = double.IsNaN(this.xData) || double.IsNaN(this.yData) || double.IsNaN(this.size);

            // values[3] is already a pixel radius computed by the series, not a data value.
            Radius = (float)values[3];
            // NaN coordinates add an empty range, so they do not stretch the axis ranges.
            Series.XRange += double.IsNaN(xData) ? DoubleRange.Empty : DoubleRange.Union(xData);
            Series.YRange += double.IsNaN(yData) ? DoubleRange.Empty : DoubleRange.Union(yData);
        }

        public override void OnLayout()
        {
            FTAxis xAxis = Series.ActualXAxis;
            // The visible range is widened to whole numbers, so 2.3 to 7.6 becomes 2 to 8 and a
            // point at x = 7.9 still gets a position.
            var start = Math.Floor(xAxis.VisibleRange.Start);
            var end = Math.Ceiling(xAxis.VisibleRange.End);
            // Points outside that range keep NaN centers, and their bounds are then built around 0
            // so the rectangle stays finite.
            CenterX = CenterY = float.NaN;
            if (xData <= end && xData >= start)
            {
                this.CenterX = Series.TransformToVisibleX(xData, yData);
                this.CenterY = Series.TransformToVisibleY(xData, yData);
            }
            // For example, center (100, 50) with Radius 20 gives bounds (80, 30, 40, 40).
            this.SegmentBounds = new RectangleF((float.IsNaN(CenterX) ? 0 : CenterX) - Radius, (float.IsNaN(CenterY) ? 0 : CenterY) - Radius, this.Radius * 2.0f, this.Radius * 2.0f);
        }

        internal override int GetDataPointIndex(float x, float y)
        {
            var difX = (double)x - CenterX;
            var difY = (double)y - CenterY;
            // A tap counts if it lies within the radius plus the stroke width. With radius 10 and
            // stroke 2, a tap 11.5 points from the center is accepted.
            if (!(Math.Sqrt(difX * difX + difY * difY) <= (double)Radius + StrokeWidth))
                return -1;
            return Series.Segments.IndexOf(this);
        }

        internal override RectangleF SegmentBoundRect()
        {
            OnLayout();
            return SegmentBounds;
        }

        internal override void SetGradientBoundRect()
        {
            if (this.EnableRangeGradient)
            {
                // The gradient spans the whole actual range of both axes rather than this bubble,
                // so every bubble samples one shared color ramp.
                FTAxis axis = this.Series.ActualXAxis;
                FTAxis yaxis = this.Series.ActualYAxis;
                DoubleRange xRange = axis.ActualRange;
                DoubleRange yAxisRange = yaxis.ActualRange;
                float x1 = axis.ValueToPoint(xRange.Start);
                float x2 = axis.ValueToPoint(xRange.End);
                float y1 = yaxis.ValueToPoint(yAxisRange.End);
                float y2 = yaxis.ValueToPoint(yAxisRange.Start);
                if (yaxis.Inversed)
                {
                    var temp = y1;
                    y1 = y2;
                    y2 = temp;
                }
                GradientBounds = new RectangleF(x1, y1, x2 - x1, y2 - y1);
            }
            else if (EnableAnimation && Series.CanAnimate())
            {
                // Animated bubbles draw in bounds-local coordinates, so the gradient rectangle
                // starts at the origin to match OnDraw.
                var x = this.SegmentBounds.Width;
                var y = this.SegmentBounds.Height;
                GradientBounds = new RectangleF(0, 0, x, y);
            }
            else
                GradientBounds = SegmentBounds;
        }

        #endregion

        public double X { get => xData; internal set => xData = value; }

        public double Y { get => yData; internal set => yData = value; }
        
        /// <summary>
        /// Gets or sets the stroke color of the marker.
        /// </summary>
        /// <value>
        /// The color of the border.
        /// </value>
        public UIColor BorderColor { get => StrokeColor; set => StrokeColor = value; }

        /// <summary>
        /// Gets or sets the width of the marker border.
        /// </summary>
        /// <value>
        /// The width of the border.
        /// </value>
        public nfloat BorderWidth
        {
            get
            {
                return StrokeWidth;
            }
            set
            {
                StrokeWidth = (float)value;
            }
        }

        public override int HitTest(CGPoint hitPoint)
        {
            double Radius = this.Radius;
            double distancex = hitPoint.X - CenterX;
            double distancey = hitPoint.Y - CenterY;
            double radialDistance = Math.Sqrt(Math.Pow(distancex, 2) + Math.Pow(distancey, 2));
            var rect = this.Series.LayerFrame;
            rect.X = 0;
            rect.Y = 0;
            // Unlike GetDataPointIndex, this test excludes the stroke and the circle's edge. It
            // also rejects points outside the series layer's frame after that frame is moved to
            // the origin.
            return rect.Contains(hitPoint) && radialDistance < Radius ? Series.Segments.IndexOf(this) : -1;
        }

    }     
}
