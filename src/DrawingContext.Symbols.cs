/*
 * Draws chart marker symbols (cross, hexagon, pentagon, ellipse) into the Core Graphics context,
 * with a dispatcher that maps a symbol type to the matching draw call. Each polygon method builds
 * its outline as a closed path inside the rectangle given by x, y, width and height, then takes
 * one of two routes. If the paint's segment has a gradient, the path becomes a clip and the
 * segment paints the gradient into it; the outline is then rebuilt for an optional stroke.
 * Otherwise the path is filled, and stroked when a stroke colour is given. Every route pops the
 * SaveState made on entry exactly once.
 */
using System.Drawing;
using CoreGraphics;
using UIKit;

namespace BriteZo.iOS
{
    internal partial class DrawingContext : Drawing
    {
        /// <summary>
        /// Traces a 12-point X whose arm thickness is set by a fifth of the width and height. For
        /// example, x=0, y=0, width=10, height=10 gives (8,0), (10,2), (7,5), (10,8), (8,10),
        /// (5,7), (2,10), (0,8), (3,5), (0,2), (2,0), (5,3), then back to (8,0).
        /// </summary>
        internal override void DrawCross(float x, float y, float width, float height, UIColor fillColor, UIColor strokeColor, float strokeWidth, ChartSegmentPaint chartSegmentPaint)
        {
            // This save is popped once: inside the gradient branch, or at the end of the plain
            // fill route.
            this.Context.SaveState();
            this.Context.SetShouldAntialias(chartSegmentPaint.EnableAntiAliasing);
            var rect = new RectangleF(x, y, width, height);
            // The RectangleF keeps the float width and height for the offsets, and the CGRect
            // supplies the min, mid and max edge helpers.
            var bounds = (CGRect)rect;
            this.Context.MoveTo(bounds.GetMaxX() - rect.Width / 5f, bounds.GetMinY());
            this.Context.AddLineToPoint(bounds.GetMaxX(), bounds.GetMinY() + rect.Height / 5f);
            this.Context.AddLineToPoint(bounds.GetMidX() + rect.Width / 5f, bounds.GetMidY());
            this.Context.AddLineToPoint(bounds.GetMaxX(), bounds.GetMaxY() - rect.Height / 5f);
            this.Context.AddLineToPoint(bounds.GetMaxX() - rect.Width / 5f, bounds.GetMaxY());
            this.Context.AddLineToPoint(bounds.GetMidX(), bounds.GetMidY() + rect.Height / 5f);
            this.Context.AddLineToPoint(bounds.GetMinX() + rect.Width / 5f, bounds.GetMaxY());
            this.Context.AddLineToPoint(bounds.GetMinX(), bounds.GetMaxY() - rect.Height / 5f);
            this.Context.AddLineToPoint(bounds.GetMidX() - rect.Width / 5f, bounds.GetMidY());
            this.Context.AddLineToPoint(bounds.GetMinX(), bounds.GetMinY() + rect.Height / 5f);
            this.Context.AddLineToPoint(bounds.GetMinX() + rect.Width / 5f, bounds.GetMinY());
            this.Context.AddLineToPoint(bounds.GetMidX(), bounds.GetMidY() - rect.Height / 5f);
            this.Context.AddLineToPoint(bounds.GetMaxX() - rect.Width / 5f, bounds.GetMinY());
            this.Context.ClosePath();
            // Set once the gradient route has drawn the shape and already restored the state, so
            // the plain fill below is skipped.
            var executionFlag = false;
            if (chartSegmentPaint != null)
            {
                var toBeSegment = chartSegmentPaint.Segment;
                if (toBeSegment != null)
                {
                    if (toBeSegment.Gradient != null)
                    {
                        executionFlag = true;
                        // The segment's alpha applies only inside this saved state and is undone
                        // by the RestoreState that follows.
                        this.Context.SetAlpha(toBeSegment.Alpha);
                        // Clip makes the cross outline the clipping area and empties the current
                        // path, so the stroke pass below has to rebuild the outline.
                        this.Context.Clip();
                        // The segment paints its gradient, and the clip keeps it inside the cross.
                        toBeSegment.ApplyGradientColors(this.Context);
                        // Pops the entry save, which removes the clip and alpha so the stroke is
                        // not cut down to the shape.
                        this.Context.RestoreState();

                        // Whether a stroke is drawn depends on the paint's Stroke, but the colour
                        // used comes from the strokeColor argument.
                        if (chartSegmentPaint.Stroke != null)
                        {
                            this.Context.SaveState();
                            this.Context.SetStrokeColor(strokeColor.CGColor);
                            this.Context.SetLineWidth(strokeWidth);
                            // A clear fill lets FillStroke draw only the outline over the
                            // gradient.
                            this.Context.SetFillColor(UIColor.Clear.CGColor);
                            // Same 13 points as the first outline, because Clip consumed that
                            // path.
                            this.Context.MoveTo(bounds.GetMaxX() - rect.Width / 5f, bounds.GetMinY());
                            this.Context.AddLineToPoint(bounds.GetMaxX(), bounds.GetMinY() + rect.Height / 5f);
                            this.Context.AddLineToPoint(bounds.GetMidX() + rect.Width / 5f, bounds.GetMidY());
                            this.Context.AddLineToPoint(bounds.GetMaxX(), bounds.GetMaxY() - rect.Height / 5f);
                            this.Context.AddLineToPoint(bounds.GetMaxX() - rect.Width / 5f, bounds.GetMaxY());
                            this.Context.AddLineToPoint(bounds.GetMidX(), bounds.GetMidY() + rect.Height / 5f);
                            this.Context.AddLineToPoint(bounds.GetMinX() + rect.Width / 5f, bounds.GetMaxY());
                            this.Context.AddLineToPoint(bounds.GetMinX(), bounds.GetMaxY() - rect.Height / 5f);
                            this.Context.AddLineToPoint(bounds.GetMidX() - rect.Width / 5f, bounds.GetMidY());
                            this.Context.AddLineToPoint(bounds.GetMinX(), bounds.GetMinY() + rect.Height / 5f);
                            this.Context.AddLineToPoint(bounds.GetMinX() + rect.Width / 5f, bounds.GetMinY());
                            this.Context.AddLineToPoint(bounds.GetMidX(), bounds.GetMidY() - rect.Height / 5f);
                            this.Context.AddLineToPoint(bounds.GetMaxX() - rect.Width / 5f, bounds.GetMinY());
                            this.Context.ClosePath();
                            this.Context.DrawPath(CGPathDrawingMode.FillStroke);
                            this.Context.RestoreState();
                        }
                    }
                }
            }

            // The gradient route has already restored state, so running the rest would draw an
            // empty path and pop the state stack a second time.
            if (executionFlag) return;
            this.Context.SetFillColor(fillColor.CGColor);
            // With no stroke colour the shape is only filled, and strokeWidth is ignored.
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

            // Pops the entry save, undoing the colours, line width and antialias setting.
            this.Context.RestoreState();
        }

        /// <summary>
        /// Traces a six-sided outline with vertices at the top and bottom midpoints, and upright
        /// sides inset by a quarter of the height. For example, x=0, y=0, width=10, height=12 gives
        /// (5,0), (10,3), (10,9), (5,12), (0,9), (0,3).
        /// </summary>
        internal override void DrawHexagon(float x, float y, float width, float height, UIColor fillColor, UIColor strokeColor,
            float strokeWidth, ChartSegmentPaint chartSegmentPaint)
        {
            this.Context.SaveState();
            this.Context.SetShouldAntialias(chartSegmentPaint.EnableAntiAliasing);
            var rect = new RectangleF(x, y, width, height);
            var bounds = (CGRect)rect;
            this.Context.MoveTo(bounds.GetMidX(), bounds.GetMinY());
            this.Context.AddLineToPoint(bounds.GetMaxX(), bounds.GetMinY() + rect.Height / 4f);
            this.Context.AddLineToPoint(bounds.GetMaxX(), bounds.GetMaxY() - rect.Height / 4f);
            this.Context.AddLineToPoint(bounds.GetMidX(), bounds.GetMaxY());
            this.Context.AddLineToPoint(bounds.GetMinX(), bounds.GetMaxY() - rect.Height / 4f);
            this.Context.AddLineToPoint(bounds.GetMinX(), bounds.GetMinY() + rect.Height / 4f);
            this.Context.AddLineToPoint(bounds.GetMidX(), bounds.GetMinY());
            this.Context.ClosePath();
            // Becomes true once the gradient route has drawn and restored, so the plain fill is
            // skipped.
            var executionFlag = false;
            if (chartSegmentPaint != null)
            {
                var toBeSegment = chartSegmentPaint.Segment;
                if (toBeSegment != null)
                {
                    if (toBeSegment.Gradient != null)
                    {
                        executionFlag = true;
                        this.Context.SetAlpha(toBeSegment.Alpha);
                        // Clipping empties the current path, so the hexagon is rebuilt for the
                        // stroke pass.
                        this.Context.Clip();
                        toBeSegment.ApplyGradientColors(this.Context);
                        // Removes the clip and alpha before the stroke so the outline is drawn in
                        // full.
                        this.Context.RestoreState();

                        if (chartSegmentPaint.Stroke != null)
                        {
                            this.Context.SaveState();
                            this.Context.SetStrokeColor(strokeColor.CGColor);
                            this.Context.SetLineWidth(strokeWidth);
                            // A clear fill keeps the gradient visible under the stroke.
                            this.Context.SetFillColor(UIColor.Clear.CGColor);
                            this.Context.MoveTo(bounds.GetMidX(), bounds.GetMinY());
                            this.Context.AddLineToPoint(bounds.GetMaxX(), bounds.GetMinY() + rect.Height / 4f);
                            this.Context.AddLineToPoint(bounds.GetMaxX(), bounds.GetMaxY() - rect.Height / 4f);
                            this.Context.AddLineToPoint(bounds.GetMidX(), bounds.GetMaxY());
                            this.Context.AddLineToPoint(bounds.GetMinX(), bounds.GetMaxY() - rect.Height / 4f);
                            this.Context.AddLineToPoint(bounds.GetMinX(), bounds.GetMinY() + rect.Height / 4f);
                            this.Context.AddLineToPoint(bounds.GetMidX(), bounds.GetMinY());
                            this.Context.ClosePath();
                            this.Context.DrawPath(CGPathDrawingMode.FillStroke);
                            this.Context.RestoreState();
                        }
                    }
                }
            }

            // Returning here stops a second RestoreState from running after the gradient route has
            // already popped the save.
            if (executionFlag) return;
            this.Context.SetFillColor(fillColor.CGColor);
            // A null strokeColor gives a fill with no outline.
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

            this.Context.RestoreState();
        }

        /// <summary>
        /// Traces a five-point outline: top midpoint, shoulders a third of the way down the sides,
        /// and bottom corners inset by a fifth of the width. For example, x=0, y=0, width=10,
        /// height=9 gives (5,0), (10,3), (8,9), (2,9), (0,3).
        /// </summary>
        internal override void DrawPentagon(float x, float y, float width, float height, UIColor fillColor, UIColor strokeColor,
            float strokeWidth, ChartSegmentPaint chartSegmentPaint)
        {
            this.Context.SaveState();
            this.Context.SetShouldAntialias(chartSegmentPaint.EnableAntiAliasing);
            var rect = new RectangleF(x, y, width, height);
            var bounds = (CGRect)rect;
            this.Context.MoveTo(bounds.GetMidX(), bounds.GetMinY());
            this.Context.AddLineToPoint(bounds.GetMaxX(), bounds.GetMinY() + rect.Height / 3f);
            this.Context.AddLineToPoint(bounds.GetMaxX() - rect.Width / 5f, bounds.GetMaxY());
            this.Context.AddLineToPoint(bounds.GetMinX() + rect.Width / 5f, bounds.GetMaxY());
            this.Context.AddLineToPoint(bounds.GetMinX(), bounds.GetMinY() + rect.Height / 3f);
            this.Context.AddLineToPoint(bounds.GetMidX(), bounds.GetMinY());
            this.Context.ClosePath();
            // Marks that the gradient route has drawn the shape and restored state itself.
            var executionFlag = false;
            if (chartSegmentPaint != null)
            {
                var toBeSegment = chartSegmentPaint.Segment;
                if (toBeSegment != null)
                {
                    if (toBeSegment.Gradient != null)
                    {
                        executionFlag = true;
                        this.Context.SetAlpha(toBeSegment.Alpha);
                        // After the clip the current path is empty, so the stroke pass rebuilds
                        // the pentagon.
                        this.Context.Clip();
                        toBeSegment.ApplyGradientColors(this.Context);
                        // Restores state before stroking, which drops both the clip and the
                        // segment alpha.
                        this.Context.RestoreState();

                        if (chartSegmentPaint.Stroke != null)
                        {
                            this.Context.SaveState();
                            this.Context.SetStrokeColor(strokeColor.CGColor);
                            this.Context.SetLineWidth(strokeWidth);
                            // Only the outline shows, because the fill colour is clear.
                            this.Context.SetFillColor(UIColor.Clear.CGColor);
                            this.Context.MoveTo(bounds.GetMidX(), bounds.GetMinY());
                            this.Context.AddLineToPoint(bounds.GetMaxX(), bounds.GetMinY() + rect.Height / 3f);
                            this.Context.AddLineToPoint(bounds.GetMaxX() - rect.Width / 5f, bounds.GetMaxY());
                            this.Context.AddLineToPoint(bounds.GetMinX() + rect.Width / 5f, bounds.GetMaxY());
                            this.Context.AddLineToPoint(bounds.GetMinX(), bounds.GetMinY() + rect.Height / 3f);
                            this.Context.AddLineToPoint(bounds.GetMidX(), bounds.GetMinY());
                            this.Context.ClosePath();
                            this.Context.DrawPath(CGPathDrawingMode.FillStroke);
                            this.Context.RestoreState();
                        }
                    }
                }
            }

            // Skips the plain fill once the gradient route has run, keeping SaveState and
            // RestoreState paired.
            if (executionFlag) return;
            this.Context.SetFillColor(fillColor.CGColor);
            // Strokes only when a stroke colour is supplied. Otherwise the pentagon is filled
            // without an outline.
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

            this.Context.RestoreState();
        }

        /// <summary>
        /// Unpacks the symbol rectangle and paint, then calls the draw method that matches the
        /// symbol type. Types without a case here draw nothing.
        /// </summary>
        internal override void DrawSymbolType(ChartSymbolType symbolType, RectangleF rectF, ChartSegmentPaint chartSegmentPaint)
        {
            var x = rectF.X;
            var y = rectF.Y;
            var width = rectF.Width;
            var height = rectF.Height;
            // Every symbol drawn here takes its width and colour from the paint, not from separate
            // arguments.
            var strokeWidth = chartSegmentPaint.StrokeWidth;
            // Fill and stroke colours both come from the paint's Color, so they are always the
            // same value. A null Color becomes a transparent colour.
            var fillColor = chartSegmentPaint.Color == null ? ChartColor.CreateTransparent() : chartSegmentPaint.Color;
            var strokeColor = chartSegmentPaint.Color == null ? ChartColor.CreateTransparent() : chartSegmentPaint.Color;
            switch (symbolType)
            {
                case ChartSymbolType.Cross:
                    // Both colour arguments hold the same value, so their order here does not
                    // change the result.
                    DrawCross(x, y, width, height, strokeColor, fillColor, strokeWidth, chartSegmentPaint);
                    break;
                case ChartSymbolType.Diamond:
                    DrawDiamond(x, y, width, height, strokeColor, fillColor, strokeWidth, chartSegmentPaint);
                    break;
                case ChartSymbolType.Ellipse:
                    // The ellipse uses the rectangle directly. DrawOutlier reads its colours and
                    // stroke width from the paint.
                    DrawOutlier(rectF, strokeColor, chartSegmentPaint);
                    break;
                case ChartSymbolType.Hexagon:
                    DrawHexagon(x, y, width, height, strokeColor, fillColor, strokeWidth, chartSegmentPaint);
                    break;
                case ChartSymbolType.InvertedTriangle:
                    DrawInvertedTriangle(x, y, width, height, strokeColor, fillColor, strokeWidth, chartSegmentPaint);
                    break;
                case ChartSymbolType.Pentagon:
                    DrawPentagon(x, y, width, height, strokeColor, fillColor, strokeWidth, chartSegmentPaint);
                    break;
                case ChartSymbolType.Plus:
                    DrawPlus(x, y, width, height, strokeColor, fillColor, strokeWidth, chartSegmentPaint);
                    break;
                case ChartSymbolType.Rectangle:
                    // DrawRect takes the four edges (left, top, right, bottom) rather than an
                    // origin and a size, and it receives no paint.
                    DrawRect(rectF.Left, rectF.Top, rectF.Right, rectF.Bottom, strokeColor, fillColor, strokeWidth);
                    break;
                case ChartSymbolType.Triangle:
                    DrawTriangle(x, y, width, height, strokeColor, fillColor, strokeWidth, chartSegmentPaint);
                    break;
            }
        }

        /// <summary>
        /// Draws an ellipse fitted to rectF. The gradient route clips to it and paints the segment
        /// gradient, while the plain route fills it with the paint's Color. In both routes colours
        /// and line width come from the paint.
        /// </summary>
        internal override void DrawOutlier(RectangleF rectF, UIColor fillColor, ChartSegmentPaint paint)
        {
            this.Context.SaveState();
            // The ellipse is added before the branch, so it serves as either the clip or the path
            // to fill.
            this.Context.AddEllipseInRect(ChartUtils.ConvertCGRect(rectF));

            this.Context.SetShouldAntialias(paint.EnableAntiAliasing);
            var segment = paint.Segment;
            // This reads paint.Segment without a null check, unlike the polygon methods.
            if (segment.Gradient != null)
            {
                this.Context.SetAlpha(segment.Alpha);
                this.Context.Clip();
                segment.ApplyGradientColors(this.Context);
                // Pops the entry save, removing the clip and alpha before the optional stroke.
                this.Context.RestoreState();

                // With no paint Stroke, nothing else is drawn and the state is already balanced.
                if (paint.Stroke == null) return;
                this.Context.SaveState();
                this.Context.SetFillColor(UIColor.Clear.CGColor);
                this.Context.SetStrokeColor(paint.Stroke.CGColor);
                this.Context.SetLineWidth(paint.StrokeWidth);
                // The ellipse is added again because the clip emptied the current path.
                this.Context.AddEllipseInRect(ChartUtils.ConvertCGRect(rectF));
                this.Context.DrawPath(CGPathDrawingMode.FillStroke);
                this.Context.RestoreState();
            }
            else
            {
                // The plain route fills with the paint's Color, not with the fillColor argument.
                this.Context.SetFillColor(paint.Color.CGColor);
                if (paint.Stroke != null)
                {
                    // The outline uses the same paint Color as the fill. The paint's Stroke only
                    // decides whether an outline is drawn.
                    this.Context.SetStrokeColor(paint.Color.CGColor);
                    this.Context.SetLineWidth(paint.StrokeWidth);
                    this.Context.DrawPath(CGPathDrawingMode.FillStroke);
                }
                else
                {
                    this.Context.DrawPath(CGPathDrawingMode.Fill);
                }

                // In this route the entry save is popped here. In the gradient route it is popped
                // earlier, inside that branch.
                this.Context.RestoreState();
            }
        }
    }
}
