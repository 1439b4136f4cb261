/*
 * Draws small series-type glyphs (polyline, line, step line, step area, spline, spline area,
 * spline range area, range area, area, doughnut) into a caller-given rectangle on the shared Core
 * Graphics context in Context. Each method wraps its work in SaveState/RestoreState, so the stroke
 * color, line width and fill color it sets do not carry over to later drawing. Each one
 * dereferences Context with the null-forgiving operator, so Context must be set before any of them
 * is called. Points come from the rect's min, mid and max coordinates plus fractions of its width
 * or height.
 */
using System;
using CoreGraphics;
using UIKit;

#nullable enable
namespace BriteZo.iOS
{
    internal partial class DrawingContext : Drawing
    {
        /// <summary>
        /// Strokes three joined cubic Béziers in color at width 1; the fill color is set but only
        /// the stroke is painted. Offsets are fractions of the max X and max Y, not of width and
        /// height. For a 20×10 rect at the origin, the path starts at (0,5), the first curve ends
        /// at (5,1), the second at (15,9.9) and the third at (20,5).
        /// </summary>
        internal void DrawPolyLine(CGRect rect, UIColor color, UIColor borderColor, nfloat borderWidth)
        {
            // Saving first lets RestoreState undo the color and width changes below.
            Context!.SaveState();
            Context.SetStrokeColor(color.CGColor);
            Context.SetLineWidth((nfloat)1);

            nfloat left = rect.GetMinX();
            nfloat top = rect.GetMinY();
            nfloat right = rect.GetMaxX();
            nfloat bottom = rect.GetMaxY();
            Context.SetFillColor(color.CGColor);
            Context.MoveTo(left, rect.GetMidY());
            // The first control point equals the start point, so the curve leaves the left edge
            // heading toward the second control point.
            Context.AddCurveToPoint(left, rect.GetMidY(), left + right * 0.15f, top + bottom * 0.1f, left + right * 0.25f, top + bottom * 0.1f);
            Context.AddCurveToPoint(left + right * 0.55f, top + bottom * 0.25f, left + right * 0.45f, top + bottom * 0.75f, left + right * 0.75f, top + bottom * 0.99f);
            Context.AddCurveToPoint(left + right * 0.75f, top + bottom * 0.99f, left + right * 0.95f, top + bottom * 0.99f, right, rect.GetMidY());
            Context.StrokePath();
            Context.RestoreState();
        }

        /// <summary>
        /// Strokes a three-segment zigzag in color at width 1. For a 30×10 rect at the origin:
        /// (0,5) → (10,5) → (20,0) → (30,10).
        /// </summary>
        internal void DrawLine(CGRect rect, UIColor color, UIColor borderColor, float borderWidth)
        {
            Context!.SaveState();
            Context.SetStrokeColor(color.CGColor);
            Context.SetLineWidth((nfloat)1);
            Context.SetFillColor(color.CGColor);
            Context.MoveTo(rect.GetMinX(), rect.GetMidY());
            Context.AddLineToPoint(rect.GetMinX() + (rect.Size.Width / 3), rect.GetMidY());
            Context.AddLineToPoint(rect.GetMaxX() - (rect.Size.Width / 3), rect.GetMinY());
            Context.AddLineToPoint(rect.GetMaxX(), rect.GetMaxY());
            Context.StrokePath();
            Context.RestoreState();
        }

        /// <summary>
        /// Strokes a stair outline in color at width 1. Vertical offsets use Width/5 rather than
        /// the height. For a 20×20 rect at the origin: (0,10) → (6.67,10) → (6.67,4) → (13.33,4) →
        /// (13.33,16) → (30,16). The last point lies half a width past the right edge.
        /// </summary>
        internal void DrawStepLine(CGRect rect, UIColor color, UIColor borderColor, nfloat borderWidth)
        {
            Context!.SaveState();
            Context.SetStrokeColor(color.CGColor);
            Context.SetLineWidth((nfloat)1);
            Context.SetFillColor(color.CGColor);
            Context.MoveTo(rect.GetMinX(), rect.GetMidY());
            Context.AddLineToPoint(rect.GetMinX() + (rect.Size.Width / 3), rect.GetMidY());
            Context.AddLineToPoint(rect.GetMinX() + (rect.Size.Width / 3), rect.GetMinY() + (rect.Size.Width / 5));
            Context.AddLineToPoint(rect.GetMaxX() - (rect.Size.Width / 3), rect.GetMinY() + (rect.Size.Width / 5));
            Context.AddLineToPoint(rect.GetMaxX() - (rect.Size.Width / 3), rect.GetMaxY() - (rect.Size.Width / 5));
            // The context does not clip to rect, so this point extends the stroke beyond it.
            Context.AddLineToPoint(rect.GetMaxX() + (rect.Size.Width / 2), rect.GetMaxY() - (rect.Size.Width / 5));
            Context.StrokePath();
            Context.RestoreState();
        }

        /// <summary>
        /// Uses the same stair as DrawStepLine, then goes down to the bottom-right corner, across
        /// to bottom-left and back up to the start. FillStroke both fills the enclosed region and
        /// outlines it, using color for both.
        /// </summary>
        internal void DrawStepArea(CGRect rect, UIColor color, UIColor borderColor, float borderWidth)
        {
            Context!.SaveState();
            Context.SetStrokeColor(color.CGColor);
            Context.SetLineWidth((nfloat)1);
            Context.SetFillColor(color.CGColor);
            Context.MoveTo(rect.GetMinX(), rect.GetMidY());
            Context.AddLineToPoint(rect.GetMinX() + (rect.Size.Width / 3), rect.GetMidY());
            Context.AddLineToPoint(rect.GetMinX() + (rect.Size.Width / 3), rect.GetMinY() + (rect.Size.Width / 5));
            Context.AddLineToPoint(rect.GetMaxX() - (rect.Size.Width / 3), rect.GetMinY() + (rect.Size.Width / 5));
            Context.AddLineToPoint(rect.GetMaxX() - (rect.Size.Width / 3), rect.GetMaxY() - (rect.Size.Width / 5));
            Context.AddLineToPoint(rect.GetMaxX() + (rect.Size.Width / 2), rect.GetMaxY() - (rect.Size.Width / 5));
            Context.AddLineToPoint(rect.GetMaxX(), rect.GetMaxY());
            Context.AddLineToPoint(rect.GetMinX(), rect.GetMaxY());
            Context.AddLineToPoint(rect.GetMinX(), rect.GetMidY());
            Context.DrawPath(CGPathDrawingMode.FillStroke);
            Context.RestoreState();
        }

        /// <summary>
        /// Strokes one cubic Bézier in color at width 1, from a quarter-height below the middle on
        /// the left to a quarter-height above it on the right. The control points sit a
        /// quarter-height outside the rect, which bends the curve into an S. For a 20×20 rect at
        /// the origin: start (0,15), controls (5,-5) and (15,25), end (20,5).
        /// </summary>
        internal void DrawSpline(CGRect rect, UIColor color, UIColor borderColor, float borderWidth)
        {
            Context!.SaveState();
            Context.SetStrokeColor(color.CGColor);
            Context.SetLineWidth((nfloat)1);
            Context.SetFillColor(color.CGColor);
            Context.MoveTo(rect.GetMinX(), rect.GetMidY() + rect.Size.Height / 4);
            Context.AddCurveToPoint(rect.GetMinX() + rect.Size.Width / 4, rect.GetMinY() - rect.Size.Height / 4, rect.GetMidX() + rect.Size.Width / 4, rect.GetMaxY() + rect.Size.Height / 4, rect.GetMaxX(), rect.GetMidY() - rect.Size.Height / 4);
            Context.StrokePath();
            Context.RestoreState();
        }

        /// <summary>
        /// Draws the DrawSpline curve, then closes it through the bottom-right and bottom-left
        /// corners and fills and strokes the region in color.
        /// </summary>
        internal void DrawSplineArea(CGRect rect, UIColor color, UIColor borderColor, float borderWidth)
        {
            Context!.SaveState();
            Context.SetStrokeColor(color.CGColor);
            Context.SetLineWidth((nfloat)1);
            Context.SetFillColor(color.CGColor);
            Context.MoveTo(rect.GetMinX(), rect.GetMidY() + rect.Size.Height / 4);
            Context.AddCurveToPoint(rect.GetMinX() + rect.Size.Width / 4, rect.GetMinY() - rect.Size.Height / 4, rect.GetMidX() + rect.Size.Width / 4, rect.GetMaxY() + rect.Size.Height / 4, rect.GetMaxX(), rect.GetMidY() - rect.Size.Height / 4);
            Context.AddLineToPoint(rect.GetMaxX(), rect.GetMaxY());
            Context.AddLineToPoint(rect.GetMinX(), rect.GetMaxY());
            // This closes at (minX, midY), a quarter-height above the curve's start, so the left
            // edge gets a short extra segment.
            Context.AddLineToPoint(rect.GetMinX(), rect.GetMidY());
            Context.DrawPath(CGPathDrawingMode.FillStroke);
            Context.RestoreState();
        }

        /// <summary>
        /// Unlike the line glyphs, the outline uses borderColor and borderWidth while the inside is
        /// filled with color. In this method "right" holds the mid X, "bottom" holds the max X and
        /// y holds the max Y.
        /// </summary>
        internal void DrawSplineRangeArea(CGRect rect, UIColor color, UIColor borderColor, float borderWidth)
        {
            Context!.SaveState();
            Context.SetStrokeColor(borderColor.CGColor);
            Context.SetLineWidth((nfloat)borderWidth);
            Context.SetFillColor(color.CGColor);
            nfloat left = rect.GetMinX();
            nfloat top = rect.GetMinY();
            nfloat right = rect.GetMidX();
            nfloat middle = rect.GetMidY();
            nfloat bottom = rect.GetMaxX();
            nfloat y = rect.GetMaxY();
            Context.MoveTo(left, y);
            // Offsets of 1 to 3 points are fixed, not scaled to rect, so these bumps stay the same
            // size in any rect.
            Context.AddLineToPoint(left, middle - 2);
            Context.AddCurveToPoint(left, middle - 2, right, middle - 1, right - 2, middle - 2);
            // The upper edge peaks toward top near the horizontal centre.
            Context.AddCurveToPoint(right - 2, middle - 2, right, top, right + 1, middle - 2);
            Context.AddCurveToPoint(right + 1, middle - 2, right + 3, middle, bottom, middle - 2);
            Context.AddLineToPoint(bottom, y);
            Context.AddCurveToPoint(bottom, y, right + 3, y + 2, right + 1, y - 1);
            // The lower edge rises toward middle near the centre, giving the band a pinched look.
            Context.AddCurveToPoint(right + 1, y - 1, right, middle + 1, right - 2, y - 1);
            Context.AddCurveToPoint(right - 2, y - 1, right - 3, y + 2, left, y);
            Context.AddLineToPoint(left, y);
            Context.DrawPath(CGPathDrawingMode.FillStroke);
            Context.RestoreState();
        }

        /// <summary>
        /// Fills a polygon with color and outlines it in borderColor at borderWidth, using the same
        /// variable meanings as DrawSplineRangeArea. For a 20×20 rect at the origin: (0,0) →
        /// (11,10) → (20,0) → (20,20) → (8,17) → (0,20) → (0,0).
        /// </summary>
        internal void DrawRangeArea(CGRect rect, UIColor color, UIColor borderColor, float borderWidth)
        {
            Context!.SaveState();
            Context.SetStrokeColor(borderColor.CGColor);
            Context.SetLineWidth((nfloat)borderWidth);
            Context.SetFillColor(color.CGColor);
            nfloat left = rect.GetMinX();
            nfloat top = rect.GetMinY();
            nfloat right = rect.GetMidX();
            nfloat middle = rect.GetMidY();
            nfloat bottom = rect.GetMaxX();
            nfloat y = rect.GetMaxY();
            Context.MoveTo(left, top);
            Context.AddLineToPoint(right + 1, middle);
            Context.AddLineToPoint(bottom, top);
            Context.AddLineToPoint(bottom, y);
            Context.AddLineToPoint(right - 2, y - 3);
            Context.AddLineToPoint(left, y);
            Context.AddLineToPoint(left, top);
            Context.DrawPath(CGPathDrawingMode.FillStroke);
            Context.RestoreState();
        }

        /// <summary>
        /// Fills a polygon with color and outlines it in borderColor at borderWidth, with a jagged
        /// top edge over a flat bottom. For a 30×30 rect at the origin: (0,15) → (10,0) → (20,20) →
        /// (30,10) → (30,30) → (0,30) → back to (0,15).
        /// </summary>
        internal void DrawArea(CGRect rect, UIColor color, UIColor borderColor, float borderWidth)
        {
            Context!.SaveState();
            Context.SetStrokeColor(borderColor.CGColor);
            Context.SetLineWidth((nfloat)borderWidth);
            Context.SetFillColor(color.CGColor);
            Context.MoveTo(rect.GetMinX(), rect.GetMidY());
            Context.AddLineToPoint(rect.GetMinX() + rect.Size.Width / 3, rect.GetMinY());
            Context.AddLineToPoint(rect.GetMaxX() - rect.Size.Width / 3, rect.GetMaxY() - rect.Size.Height / 3);
            Context.AddLineToPoint(rect.GetMaxX(), rect.GetMinY() + rect.Size.Height / 3);
            Context.AddLineToPoint(rect.GetMaxX(), rect.GetMaxY());
            Context.AddLineToPoint(rect.GetMinX(), rect.GetMaxY());
            Context.AddLineToPoint(rect.GetMinX(), rect.GetMidY());
            Context.DrawPath(CGPathDrawingMode.FillStroke);
            Context.RestoreState();
        }

        /// <summary>
        /// A zero line width leaves only the fill in color visible. For a 20×20 rect at the origin,
        /// the path runs (0,5) → (5,20), then curves via control point (10,15) to (15,20), runs to
        /// (20,5), and curves over the top via (10,-5) back to (0,5).
        /// </summary>
        internal void DrawDoughnut(CGRect rect, UIColor color, UIColor borderColor, float borderWidth)
        {
            Context!.SaveState();
            Context.SetStrokeColor(color.CGColor);
            Context.SetLineWidth((nfloat)0);
            Context.SetFillColor(color.CGColor);
            Context.MoveTo(rect.GetMinX(), rect.GetMidY() - rect.Size.Height / 4);
            Context.AddLineToPoint(rect.GetMidX() - rect.Size.Width / 4, rect.GetMaxY());
            Context.AddQuadCurveToPoint(rect.GetMidX(), rect.GetMidY() + rect.Size.Height / 4, rect.GetMidX() + rect.Size.Width / 4, rect.GetMaxY());
            Context.AddLineToPoint(rect.GetMaxX(), rect.GetMidY() - rect.Size.Height / 4);
            // The control point lies a quarter-height above the rect, so the top arc stays lower
            // than that point but still rises above the rect's top.
            Context.AddQuadCurveToPoint(rect.GetMidX(), rect.GetMinY() - rect.Size.Height / 4, rect.GetMinX(), rect.GetMidY() - rect.Size.Height / 4);
            Context.DrawPath(CGPathDrawingMode.FillStroke);
            Context.RestoreState();
        }
    }
}
