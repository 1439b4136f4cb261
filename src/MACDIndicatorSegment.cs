/*
 * Draws a MACD indicator into a Core Graphics context and supplies its paths for animation. OnDraw
 * checks the periods and data, then draws the MACD and signal lines for the Line and Both types
 * and histogram bars for the Histogram and Both types. When animation is on, AddSegmentShapeLayer
 * adds a stroked layer for the MACD line to ActualAnimationLayer, and PathForSegment returns the
 * signal-line path. In each method the indicator's X and Y point lists change places when the
 * series is transposed.
 */
using System;
using CoreGraphics;
using UIKit;
using CoreAnimation;
using System.Collections.Generic;
using Foundation;

namespace BriteZo.iOS
{
    internal class MACDIndicatorSegment : TechnicalIndicatorSegment
    {
        #region Override Methods
        internal override void AddSegmentShapeLayer(CGRect frame, CGContext ctx)
        {
            base.AddSegmentShapeLayer(frame, ctx);

            // The base layer is still added first, and the extra line layer is built only when
            // animation is enabled and a target layer exists.
            if (!EnableAnimation || ActualAnimationLayer == null)
            {
                return;
            }

            // The series is cast with as and used at once, so it must be an FTMACDIndicator.
            FTMACDIndicator macdIndicator = Series as FTMACDIndicator;
            bool isTransposed = macdIndicator.IsTransposed();
            IList<double> xPoints, yPoints;
            if (!isTransposed)
            {
                xPoints = macdIndicator.XPoints;
                yPoints = macdIndicator.XPoints;
            }
            else
            {
                xPoints = macdIndicator.YPoints;
                yPoints = macdIndicator.YPoints;
            }

            // xpoint,ypoint are transposed
            IList<double> xPoints1, yPoints1;

            if (!isTransposed)
            {
                xPoints1 = macdIndicator.YPoints;
                yPoints1 = xPoints1;
            }
            else
            {
                xPoints1 = macdIndicator.XPoints;
                yPoints1 = xPoints1;
            }

            // The path is built from XPoints then YPoints when the series is not transposed, and
            // from YPoints then XPoints when it is.
            var line1Path = DrawTechnicalIndicatorLines(yPoints, xPoints1);

            var macdLineLayer = new CAShapeLayer();
            // A clear fill leaves only the stroke visible, and a missing MACD line colour falls
            // back to clear, which draws nothing.
            macdLineLayer.FillColor = UIColor.Clear.CGColor;
            macdLineLayer.Frame = ActualAnimationLayer.Bounds;
            macdLineLayer.Path = line1Path;
            macdLineLayer.StrokeColor = (macdIndicator.MACDLineColor ?? UIColor.Clear).CGColor;
            macdLineLayer.LineWidth = macdIndicator.StrokeWidth;

            ActualAnimationLayer.AddSublayer(macdLineLayer);
        }

        internal override CGPath PathForSegment()
        {

            // Without animation, or without a layer to animate, the base segment path is used.
            if (!EnableAnimation || ActualAnimationLayer == null)
            {
                return base.PathForSegment();
            }

            FTMACDIndicator macdIndicator = Series as FTMACDIndicator;
            bool isTransposed = macdIndicator.IsTransposed();

            IList<double> xPoints2, yPoints2;
            if (!isTransposed)
            {
                xPoints2 = macdIndicator.XPoints1;
                yPoints2 = xPoints2;
            }
            else
            {
                xPoints2 = macdIndicator.SignalEMA;
                yPoints2 = xPoints2;
            }

            // xpoint2,ypoint2 are transposed
            IList<double> xPoints3, yPoints3;
            if (!isTransposed)
            {
                xPoints3 = macdIndicator.SignalEMA;
                yPoints3 = xPoints3;
            }
            else
            {
                xPoints3 = macdIndicator.XPoints1;
                yPoints3 = xPoints3;
            }
            // The signal line pairs XPoints1 with SignalEMA, in the reverse order when transposed.
            var line2Path = DrawTechnicalIndicatorLines(yPoints2, xPoints3);
            return line2Path;
        }
        #endregion

        #region Internal Override
        internal override void OnDraw(Drawing drawing)
        {
            FTMACDIndicator macdIndicator = Series as FTMACDIndicator;
            // Nothing is drawn unless the long period is positive and less than the data count,
            // the short period is positive and not above the long one, the series is visible and
            // close values exist; for example, a long period of 26 with 26 points draws nothing.
            if (macdIndicator.LongPeriod >= macdIndicator.DataCount || macdIndicator.ShortPeriod > macdIndicator.LongPeriod
                || macdIndicator.ShortPeriod <= 0 || macdIndicator.LongPeriod <= 0 || !macdIndicator.Visible || macdIndicator.CloseValues.Count == 0)
            {
                return;
            }

            var ctx = (drawing as DrawingContext).Context;
            bool isTransposed = macdIndicator.IsTransposed();
            if (macdIndicator.MACDType == BriteZoMACDType.Line || macdIndicator.MACDType == BriteZoMACDType.Both)
            {
                IList<double> xPoints4, yPoints4;
                if (!isTransposed)
                {
                    xPoints4 = macdIndicator.XPoints;
                    yPoints4 = xPoints4;
                }
                else
                {
                    xPoints4 = macdIndicator.YPoints;
                    yPoints4 = xPoints4;
                }

                // xpoint4,ypoint4 are transposed
                IList<double> xPoints5, yPoints5;
                if (!isTransposed)
                {
                    xPoints5 = macdIndicator.YPoints;
                    yPoints5 = xPoints5;
                }
                else
                {
                    xPoints5 = macdIndicator.XPoints;
                    yPoints5 = xPoints5;
                }
                // The MACD line uses the same point pairing as the animated layer.
                DrawTechnicalIndicatorLines(ctx, macdIndicator.MACDLineColor, macdIndicator.StrokeWidth, yPoints4, xPoints5);

                IList<double> xPoints6, yPoints6;
                if (!isTransposed)
                {
                    xPoints6 = macdIndicator.XPoints1;
                    yPoints6 = xPoints6;
                }
                else
                {
                    xPoints6 = macdIndicator.SignalEMA;
                    yPoints6 = xPoints6;
                }

                // xpoint6,ypoint6 are transposed
                IList<double> xPoints7, yPoints7;
                if (!isTransposed)
                {
                    xPoints7 = macdIndicator.SignalEMA;
                    yPoints7 = xPoints7;
                }
                else
                {
                    xPoints7 = macdIndicator.XPoints1;
                    yPoints7 = xPoints7;
                }
                DrawTechnicalIndicatorLines(ctx, macdIndicator.SignalLineColor, macdIndicator.StrokeWidth, yPoints6, xPoints7);
            }
            // Only the Histogram and Both types go on to draw bars.
            if (macdIndicator.MACDType != BriteZoMACDType.Histogram && macdIndicator.MACDType != BriteZoMACDType.Both)
            {
                return;
            }
            DrawHistogramPoint(ctx);
        }
        #endregion

        #region Private Methods
        void DrawHistogramPoint(CGContext ctx)
        {
            FTMACDIndicator macdIndicator = Series as FTMACDIndicator;
            // The index of the first bar is the long period plus the trigger minus 2, with a
            // non-positive value counted as 1; a long period of 26 and a trigger of 9 give 33, so
            // 100 data points draw 67 bars.
            int candleCount = (macdIndicator.LongPeriod <= 0 ? 1 : macdIndicator.LongPeriod) + (macdIndicator.Trigger <= 0 ? 1 : macdIndicator.Trigger) - 2;
            int drawCount = macdIndicator.DataCount - candleCount;
            var rect = macdIndicator.Chart.ActualSeriesClipRect;
            bool isTransposed = macdIndicator.IsTransposed();
            // The clip length along the categories (its height when transposed) is shared evenly
            // among the drawn bars, and 20% of each slot is left empty on each side. For example,
            // a width of 300 and 60 bars give slots of 5 with a gap of 1 per side, so each bar is
            // 3 wide.
            var candleWidth = (double)(isTransposed ? rect.Height : rect.Width) / drawCount;
            var gap = candleWidth * 20 / 100;
            var xAxis = macdIndicator.GetActualXAxis();
            var yAxis = macdIndicator.GetActualYAxis();
            var xValues = macdIndicator.XValues as List<double>;
            // j walks HistogramPoints separately from i, so HistogramPoints[0] is drawn at data
            // point candleCount.
            int j = 0;
            for (int i = 0; i < macdIndicator.DataCount; i++)
            {
                if (i >= candleCount)
                {
                    // Saving and restoring the state keeps the histogram fill colour from reaching
                    // later drawing.
                    ctx.SaveState();
                    ctx.SetFillColor(macdIndicator.HistogramColor.CGColor);
                    float candleX, candleY, candleX1, candleY1;
                    // When transposed, categories run vertically and values horizontally, so the
                    // roles of the two coordinates swap.
                    if (isTransposed)
                    {
                        candleY = (float)xAxis.ValueToPoint(xValues[i]) + (float)gap;
                        candleX = (float)yAxis.ValueToPoint(macdIndicator.HistogramPoints[j]);
                        candleY1 = candleY + (float)((double)candleWidth - 2.0 * gap);
                        // Each bar spans from the zero line to its histogram value, so negative
                        // values extend to the other side of zero.
                        candleX1 = (float)yAxis.ValueToPoint(0);

                    }
                    else
                    {
                        candleX = (float)xAxis.ValueToPoint(xValues[i]) + (float)gap;
                        candleY = (float)yAxis.ValueToPoint(macdIndicator.HistogramPoints[j]);
                        candleX1 = candleX + (float)((double)candleWidth - 2.0 * gap);
                        candleY1 = (float)yAxis.ValueToPoint(0);
                    }
                    // The corners are swapped as needed so that the rectangle's origin is its
                    // smaller corner, whichever side of zero the value lies on.
                    if (candleX > candleX1)
                    {
                        double interval = candleX;
                        candleX = candleX1;
                        candleX1 = (float)interval;
                    }

                    if (candleY > candleY1)
                    {
                        double interval = candleY;
                        candleY = candleY1;
                        candleY1 = (float)interval;
                    }

                    var candleRect = new CGRect(candleX, candleY, Math.Abs(candleX1 - candleX), Math.Abs(candleY1 - candleY));
                    ctx.AddRect(candleRect);
                    ctx.FillRect(candleRect);
                    ctx.RestoreState();
                    j++;
                }
            }
        }
        #endregion
    }
}
