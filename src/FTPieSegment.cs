using System;
using System.Drawing;
using CoreGraphics;

namespace BriteZo.iOS
{
    /// <summary>
    /// A slice of a pie: StartAngle and the sweep EndAngle in degrees (clockwise from 3 o'clock), drawn
    /// around the series' centre at its radius, moved out along its middle angle when exploded.
    /// </summary>
    public class FTPieSegment : BriteZoSegment
    {
        internal double StartAngle { get; set; }

        /// <summary>
        /// The sweep of the slice in degrees; the slice ends at StartAngle + EndAngle.
        /// </summary>
        internal double EndAngle { get; set; }

        internal double YValue { get; set; }

        internal object DataPoint { get; set; }

        /// <summary>
        /// The radius of the slice's circle, the series' radius at the last layout.
        /// </summary>
        internal float Radius { get; set; }

        internal float TooltipX { get; set; }

        internal float TooltipY { get; set; }

        internal bool IsApplyGradientForDataMarkerOrTooltip { get; set; }

        internal override void SetData(float startAngle, float endAngle, float yValue)
        {
            StartAngle = startAngle;
            EndAngle = endAngle;
            YValue = yValue;
            Empty = float.IsNaN(yValue);
        }

        /// <summary>
        /// The square around the slice's circle, moved out when the slice is exploded.
        /// </summary>
        public override void OnLayout()
        {
            var series = Series as FTCircularSeries;
            if (series == null)
            {
                return;
            }

            float radius = series.Radius;
            Radius = radius;
            var bounds = new RectangleF(series.Center.X - radius, series.Center.Y - radius, 2 * radius, 2 * radius);
            if (series.ExplodeAll || series.ExplodeIndex == Series.Segments.IndexOf(this))
            {
                bounds = series.ExplodeBounds(bounds, (StartAngle + EndAngle / 2) * ChartMath.DegressToPI);
            }

            SegmentBounds = bounds;
        }

        internal override void OnDraw(Drawing drawing)
        {
            if (Empty || !(Series is FTCircularSeries series))
            {
                return;
            }

            OnLayout();
            float animation = Series.AnimationValue;
            float start = (float)(series.StartAngle + (StartAngle - series.StartAngle) * animation);
            drawing.DrawArc(SegmentBounds, start, (float)EndAngle * animation, Paint, true);
        }

        /// <summary>
        /// The slice's index when the point lies inside its circle and between its angles, else -1.
        /// </summary>
        internal override int GetDataPointIndex(float x, float y)
        {
            RectangleF bounds = SegmentBounds;
            double dx = x - (bounds.X + bounds.Width / 2);
            double dy = y - (bounds.Y + bounds.Height / 2);
            if (Math.Sqrt(dx * dx + dy * dy) > bounds.Width / 2)
            {
                return -1;
            }

            double angle = ChartMath.RadianToDegree(Math.Atan2(dy, dx));
            double from = Math.Min(StartAngle, StartAngle + EndAngle);
            double sweep = Math.Abs(EndAngle);
            double offset = ((angle - from) % 360 + 360) % 360;
            return offset <= sweep ? Series.Segments.IndexOf(this) : -1;
        }

        internal override RectangleF SegmentBoundRect()
        {
            OnLayout();
            return SegmentBounds;
        }
    }
}
