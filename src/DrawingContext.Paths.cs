/*
 * Builds and paints CoreGraphics paths on the shared Context for chart segments: a cross-shaped
 * marker, polylines from flat lists of x,y pairs, circles, and spline areas and lines made of
 * cubic curves, plus small trendline glyphs. A segment whose Gradient is set is painted by
 * clipping to the path, letting the segment draw its gradient inside the clip, then restoring
 * state to drop the clip before any stroke pass, which has to rebuild the path because clipping
 * consumes it. Otherwise the path is filled with a solid color and stroked in the same or a
 * following pass. Most methods pair SaveState with RestoreState, and Save, Restore and Translate
 * expose that state stack and the transform to callers.
 */
using CoreGraphics;
using System;
using System.Collections.Generic;
using System.Linq;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Represents the Drawing related methods.
    /// </summary>
    internal partial class DrawingContext : Drawing
    {
        /// <summary>
        /// DrawMedian
        /// </summary>
        internal override void DrawMedian(float x, float y, float width, float height, UIColor strokeColor, float strokeWidth, ChartSegmentPaint chartSegmentPaint)
        {
            // Opens a state that one of two branches closes: the gradient branch restores it right
            // after painting, the plain branch at the end.
            this.Context.SaveState();
            this.Context.SetShouldAntialias(chartSegmentPaint.EnableAntiAliasing);
            CGRect boxSize = new CGRect(x, y, width, height);
            // Traces a twelve-point X whose arms are one fifteenth of the box width and height
            // thick. For a 30 by 30 box at the origin the offset is 2, so the points run (28,0),
            // (30,2), (17,15), (30,28), (28,30), (15,17), (2,30), (0,28), (13,15), (0,2), (2,0),
            // (15,13) and back to (28,0).
            this.Context.MoveTo(boxSize.GetMaxX() - boxSize.Width / 15, boxSize.GetMinY());
            this.Context.AddLineToPoint(boxSize.GetMaxX(), boxSize.GetMinY() + boxSize.Height / 15);
            this.Context.AddLineToPoint(boxSize.GetMidX() + boxSize.Width / 15, boxSize.GetMidY());
            this.Context.AddLineToPoint(boxSize.GetMaxX(), boxSize.GetMaxY() - boxSize.Height / 15);
            this.Context.AddLineToPoint(boxSize.GetMaxX() - boxSize.Width / 15, boxSize.GetMaxY());
            this.Context.AddLineToPoint(boxSize.GetMidX(), boxSize.GetMidY() + boxSize.Height / 15);
            this.Context.AddLineToPoint(boxSize.GetMinX() + boxSize.Width / 15, boxSize.GetMaxY());
            this.Context.AddLineToPoint(boxSize.GetMinX(), boxSize.GetMaxY() - boxSize.Height / 15);
            this.Context.AddLineToPoint(boxSize.GetMidX() - boxSize.Width / 15, boxSize.GetMidY());
            this.Context.AddLineToPoint(boxSize.GetMinX(), boxSize.GetMinY() + boxSize.Height / 15);
            this.Context.AddLineToPoint(boxSize.GetMinX() + boxSize.Width / 15, boxSize.GetMinY());
            this.Context.AddLineToPoint(boxSize.GetMidX(), boxSize.GetMidY() - boxSize.Height / 15);
            this.Context.AddLineToPoint(boxSize.GetMaxX()- boxSize.Width / 15, boxSize.GetMinY());
            this.Context.ClosePath();

            // Tracks whether the gradient branch already painted the shape and restored the state,
            // so the plain branch below neither paints it again nor restores a second time.
            bool gradientApplied = false;

            if (chartSegmentPaint != null)
            {
                BriteZoSegment segment = chartSegmentPaint.Segment;

                if (segment != null && segment.Gradient != null)
                {
                    gradientApplied = true;
                    // Clip turns the X into the clipping area and empties the current path, so the
                    // gradient from ApplyGradientColors shows only inside the X; the restore then
                    // removes the clip and ends the state opened at the top.
                    this.Context.SetAlpha(segment.Alpha);
                    this.Context.Clip();
                    segment.ApplyGradientColors(Context);
                    this.Context.RestoreState();

                    // Because the clip consumed the path, an outline needs the same twelve points
                    // traced again inside a new state.
                    if (chartSegmentPaint.Stroke != null)
                    {
                        this.Context.SaveState();
                        this.Context.SetStrokeColor(strokeColor.CGColor);
                        this.Context.SetLineWidth(strokeWidth);
                        this.Context.MoveTo(boxSize.GetMaxX() - boxSize.Width / 15, boxSize.GetMinY());
                        this.Context.AddLineToPoint(boxSize.GetMaxX(), boxSize.GetMinY() + boxSize.Height / 15);
                        this.Context.AddLineToPoint(boxSize.GetMidX() + boxSize.Width / 15, boxSize.GetMidY());
                        this.Context.AddLineToPoint(boxSize.GetMaxX(), boxSize.GetMaxY() - boxSize.Height / 15);
                        this.Context.AddLineToPoint(boxSize.GetMaxX() - boxSize.Width / 15, boxSize.GetMaxY());
                        this.Context.AddLineToPoint(boxSize.GetMidX(), boxSize.GetMidY() + boxSize.Height / 15);
                        this.Context.AddLineToPoint(boxSize.GetMinX() + boxSize.Width / 15, boxSize.GetMaxY());
                        this.Context.AddLineToPoint(boxSize.GetMinX(), boxSize.GetMaxY() - boxSize.Height / 15);
                        this.Context.AddLineToPoint(boxSize.GetMidX() - boxSize.Width / 15, boxSize.GetMidY());
                        this.Context.AddLineToPoint(boxSize.GetMinX(), boxSize.GetMinY() + boxSize.Height / 15);
                        this.Context.AddLineToPoint(boxSize.GetMinX() + boxSize.Width / 15, boxSize.GetMinY());
                        this.Context.AddLineToPoint(boxSize.GetMidX(), boxSize.GetMidY() - boxSize.Height / 15);
                        this.Context.AddLineToPoint(boxSize.GetMaxX() - boxSize.Width / 15, boxSize.GetMinY());
                        this.Context.ClosePath();
                        // FillStroke also fills this rebuilt X with whatever fill color the
                        // context holds after the restore, then strokes it with strokeColor at
                        // strokeWidth.
                        this.Context.DrawPath(CGPathDrawingMode.FillStroke);
                        this.Context.RestoreState();
                    }
                }
            }

            // The path traced above is still current here; this method sets no fill color, so the
            // fill uses the one already in the context.
            if (!gradientApplied)
            {
                if (strokeColor != null)
                {
                    this.Context.SetStrokeColor(strokeColor.CGColor);
                    this.Context.SetLineWidth(strokeWidth);
                    this.Context.DrawPath(CGPathDrawingMode.FillStroke);
                }
                else
                {
                    this.Context.DrawPath(CGPathDrawingMode.Fill);
                }

                // Balances the SaveState at the start of the method for the non-gradient route.
                this.Context.RestoreState();
            }
        }

        /// <summary>
        /// Draws the path for an array of points.
        /// </summary>
        /// <param name="fillPoints">fillPoints array</param>
        /// <param name="strokePoints">strokePoints array</param>
        /// <param name="chartSegmentPaint">instance of ChartSegmentPaint</param>
        internal override void DrawPath(IList<float> fillPoints, IList<float> strokePoints, ChartSegmentPaint chartSegmentPaint)
        {
            // With a null fillPoints the fill pass is skipped, but the stroke pass below can still
            // run.
            if (fillPoints != null)
            {
                this.Context.SaveState();
                // Reads the list as x,y pairs: the loop index moves twice per pair, and the first
                // pair (i - 1 == 0) starts the path while later pairs add straight segments. For
                // [0,0, 10,5, 20,0] this moves to (0,0) and draws lines to (10,5) and (20,0).
                for (int i = 0; i < fillPoints.Count; i++)
                {
                    float x = fillPoints[i];
                    i++;
                    float y = fillPoints[i];
                    if ((i - 1) == 0)
                    {
                        this.Context.MoveTo(x, y);
                    }
                    else
                    {
                        this.Context.AddLineToPoint(x, y);
                    }
                }

                BriteZoSegment chartSegment = chartSegmentPaint.Segment;
                // A gradient is clipped to the polyline and painted inside it; otherwise the shape
                // is filled with the paint's Color. Both routes end at the shared RestoreState,
                // which also removes any clip.
                if (chartSegment.Gradient != null)
                {
                    this.Context.SetAlpha(chartSegment.Alpha);
                    this.Context.Clip();
                    chartSegment.ApplyGradientColors(this.Context);
                }
                else{
                    this.Context.SetFillColor(chartSegmentPaint.Color.CGColor);
                    this.Context.DrawPath(CGPathDrawingMode.Fill);
                }

                this.Context.RestoreState();
            }

            // Skips the outline when the width is zero or negative, the stroke color is missing,
            // or it equals UIColor.Clear.
            if (chartSegmentPaint.StrokeWidth <= 0 || chartSegmentPaint.Stroke == null || object.Equals(chartSegmentPaint.Stroke, UIColor.Clear))
            {
                return;
            }

            this.Context.SaveState();
            // If strokePoints is null the lifted comparison with a null count is false, so no
            // points are added and an empty path is stroked.
            for (int i = 0; i < strokePoints?.Count; i++)
            {
                float x = strokePoints[i];
                i++;
                float y = strokePoints[i];
                if ((i - 1) == 0)
                {
                    this.Context.MoveTo(x, y);
                }
                else
                {
                    this.Context.AddLineToPoint(x, y);
                }
            }

            this.Context.SetLineWidth(chartSegmentPaint.StrokeWidth);
            this.Context.SetStrokeColor(chartSegmentPaint.Stroke.CGColor);
            this.Context.DrawPath(CGPathDrawingMode.Stroke);
            this.Context.RestoreState();
        }

        /// <summary>
        /// Works like the override above, except that a null fillPoints returns at once, so neither
        /// a fill nor a stroke is drawn.
        /// </summary>
        internal void DrawPath(IList<float> fillPoints, IList<float> strokePoints, nfloat[] dashes, ChartSegmentPaint chartSegmentPaint)
        {
            if (fillPoints == null)
            {
                return;
            }

            this.Context.SaveState();
            // Reads x,y pairs the same way: the first pair moves, each later pair adds a line.
            for (int i = 0; i < fillPoints?.Count; i++)
            {
                float x = fillPoints[i];
                i++;
                float y = fillPoints[i];
                if ((i - 1) == 0)
                {
                    this.Context.MoveTo(x, y);
                }
                else
                {
                    this.Context.AddLineToPoint(x, y);
                }
            }

            BriteZoSegment chartSegment = chartSegmentPaint.Segment;
            // Each branch restores its own state, so the clip set for a gradient is gone before
            // the stroke pass starts.
            if (chartSegment.Gradient != null)
            {
                this.Context.SetAlpha(chartSegment.Alpha);
                this.Context.Clip();
                chartSegment.ApplyGradientColors(this.Context);
                this.Context.RestoreState();
            }
            else
            {
                this.Context.SetFillColor(chartSegmentPaint.Color.CGColor);
                this.Context.DrawPath(CGPathDrawingMode.Fill);
                this.Context.RestoreState();
            }

            // Uses the same outline rules as the other overload: positive width, a stroke color,
            // and one that is not UIColor.Clear.
            if (chartSegmentPaint.StrokeWidth <= 0 || chartSegmentPaint.Stroke == null || object.Equals(chartSegmentPaint.Stroke, UIColor.Clear))
            {
                return;
            }

            this.Context.SaveState();
            // Traces the outline from its own list of pairs, which may differ from the fill
            // outline.
            for (int i = 0; i < strokePoints?.Count; i++)
            {
                float x = strokePoints[i];
                i++;
                float y = strokePoints[i];
                if ((i - 1) == 0)
                {
                    this.Context.MoveTo(x, y);
                }
                else
                {
                    this.Context.AddLineToPoint(x, y);
                }
            }

            this.Context.SetStrokeColor(chartSegmentPaint.Stroke.CGColor);
            this.Context.SetLineWidth(chartSegmentPaint.StrokeWidth);
            this.Context.DrawPath(CGPathDrawingMode.Stroke);
            this.Context.RestoreState();
        }

        /// <summary>
        /// Draws a circle.
        /// </summary>
        /// <param name="x">X</param>
        /// <param name="y">Y</param>
        /// <param name="radius">Radius</param>
        /// <param name="chartSegmentPaint">ChartSegmentPaint instance</param>
        internal override void DrawCircle(float x, float y, float radius, ChartSegmentPaint chartSegmentPaint)
        {
            // The state opened here is restored inside each branch; the gradient branch does so
            // before it strokes.
            this.Context.SaveState();
            // Converts the center and radius to the bounding square; for x = 50, y = 40, radius =
            // 10 the rect is (40, 30, 20, 20).
            CGRect segmentRect = new CGRect(x - radius, y - radius, 2 * radius, 2 * radius);
            this.Context.AddEllipseInRect(segmentRect);
            BriteZoSegment Segment = chartSegmentPaint.Segment;
            if (Segment.Gradient != null)
            {
                // The gradient is painted only when the center lies inside the series renderer's
                // Bounds; a center outside them gets a clear fill color and nothing painted.
                if (Segment.Series.SeriesRenderer.Bounds.Contains(x, y))
                {
                    this.Context.SetAlpha(Segment.Alpha);
                    this.Context.Clip();
                    Segment.ApplyGradientColors(this.Context);
                    this.Context.RestoreState();
                }
                else
                {
                    this.Context.SetFillColor(UIColor.Clear.CGColor);
                    this.Context.RestoreState();
                }

                // Without a stroke color, the gradient route draws no outline.
                if (chartSegmentPaint.Stroke == null)
                {
                    return;
                }

                this.Context.SaveState();
                this.Context.SetStrokeColor(chartSegmentPaint.Stroke.CGColor);
                this.Context.SetLineWidth(chartSegmentPaint.StrokeWidth);
                // Clip emptied the current path, so the ellipse is added again before stroking.
                this.Context.AddEllipseInRect(segmentRect);
                this.Context.DrawPath(CGPathDrawingMode.Stroke);
                this.Context.RestoreState();
            }
            else
            {
                // The solid route fills with the paint's Color and, when a stroke color is set,
                // strokes in the same FillStroke call.
                this.Context.SetFillColor(chartSegmentPaint.Color.CGColor);
                if (chartSegmentPaint.Stroke != null)
                {
                    this.Context.SetStrokeColor(chartSegmentPaint.Stroke.CGColor);
                    this.Context.SetLineWidth(chartSegmentPaint.StrokeWidth);
                    this.Context.DrawPath(CGPathDrawingMode.FillStroke);
                }
                else
                {
                    this.Context.DrawPath(CGPathDrawingMode.Fill);
                }

                this.Context.RestoreState();
            }
        }

        /// <summary>
        /// Draws the path for the splinearea series.
        /// </summary>
        /// <param name="fillPoints">the fill points</param>
        /// <param name="strokePoints">the stroke points</param>
        /// <param name="startControlPoints">the start control points</param>
        /// <param name="endControlPoints">the end control points</param>
        /// <param name="strokeControlStartPoints">the stroke control start points</param>
        /// <param name="strokeControlEndPoints">the stroke control end points</param>
        /// <param name="paint">the fill color</param>
        internal override void DrawPath(IList<float> fillPoints, IList<float> strokePoints, IList<float> startControlPoints, IList<float> endControlPoints, IList<float> strokeControlStartPoints, IList<float> strokeControlEndPoints, ChartSegmentPaint paint)
        {
            // Expects fillPoints to hold the first two points at indexes 0 to 3, one curve end
            // point for each control pair starting at index 4, and a final pair that closes the
            // area. The shape is built as a line, then the curves, then lines back to the start.
            this.Context.SaveState();
            this.Context.MoveTo(fillPoints[0], fillPoints[1]);
            this.Context.AddLineToPoint(fillPoints[2], fillPoints[3]);

            // Walks control points two values at a time (the i++ at the end of the body adds the
            // second step). Each curve ends at fillPoints[i + 4], [i + 5]. With four start control
            // values, i takes 0 and 2, so the curves end at pairs 4,5 and 6,7.
            for (int i = 0; i < startControlPoints?.Count; i++)
            {
                float x3 = fillPoints[i + 4];
                float y3 = fillPoints[i + 5];
                float x1 = startControlPoints[i];
                float y1 = startControlPoints[i + 1];
                float x2 = endControlPoints[i];
                float y2 = endControlPoints[i + 1];
                this.Context.AddCurveToPoint(x1, y1, x2, y2, x3, y3);
                i++;
            }

            // Joins the end of the last curve to the final pair and then back to the first point
            // to close the filled region.
            this.Context.AddLineToPoint(fillPoints[fillPoints.Count - 2], fillPoints[fillPoints.Count - 1]);
            this.Context.AddLineToPoint(fillPoints[0], fillPoints[1]);

            // A gradient is painted inside a clip of the area; otherwise the area is filled with
            // the paint's Color. Each branch restores the state on its own, so the stroke pass
            // runs unclipped.
            BriteZoSegment chartSegment = paint.Segment;
            if (chartSegment.Gradient != null)
            {
                this.Context.SetAlpha(chartSegment.Alpha);
                this.Context.Clip();
                chartSegment.ApplyGradientColors(this.Context);
                this.Context.RestoreState();
            }
            else
            {
                this.Context.SetFillColor(paint.Color.CGColor);
                this.Context.DrawPath(CGPathDrawingMode.Fill);
                this.Context.RestoreState();
            }

            // Draws no outline when the width is zero or negative, no stroke color is set, or the
            // color equals UIColor.Clear.
            if (paint.StrokeWidth <= 0 || paint.Stroke == null || object.Equals(paint.Stroke, UIColor.Clear))
            {
                return;
            }

            this.Context.SaveState();
            // The outline starts at strokePoints[0], [1] and has no leading straight line, so its
            // curve end points sit two indexes earlier than in the fill path.
            this.Context.MoveTo(strokePoints[0], strokePoints[1]);

            // The loop count comes from startControlPoints, so both stroke control lists must hold
            // at least that many values.
            for (int i = 0; i < startControlPoints?.Count; i++)
            {
                float x3 = strokePoints[i + 2];
                float y3 = strokePoints[i + 3];
                float x1 = strokeControlStartPoints[i];
                float y1 = strokeControlStartPoints[i + 1];
                float x2 = strokeControlEndPoints[i];
                float y2 = strokeControlEndPoints[i + 1];
                this.Context.AddCurveToPoint(x1, y1, x2, y2, x3, y3);
                i++;
            }

            this.Context.SetStrokeColor(paint.Stroke.CGColor);
            this.Context.SetLineWidth(paint.StrokeWidth);
            this.Context.DrawPath(CGPathDrawingMode.Stroke);
            this.Context.RestoreState();
        }

        /// <summary>
        /// Draws path for the segment.
        /// </summary>
        /// <param name="fillPoints">the fill points</param>
        /// <param name="startControlPoints">the start control points</param>
        /// <param name="endControlPoints">the end control points</param>
        /// <param name="chartSegmentPaint">the paint</param>
        internal override void DrawPath(IList<float> fillPoints, IList<float> startControlPoints, IList<float> endControlPoints, ChartSegmentPaint chartSegmentPaint)
        {
            // Fill-only version of the spline area: it uses the same index layout, a line, then
            // curves, then lines back to the start, and draws no outline.
            this.Context.SaveState();
            this.Context.MoveTo(fillPoints[0], fillPoints[1]);
            this.Context.AddLineToPoint(fillPoints[2], fillPoints[3]);

            // Each step uses one x,y control pair from each list; the curve ends at fillPoints[i +
            // 4], [i + 5].
            for(int i = 0; i < startControlPoints?.Count; i++)
            {
                float x3 = fillPoints[i + 4];
                float y3 = fillPoints[i + 5];
                float x1 = startControlPoints[i];
                float y1 = startControlPoints[i + 1];
                float x2 = endControlPoints[i];
                float y2 = endControlPoints[i + 1];
                this.Context.AddCurveToPoint(x1, y1, x2, y2, x3, y3);
                i++;
            }

            this.Context.AddLineToPoint(fillPoints[fillPoints.Count - 2], fillPoints[fillPoints.Count - 1]);
            this.Context.AddLineToPoint(fillPoints[0], fillPoints[1]);

            BriteZoSegment chartSegment = chartSegmentPaint.Segment;
            // Either route ends at the single RestoreState below, which also removes the gradient
            // clip.
            if (chartSegment.Gradient != null)
            {
                this.Context.SetAlpha(chartSegment.Alpha);
                this.Context.Clip();
                chartSegment.ApplyGradientColors(this.Context);
            }
            else
            {
                this.Context.SetFillColor(chartSegmentPaint.Color.CGColor);
                this.Context.DrawPath(CGPathDrawingMode.Fill);
            }

            this.Context.RestoreState();
        }

        /// <summary>
        /// Draws path for the segment.
        /// </summary>
        /// <param name="strokePoints">the stroke points</param>
        /// <param name="startControlPoints">the start control points</param>
        /// <param name="strokeControlStartPoints">the stroke start control points</param>
        /// <param name="strokeControlEndPoints">the ctroke end control points</param>
        /// <param name="chartSegmentPaint">the paint</param>
        internal override void DrawPath(IList<float> strokePoints, IList<float> startControlPoints, IList<float> strokeControlStartPoints, IList<float> strokeControlEndPoints, ChartSegmentPaint chartSegmentPaint)
        {
            // Stroke-only spline line: a straight segment between the first two points, then one
            // curve per control pair. The paint's Stroke is dereferenced without a check, so it
            // must be set.
            this.Context.SaveState();

            this.Context.MoveTo(strokePoints[0], strokePoints[1]);
            this.Context.AddLineToPoint(strokePoints[2], strokePoints[3]);

            // The loop runs over the length of startControlPoints but reads the stroke control
            // lists, so those lists must be at least as long; each curve ends at strokePoints[i +
            // 4], [i + 5].
            for (int i = 0; i < startControlPoints?.Count; i++)
            {
                float x3 = strokePoints[i + 4];
                float y3 = strokePoints[i + 5];
                float x1 = strokeControlStartPoints[i];
                float y1 = strokeControlStartPoints[i + 1];
                float x2 = strokeControlEndPoints[i];
                float y2 = strokeControlEndPoints[i + 1];
                this.Context.AddCurveToPoint(x1, y1, x2, y2, x3, y3);
                i++;
            }

            this.Context.SetStrokeColor(chartSegmentPaint.Stroke.CGColor);
            this.Context.SetLineWidth(chartSegmentPaint.StrokeWidth);
            this.Context.DrawPath(CGPathDrawingMode.Stroke);
            this.Context.RestoreState();
        }

        /// <summary>
        /// Translate
        /// </summary>
        internal override void Translate(float x, float y)
        {
            // Moves the coordinate origin for all later drawing on this context until a restore
            // returns the earlier transform.
            this.Context.TranslateCTM(x, y);
        }

        /// <summary>
        /// Save
        /// </summary>
        internal override void Save()
        {
            // Pushes the graphics state; each call needs a matching Restore.
            this.Context.SaveState();
        }

        /// <summary>
        /// Restore
        /// </summary>
        internal override void Restore()
        {
            // Pops the state pushed by the matching Save, undoing transforms, clips and colors set
            // since then.
            this.Context.RestoreState();
        }

        /// <summary>
        /// Drawing the linear trendline
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="color"></param>
        /// <param name="borderColor"></param>
        /// <param name="borderWidth"></param>
        internal void DrawLinearLine(CGRect rect, UIColor color, UIColor borderColor, nfloat borderWidth)
        {
            // Draws a one-point-wide diagonal glyph in color; this method does not read
            // borderColor or borderWidth.
            this.Context.SaveState();

            this.Context.SetStrokeColor(color.CGColor);
            this.Context.SetLineWidth(1);
            this.Context.SetFillColor(color.CGColor);
            // The path starts at the bottom-left corner, adds a zero-length segment to that same
            // point, then runs to the top-right corner.
            this.Context.MoveTo(rect.GetMinX(), rect.GetMaxY());
            this.Context.AddLineToPoint(rect.GetMinX(), rect.GetMaxY());
            this.Context.AddLineToPoint(rect.GetMaxX(), rect.GetMinY());
            this.Context.StrokePath();

            this.Context.RestoreState();
        }

        /// <summary>
        /// Drawing the exponential trendline
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="color"></param>
        /// <param name="borderColor"></param>
        /// <param name="borderWidth"></param>
        internal void DrawExponentialLine(CGRect rect, UIColor color, UIColor borderColor, nfloat borderWidth)
        {
            // Draws a rising curved glyph with a one-point line in color.
            this.Context.SaveState();

            this.Context.SetStrokeColor(color.CGColor);
            this.Context.SetLineWidth(1);
            this.Context.SetFillColor(color.CGColor);
            // The curve starts at the middle of the left edge, its control points lie on the
            // bottom edge, and it ends at the top-right corner. For a 30 by 30 rect at the origin:
            // start (0,15), controls (10,30) and (15,30), end (30,0).
            this.Context.MoveTo(rect.GetMinX(), rect.GetMidY());
            this.Context.AddCurveToPoint(rect.GetMaxX()/3, rect.GetMaxY(), rect.GetMinX()/3 + rect.GetMaxX()/2, rect.GetMaxY(), rect.GetMaxX(), rect.GetMinY());
            this.Context.StrokePath();

            this.Context.RestoreState();
        }

        /// <summary>
        /// Drawing the logarithmic trendline
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="color"></param>
        /// <param name="borderColor"></param>
        /// <param name="borderWidth"></param>
        internal void DrawLogarithmicLine(CGRect rect, UIColor color, UIColor borderColor, nfloat borderWidth)
        {
            // Draws a curved glyph with a one-point line in color, running from the right side to
            // the bottom-left corner.
            this.Context.SaveState();

            this.Context.SetStrokeColor(color.CGColor);
            this.Context.SetLineWidth(1);
            this.Context.SetFillColor(color.CGColor);
            // Starts at the middle of the right edge, with both control points on the top edge.
            // For a 30 by 30 rect at the origin: start (30,15), controls (15,0) and (10,0), end
            // (0,30).
            this.Context.MoveTo(rect.GetMaxX(), rect.GetMidY());
            this.Context.AddCurveToPoint(rect.GetMaxX()/2, rect.GetMinY(), rect.GetMinX()/3 + rect.GetMaxX()/3, rect.GetMinY(), rect.GetMinX(), rect.GetMaxY());
            this.Context.StrokePath();

            this.Context.RestoreState();
        }

        /// <summary>
        /// Drawing the power trendline
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="color"></param>
        /// <param name="borderColor"></param>
        /// <param name="borderWidth"></param>
        internal void DrawPowerLine(CGRect rect, UIColor color, UIColor borderColor, nfloat borderWidth)
        {
            // Draws a curved glyph with a one-point line in color.
            this.Context.SaveState();

            this.Context.SetStrokeColor(color.CGColor);
            this.Context.SetLineWidth(1);
            // These hold the rect's maximum coordinates rather than its size; for a rect at the
            // origin the two are the same.
            var viewWidth = rect.GetMaxX();
            var viewHeight = rect.GetMaxY();
            this.Context.SetFillColor(color.CGColor);
            // The first control point equals the start point. The second uses GetMinY() times a
            // height fraction, so its y is zero when the rect starts at y = 0. For a 30 by 30 rect
            // at the origin: start (3, 28.5), controls (3, 28.5) and (0, 0), end (28.5, 3).
            this.Context.MoveTo(rect.GetMinX() + viewWidth * 0.1f, rect.GetMinY() + viewHeight * 0.95f);
            this.Context.AddCurveToPoint(rect.GetMinX() + viewWidth * 0.1f, rect.GetMinY() + viewHeight * 0.95f, rect.GetMinX(), rect.GetMinY() * (viewHeight * 0.35f), rect.GetMinX() + viewWidth * 0.95f, rect.GetMinY() + viewHeight * 0.1f);
            this.Context.StrokePath();
           
            this.Context.RestoreState();
        }

    }
}
