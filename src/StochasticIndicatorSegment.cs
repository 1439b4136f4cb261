/*
 * Draws a stochastic indicator as two reference levels (LowerLineValue and UpperLineValue) across
 * the series clip rect, a period line from XPoints/YPoints and a signal line from
 * XPoints1/SignalLineValues. OnDraw strokes all four straight into the Core Graphics context. The
 * animated path splits the work: AddSegmentShapeLayer adds the two levels and the period line as
 * sublayers of ActualAnimationLayer, and PathForSegment returns the signal line path, which
 * matches the SignalLineColor styling the base override puts on that layer. When the series is
 * transposed, each reference level becomes a vertical line and the point lists swap roles.
 */
using CoreAnimation;
using CoreGraphics;
using System;
using UIKit;

namespace BriteZo.iOS
{
    internal class StochasticIndicatorSegment : TechnicalIndicatorSegment
    {
        #region Overrides

        /// <summary>
        /// Builds one CAShapeLayer for each line except the signal line. Each layer is sized to
        /// ActualAnimationLayer.Bounds, has a clear fill and uses the indicator's StrokeWidth. A
        /// null line color falls back to UIColor.Clear, so that layer is still added but shows
        /// nothing.
        /// </summary>
        internal override void AddSegmentShapeLayer(CGRect frame, CGContext ctx)
        {
            // The base call styles ActualAnimationLayer itself with the signal color, the width
            // and a clear fill before any sublayers are stacked on it.
            base.AddSegmentShapeLayer(frame, ctx);


            if (!EnableAnimation || this.ActualAnimationLayer == null)
                return;

            FTStochasticIndicator stochasticIndicator = this.Series as FTStochasticIndicator;
            // The level coordinates always come from GetActualYAxis; transposition only decides
            // whether the mapped value lands on screen X or on screen Y.
            bool isTransposed = stochasticIndicator.IsTransposed();
            FTAxis axis = stochasticIndicator.GetActualYAxis();
            CGPath path = new CGPath();
            CGPoint startPoint = CGPoint.Empty;
            CGPoint endPoint = CGPoint.Empty;
            // Transposed gives a vertical line at x = ValueToPoint(level) from y 0 to the clip
            // rect's Bottom; otherwise it is a horizontal line at y = ValueToPoint(level) from x 0
            // to the clip rect's Right. For example, a level that maps to 120 points gives (0,120)
            // to (Right,120) normally and (120,0) to (120,Bottom) when transposed.
            if (isTransposed)
            {
                startPoint = new CGPoint(axis.ValueToPoint(stochasticIndicator.LowerLineValue), 0);
                endPoint = new CGPoint(axis.ValueToPoint(stochasticIndicator.LowerLineValue), stochasticIndicator.Chart.ActualSeriesClipRect.Bottom);
            }
            else
            {
                startPoint = new CGPoint(0, axis.ValueToPoint(stochasticIndicator.LowerLineValue));
                endPoint = new CGPoint(stochasticIndicator.Chart.ActualSeriesClipRect.Right, axis.ValueToPoint(stochasticIndicator.LowerLineValue));
            }

            path.MoveToPoint(startPoint);
            path.AddLineToPoint(endPoint);

            // This first sublayer carries the LowerLineValue level, stroked in LowerLineColor.
            CAShapeLayer upperLine = new CAShapeLayer
            {
                FillColor = UIColor.Clear.CGColor,
                Frame = ActualAnimationLayer.Bounds,
                Path = path,
                StrokeColor = (stochasticIndicator.LowerLineColor ?? UIColor.Clear).CGColor,
                LineWidth = (nfloat)stochasticIndicator.StrokeWidth
            };

            ActualAnimationLayer.AddSublayer(upperLine);


            // A new path is started for the UpperLineValue level, which the second sublayer
            // strokes in UpperLineColor.
            path = new CGPath();
            if (isTransposed)
            {
                startPoint = new CGPoint(axis.ValueToPoint(stochasticIndicator.UpperLineValue), 0);
                endPoint = new CGPoint(axis.ValueToPoint(stochasticIndicator.UpperLineValue), stochasticIndicator.Chart.ActualSeriesClipRect.Bottom);
            }
            else
            {
                startPoint = new CGPoint(0, axis.ValueToPoint(stochasticIndicator.UpperLineValue));
                endPoint = new CGPoint(stochasticIndicator.Chart.ActualSeriesClipRect.Right, axis.ValueToPoint(stochasticIndicator.UpperLineValue));
            }
            path.MoveToPoint(startPoint);
            path.AddLineToPoint(endPoint);

            CAShapeLayer lowerLine = new CAShapeLayer
            {
                FillColor = UIColor.Clear.CGColor,
                Frame = ActualAnimationLayer.Bounds,
                Path = path,
                StrokeColor = (stochasticIndicator.UpperLineColor ?? UIColor.Clear).CGColor,
                LineWidth = (nfloat)stochasticIndicator.StrokeWidth
            };
            ActualAnimationLayer.AddSublayer(lowerLine);


            // The lists are swapped when transposed to pair with the axes swapped inside
            // DrawTechnicalIndicatorLines, so the data values still go through the value axis but
            // land on screen X.
            var xPoints = !isTransposed
                            ? stochasticIndicator.XPoints
                            : stochasticIndicator.YPoints;
            var yPoints = !isTransposed
                            ? stochasticIndicator.YPoints
                            : stochasticIndicator.XPoints;
            var linepath = DrawTechnicalIndicatorLines(xPoints, yPoints);

            // The third sublayer is the period line in PeriodLineColor; the signal line is left to
            // PathForSegment.
            CAShapeLayer linseries = new CAShapeLayer
            {
                FillColor = UIColor.Clear.CGColor,
                Frame = ActualAnimationLayer.Bounds,
                Path = linepath,
                StrokeColor = (stochasticIndicator.PeriodLineColor ?? UIColor.Clear).CGColor,
                LineWidth = (nfloat)stochasticIndicator.StrokeWidth
            };

            ActualAnimationLayer.AddSublayer(linseries);

        }

        /// <summary>
        /// In the animated case this returns only the signal line, XPoints1 against
        /// SignalLineValues, with the lists swapped when transposed; otherwise it defers to the
        /// base implementation.
        /// </summary>
        internal override CGPath PathForSegment()
        {
            if (!EnableAnimation || this.ActualAnimationLayer == null)
                return base.PathForSegment();

            FTStochasticIndicator stochasticIndicator = this.Series as FTStochasticIndicator;
            bool isTransposed = stochasticIndicator.IsTransposed();
            var xPoints = !isTransposed
                            ? stochasticIndicator.XPoints1
                            : stochasticIndicator.SignalLineValues;
            var yPoints = !isTransposed
                            ? stochasticIndicator.SignalLineValues
                            : stochasticIndicator.XPoints1;
            return DrawTechnicalIndicatorLines(xPoints, yPoints);
        }

        /// <summary>
        /// Draws immediately in this order: upper level, lower level, period line, then signal
        /// line, so the signal line is painted last and sits on top. Returns before touching the
        /// context when the series is hidden.
        /// </summary>
        internal override void OnDraw(Drawing drawing)
        {
            FTStochasticIndicator stochasticIndicator = this.Series as FTStochasticIndicator;
            if (!stochasticIndicator.Visible)
                return;
            var ctx = (drawing as DrawingContext).Context;
            bool isTransposed = stochasticIndicator.IsTransposed();
            FTAxis axis = stochasticIndicator.GetActualYAxis();
            CGPoint startPoint = CGPoint.Empty;
            CGPoint endPoint = CGPoint.Empty;

            // Each level is wrapped in SaveState/RestoreState so its width and color do not carry
            // into the next stroke. The width here is the segment's own StrokeWidth, whereas the
            // indicator lines below use the indicator's StrokeWidth.
            ctx.SaveState();
            ctx.SetLineWidth(StrokeWidth);
            ctx.SetStrokeColor(stochasticIndicator.UpperLineColor.CGColor);

            if (isTransposed)
            {
                startPoint = new CGPoint(axis.ValueToPoint(stochasticIndicator.UpperLineValue), 0);
                endPoint = new CGPoint(axis.ValueToPoint(stochasticIndicator.UpperLineValue), stochasticIndicator.Chart.ActualSeriesClipRect.Bottom);
            }
            else
            {
                startPoint = new CGPoint(0, axis.ValueToPoint(stochasticIndicator.UpperLineValue));
                endPoint = new CGPoint(stochasticIndicator.Chart.ActualSeriesClipRect.Right, axis.ValueToPoint(stochasticIndicator.UpperLineValue));
            }

            ctx.MoveTo(startPoint.X, startPoint.Y);
            ctx.AddLineToPoint(endPoint.X, endPoint.Y);
            ctx.StrokePath();
            ctx.RestoreState();

            ctx.SaveState();
            ctx.SetLineWidth(StrokeWidth);
            ctx.SetStrokeColor(stochasticIndicator.LowerLineColor.CGColor);
            if (isTransposed)
            {
                startPoint = new CGPoint(axis.ValueToPoint(stochasticIndicator.LowerLineValue), 0);
                endPoint = new CGPoint(axis.ValueToPoint(stochasticIndicator.LowerLineValue), stochasticIndicator.Chart.ActualSeriesClipRect.Bottom);
            }
            else
            {
                startPoint = new CGPoint(0, axis.ValueToPoint(stochasticIndicator.LowerLineValue));
                endPoint = new CGPoint(stochasticIndicator.Chart.ActualSeriesClipRect.Right, axis.ValueToPoint(stochasticIndicator.LowerLineValue));
            }

            ctx.MoveTo(startPoint.X, startPoint.Y);
            ctx.AddLineToPoint(endPoint.X, endPoint.Y);
            ctx.StrokePath();
            ctx.RestoreState();

            var xPoints = !isTransposed
                            ? stochasticIndicator.XPoints
                            : stochasticIndicator.YPoints;
            var yPoints = !isTransposed
                            ? stochasticIndicator.YPoints
                            : stochasticIndicator.XPoints;
            DrawTechnicalIndicatorLines(ctx, stochasticIndicator.PeriodLineColor, stochasticIndicator.StrokeWidth, xPoints, yPoints);

            // The signal line is drawn the same way from XPoints1 and SignalLineValues, with the
            // same swap when transposed.
            if (!isTransposed)
            {
                xPoints = stochasticIndicator.XPoints1;
                yPoints = stochasticIndicator.SignalLineValues;
            }
            else
            {
                xPoints = stochasticIndicator.SignalLineValues;
                yPoints = stochasticIndicator.XPoints1;
            }
            DrawTechnicalIndicatorLines(ctx, stochasticIndicator.SignalLineColor, stochasticIndicator.StrokeWidth, xPoints, yPoints);
        }

        #endregion
    }
}
