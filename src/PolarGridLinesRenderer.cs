using System;
using System.Collections.Generic;
using CoreGraphics;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Draws the grid of a polar chart. The radial (vertical) axis draws a ring at each tick
    /// value, as circles, or as polygons through the angular ticks for radar series. The angular
    /// (horizontal) axis draws a spoke from the centre at each tick angle.
    /// </summary>
    internal class PolarGridLinesRenderer
    {
        /// <summary>
        /// The axis whose grid lines are drawn; set by the axis before each draw.
        /// </summary>
        internal FTAxis Axis { get; set; }

        internal void DrawGridLinesInContext(DrawingContext drawing)
        {
            var chart = Axis?.Chart as BriteZo;
            var ctx = drawing?.Context;
            if (chart == null || ctx == null || !Axis.ShowMajorGridLines)
            {
                return;
            }

            var style = Axis.MajorGridLineStyle;
            if (style == null || style.StrokeColor == null || style.StrokeWidth <= 0)
            {
                return;
            }

            var center = chart.PolarSeriesCenter;
            var radius = PolarAxisRenderer.GetRadius(chart);
            if (radius <= 0)
            {
                return;
            }

            ctx.SaveState();
            ctx.SetStrokeColor(style.StrokeColor.CGColor);
            ctx.SetLineWidth(style.StrokeWidth);
            var dashes = ChartUtils.NSArrayTonfloat(style.Dashes);
            if (dashes != null && dashes.Length > 0)
            {
                ctx.SetLineDash(0, dashes);
            }

            if (Axis.IsVertical)
            {
                DrawRings(chart, ctx, center, radius);
            }
            else
            {
                foreach (var value in Axis.TickPositions)
                {
                    var end = Axis.PointForRadius(radius, GetAngle(Axis, value));
                    ctx.MoveTo(center.X, center.Y);
                    ctx.AddLineToPoint(end.X, end.Y);
                }

                ctx.StrokePath();
            }

            ctx.RestoreState();
        }

        /// <summary>
        /// One ring per tick value of the radial axis, at the distance the value has from the
        /// centre.
        /// </summary>
        private void DrawRings(BriteZo chart, CGContext ctx, CGPoint center, float radius)
        {
            var angularAxis = chart.PrimaryAxis;
            var isRadar = chart.Series != null && chart.Series.Count > 0 && chart.Series[0] is FTRadarSeries;
            var angles = new List<float>();
            if (isRadar && angularAxis != null)
            {
                foreach (var value in angularAxis.TickPositions)
                {
                    angles.Add(GetAngle(angularAxis, value));
                }
            }

            foreach (var value in Axis.TickPositions)
            {
                var coefficient = Axis.ValueToCoefficient(value);
                if (float.IsNaN(coefficient) || coefficient < 0 || coefficient > 1)
                {
                    continue;
                }

                var ringRadius = radius * coefficient;
                if (angles.Count > 2)
                {
                    for (int i = 0; i < angles.Count; i++)
                    {
                        var point = angularAxis.PointForRadius(ringRadius, angles[i]);
                        if (i == 0)
                        {
                            ctx.MoveTo(point.X, point.Y);
                        }
                        else
                        {
                            ctx.AddLineToPoint(point.X, point.Y);
                        }
                    }

                    ctx.ClosePath();
                }
                else
                {
                    ctx.AddEllipseInRect(new CGRect(center.X - ringRadius, center.Y - ringRadius, ringRadius * 2, ringRadius * 2));
                }
            }

            ctx.StrokePath();
        }

        private static float GetAngle(FTAxis axis, double value)
        {
            var degrees = axis.ValueToPolarCoefficient(value) * 360 + axis.PolarStartAngle;
            return FTAxis.AngleToRadians(degrees);
        }
    }
}
