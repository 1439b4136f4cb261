/*
 * Draws small shape icons and chart-type markers into the shared Core Graphics `Context` of the
 * partial `DrawingContext` class. Each method that builds a path saves the graphics state first
 * and restores it afterwards, so stroke color, line width, fill and dash settings don't carry over
 * to later drawing. Vertices come from the rect's min, mid and max edges, shifted by fractions of
 * its width or height, and every shape is rendered with FillStroke. `DrawPolar` and `DrawRadar`
 * only pass an inset rectangle on to `DrawCircle` and `DrawPentagon`. The dashed `DrawRectangle`
 * overload reads and then clears the shared `Segment` field, so a gradient set there is used by
 * one rectangle call only.
 */
using System;
using System.Drawing;
using Foundation;
using UIKit;
using CoreGraphics;
using CoreFoundation;
using CoreText;

namespace BriteZo.iOS
{
	internal partial class DrawingContext : Drawing
	{
		internal void DrawPie(CGRect rect, UIColor color, UIColor borderColor, float borderWidth)
		{
			Context.SaveState ();
			Context.SetStrokeColor (color.CGColor);
			Context.SetLineWidth (0);
			Context.SetFillColor (color.CGColor);
			
			// The start point is on the left edge, a quarter of the height above the middle. The
			// path goes to bottom-center, across to the same height on the right edge, then curves
			// back through a control point a quarter height above the top. For a 40x40 rect at the
			// origin the points are (0,10), (20,40), (40,10), with control (20,-10). The curve's
			// peak is 0.25*10 + 0.5*(-10) + 0.25*10 = 0, which touches the top edge.
			Context.MoveTo (rect.GetMinX (), rect.GetMidY () - rect.Size.Height / 4);
			Context.AddLineToPoint (rect.GetMidX (), rect.GetMaxY ());
			Context.AddLineToPoint (rect.GetMaxX (), rect.GetMidY () - rect.Size.Height / 4);			
			Context.AddQuadCurveToPoint (rect.GetMidX (), rect.GetMinY () - rect.Size.Height /4, rect.GetMinX (), rect.GetMidY () - rect.Size.Height / 4);
			
			Context.DrawPath (CGPathDrawingMode.FillStroke);
			
			Context.RestoreState ();
		}

		internal void DrawCandle(CGRect rect, UIColor color, UIColor borderColor, float borderWidth)
		{	
			Context.SaveState ();
			Context.SetStrokeColor (color.CGColor);
			Context.SetLineWidth (1);
			Context.SetFillColor (color.CGColor);
			
			// The first subpath starts at top-center and drops to the body's top edge. It then
			// goes around the body, which spans from a quarter height below the top to a quarter
			// height above the bottom, and ends back at the body's top middle. For a rect at y=0
			// with height 40, the body spans y=10 to y=30.
			Context.MoveTo (rect.GetMidX (), rect.GetMinY ());
			Context.AddLineToPoint (rect.GetMidX (), rect.GetMinY () + rect.Size.Height / 4);
			Context.AddLineToPoint (rect.GetMaxX (), rect.GetMinY () + rect.Size.Height / 4);
			Context.AddLineToPoint (rect.GetMaxX (), rect.GetMaxY () - rect.Size.Height / 4);
			Context.AddLineToPoint (rect.GetMinX (), rect.GetMaxY () - rect.Size.Height / 4);
			Context.AddLineToPoint (rect.GetMinX (), rect.GetMinY () + rect.Size.Height / 4);
			Context.AddLineToPoint (rect.GetMidX (), rect.GetMinY () + rect.Size.Height / 4);
			
			// The wick is a separate subpath. It starts a quarter height above the rect and runs
			// to the bottom, so for height 40 it spans y=-10 to y=40 and extends outside the rect.
			// Being a single open line, it adds no filled area, only a stroke.
			Context.MoveTo (rect.GetMidX (), rect.GetMinY () - rect.Size.Height / 4);
			Context.AddLineToPoint (rect.GetMidX (), rect.GetMaxY ());
			
			Context.DrawPath (CGPathDrawingMode.FillStroke);
			
			Context.RestoreState ();
		}
		
		internal void DrawOHLC(CGRect rect, UIColor color, UIColor borderColor, float borderWidth)
		{
			Context.SaveState ();
			Context.SetStrokeColor (color.CGColor);
			Context.SetLineWidth (1);
			Context.SetFillColor (color.CGColor);
			
			// Three separate one-segment subpaths: a full-height vertical line at the center, a
			// tick from center to right edge at mid height, and a tick from left edge to center
			// along the bottom. They enclose no area, so FillStroke shows only the 1-point
			// strokes.
			Context.MoveTo (rect.GetMidX (), rect.GetMinY ());
			Context.AddLineToPoint (rect.GetMidX (), rect.GetMaxY ());
			Context.MoveTo (rect.GetMidX (), rect.GetMidY ());
			Context.AddLineToPoint (rect.GetMaxX (), rect.GetMidY ());
			Context.MoveTo (rect.GetMinX (), rect.GetMaxY ());
			Context.AddLineToPoint (rect.GetMidX (), rect.GetMaxY ());
			
			Context.DrawPath (CGPathDrawingMode.FillStroke);
			
			Context.RestoreState ();
		}

		internal void DrawTriangle(CGRect rect, UIColor color, UIColor borderColor, float borderWidth)
		{	
			Context.SaveState ();
			Context.SetStrokeColor (borderColor.CGColor);
			Context.SetLineWidth ((nfloat)borderWidth);
			Context.SetFillColor (color.CGColor);
			
			// The apex is at top-center and the base runs along the bottom edge. The explicit line
			// back to the start is followed by ClosePath, which marks the subpath closed so the
			// stroke joins at that corner instead of ending in caps.
			Context.MoveTo (rect.GetMinX (), rect.GetMaxY ());
			Context.AddLineToPoint (rect.GetMidX (), rect.GetMinY ());
			Context.AddLineToPoint (rect.GetMaxX (), rect.GetMaxY ());
			Context.AddLineToPoint (rect.GetMinX (), rect.GetMaxY ());			
			
			Context.ClosePath();
			Context.DrawPath (CGPathDrawingMode.FillStroke);
			
			Context.RestoreState ();
		}
		
		internal void DrawInvertedTriangle(CGRect rect, UIColor color, UIColor borderColor, float borderWidth)
		{	
			Context.SaveState ();
			Context.SetStrokeColor (borderColor.CGColor);
			Context.SetLineWidth ((nfloat)borderWidth);
			Context.SetFillColor (color.CGColor);

			// The base runs along the top edge and the apex is at bottom-center, which mirrors
			// `DrawTriangle` vertically.
			Context.MoveTo (rect.GetMinX (), rect.GetMinY ());
			Context.AddLineToPoint (rect.GetMaxX (), rect.GetMinY ());
			Context.AddLineToPoint (rect.GetMidX (), rect.GetMaxY ());
			Context.AddLineToPoint (rect.GetMinX (), rect.GetMinY ());			
			
			Context.ClosePath();
			Context.DrawPath (CGPathDrawingMode.FillStroke);
			
			Context.RestoreState ();
		}

		internal void DrawPolar(CGRect rect, UIColor color, UIColor borderColor, float borderWidth)
		{						
			// The rect is truncated to whole numbers and inset by 1 on every side. For example,
			// (10.7, 5.2, 30, 20) becomes (11, 6, 28, 18). The 1-point stroke is centered on the
			// path, so the inset keeps its outer half within the original bounds.
			var x = (int)(rect.X + 1);
			var y = (int)rect.Y + 1;
			var width = (int)rect.Size.Width - 2;
			var height = (int)rect.Size.Height - 2;
			
			// The fill is Clear and `color` is used as the border, so only an outline ring is
			// drawn.
			this.DrawCircle (new Rectangle(x, y, width, height), UIColor.Clear, color, 1);
		}
		
		internal void DrawRadar(CGRect rect, UIColor color, UIColor borderColor, float borderWidth)
		{						
			  // The same truncate-and-inset step as `DrawPolar`; the result is a pentagon outline
			  // in `color` with a clear fill.
			  var x = (int)rect.X + 1;
			  var y = (int)rect.Y + 1;
			  var width = (int)rect.Size.Width - 2;
			  var height = (int)rect.Size.Height - 2;
			  this.DrawPentagon (new Rectangle(x, y, width, height), UIColor.Clear, color, 1);
		}
		
		internal void DrawCircle(CGRect rect, UIColor color, UIColor borderColor, nfloat borderWidth)
		{
			Context.SaveState ();
			Context.SetStrokeColor (borderColor.CGColor);
			Context.SetLineWidth (borderWidth);
			Context.SetFillColor (color.CGColor);
			
			// The ellipse is inscribed in `rect`, so a non-square rect gives an oval rather than a
			// circle.
			Context.AddEllipseInRect (rect);
			
			Context.DrawPath (CGPathDrawingMode.FillStroke);
			
			Context.RestoreState ();
		}
		
		internal void DrawRectangle(CGRect rect, UIColor color, UIColor borderColor, nfloat borderWidth, nfloat[] dashes)
		{
			Context.SaveState ();
			Context.SetLineWidth (borderWidth);
			
			// A dash pattern is set only when the array has entries; the phase is 0, so the
			// pattern starts at the path's first point.
			if(dashes != null && dashes.Length > 0)
				Context.SetLineDash(0, dashes, dashes.Length);
			
			// Check if this is a segment with a gradient color
			if (this.Segment != null && this.Segment.GradientColor != null) {
				// Clip to the rectangle
				Context.AddRect (rect);
				// Clip consumes the current path, so everything the segment paints afterwards is
				// confined to `rect`.
				Context.Clip ();

				// Apply the gradient
				this.Segment.ApplyGradientColors (Context);

				// Restore state
				Context.RestoreState ();

				// Reset segment
				this.Segment = null;

				// Just stroke if necessary
				if (borderColor != null) {
					// `Segment` was cleared above, so this recursive call takes the plain branch.
					// That call draws only the border, dashed again if `dashes` is set, with a
					// Clear fill so the gradient stays visible. When `borderColor` is null, no
					// outline is drawn.
					this.DrawRectangle (rect, UIColor.Clear, borderColor, borderWidth, dashes);
				}
			} else {
				Context.SetStrokeColor (borderColor.CGColor);
				Context.SetFillColor (color.CGColor);
				Context.AddRect (rect);
				Context.DrawPath (CGPathDrawingMode.FillStroke);
				Context.RestoreState ();
			}
		}
		
		internal void DrawRectangle(CGRect rect, UIColor color, UIColor borderColor, nfloat borderWidth)
		{
			Context.SaveState ();
			Context.SetStrokeColor (borderColor.CGColor);
			// The stroke is centered on the rect's edges and clipped to the rect, so only its
			// inner half shows. Doubling the width makes the visible border equal `borderWidth`;
			// for example, a width of 1 gives a 2-point stroke, 1 point of which is visible.
			Context.SetLineWidth (borderWidth * 2);
			Context.SetFillColor (color.CGColor);
			Context.ClipToRect (rect);
			
			Context.AddRect (rect);
			
			Context.DrawPath (CGPathDrawingMode.FillStroke);
			
			Context.RestoreState ();
		}
		
		internal void DrawDiamond(CGRect rect, UIColor color, UIColor borderColor, nfloat borderWidth)
		{
			// Create the diamond path
			// We will use a square a use 45 degree angle to draw a diamond
			Context.SaveState ();
			Context.SetStrokeColor (borderColor.CGColor);
			Context.SetLineWidth (borderWidth);
			Context.SetFillColor (color.CGColor);
			
			// Path
			Context.MoveTo (rect.GetMidX (), rect.GetMinY ());
			// The vertices are the midpoints of the four edges, taken clockwise from the top.
			Context.AddLineToPoint (rect.GetMaxX (), rect.GetMidY ());
			Context.AddLineToPoint (rect.GetMidX (), rect.GetMaxY ());
			Context.AddLineToPoint (rect.GetMinX (), rect.GetMidY ());
			Context.AddLineToPoint (rect.GetMidX (), rect.GetMinY ());
			
			// Close
			Context.ClosePath ();
			
			// Draw
			Context.DrawPath (CGPathDrawingMode.FillStroke);
			
			// Restore state
			Context.RestoreState ();
		}
		
		internal void DrawPlus(CGRect rect, UIColor color, UIColor borderColor, nfloat borderWidth)
		{
			// Create the plus sign
			Context.SaveState ();
			Context.SetStrokeColor (borderColor.CGColor);
			Context.SetLineWidth (borderWidth);
			Context.SetFillColor (color.CGColor);
			
			// Path
			Context.MoveTo (rect.GetMidX () + rect.Width / 5, rect.GetMinY ());
			// Each arm is two fifths of the rect wide, one fifth either side of the center line.
			// For a 50x50 rect at the origin, the vertical arm spans x=15 to 35 and the horizontal
			// arm spans y=15 to 35, giving a 12-vertex outline.
			Context.AddLineToPoint (rect.GetMidX () + rect.Width / 5, rect.GetMidY () - rect.Height / 5);
			Context.AddLineToPoint (rect.GetMaxX (), rect.GetMidY () - rect.Height / 5);
			Context.AddLineToPoint (rect.GetMaxX (), rect.GetMidY () + rect.Height / 5);
			Context.AddLineToPoint (rect.GetMidX () + rect.Width / 5, rect.GetMidY () + rect.Height / 5);
			Context.AddLineToPoint (rect.GetMidX () + rect.Width / 5, rect.GetMaxY ());
			Context.AddLineToPoint (rect.GetMidX () - rect.Width / 5, rect.GetMaxY ());
			Context.AddLineToPoint (rect.GetMidX () - rect.Width / 5, rect.GetMidY () + rect.Height / 5);
			Context.AddLineToPoint (rect.GetMinX (), rect.GetMidY () + rect.Height / 5);
			Context.AddLineToPoint (rect.GetMinX (), rect.GetMidY () - rect.Height / 5);
			Context.AddLineToPoint (rect.GetMidX () - rect.Width / 5, rect.GetMidY () - rect.Height / 5);
			Context.AddLineToPoint (rect.GetMidX () - rect.Width / 5, rect.GetMinY ());
			Context.AddLineToPoint (rect.GetMidX () + rect.Width / 5, rect.GetMinY ());
			
			// Close
			Context.ClosePath ();
			
			// Draw
			Context.DrawPath (CGPathDrawingMode.FillStroke);
			
			// Restore state
			Context.RestoreState ();
		}

		internal void DrawCross(CGRect rect, UIColor color, UIColor borderColor, nfloat borderWidth)
		{
			// Create the cross path
			// We will use a square a use 45 degree angle to draw a cross
			Context.SaveState ();
			Context.SetStrokeColor (borderColor.CGColor);
			Context.SetLineWidth (borderWidth);
			Context.SetFillColor (color.CGColor);
			
			// Path
			Context.MoveTo (rect.GetMaxX () - rect.Width / 5, rect.GetMinY ());
			// Each diagonal arm meets the rect corners over a fifth of the width or height. The
			// inner notches sit a fifth away from the center. For a 50x50 rect the points run
			// (40,0), (50,10), (35,25), (50,40), (40,50), (25,35), (10,50), (0,40), (15,25),
			// (0,10), (10,0), (25,15).
			Context.AddLineToPoint (rect.GetMaxX (), rect.GetMinY () + rect.Height / 5);
			Context.AddLineToPoint (rect.GetMidX () + rect.Width / 5, rect.GetMidY ());
			Context.AddLineToPoint (rect.GetMaxX (), rect.GetMaxY () - rect.Height / 5);
			Context.AddLineToPoint (rect.GetMaxX () - rect.Width / 5, rect.GetMaxY ());
			Context.AddLineToPoint (rect.GetMidX (), rect.GetMidY () + rect.Height / 5);
			Context.AddLineToPoint (rect.GetMinX () + rect.Width / 5, rect.GetMaxY ());
			Context.AddLineToPoint (rect.GetMinX (), rect.GetMaxY () - rect.Height / 5);
			Context.AddLineToPoint (rect.GetMidX () - rect.Width / 5, rect.GetMidY ());
			Context.AddLineToPoint (rect.GetMinX (), rect.GetMinY () + rect.Height / 5);
			Context.AddLineToPoint (rect.GetMinX () + rect.Width / 5, rect.GetMinY ());
			Context.AddLineToPoint (rect.GetMidX (), rect.GetMidY () - rect.Height / 5);
			Context.AddLineToPoint (rect.GetMaxX () - rect.Width / 5, rect.GetMinY ());
			
			// Close
			Context.ClosePath ();
			
			// Draw
			Context.DrawPath (CGPathDrawingMode.FillStroke);
			
			// Restore state
			Context.RestoreState ();
		}

		internal void DrawHorizontalLine(CGRect rect, UIColor color, UIColor borderColor, nfloat borderWidth)
		{
			// Create the horizontal line path
			Context.SaveState ();
			Context.SetStrokeColor (borderColor.CGColor);
			Context.SetLineWidth (borderWidth);
			Context.SetFillColor (color.CGColor);
			
			// Path
			Context.MoveTo (rect.GetMinX (), rect.GetMidY () - rect.Height / 5);
			// The bar spans the full width and is two fifths of the height tall, centered
			// vertically; a rect 50 high gives a bar from y=15 to y=35.
			Context.AddLineToPoint (rect.GetMaxX (), rect.GetMidY () - rect.Height / 5);
			Context.AddLineToPoint (rect.GetMaxX (), rect.GetMidY () + rect.Height / 5);
			Context.AddLineToPoint (rect.GetMinX (), rect.GetMidY () + rect.Height / 5);
			Context.AddLineToPoint (rect.GetMinX (), rect.GetMidY () - rect.Height / 5);			
			
			// Close
			Context.ClosePath ();
			
			// Draw
			Context.DrawPath (CGPathDrawingMode.FillStroke);
			
			// Restore state
			Context.RestoreState ();
		}

		internal void DrawVerticalLine(CGRect rect, UIColor color, UIColor borderColor, nfloat borderWidth)
		{
			// Create the vertical line path
			Context.SaveState ();
			Context.SetStrokeColor (borderColor.CGColor);
			Context.SetLineWidth (borderWidth);
			Context.SetFillColor (color.CGColor);
			
			// Path
			Context.MoveTo (rect.GetMidX () + rect.Width / 5, rect.GetMinY ());
			// The bar spans the full height and is two fifths of the width wide, centered
			// horizontally.
			Context.AddLineToPoint (rect.GetMidX () + rect.Width / 5, rect.GetMaxY ());
			Context.AddLineToPoint (rect.GetMidX () - rect.Width / 5, rect.GetMaxY ());
			Context.AddLineToPoint (rect.GetMidX () - rect.Width / 5, rect.GetMinY ());
			Context.AddLineToPoint (rect.GetMidX () + rect.Width / 5, rect.GetMinY ());
			
			// Close
			Context.ClosePath ();
			
			// Draw
			Context.DrawPath (CGPathDrawingMode.FillStroke);
			
			// Restore state
			Context.RestoreState ();
		}


		internal void DrawPentagon(CGRect rect, UIColor color, UIColor borderColor, nfloat borderWidth)
		{
			// Save state
			Context.SaveState ();
			
			// Set our line preferences
			Context.SetStrokeColor (borderColor.CGColor);
			Context.SetLineWidth (borderWidth);
			Context.SetFillColor (color.CGColor);
			
			// Draw the pentagon
			Context.MoveTo (rect.GetMidX (), rect.GetMinY ());
			// The apex is at top-center, and the shoulders sit on the side edges a third of the
			// way down. The base corners are inset a fifth of the width. For a 30x30 rect: (15,0),
			// (30,10), (24,30), (6,30), (0,10).
			Context.AddLineToPoint (rect.GetMaxX (), rect.GetMinY () + rect.Height / 3);
			Context.AddLineToPoint (rect.GetMaxX () - rect.Width / 5, rect.GetMaxY ());
			Context.AddLineToPoint (rect.GetMinX () + rect.Width / 5, rect.GetMaxY ());
			Context.AddLineToPoint (rect.GetMinX (), rect.GetMinY () + rect.Height / 3);
			Context.AddLineToPoint (rect.GetMidX (), rect.GetMinY ());
			
			// Close
			Context.ClosePath ();
			
			// Draw
			Context.DrawPath (CGPathDrawingMode.FillStroke);
			
			// Restore state
			Context.RestoreState ();
		}

		internal void DrawHexagon(CGRect rect, UIColor color, UIColor borderColor, nfloat borderWidth)
		{
			// Save state
			Context.SaveState ();
			
			// Set our line preferences
			Context.SetStrokeColor (borderColor.CGColor);
			Context.SetLineWidth (borderWidth);
			Context.SetFillColor (color.CGColor);
			
			// Draw the hexagon
			Context.MoveTo (rect.GetMidX (), rect.GetMinY ());
			// The hexagon points up and down at top- and bottom-center. Its vertical sides run
			// from a quarter to three quarters of the height, so a 40-high rect gives sides from
			// y=10 to y=30.
			Context.AddLineToPoint (rect.GetMaxX (), rect.GetMinY () + rect.Height / 4);
			Context.AddLineToPoint (rect.GetMaxX (), rect.GetMaxY () - rect.Height / 4);
			Context.AddLineToPoint (rect.GetMidX (), rect.GetMaxY ());
			Context.AddLineToPoint (rect.GetMinX (), rect.GetMaxY () - rect.Height / 4);
			Context.AddLineToPoint (rect.GetMinX (), rect.GetMinY () + rect.Height / 4);
			Context.AddLineToPoint (rect.GetMidX (), rect.GetMinY ());
			
			// Close
			Context.ClosePath ();
			
			// Draw
			Context.DrawPath (CGPathDrawingMode.FillStroke);
			
			// Restore state
			Context.RestoreState ();
		}
	}
}
