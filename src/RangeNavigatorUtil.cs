using System;
using System.Runtime.InteropServices;

using CoreGraphics;
using Foundation;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Static drawing helpers for range navigator thumbs. Every shape method saves and restores the
    /// graphics state, so the stroke, fill and line width it sets never reach the caller's later
    /// drawing.
    /// </summary>
    internal static class RangeNavigatorUtil
    {
        /// <summary>
        /// Checks the value and returns the appropriate value, that not exceeds the bounds values
        /// </summary>
        /// <param name="value">Value</param>
        /// <param name="upper">Upper bound</param>
        /// <param name="lower">Lower bound</param>
        /// <returns>value</returns>
        internal static double CheckBound(double value, double upper, double lower)
        {
            // Lower is applied first and upper last, so when lower is above upper the result is
            // always upper. For example, value 5 with upper 10 and lower 20 returns 10.
            return Math.Min(Math.Max(value, lower), upper);
        }

        /// <summary>
        /// Draw dash line in Ui graphics context
        /// </summary>
        /// <param name="ctx">Ui graphics context</param>
        /// <param name="dashes">Dash array</param>
        internal static void DrawLineDash(CGContext ctx, NSArray dashes)
        {
            // An empty array gives a length of zero, and the loop then passes an empty dash
            // pattern.
            var length = (int)dashes.Count;
            var dashArray = new NFloat[length];
            for (var index = 0; index < length; index++)
            {
                // Each item is read as an NSNumber. An item of any other type will not convert to
                // a dash length.
                dashArray[index] = dashes.GetItem<NSNumber>((nuint)index).NFloatValue;
            }

            // The phase is zero, so the dash pattern starts at the beginning of each stroked path.
            ctx.SetLineDash(0, dashArray, length);
        }

        /// <summary>
        /// Draw rectangle in Ui graphics context
        /// </summary>
        /// <param name="ctx">Graphics context</param>
        /// <param name="rect">Rect</param>
        /// <param name="color">Fill color</param>
        /// <param name="borderColor">Stroke color</param>
        /// <param name="borderWidth">Stroke width</param>
        internal static void DrawRectangle(CGContext ctx,
            CGRect rect,
            UIColor color,
            UIColor borderColor,
            NFloat borderWidth)
        {
            ctx.SaveState();
            ctx.SetStrokeColor(borderColor.CGColor);
            ctx.SetLineWidth(borderWidth);
            ctx.SetFillColor(color.CGColor);
            ctx.AddRect(rect);
            ctx.DrawPath(CGPathDrawingMode.FillStroke);
            ctx.RestoreState();
        }

        /// <summary>
        /// Draw circle in Ui graphics context
        /// </summary>
        /// <param name="ctx">Graphics context</param>
        /// <param name="rect">Rect</param>
        /// <param name="color">Fill color</param>
        /// <param name="borderColor">Stroke color</param>
        /// <param name="borderWidth">Stroke width</param>
        internal static void DrawCircle(CGContext ctx,
            CGRect rect,
            UIColor color,
            UIColor borderColor,
            NFloat borderWidth)
        {
            ctx.SaveState();
            ctx.SetStrokeColor(borderColor.CGColor);
            ctx.SetLineWidth(borderWidth);
            ctx.SetFillColor(color.CGColor);
            ctx.AddEllipseInRect(rect);
            ctx.DrawPath(CGPathDrawingMode.FillStroke);
            ctx.RestoreState();
        }

        /// <summary>
        /// Draw diamond in Ui graphics context
        /// </summary>
        /// <param name="ctx">Graphics context</param>
        /// <param name="rect">Rect</param>
        /// <param name="color">Fill color</param>
        /// <param name="borderColor">Stroke color</param>
        /// <param name="borderWidth">Stroke width</param>
        internal static void DrawDiamond(CGContext ctx,
            CGRect rect,
            UIColor color,
            UIColor borderColor,
            NFloat borderWidth)
        {
            ctx.SaveState();
            ctx.SetStrokeColor(borderColor.CGColor);
            ctx.SetLineWidth(borderWidth);
            ctx.SetFillColor(color.CGColor);
            // The path runs clockwise from top-middle through right-middle, bottom-middle and
            // left-middle, then closes, so the fill covers the whole diamond.
            ctx.MoveTo(rect.GetMidX(), rect.GetMinY());
            ctx.AddLineToPoint(rect.GetMaxX(), rect.GetMidY());
            ctx.AddLineToPoint(rect.GetMidX(), rect.GetMaxY());
            ctx.AddLineToPoint(rect.GetMinX(), rect.GetMidY());
            ctx.AddLineToPoint(rect.GetMidX(), rect.GetMinY());
            ctx.ClosePath();
            ctx.DrawPath(CGPathDrawingMode.FillStroke);
            ctx.RestoreState();
        }

        /// <summary>
        /// Draw right arrow in Ui graphics context
        /// </summary>
        /// <param name="ctx">Graphics context</param>
        /// <param name="rect">Rect</param>
        /// <param name="color">Fill color</param>
        /// <param name="borderColor">Stroke color</param>
        /// <param name="borderWidth">Stroke width</param>
        internal static void DrawRightArrow(CGContext ctx,
            CGRect rect,
            UIColor color,
            UIColor borderColor,
            NFloat borderWidth)
        {
            ctx.SaveState();
            ctx.SetStrokeColor(borderColor.CGColor);
            ctx.SetLineWidth(borderWidth);
            ctx.SetFillColor(color.CGColor);
            // The chevron runs from top-middle to right-middle to bottom-middle. It is not closed,
            // so the fill covers only the area between those three points.
            ctx.MoveTo(rect.GetMidX(), rect.GetMinY());
            ctx.AddLineToPoint(rect.GetMaxX(), rect.GetMidY());
            ctx.AddLineToPoint(rect.GetMidX(), rect.GetMaxY());
            // MoveTo starts a separate subpath for the shaft, from left-middle to the centre. A
            // single straight line adds no fill area, so the shaft is only stroked.
            ctx.MoveTo(rect.GetMinX(), rect.GetMidY());
            ctx.AddLineToPoint(rect.GetMidX(), rect.GetMidY());
            ctx.DrawPath(CGPathDrawingMode.FillStroke);
            ctx.RestoreState();
        }

        /// <summary>
        /// Draw left arrow in Ui graphics context
        /// </summary>
        /// <param name="ctx">Graphics context</param>
        /// <param name="rect">Rect</param>
        /// <param name="color">Fill color</param>
        /// <param name="borderColor">Stroke color</param>
        /// <param name="borderWidth">Stroke width</param>
        internal static void DrawLeftArrow(CGContext ctx,
            CGRect rect,
            UIColor color,
            UIColor borderColor,
            NFloat borderWidth)
        {
            ctx.SaveState();
            ctx.SetStrokeColor(borderColor.CGColor);
            ctx.SetLineWidth(borderWidth);
            ctx.SetFillColor(color.CGColor);
            // This mirrors the right arrow with the chevron pointing to min X. Unlike the right
            // arrow, ClosePath here closes only the shaft subpath.
            ctx.MoveTo(rect.GetMidX(), rect.GetMinY());
            ctx.AddLineToPoint(rect.GetMinX(), rect.GetMidY());
            ctx.AddLineToPoint(rect.GetMidX(), rect.GetMaxY());
            ctx.MoveTo(rect.GetMaxX(), rect.GetMidY());
            ctx.AddLineToPoint(rect.GetMidX(), rect.GetMidY());
            ctx.ClosePath();
            ctx.DrawPath(CGPathDrawingMode.FillStroke);
            ctx.RestoreState();
        }

        /// <summary>
        /// Draw default shape in Ui graphics context
        /// </summary>
        /// <param name="ctx">Graphics context</param>
        /// <param name="rect">Rect</param>
        /// <param name="color">Fill color</param>
        /// <param name="borderColor">Stroke color</param>
        /// <param name="borderWidth">Stroke width</param>
        internal static void DrawDefaultShape(
            CGContext ctx,
            CGRect rect,
            UIColor color,
            UIColor borderColor,
            NFloat borderWidth)
        {
            // The four corners are taken from the rect's origin and size, and the rounded outline
            // is built between them.
            CGPoint topLeftCorner = new(rect.Location.X, rect.Location.Y), topRightCorner = new(rect.Location.X + rect.Size.Width, rect.Location.Y), bottomRightCorner = new(rect.Location.X + rect.Size.Width, rect.Location.Y + rect.Size.Height), bottomLeftCorner = new(rect.Location.X, rect.Location.Y + rect.Size.Height);
            // This is the corner inset and the radius of each quadratic corner curve. A rect
            // narrower or shorter than 8 points makes the straight edges run backwards.
            NFloat partHeight = 4;

            ctx.SaveState();
            ctx.SetStrokeColor(borderColor.CGColor);
            ctx.SetLineWidth(borderWidth);
            ctx.SetFillColor(color.CGColor);
            ctx.MoveTo(topLeftCorner.X + partHeight, topLeftCorner.Y);
            ctx.AddLineToPoint(topRightCorner.X - partHeight, topRightCorner.Y);
            // The control point sits on the real corner, so the curve rounds the corner between
            // points 4 points in from it along each edge.
            ctx.AddQuadCurveToPoint(
                topRightCorner.X,
                topRightCorner.Y,
                topRightCorner.X,
                topRightCorner.Y + partHeight);
            ctx.AddLineToPoint(bottomRightCorner.X, bottomRightCorner.Y - partHeight);
            ctx.AddQuadCurveToPoint(
                bottomRightCorner.X,
                bottomRightCorner.Y,
                bottomRightCorner.X - partHeight,
                bottomRightCorner.Y);
            ctx.AddLineToPoint(bottomLeftCorner.X + partHeight, bottomLeftCorner.Y);
            ctx.AddQuadCurveToPoint(
                bottomLeftCorner.X,
                bottomLeftCorner.Y,
                bottomLeftCorner.X,
                bottomLeftCorner.Y - partHeight);
            ctx.AddLineToPoint(topLeftCorner.X, topLeftCorner.Y + partHeight);
            ctx.AddQuadCurveToPoint(
                topLeftCorner.X,
                topLeftCorner.Y,
                topLeftCorner.X + partHeight,
                topLeftCorner.Y);

            // The two grip lines sit a fifth of the width either side of the centre and are inset
            // 6 points from top and bottom. For a 20x30 rect at the origin, they are at x=6 and
            // x=14, running from y=24 to y=6.
            ctx.SetLineWidth(borderWidth);
            ctx.MoveTo(((bottomLeftCorner.X + bottomRightCorner.X) / 2) - (rect.Size.Width / 5), bottomLeftCorner.Y - 6);
            ctx.AddLineToPoint(((bottomLeftCorner.X + bottomRightCorner.X) / 2) - (rect.Size.Width / 5), topLeftCorner.Y + 6);

            ctx.MoveTo(((bottomLeftCorner.X + bottomRightCorner.X) / 2) + (rect.Size.Width / 5), bottomLeftCorner.Y - 6);
            ctx.AddLineToPoint(((bottomLeftCorner.X + bottomRightCorner.X) / 2) + (rect.Size.Width / 5), topLeftCorner.Y + 6);
            // The grip lines are open subpaths in the same path as the outline, so one FillStroke
            // draws the filled body and strokes both grips.
            ctx.DrawPath(CGPathDrawingMode.FillStroke);
            ctx.RestoreState();
        }
    }
}
