/*
 * Draws an RSI indicator's two reference lines, at its lower and upper line values, across the
 * series clip area, followed by the signal line through the indicator's points. OnDraw strokes all
 * three straight into a Core Graphics context. AddSegmentShapeLayer first lets the base segment
 * build its layers, then adds the two reference lines as shape-layer sublayers of the animation
 * layer. Both methods read the same indicator settings and swap axes when the chart is transposed,
 * so the reference lines turn vertical and run top to bottom instead of left to right.
 */
using CoreAnimation;
using CoreGraphics;
using Foundation;
using UIKit;

namespace BriteZo.iOS
{
    internal class RSIIndicatorSegment : TechnicalIndicatorSegment
    {
        internal override void AddSegmentShapeLayer(CGRect frame, CGContext ctx)
        {
            base.AddSegmentShapeLayer(frame,ctx);
            // With animation off or no animation layer, the method stops after the base work and
            // adds no sublayers.
            if (!this.EnableAnimation || this.ActualAnimationLayer == null)
            {
                return;
            }

            // The segment requires its Series to be an FTRSIIndicator; for any other series the
            // cast gives null.
            FTRSIIndicator rsiIndicator = this.Series as FTRSIIndicator;
            bool transpose = rsiIndicator.IsTransposed();
            FTAxis axis = rsiIndicator.GetActualYAxis();

            CGPath lowerLinePath = new CGPath();
            CGPoint startpoint = CGPoint.Empty, endpoint = CGPoint.Empty;
            // When transposed, the value maps to an x coordinate and the line runs from y = 0 to
            // the clip rect's Bottom; otherwise it maps to y and runs from x = 0 to the clip
            // rect's Right. For example, if ValueToPoint gives 120, the untransposed line goes
            // from (0, 120) to (Right, 120).
            if (transpose)
            {
                startpoint = new CGPoint(axis.ValueToPoint(rsiIndicator.LowerLineValue), 0);
                endpoint = new CGPoint(axis.ValueToPoint(rsiIndicator.LowerLineValue), rsiIndicator.Chart.ActualSeriesClipRect.Bottom);
            }
            else
            {
                startpoint = new CGPoint(0, axis.ValueToPoint(rsiIndicator.LowerLineValue));
                endpoint = new CGPoint(rsiIndicator.Chart.ActualSeriesClipRect.Right, axis.ValueToPoint(rsiIndicator.LowerLineValue));
            }

            lowerLinePath.MoveToPoint(startpoint);
            lowerLinePath.AddLineToPoint(endpoint);
            CAShapeLayer actualLowerLineLayer = new CAShapeLayer();
            actualLowerLineLayer.FillColor = UIColor.Clear.CGColor;
            // Sizing the sublayer to the animation layer's bounds keeps the path coordinates in
            // the same space as that layer.
            actualLowerLineLayer.Frame = this.ActualAnimationLayer.Bounds;
            actualLowerLineLayer.Path = lowerLinePath;
            // A null LowerLineColor falls back to clear, which leaves the line invisible instead
            // of reading CGColor from null.
            actualLowerLineLayer.StrokeColor = (rsiIndicator.LowerLineColor ?? UIColor.Clear).CGColor;
            actualLowerLineLayer.LineWidth = rsiIndicator.StrokeWidth;
            this.ActualAnimationLayer.AddSublayer(actualLowerLineLayer);

            CGPath upperLinePath = new CGPath();
            CGPoint upperLinestartpoint = CGPoint.Empty, upperLineendpoint = CGPoint.Empty;
            if (transpose)
            {
                upperLinestartpoint = new CGPoint(axis.ValueToPoint(rsiIndicator.UpperLineValue), 0);
                upperLineendpoint = new CGPoint(axis.ValueToPoint(rsiIndicator.UpperLineValue), rsiIndicator.Chart.ActualSeriesClipRect.Bottom);
            }
            else
            {
                upperLinestartpoint = new CGPoint(0, axis.ValueToPoint(rsiIndicator.UpperLineValue));
                upperLineendpoint = new CGPoint(rsiIndicator.Chart.ActualSeriesClipRect.Right, axis.ValueToPoint(rsiIndicator.UpperLineValue));
            }

            upperLinePath.MoveToPoint(upperLinestartpoint);
            upperLinePath.AddLineToPoint(upperLineendpoint);
            CAShapeLayer actualUpperLineLayer = new CAShapeLayer();
            actualUpperLineLayer.FillColor = UIColor.Clear.CGColor;
            actualUpperLineLayer.Frame = this.ActualAnimationLayer.Bounds;
            actualUpperLineLayer.Path = upperLinePath;
            // The upper line uses the same clear fallback when UpperLineColor is null.
            actualUpperLineLayer.StrokeColor = (rsiIndicator.UpperLineColor ?? UIColor.Clear).CGColor;
            actualUpperLineLayer.LineWidth = rsiIndicator.StrokeWidth;
            this.ActualAnimationLayer.AddSublayer(actualUpperLineLayer);
        }

        internal override void OnDraw(
      Drawing drawing)
        {
            FTRSIIndicator rsiIndicator = this.Series as FTRSIIndicator;
            // A hidden indicator draws nothing here, including its signal line.
            if (!rsiIndicator.Visible)
                return;
            CGContext ctx = (drawing as DrawingContext).Context;
            bool transpose = rsiIndicator.IsTransposed();
            FTAxis axis = rsiIndicator.GetActualYAxis();
            CGPoint startpoint = CGPoint.Empty, endpoint = CGPoint.Empty;

            ////Upper Line
            ctx.SaveState();
            // Saving and restoring state around each reference line keeps the width and color set
            // for it from carrying over to the next line or to the signal line.
            ctx.SetLineWidth(rsiIndicator.StrokeWidth);
            ctx.SetStrokeColor(rsiIndicator.UpperLineColor.CGColor);
            if (transpose)
            {
                startpoint = new CGPoint(axis.ValueToPoint(rsiIndicator.UpperLineValue), 0);
                endpoint = new CGPoint(axis.ValueToPoint(rsiIndicator.UpperLineValue), rsiIndicator.Chart.ActualSeriesClipRect.Bottom);
            }
            else
            {
                startpoint = new CGPoint(0, axis.ValueToPoint(rsiIndicator.UpperLineValue));
                endpoint = new CGPoint(rsiIndicator.Chart.ActualSeriesClipRect.Right, axis.ValueToPoint(rsiIndicator.UpperLineValue));
            }

            ctx.MoveTo(startpoint.X, startpoint.Y);
            ctx.AddLineToPoint(endpoint.X, endpoint.Y);
            ctx.StrokePath();
            ctx.RestoreState();

            ////Lower Line
            ctx.SaveState();
            ctx.SetLineWidth(rsiIndicator.StrokeWidth);
            ctx.SetStrokeColor(rsiIndicator.LowerLineColor.CGColor);
            if (transpose)
            {
                startpoint = new CGPoint(axis.ValueToPoint(rsiIndicator.LowerLineValue), 0);
                endpoint = new CGPoint(axis.ValueToPoint(rsiIndicator.LowerLineValue), rsiIndicator.Chart.ActualSeriesClipRect.Bottom);
            }
            else
            {
                startpoint = new CGPoint(0, axis.ValueToPoint(rsiIndicator.LowerLineValue));
                endpoint = new CGPoint(rsiIndicator.Chart.ActualSeriesClipRect.Right, axis.ValueToPoint(rsiIndicator.LowerLineValue));
            }

            ctx.MoveTo(startpoint.X, startpoint.Y);
            ctx.AddLineToPoint(endpoint.X, endpoint.Y);
            ctx.StrokePath();
            ctx.RestoreState();

            // Untransposed, the X points supply horizontal and the Y points vertical coordinates;
            // transposed, they swap, matching the axis swap used for the reference lines.
            this.DrawTechnicalIndicatorLines(ctx, rsiIndicator.SignalLineColor, rsiIndicator.StrokeWidth, !transpose ? rsiIndicator.XPoints : rsiIndicator.YPoints, !transpose ? rsiIndicator.YPoints : rsiIndicator.XPoints);
        }
    }
}
