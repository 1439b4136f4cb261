using System;
using System.Runtime.InteropServices;
using CoreGraphics;
using Foundation;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Draws the angular (horizontal) axis of a polar chart: the outer circle, a tick at each
    /// tick position and the labels around the circle. The context is in chart clip coordinates.
    /// </summary>
    internal class PolarAxisRenderer
    {
        /// <summary>
        /// The axis drawn; set by the axis before each draw.
        /// </summary>
        internal FTAxis Axis { get; set; }

        internal void DrawInContext(DrawingContext drawing)
        {
            var chart = Axis?.Chart as BriteZo;
            var ctx = drawing?.Context;
            if (chart == null || ctx == null)
            {
                return;
            }

            var center = chart.PolarSeriesCenter;
            var radius = GetRadius(chart);
            if (radius <= 0)
            {
                return;
            }

            ctx.SaveState();
            UIGraphics.PushContext(ctx);

            // Axis line: the outer circle of the plot.
            var lineStyle = Axis.LineStyle;
            if (lineStyle != null && lineStyle.StrokeWidth > 0 && lineStyle.StrokeColor != null)
            {
                ctx.SaveState();
                ctx.SetStrokeColor(lineStyle.StrokeColor.CGColor);
                ctx.SetLineWidth(lineStyle.StrokeWidth);
                var dashes = ChartUtils.NSArrayTonfloat(lineStyle.Dashes);
                if (dashes != null && dashes.Length > 0)
                {
                    ctx.SetLineDash(0, dashes);
                }

                ctx.AddEllipseInRect(new CGRect(center.X - radius, center.Y - radius, radius * 2, radius * 2));
                ctx.StrokePath();
                ctx.RestoreState();
            }

            // Major ticks point outward from the circle.
            var tickStyle = Axis.MajorTickStyle;
            var tickSize = tickStyle != null ? tickStyle.TickSize : 0;
            if (tickStyle != null && tickSize > 0 && tickStyle.StrokeColor != null)
            {
                ctx.SaveState();
                ctx.SetStrokeColor(tickStyle.StrokeColor.CGColor);
                ctx.SetLineWidth(tickStyle.StrokeWidth);
                foreach (var value in Axis.TickPositions)
                {
                    var theta = GetAngle(value);
                    var start = Axis.PointForRadius(radius, theta);
                    var end = Axis.PointForRadius(radius + tickSize, theta);
                    ctx.MoveTo(start.X, start.Y);
                    ctx.AddLineToPoint(end.X, end.Y);
                }

                ctx.StrokePath();
                ctx.RestoreState();
            }

            DrawLabels(drawing, radius + tickSize);

            UIGraphics.PopContext();
            ctx.RestoreState();
        }

        /// <summary>
        /// The plot radius is the height of the radial (vertical) axis.
        /// </summary>
        internal static float GetRadius(BriteZo chart)
        {
            var radialAxis = chart.SecondaryAxis;
            if (radialAxis == null)
            {
                return 0;
            }

            return radialAxis.RenderedRect.Height;
        }

        /// <summary>
        /// The angle of a value in radians: its share of the circle plus the start angle.
        /// </summary>
        private float GetAngle(double value)
        {
            var degrees = Axis.ValueToPolarCoefficient(value) * 360 + Axis.PolarStartAngle;
            return FTAxis.AngleToRadians(degrees);
        }

        /// <summary>
        /// Each label sits just outside the circle on its angle, moved outward by half its size
        /// so it never overlaps the circle.
        /// </summary>
        private void DrawLabels(DrawingContext drawing, float radius)
        {
            foreach (var label in Axis.VisibleLabels)
            {
                if (!label.IsVisible)
                {
                    continue;
                }

                var style = label.LabelStyle ?? Axis.LabelStyle;
                var text = new NSString(label.LabelContent?.ToString() ?? string.Empty);
                var attributes = new UIStringAttributes()
                {
                    ForegroundColor = style.TextColor ?? UIColor.Black,
                    Font = style.Font
                };
                var textSize = text.GetSizeUsingAttributes(attributes);
                var margin = style.Margin;
                var width = textSize.Width + margin.Left + margin.Right;
                var height = textSize.Height + margin.Top + margin.Bottom;

                var theta = FTAxis.AngleToRadians(label.Angle + Axis.PolarStartAngle);
                var cos = Math.Cos(theta);
                var sin = Math.Sin(theta);
                var anchor = Axis.PointForRadius(radius, theta);
                var x = anchor.X + (NFloat)(cos * width / 2) - width / 2;
                var y = anchor.Y + (NFloat)(sin * height / 2) - height / 2;
                var rect = new CGRect(x, y, width, height);

                if (style.BackgroundColor != null || style.StrokeColor != null)
                {
                    drawing.DrawRectangle(rect, style.BackgroundColor ?? UIColor.Clear, style.StrokeColor ?? UIColor.Clear, (NFloat)style.StrokeWidth);
                }

                text.DrawString(new CGPoint(x + margin.Left, y + margin.Top), attributes);
            }
        }
    }
}
