/*
 * Implements a chart renderer's primitive drawing operations on an iOS Core Graphics context:
 * candle wicks, rectangles, lines, arrows, ovals, pie wedges, polylines, filled polygons, Bézier
 * curves, doughnut segments with rounded caps and four-sided pyramid shapes. The instance methods
 * draw into the shared Context property set by a constructor, and each one brackets its work in
 * SaveState/RestoreState so colors, widths, dashes, alpha and clips don't leak into the next call.
 * Colors mostly come from a ChartSegmentPaint, where a null Stroke usually falls back to Color.
 * When the paint's segment has a Gradient, a shape is drawn by clipping to its path and letting
 * the segment paint its gradient colors into that clip instead of filling with a solid color.
 */
using CoreGraphics;
using UIKit;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;


namespace BriteZo.iOS
{
    partial class DrawingContext : Drawing
    {
        /// <summary>
        /// Target of every instance drawing call; it is shared by all methods, so each method
        /// restores the graphics state it changes.
        /// </summary>
        internal CGContext Context { get; set; }

        internal BriteZoSegment Segment { get; set; }


        UIFont font;

        /// <summary>
        /// Wraps a context supplied by the caller, such as one from a bitmap or view drawing pass.
        /// </summary>
        internal DrawingContext(CGContext context)
        {
            Context = context;
        }

        /// <summary>
        /// Captures whatever UIKit context is current at construction time, so this must be created
        /// inside an active drawing pass; UIGraphics.GetCurrentContext returns null when none is
        /// active.
        /// </summary>
        internal DrawingContext()
        {
            Context = UIGraphics.GetCurrentContext();
        }

        /// <summary>
        /// Draws a single straight segment, used for a candle's wick; nothing is drawn when
        /// StrokeWidth is zero or negative.
        /// </summary>
        internal override void DrawCandleStroke(float startX, float startY, float stopX, float stopY, ChartSegmentPaint paint)
        {
            if (paint.StrokeWidth <= 0)
            {
                return;
            }
            // A null Stroke falls back to the paint's fill Color, so a wick still shows in the
            // body's color.
            var strokeColor = paint.Stroke == null ? paint.Color : paint.Stroke;
            Context.SaveState();
            Context.SetStrokeColor(strokeColor.CGColor);
            Context.SetLineWidth((nfloat)paint.StrokeWidth);
            Context.MoveTo(startX, startY);
            Context.AddLineToPoint(stopX, stopY);
            Context.StrokePath();
            Context.RestoreState();
        }

        /// <summary>
        /// Converts edge coordinates to origin plus size: left 10, top 5, right 30, bottom 25 gives
        /// a 20 by 20 rectangle at (10, 5).
        /// </summary>
        internal override void DrawRect(float left, float top, float right, float bottom, bool isFill, ChartSegmentPaint chartSegmentPaint)
        {
            // With isFill false the fill is clear, so only the border, if any, is visible.
            var fillColor = isFill ? chartSegmentPaint.Color : UIColor.Clear;
            Context.SaveState();
            Context.SetFillColor(fillColor.CGColor);
            var rect = new RectangleF(left, top, right - left, bottom - top);
            Context.AddRect((CGRect)rect);
            // Fill and stroke are done in one DrawPath call because the path is consumed after
            // drawing; a zero width skips the stroke entirely.
            if (chartSegmentPaint.StrokeWidth > 0)
            {
                Context.SetStrokeColor((chartSegmentPaint.Stroke == null ? chartSegmentPaint.Color : chartSegmentPaint.Stroke).CGColor);
                Context.SetLineWidth((nfloat)chartSegmentPaint.StrokeWidth);
                Context.DrawPath(CGPathDrawingMode.FillStroke);
            }
            else
                Context.DrawPath(CGPathDrawingMode.Fill);
            Context.RestoreState();
        }

        /// <summary>
        /// Dash settings are not taken from the style here; null dashes give a solid line.
        /// </summary>
        internal override void DrawLine(float startX, float startY, float stopX, float stopY, FTLineStyle style)
        {
            DrawLine(Context, startX, startY, stopX, stopY, style.StrokeColor, style.StrokeWidth, null);
        }

        internal override void DrawLine(float startX, float startY, float stopX, float stopY, UIColor strokeColor, float strokeWidth)
        {
            DrawLine(Context, startX, startY, stopX, stopY, strokeColor, strokeWidth, null);
        }

        /// <summary>
        /// Keeps nfloat coordinates and allows a dash pattern, forwarding to the static overload
        /// with this instance's Context.
        /// </summary>
        internal void DrawLine(nfloat startX, nfloat startY, nfloat stopX, nfloat stopY, UIColor strokeColor, float strokeWidth, nfloat[] dashes)
        {
            DrawLine(Context, startX, startY, stopX, stopY, strokeColor, strokeWidth, dashes);
        }

        /// <summary>
        /// Strokes the shaft first, then fills a triangular head from the given points in a
        /// separate state save so the dash pattern never affects the head.
        /// </summary>
        internal void DrawArrowLine(float startX, float startY, float stopX, float stopY, IList<PointF> points, UIColor strokeColor, float strokeWidth, nfloat[] strokeDashArray)
        {
            Context.SaveState();
            Context.SetStrokeColor(strokeColor.CGColor);
            Context.SetLineWidth((nfloat)strokeWidth);
            Context.MoveTo((nfloat)startX, (nfloat)startY);
            Context.AddLineToPoint((nfloat)stopX, (nfloat)stopY);
            // The dash is set after the path is built but before stroking, which is when Core
            // Graphics applies it.
            Context.SetLineDash(0, strokeDashArray);
            Context.StrokePath();
            Context.RestoreState();


            // The head is drawn only for exactly three points; any other count leaves just the
            // shaft.
            if (points.Count() != 3)
                return;

            Context.SaveState();
            Context.SetFillColor(strokeColor.CGColor);
            Context.MoveTo((nfloat)points[0].X, (nfloat)points[0].Y);
            Context.AddLineToPoint((nfloat)points[1].X, (nfloat)points[1].Y);
            Context.AddLineToPoint((nfloat)points[2].X, (nfloat)points[2].Y);
            // Returning to the first point explicitly closes the triangle before filling.
            Context.AddLineToPoint((nfloat)points[0].X, (nfloat)points[0].Y);
            Context.FillPath();
            Context.RestoreState();
        }

        /// <summary>
        /// Shared line routine for any context; round joins and caps make line ends look smooth,
        /// and a null or empty dash array leaves the line solid.
        /// </summary>
        internal static void DrawLine(CGContext ctx, nfloat startX, nfloat startY, nfloat stopX, nfloat stopY, UIColor strokeColor, float strokeWidth, nfloat[] dashes)
        {
            ctx.SaveState();
            ctx.SetStrokeColor(strokeColor.CGColor);
            ctx.SetLineWidth((nfloat)strokeWidth);
            ctx.SetLineJoin(CGLineJoin.Round);
            ctx.SetLineCap(CGLineCap.Round);
            if (dashes != null && dashes.Length > 0)
                ctx.SetLineDash(0, dashes, dashes.Length);
            ctx.MoveTo(startX, startY);
            ctx.AddLineToPoint(stopX, stopY);
            ctx.StrokePath();
            ctx.RestoreState();
        }

        /// <summary>
        /// Only ErrorBarLineStyle carries a cap style and dashes; any other style returns without
        /// drawing.
        /// </summary>
        internal override void DrawLineWithCap(float startX, float startY, float stopX, float stopY, FTLineStyle lineStyle)
        {
            if (!(lineStyle is ErrorBarLineStyle lineStyle1))
                return;
            Context.SaveState();
            Context.SetLineCap(lineStyle1.LineCap);
            Context.SetStrokeColor(lineStyle1.StrokeColor.CGColor);
            Context.SetLineWidth((nfloat)lineStyle1.StrokeWidth);
            // The style's dash values are converted to nfloat by ChartUtils before being applied.
            var strokeDashArray = ChartUtils.NSArrayTonfloat(lineStyle1.Dashes);
            if (strokeDashArray != null && strokeDashArray.Length > 0)
                Context.SetLineDash(0, strokeDashArray, strokeDashArray.Length);
            Context.MoveTo((nfloat)startX, (nfloat)startY);
            Context.AddLineToPoint((nfloat)stopX, (nfloat)stopY);
            Context.StrokePath();
            Context.RestoreState();
        }

        /// <summary>
        /// Fills an ellipse inscribed in rectF, either with a gradient or with the paint color, and
        /// strokes its border when Stroke is set.
        /// </summary>
        internal override void DrawOval(RectangleF rectF, ChartSegmentPaint paint)
        {

            Context.SaveState();
            Context.AddEllipseInRect(ChartUtils.ConvertCGRect(rectF));
            Context.SetShouldAntialias(paint.EnableAntiAliasing);
            var segment = paint.Segment;
            // Gradient path: alpha is set and the ellipse becomes the clip, so the segment's
            // gradient paints only inside it.
            if (segment.Gradient != null)
            {
                Context.SetAlpha((nfloat)segment.Alpha);
                Context.Clip();
                segment.ApplyGradientColors(Context);
                // Restoring here drops the clip and alpha before the border is drawn, so the
                // border is neither clipped nor faded; the SaveState below opens a fresh state
                // that is restored again at its end.
                Context.RestoreState();
                if (paint.Stroke == null)
                    return;
                Context.SaveState();
                Context.SetFillColor(UIColor.Clear.CGColor);
                Context.SetStrokeColor(paint.Stroke.CGColor);
                Context.SetLineWidth((nfloat)paint.StrokeWidth);
                // Clip consumed the first ellipse path, so it is added again for the border
                // stroke.
                Context.AddEllipseInRect(ChartUtils.ConvertCGRect(rectF));
                Context.DrawPath(CGPathDrawingMode.FillStroke);
                Context.RestoreState();
            }
            else
            {
                // Solid path: fill and optional stroke share the one ellipse path and finish with
                // the single RestoreState below.
                Context.SetFillColor(paint.Color.CGColor);
                if (paint.Stroke != null)
                {
                    Context.SetStrokeColor(paint.Stroke.CGColor);
                    Context.SetLineWidth((nfloat)paint.StrokeWidth);
                    Context.DrawPath(CGPathDrawingMode.FillStroke);
                }
                else
                    Context.DrawPath(CGPathDrawingMode.Fill);
                Context.RestoreState();
            }
        }

        /// <summary>
        /// Draws a pie wedge; endAngle is a sweep added to startAngle, so start 30 and endAngle 60
        /// spans 30 to 90 degrees around the center of bounds.
        /// </summary>
        internal override void DrawArc(RectangleF bounds, float startAngle, float endAngle, ChartSegmentPaint paint, bool useCenter)
        {
            Context.SaveState();
            // Starting at the center makes the arc close back to it, giving a wedge rather than a
            // bare arc.
            Context.MoveTo((nfloat)(bounds.Left + bounds.Width / 2), (nfloat)(bounds.Top + bounds.Height / 2));
            Context.AddArc((nfloat)(bounds.Left + bounds.Width / 2), (nfloat)(bounds.Top + bounds.Height / 2), (nfloat)(bounds.Width / 2), (nfloat)ChartMath.DegreeToRadian(startAngle), (nfloat)ChartMath.DegreeToRadian(endAngle + startAngle), false);

            var segment = paint.Segment;
            if (segment.Gradient != null)
            {
                Context.SetAlpha((nfloat)segment.Alpha);
                Context.Clip();
                // The clip set here stays active until the final RestoreState, so the border drawn
                // after it is limited to the wedge area.
                segment.ApplyGradientColors(Context);
            }
            else
            {
                Context.SetFillColor(paint.Color.CGColor);
                Context.FillPath();
                Context.DrawPath(CGPathDrawingMode.FillStroke);
            }
            // A border is drawn only for a non-null, non-clear Stroke with positive width.
            if (paint.Stroke != null && paint.StrokeWidth > 0 && !object.Equals(paint.Stroke, UIColor.Clear))
            {
                Context.SetStrokeColor(paint.Stroke.CGColor);
                Context.SetLineWidth((nfloat)paint.StrokeWidth);
                Context.SetLineJoin(CGLineJoin.Round);
                // The earlier path was consumed by filling or clipping, so the arc and the line
                // back to the center are rebuilt for the stroke.
                Context.AddArc((nfloat)(bounds.Left + bounds.Width / 2), (nfloat)(bounds.Top + bounds.Height / 2), (nfloat)(bounds.Width / 2), (nfloat)ChartMath.DegreeToRadian(startAngle), (nfloat)ChartMath.DegreeToRadian(endAngle + startAngle), false);
                Context.AddLineToPoint((nfloat)(bounds.Left + bounds.Width / 2), (nfloat)(bounds.Top + bounds.Height / 2));
                Context.ClosePath();
                Context.StrokePath();
            }
            Context.RestoreState();
        }

        /// <summary>
        /// Draws a polyline through paired x and y lists; a null strokeColor returns before any
        /// state is saved, so nothing needs restoring.
        /// </summary>
        internal override void DrawLines(IList<float> xValues, IList<float> yValues, UIColor strokeColor, float strokeWidth, nfloat[] strokeDashArray, BriteZoConnectorLineType connectorLineType)
        {
            if (strokeColor == null)
                return;
            Context.SaveState();

            Context.SetStrokeColor(strokeColor.CGColor);
            Context.SetLineWidth(strokeWidth);
            Context.SetLineJoin(CGLineJoin.Round);
            Context.SetLineCap(CGLineCap.Round);
            // Line and StraightLine connect every point with straight segments, which needs at
            // least one point since index 0 is read.
            if (connectorLineType == BriteZoConnectorLineType.Line || connectorLineType == BriteZoConnectorLineType.StraightLine)
            {
                Context.MoveTo(xValues[0], yValues[0]);
                // xValues.Count sets the number of points, so yValues must be at least as long.
                var points = new CGPoint[xValues.Count];
                for (int i = 0; i < xValues.Count; i++)
                {
                    points[i].X = xValues[i];
                    points[i].Y = yValues[i];
                }
                Context.AddLines(points);
                if (strokeDashArray != null && strokeDashArray.Length > 0)
                    Context.SetLineDash(0, strokeDashArray, strokeDashArray.Length);
                Context.StrokePath();
                Context.RestoreState();
            }
            else
            {
                // Any other connector type draws one quadratic curve from the first point to the
                // last with the second point as control, so at least two points are needed and
                // middle points past the second are not used.
                Context.MoveTo(xValues[0], yValues[0]);
                Context.AddQuadCurveToPoint(xValues[1], yValues[1], xValues[xValues.Count - 1], yValues[yValues.Count - 1]);
                Context.StrokePath();
                Context.RestoreState();
            }
        }

        /// <summary>
        /// Strokes a polyline from ready-made points, with the paint's width and the given
        /// antialias and dash settings.
        /// </summary>
        internal void DrawLines(CGPoint[] strokePoints, ChartSegmentPaint paint, nfloat[] dashes, bool isAntialias)
        {
            Context.SaveState();
            Context.SetLineWidth((nfloat)paint.StrokeWidth);
            Context.SetShouldAntialias(isAntialias);
            Context.SetLineJoin(CGLineJoin.Round);
            Context.SetLineCap(CGLineCap.Round);
            Context.AddLines(strokePoints);

            if (dashes != null && dashes.Length > 0)
                Context.SetLineDash(0, dashes);


            var segment = paint.Segment;
            // For a gradient the stroke outline is turned into a fill region and clipped, so the
            // gradient paints only where the line would be.
            if (segment.Gradient != null)
            {
                Context.SetAlpha((nfloat)segment.Alpha);
                Context.ReplacePathWithStrokedPath();
                Context.Clip();
                segment.ApplyGradientColors(Context);
            }
            else
                Context.SetStrokeColor(paint.Color.CGColor);
            // On the solid branch this strokes the polyline in the paint color.
            Context.StrokePath();
            Context.RestoreState();

        }


        /// <summary>
        /// Builds a polygon from paired x and y lists and fills and strokes it in one DrawPath
        /// call.
        /// </summary>
        internal override void DrawPath(IList<float> xValues, IList<float> yValues, UIColor fillColor, UIColor strokeColor, float strokeWidth, nfloat[] strokeDashArray)
        {
            // Copies the dash values into a new array before use, so strokeDashArray must not be
            // null.
            nfloat[] strokeDashes = new nfloat[strokeDashArray.Length];
            for (int i = 0; i < strokeDashArray.Length; i++)
            {
                strokeDashes[i] = (nfloat)strokeDashArray[i];
            }
            Context.SaveState();

            Context.SetStrokeColor(strokeColor.CGColor);
            Context.SetLineWidth((nfloat)strokeWidth);
            Context.SetFillColor(fillColor.CGColor);
            Context.SetLineJoin(CGLineJoin.Round);
            Context.SetLineCap(CGLineCap.Round);
            Context.MoveTo((nfloat)xValues[0], (nfloat)yValues[0]);
            var points = new CGPoint[xValues.Count];
            for (int i = 0; i < xValues.Count; i++)
            {
                points[i].X = xValues[i];
                points[i].Y = yValues[i];
            }
            Context.AddLines(points);
            if (strokeDashes != null && strokeDashes.Length > 0)
                Context.SetLineDash(0, strokeDashes, strokeDashes.Length);
            // FillStroke fills the interior with fillColor and outlines it with strokeColor using
            // the same path.
            Context.DrawPath(CGPathDrawingMode.FillStroke);
            Context.RestoreState();
        }

        /// <summary>
        /// Despite the name, this adds a cubic Bézier: values holds start (0,1), end (2,3) and two
        /// control points (4,5) and (6,7), so at least eight values are needed.
        /// </summary>
        internal override void DrawQuad(float[] values, ChartSegmentPaint chartSegmentPaint, nfloat[] dashArray)
        {
            var startPoint = new CGPoint(values[0], values[1]);
            var cp1 = new CGPoint(values[4], values[5]);
            var cp2 = new CGPoint(values[6], values[7]);
            var endPoint = new CGPoint(values[2], values[3]);
            Context.SaveState();

            Context.SetLineWidth((nfloat)chartSegmentPaint.StrokeWidth);
            Context.SetShouldAntialias(chartSegmentPaint.EnableAntiAliasing);
            Context.SetLineJoin(CGLineJoin.Round);
            Context.SetLineCap(CGLineCap.Round);
            Context.MoveTo(startPoint.X, startPoint.Y);
            Context.AddCurveToPoint(cp1.X, cp1.Y, cp2.X, cp2.Y, endPoint.X, endPoint.Y);
            if (dashArray != null && dashArray.Length > 0)
                Context.SetLineDash(0, dashArray, dashArray.Length);
            var segment = chartSegmentPaint.Segment;
            // The gradient case turns the curve's stroke outline into the clip, so the gradient
            // follows the line's shape and width.
            if (segment.Gradient != null)
            {
                Context.SetAlpha((nfloat)segment.Alpha);
                Context.ReplacePathWithStrokedPath();
                Context.Clip();
                segment.ApplyGradientColors(Context);
            }
            else
                Context.SetStrokeColor(chartSegmentPaint.Color.CGColor);
            Context.StrokePath();
            Context.RestoreState();
        }

        /// <summary>
        /// Draws a doughnut slice as a ring segment: an outer arc from start to start plus sweep,
        /// then an inner arc back the other way, closed into one shape.
        /// </summary>
        internal override void DrawDoughnutPath(RectangleF actualBounds, RectangleF currentBounds, ChartSegmentPaint paint, float startAngle, float endAngle, float x, float y)
        {
            Context.SaveState();
            // A NaN angle skips all drawing but still saves and restores state, so the stack stays
            // balanced.
            if (!double.IsNaN(startAngle) && !double.IsNaN(endAngle))
            {
                Context.MoveTo(x, y);
                // The circle center is (2 * X + Width) / 2, which is X + Width / 2: X 10 and Width
                // 100 give 60.
                var xPosition = (float)(((2 * actualBounds.X) + actualBounds.Width) / 2);
                var yPosition = (float)(((2 * actualBounds.Y) + actualBounds.Width) / 2);
                var currentXPosition = (float)(((2 * currentBounds.Left) + currentBounds.Width) / 2);
                var currentYPosition = (float)(((2 * currentBounds.Top) + currentBounds.Width) / 2);
                var outerStartAngle = ChartMath.DegreeToRadian(startAngle);
                Context.AddArc(xPosition, yPosition, actualBounds.Width / 2, (nfloat)ChartMath.DegreeToRadian(startAngle), (nfloat)ChartMath.DegreeToRadian(endAngle + startAngle), false);
                // Running the inner arc in the opposite direction joins it to the end of the outer
                // arc, so ClosePath produces a closed ring segment.
                Context.AddArc(currentXPosition, currentYPosition, currentBounds.Width / 2, (nfloat)ChartMath.DegreeToRadian(endAngle + startAngle), (nfloat)ChartMath.DegreeToRadian(startAngle), true);
                Context.ClosePath();
                var segment = paint.Segment;
                if (segment.Gradient != null)
                {
                    Context.SetAlpha((nfloat)segment.Alpha);
                    Context.Clip();
                    segment.ApplyGradientColors(Context);
                }
                else
                {
                    Context.SetFillColor(paint.Color.CGColor);
                    Context.FillPath();
                    Context.DrawPath(CGPathDrawingMode.FillStroke);
                    Context.SetFillColor(paint.Color.CGColor);
                }

                // Clipping or filling consumed the ring path, so it is rebuilt below before the
                // border stroke.
                if (paint.Stroke != null && paint.StrokeWidth > 0 && !object.Equals(paint.Stroke, UIColor.Clear))
                {
                    Context.SetStrokeColor(paint.Stroke.CGColor);
                    Context.SetLineWidth((nfloat)paint.StrokeWidth);
                    Context.AddArc(xPosition, yPosition, actualBounds.Width / 2, (nfloat)ChartMath.DegreeToRadian(startAngle), (nfloat)ChartMath.DegreeToRadian(endAngle + startAngle), false);
                    Context.AddArc(currentXPosition, currentYPosition, currentBounds.Width / 2, (nfloat)ChartMath.DegreeToRadian(endAngle + startAngle), (nfloat)ChartMath.DegreeToRadian(startAngle), true);
                    Context.ClosePath();
                    Context.StrokePath();
                }
            }
            Context.RestoreState();
        }

        /// <summary>
        /// Draws a doughnut segment whose ends may be rounded caps, or a plain track segment when
        /// unfilledColor is given; endAngle is a sweep added to startAngle.
        /// </summary>
        internal override void DrawDoughnutWithCap(PointF actualCenter, float innerRadius, float outerRadius, UIColor unfilledColor, DoughnutCapStyle capStyle, float startAngle, float endAngle, ChartSegmentPaint paint)
        {
            Context.SaveState();

            var angle = startAngle + endAngle;
            // A negative sweep is replaced by a tiny positive one: start 90 and sweep -30 give
            // angle 60, which is below 90, so the end becomes 90.01.
            var originalEndAngle = angle < startAngle ? startAngle + 0.01f : angle;
            var doughnutSeries = paint.Segment as FTDoughnutSegment;

            // A non-empty unfilledColor fills the track segment; otherwise the paint color is
            // used.
            var fillColor = ChartColor.IsEmpty(unfilledColor) ? paint.Color : unfilledColor;

            // Nothing is drawn unless the paint's segment is an FTDoughnutSegment and both angles
            // are numbers.
            if ((!(doughnutSeries is null) && !double.IsNaN(startAngle)) && !double.IsNaN(originalEndAngle))
            {
                var startAngle1 = startAngle <= originalEndAngle;
                // A segment with no angular extent is skipped; the early RestoreState keeps the
                // state stack balanced.
                if (startAngle == originalEndAngle)
                {
                    Context.RestoreState();
                    return;
                }
                // Caps are circles centered on the middle of the ring with radius equal to half
                // its thickness: inner 40 and outer 60 give capRadius 50 and capBorderRadius 10.
                var capRadius = (float)(((outerRadius + innerRadius) / 2));
                var capBorderRadius = (float)(((outerRadius - innerRadius) / 2));


                // Rounded caps are added only for filled segments, never for the unfilled track.
                if (ChartColor.IsEmpty(unfilledColor))
                {
                    if (capStyle == DoughnutCapStyle.StartCurve || capStyle == DoughnutCapStyle.BothCurve)
                    {
                        var points = ChartUtils.CalculateArcPoints(capRadius, startAngle, actualCenter.X,
                            actualCenter.Y);
                        // Cap arc angles come from the segment's StartCurveAngle values and are
                        // passed as they are, with no degree conversion.
                        Context.AddArc(points.X, points.Y, capBorderRadius, (nfloat)doughnutSeries.StartCurveAngleLeft,
                            (nfloat)doughnutSeries.StartCurveAngleRight, !startAngle1);
                    }
                }


                // The path runs start cap, outer arc, end cap, then inner arc backwards, so the
                // caps join the ring edges into one closed outline.
                Context.AddArc(actualCenter.X, actualCenter.Y, outerRadius, (nfloat)ChartMath.DegreeToRadian(startAngle), (nfloat)ChartMath.DegreeToRadian(originalEndAngle), !startAngle1);

                if (ChartColor.IsEmpty(unfilledColor))
                {
                    if (capStyle == DoughnutCapStyle.EndCurve || capStyle == DoughnutCapStyle.BothCurve)
                    {
                        var points = ChartUtils.CalculateArcPoints(capRadius, originalEndAngle, actualCenter.X,
                            actualCenter.Y);
                        Context.AddArc(points.X, points.Y, capBorderRadius, (nfloat)doughnutSeries.EndCurveAngleRight,
                            (nfloat)doughnutSeries.EndCurveAngleLeft, !startAngle1);
                    }
                }

                Context.AddArc(actualCenter.X, actualCenter.Y, innerRadius, (nfloat)ChartMath.DegreeToRadian(originalEndAngle), (nfloat)ChartMath.DegreeToRadian(startAngle), startAngle1);
                Context.ClosePath();
                if (doughnutSeries.Gradient != null)
                {
                    Context.SetAlpha((nfloat)doughnutSeries.Alpha);
                    Context.Clip();
                    doughnutSeries.ApplyGradientColors(Context);
                }
                else
                {
                    Context.SetFillColor(fillColor.CGColor);
                    Context.FillPath();
                    Context.DrawPath(CGPathDrawingMode.FillStroke);
                    Context.SetFillColor(fillColor.CGColor);
                }

                // Border settings default to the paint, but a track segment uses the segment's
                // TrackBorderColor and TrackBorderWidth instead.
                var strokeColor = paint.Stroke;
                nfloat strokeWidth = (nfloat)paint.StrokeWidth;
                if (!ChartColor.IsEmpty(unfilledColor))
                {
                    strokeColor = doughnutSeries.TrackBorderColor;
                    strokeWidth = (nfloat)doughnutSeries.TrackBorderWidth;
                }
                // The same outline, caps included, is rebuilt for stroking because the fill or
                // clip above consumed it.
                if (strokeColor != null && strokeWidth > 0
                && !object.Equals(strokeColor, UIColor.Clear))
                {
                    Context.SetStrokeColor(strokeColor.CGColor);
                    Context.SetLineWidth(strokeWidth);
                    if (ChartColor.IsEmpty(unfilledColor))
                    {
                        if (capStyle == DoughnutCapStyle.StartCurve || capStyle == DoughnutCapStyle.BothCurve)
                        {
                            var points = ChartUtils.CalculateArcPoints(capRadius, startAngle, actualCenter.X,
                                actualCenter.Y);
                            Context.AddArc(points.X, points.Y, capBorderRadius, (nfloat)doughnutSeries.StartCurveAngleLeft,
                                (nfloat)doughnutSeries.StartCurveAngleRight, !startAngle1);
                        }
                    }


                    Context.AddArc(actualCenter.X, actualCenter.Y, outerRadius, (nfloat)ChartMath.DegreeToRadian(startAngle), (nfloat)ChartMath.DegreeToRadian(originalEndAngle), !startAngle1);

                    if (ChartColor.IsEmpty(unfilledColor))
                    {
                        if (capStyle == DoughnutCapStyle.EndCurve || capStyle == DoughnutCapStyle.BothCurve)
                        {
                            var points = ChartUtils.CalculateArcPoints(capRadius, originalEndAngle, actualCenter.X,
                                actualCenter.Y);
                            Context.AddArc(points.X, points.Y, capBorderRadius, (nfloat)doughnutSeries.EndCurveAngleRight,
                                (nfloat)doughnutSeries.EndCurveAngleLeft, !startAngle1);
                        }
                    }
                    Context.AddArc(actualCenter.X, actualCenter.Y, innerRadius, (nfloat)ChartMath.DegreeToRadian(originalEndAngle), (nfloat)ChartMath.DegreeToRadian(startAngle), startAngle1);
                    Context.ClosePath();
                    Context.StrokePath();
                }
            }
            Context.RestoreState();
        }


        /// <summary>
        /// Draws a four-sided shape from eight values taken as four x,y pairs in order, with an
        /// optional border.
        /// </summary>
        internal override void DrawPyramidPath(ChartSegmentPaint chartSegmentPaint, float[] values)
        {
            Context.SaveState();
            Context.MoveTo(values[0], values[1]);
            Context.AddLineToPoint(values[2], values[3]);
            Context.AddLineToPoint(values[4], values[5]);
            Context.AddLineToPoint(values[6], values[7]);
            var segment = chartSegmentPaint.Segment;

            // The gradient branch clips to the path without an explicit ClosePath; clipping treats
            // the shape as closed.
            if (segment.Gradient != null)
            {
                Context.SetAlpha((nfloat)segment.Alpha);
                Context.Clip();
                segment.ApplyGradientColors(Context);
            }
            else
            {
                Context.ClosePath();
                Context.SetFillColor(chartSegmentPaint.Color.CGColor);
                Context.FillPath();
            }

            // The outline is rebuilt for the border because the fill or clip consumed the path; in
            // the gradient case the clip is still active, so the border is limited to the shape.
            if (chartSegmentPaint.Stroke != null && chartSegmentPaint.StrokeWidth > 0 && !object.Equals(chartSegmentPaint.Stroke, UIColor.Clear))
            {
                Context.MoveTo(values[0], values[1]);
                Context.AddLineToPoint(values[2], values[3]);
                Context.AddLineToPoint(values[4], values[5]);
                Context.AddLineToPoint(values[6], values[7]);
                Context.ClosePath();
                Context.SetStrokeColor(chartSegmentPaint.Stroke.CGColor);
                Context.SetLineWidth((nfloat)chartSegmentPaint.StrokeWidth);
                Context.StrokePath();
            }
            Context.RestoreState();
        }
    }
}
