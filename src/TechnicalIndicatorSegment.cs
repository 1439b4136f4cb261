/*
 * Shared drawing for technical indicators: maps the indicator's value lists through its axes into
 * one polyline. OnDraw strokes that polyline straight into a CGContext, while PathForSegment
 * returns it as a CGPath for the animation layer that AddSegmentShapeLayer styles. Both
 * DrawTechnicalIndicatorLines overloads swap axes when the series is transposed, and callers swap
 * the point lists to match.
 */
using CoreAnimation;
using CoreGraphics;
using System;
using System.Collections.Generic;
using UIKit;

namespace BriteZo.iOS
{
    internal class TechnicalIndicatorSegment : BriteZoSegment
    {
        #region Overrides

        /// <summary>
        /// Draws XPoints against YPoints in SignalLineColor; nothing is drawn when the series is
        /// hidden or XPoints is null.
        /// </summary>
        internal override void OnDraw(Drawing drawing)
        {
            if (!Series.Visible) return;

            FTTechnicalIndicator technicalIndicator = this.Series as FTTechnicalIndicator;

            if (technicalIndicator.XPoints == null) return;

            bool isTransposed = technicalIndicator.IsTransposed();
            CGContext ctx = (drawing as DrawingContext).Context;
            UIColor stroke = technicalIndicator.SignalLineColor;
            float strokeWidth = technicalIndicator.StrokeWidth;

            var xPoints = !isTransposed
                            ? technicalIndicator.XPoints
                            : technicalIndicator.YPoints;
            var yPoints = !isTransposed
                            ? technicalIndicator.YPoints
                            : technicalIndicator.XPoints;
            DrawTechnicalIndicatorLines(ctx, stroke, strokeWidth, xPoints, yPoints);
        }

        /// <summary>
        /// Styles only the animation layer itself. The clear fill matters because CAShapeLayer
        /// fills with opaque black by default, which would fill the area enclosed by the open
        /// polyline.
        /// </summary>
        internal override void AddSegmentShapeLayer(CGRect frame, CGContext ctx)
        {
            base.AddSegmentShapeLayer(frame, ctx);

            if (!EnableAnimation || this.ActualAnimationLayer == null)
                return;

            FTTechnicalIndicator technicalIndicator = this.Series as FTTechnicalIndicator;
            this.ActualAnimationLayer.StrokeColor = technicalIndicator.SignalLineColor.CGColor;
            this.ActualAnimationLayer.LineWidth = (nfloat)technicalIndicator.StrokeWidth;
            this.ActualAnimationLayer.FillColor = UIColor.Clear.CGColor;


        }

        /// <summary>
        /// Without animation or a layer this defers to the base path; otherwise it returns the same
        /// XPoints/YPoints polyline that OnDraw strokes.
        /// </summary>
        internal override CGPath PathForSegment()
        {
            if (!EnableAnimation || this.ActualAnimationLayer == null)
                return base.PathForSegment();

            FTTechnicalIndicator technicalIndicator = this.Series as FTTechnicalIndicator;

            bool isTransposed = technicalIndicator.IsTransposed();
            var xPoints = !isTransposed
                            ? technicalIndicator.XPoints
                            : technicalIndicator.YPoints;
            var yPoints = !isTransposed
                            ? technicalIndicator.YPoints
                            : technicalIndicator.XPoints;
            return DrawTechnicalIndicatorLines(xPoints, yPoints);
        }
        #endregion

        #region Methods

        /// <summary>
        /// The first point starts the path with MoveTo and every later point adds a line segment,
        /// giving one connected polyline. yPoints is indexed with the same i, so it needs at least
        /// xPoints.Count items, and an empty xPoints strokes an empty path that draws nothing. For
        /// example, when transposed, point i goes to (GetActualYAxis().ValueToPoint(xPoints[i]),
        /// GetActualXAxis().ValueToPoint(yPoints[i])).
        /// </summary>
        internal void DrawTechnicalIndicatorLines(CGContext ctx, UIColor stroke, float strokeWidth, IList<double> xPoints, IList<double> yPoints)
        {
            FTTechnicalIndicator indicator = this.Series as FTTechnicalIndicator;
            bool isLinePath = false;
            FTAxis xAxis = indicator.IsTransposed() ? indicator.GetActualYAxis() : indicator.GetActualXAxis();
            FTAxis yAxis = indicator.IsTransposed() ? indicator.GetActualXAxis() : indicator.GetActualYAxis();

            // SaveState/RestoreState keep this width and color from leaking into later drawing on
            // the same context.
            ctx.SaveState();
            ctx.SetLineWidth(strokeWidth);
            ctx.SetStrokeColor(stroke.CGColor);
            for (int i = 0; i < xPoints.Count; i++)
            {
                if (isLinePath)
                    ctx.AddLineToPoint((nfloat)xAxis.ValueToPoint(xPoints[i]), (nfloat)yAxis.ValueToPoint(yPoints[i]));
                else
                {
                    ctx.MoveTo((nfloat)xAxis.ValueToPoint(xPoints[i]), (nfloat)yAxis.ValueToPoint(yPoints[i]));
                    isLinePath = true;
                }
            }
            ctx.StrokePath();
            ctx.RestoreState();
        }

        /// <summary>
        /// Walks the points the same way as the context overload but builds and returns an
        /// unstroked CGPath; stroke color and width come from whichever layer the path is given to.
        /// </summary>
        internal CGPath DrawTechnicalIndicatorLines(IList<double> xPoints, IList<double> yPoints)
        {
            FTTechnicalIndicator indicator = this.Series as FTTechnicalIndicator;
            bool isLinePath = false;
            FTAxis xAxis = indicator.IsTransposed() ? indicator.GetActualYAxis() : indicator.GetActualXAxis();
            FTAxis yAxis = indicator.IsTransposed() ? indicator.GetActualXAxis() : indicator.GetActualYAxis();
            CGPath path = new CGPath();
            for (var i = 0; i < xPoints.Count; i++)
            {
                if (isLinePath)
                    path.AddLineToPoint(new CGPoint(xAxis.ValueToPoint(xPoints[i]), yAxis.ValueToPoint(yPoints[i])));
                else
                {
                    path.MoveToPoint(new CGPoint(xAxis.ValueToPoint(xPoints[i]), yAxis.ValueToPoint(yPoints[i])));
                    isLinePath = true;
                }
            }
            return path;
        }

        #endregion

    }
}
