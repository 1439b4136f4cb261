using CoreGraphics;
using UIKit;

namespace BriteZo.iOS;

partial class DrawingContext : Drawing
{
	/// <summary>
	/// Method in always draws a <see cref="CGPath"/> by taking its coordinates from a method's parameter list.
	/// </summary>
	/// <param name="chartSegmentPaint">Paint for the chart segment.</param> 
	/// <param name="values">Resultant coordinates.</param> 
	/// <param name="isBroken">True when it is a broken funnel and vice versa.</param> 
	internal override void DrawFunnelPath(ChartSegmentPaint chartSegmentPaint, float[] values, bool isBroken)
	{
		// The path is built inside a saved state because the gradient branch clips to it, and only
		// RestoreState can undo a clip.
		Context.SaveState();
		// values holds x,y pairs indexed 0 to 11. Pairs 2 and 5 (indices 4,5 and 10,11) are read
		// only when isBroken is true, so a plain funnel needs at least 10 entries and a broken one
		// 12.
		Context.MoveTo(values[0], values[1]);
		Context.AddLineToPoint(values[2], values[3]);
		if (isBroken)
		{
			Context.AddLineToPoint(values[4], values[5]);
		}
		Context.AddLineToPoint(values[6], values[7]);
		Context.AddLineToPoint(values[8], values[9]);
		if (isBroken)
		{
			Context.AddLineToPoint(values[10], values[11]);
		}
		var segment = chartSegmentPaint.Segment;
		// A gradient segment is drawn by clipping to the funnel outline and letting the segment
		// paint its gradient inside it; otherwise the path is filled with the solid paint colour.
		if (segment.Gradient != null)
		{
			Context.SetAlpha((nfloat)segment.Alpha);
			// Clip consumes the current path, so the outline below has to be rebuilt from values
			// before it can be stroked.
			Context.Clip();
			segment.ApplyGradientColors(Context);
			// Both branches end the state here, so the clip and alpha never reach the outline
			// stroke or later drawing.
			Context.RestoreState();
		}
		else
		{
			Context.ClosePath();
			Context.SetFillColor(chartSegmentPaint.Color.CGColor);
			// FillPath also consumes the path, which is the other reason the stroke rebuilds it.
			Context.FillPath();
			Context.RestoreState();
		}

		// The outline is drawn only for a non-null stroke colour, a positive width and a colour
		// other than UIColor.Clear, so zero-width or clear strokes cost no path work.
		if (chartSegmentPaint.Stroke is not null && (double)chartSegmentPaint.StrokeWidth > 0 && !Equals(chartSegmentPaint.Stroke, UIColor.Clear))
		{
			Context.SaveState();
			// These points must stay in the same order as the fill path above, or the outline will
			// not match the filled shape.
			Context.MoveTo(values[0], values[1]);
			Context.AddLineToPoint(values[2], values[3]);
			if (isBroken)
			{
				Context.AddLineToPoint(values[4], values[5]);
			}
			Context.AddLineToPoint(values[6], values[7]);
			Context.AddLineToPoint(values[8], values[9]);
			if (isBroken)
			{
				Context.AddLineToPoint(values[10], values[11]);
			}
			Context.ClosePath();
			Context.SetStrokeColor(chartSegmentPaint.Stroke.CGColor);
			Context.SetLineWidth((nfloat)chartSegmentPaint.StrokeWidth);
			Context.StrokePath();
			Context.RestoreState();
		}
	}

	/// <summary>
	/// Draw a rectangle with specific stroke color, width and background color.
	/// </summary>
	/// <param name="left">The x-axis coordinate of left side of the rectangle</param>
	/// <param name="top">The y-axis coordinate of top side of the rectangle</param>
	/// <param name="right">The x-axis coordinate of right side of the rectangle</param>
	/// <param name="bottom">The y-axis coordinate of bottom side of the rectangle</param>
	/// <param name="style">The label style to be applied.</param>
	internal override void DrawRect(float left, float top, float right, float bottom, FTLabelStyle style)
	{
		Context.SaveState();
		var rect = new System.Drawing.RectangleF(left, top, right - left, bottom - top);
		Context.SetStrokeColor(style.StrokeColor.CGColor);
		// The stroke is centred on the edge and the rectangle clip below removes its outer half,
		// so doubling the width leaves a visible border of StrokeWidth. For example, StrokeWidth 1
		// sets a 2-point line, of which 1 point shows inside.
		Context.SetLineWidth(style.StrokeWidth * 2);
		// A null background is written back onto the style as clear, so the caller's style object
		// is changed by this call.
		style.BackgroundColor ??= UIColor.Clear;
		Context.SetFillColor(style.BackgroundColor.CGColor);
		// The clip must come before the stroke to hide the outer half of the doubled line.
		Context.ClipToRect(rect);
		Context.FillRect(rect);
		Context.AddRect(rect);
		Context.StrokePath();
		Context.RestoreState();
	}

	/// <summary>
	/// Draw a rectangle with specific fill color, stroke color, and stroke width.
	/// </summary>
	/// <param name="left">The x-axis coordinate of left side of the rectangle</param>
	/// <param name="top">The y-axis coordinate of top side of the rectangle</param>
	/// <param name="right">The x-axis coordinate of right side of the rectangle</param>
	/// <param name="bottom">The y-axis coordinate of bottom side of the rectangle</param>
	/// <param name="fillColor">The color to be used for filling the rectangle</param>
	/// <param name="strokeColor">The color to be used for drawing the rectangle's border</param>
	/// <param name="strokeWidth">The width of the rectangle's border stroke in points</param>
	internal override void DrawRect(float left, float top, float right, float bottom,UIColor fillColor,UIColor strokeColor,float strokeWidth)
	{
		Context.SaveState();
		Context.SetStrokeColor(strokeColor.CGColor);
		Context.SetLineWidth(strokeWidth);
		Context.SetFillColor(fillColor.CGColor);
		// right and bottom are edges, not sizes. For example, left 10 and right 30 give a width of
		// 20. Reversed edges give a negative size.
		var rect = new System.Drawing.RectangleF(left, top, right - left, bottom - top);
		Context.AddRect(rect);
		Context.ClosePath();
		// FillStroke fills first and then strokes, so the border is drawn over the fill.
		Context.DrawPath(CGPathDrawingMode.FillStroke);
		Context.RestoreState();
	}

	/// <summary>
	/// Draw a text.
	/// </summary>
	/// <param name="text">The string to be drawn.</param>
	/// <param name="x">The X co-ordinate of bottom left point of string.</param>
	/// <param name="y">The Y co-ordinate of bottom left point of string.</param>
	/// <param name="textSize">The size of the drawn string.</param>
	/// <param name="textColor">The text color.</param>
	/// <param name="typeFaceStyle">The type face to be applied on text.</param>
	internal override void DrawText(string text, float x, float y, int textSize,UIColor textColor,string typeFaceStyle, FTLabelStyle labelStyle)
	{
		Context.SaveState();
		var nsvalue = new Foundation.NSString(text);
		// The label style's font is stored in the font field as well as used here, so it replaces
		// whatever that field held before.
		font = labelStyle.Font;
		var startPoint = new CGPoint((nfloat)x, (nfloat)y);
		var attributes = new UIStringAttributes()
		{
			ForegroundColor = textColor ?? ChartUtils.ContrastColor(labelStyle.BackgroundColor),
			Font = font
		};
		NSStringDrawing.DrawString(nsvalue, startPoint, attributes);
		Context.RestoreState();
	}

	/// <summary>
	/// Draw shape on the point axis.
	/// </summary>
	/// <param name="shapeType">Instance of chart scatter shape.</param>
	/// <param name="rectF">A <see cref="System.Drawing.RectangleF"/> with left, top, right, and bottom coordinates for drawing the shape.</param>
	/// <param name="chartSegmentPaint">Instance of chart paint.</param>
	internal override void DrawScatterType(ChartScatterShapeType shapeType, System.Drawing.RectangleF rectF, ChartSegmentPaint chartSegmentPaint)
	{
		var x = rectF.X;
		var y = rectF.Y;
		var width = rectF.Width;
		var height = rectF.Height;
		var lineWidth = chartSegmentPaint.StrokeWidth;
		// Null paint colours become transparent so the shape drawers always get a non-null fill
		// and stroke.
		var fillColor = (chartSegmentPaint.Color == null) ? ChartColor.CreateTransparent() : chartSegmentPaint.Color;
		var strokeColor = (chartSegmentPaint.Stroke == null) ? ChartColor.CreateTransparent() : chartSegmentPaint.Stroke;
		switch (shapeType)
		{
			case ChartScatterShapeType.Cross:
				DrawCross(x, y, width, height, fillColor, strokeColor, lineWidth, chartSegmentPaint); return;
			case ChartScatterShapeType.Diamond:
				DrawDiamond(x, y, width, height,fillColor, strokeColor, lineWidth, chartSegmentPaint); return;
			case ChartScatterShapeType.Ellipse:
				// Ellipse and Rectangle use overloads that take the paint directly, so the
				// transparent fallbacks above do not apply to them.
				DrawOval(rectF,chartSegmentPaint); return;
			case ChartScatterShapeType.Hexagon:
				DrawHexagon(x, y, width, height, fillColor, strokeColor, lineWidth, chartSegmentPaint); return;
			case ChartScatterShapeType.InvertedTriangle:
				DrawInvertedTriangle(x, y, width, height, fillColor, strokeColor, lineWidth, chartSegmentPaint); return;
			case ChartScatterShapeType.Pentagon:
				DrawPentagon(x, y, width, height, fillColor, strokeColor, lineWidth, chartSegmentPaint); return;
			case ChartScatterShapeType.Plus:
				DrawPlus(x,y, width, height, fillColor, strokeColor, lineWidth, chartSegmentPaint); return;
			case ChartScatterShapeType.Rectangle:
				DrawRect(rectF.Left, rectF.Top, rectF.Right, rectF.Bottom,chartSegmentPaint); return;
			case ChartScatterShapeType.Triangle:
				DrawTriangle(x, y, width, height, fillColor, strokeColor, lineWidth, chartSegmentPaint); return;
			// An unknown shape type draws nothing.
			default:
				return;
		}
	}

	/// <summary>
	/// Draw ellipse.
	/// </summary>
	/// <param name="x">The x-axix of the rect where the ellipse is drawn.</param>
	/// <param name="y">The y-axix of the rect where the ellipse is drawn.</param>
	/// <param name="width">The width of the rect where the ellipse is drawn.</param>
	/// <param name="height">The height of the rect where the ellipse is drawn.</param>
	/// <param name="fillColor">The circle fill color.</param>
	/// <param name="strokeColor">The circle stroke color.</param>
	/// <param name="strokeWidth">The circle stroke weight.</param>
	/// <param name="dashes">Set the dash-gap pair values by dash path effect for outline of the ellipse.</param>
	internal override void DrawEllipse(float x, float y, float width, float height,UIColor fillColor,UIColor strokeColor,float strokeWidth,Foundation.NSArray dashes)
	{
		Context.SaveState();
		Context.SetStrokeColor(strokeColor.CGColor);
		var array = ChartUtils.NSArrayTonfloat(dashes);
		// A dash pattern is set only when one is given and not empty; otherwise the outline stays
		// solid. The phase is 0, so the pattern starts at the path start.
		if (array != null && array.Length!=0)
		{
			Context.SetLineDash(0, array);
		}
		Context.SetLineWidth(strokeWidth);
		Context.SetFillColor(fillColor.CGColor);
		// x and y are the centre of the ellipse, not its corner. For example, x 50 and width 20
		// give a bounding rectangle from 40 to 60.
		Context.AddEllipseInRect(new System.Drawing.RectangleF(x - width / 2, y - height / 2, width, height));
		Context.DrawPath(CGPathDrawingMode.FillStroke);
		Context.RestoreState();
	}

	/// <summary>
	/// Draw a scatter trianle.
	/// </summary>
	/// <param name="x">The x-axix of the rect where the Triangle shape is drawn.</param>
	/// <param name="y">The y-axix of the rect where the Triangle shape is drawn.</param>
	/// <param name="width">The width of the rect where the Triangle shape is drawn.</param>
	/// <param name="height">The height of the rect where the Triangle shape is drawn.</param>
	/// <param name="fillColor">The circle fill color.</param>
	/// <param name="strokeColor">The circle stroke color.</param>
	/// <param name="strokeWidth">The circle stroke weight.</param>
	/// <param name="chartSegmentPaint">The chartSegmentPaint instance.</param>
	internal override void DrawTriangle(float x, float y, float width, float height,UIColor fillColor,UIColor strokeColor, float strokeWidth, ChartSegmentPaint chartSegmentPaint)
	{
		Context.SaveState();
		// Anti-aliasing is set inside the saved state, so it applies only to this shape.
		Context.SetShouldAntialias(chartSegmentPaint.EnableAntiAliasing);
		CGRect rect = new System.Drawing.RectangleF(x, y, width, height);
		// The apex is at the top middle and the base along the bottom edge.
		Context.MoveTo(rect.GetMinX(), rect.GetMaxY());
		Context.AddLineToPoint(rect.GetMidX(), rect.GetMinY());
		Context.AddLineToPoint(rect.GetMaxX(), rect.GetMaxY());
		Context.AddLineToPoint(rect.GetMinX(), rect.GetMaxY());
		Context.ClosePath();
		// In the gradient branch the state is restored early and the method returns, so the
		// RestoreState at the end must be skipped to keep saves and restores balanced.
		var isGradientPaint = false;
		if (chartSegmentPaint != null)
		{
			var segment = chartSegmentPaint.Segment;
			if (segment != null && segment.Gradient != null)
			{
				isGradientPaint = true;
				Context.SetAlpha((nfloat)segment.Alpha);
				// Clip consumes the path, so the outline below rebuilds the same points.
				Context.Clip();
				segment.ApplyGradientColors(Context);
				Context.RestoreState();
				// The gradient outline is drawn only when the paint has a stroke, with a clear
				// fill so the gradient stays visible.
				if (chartSegmentPaint.Stroke is not null)
				{
					Context.SaveState();
					Context.SetStrokeColor(strokeColor.CGColor);
					Context.SetLineWidth(strokeWidth);
					Context.SetFillColor(UIColor.Clear.CGColor);
					Context.MoveTo(rect.GetMinX(), rect.GetMaxY());
					Context.AddLineToPoint(rect.GetMidX(), rect.GetMinY());
					Context.AddLineToPoint(rect.GetMaxX(), rect.GetMaxY());
					Context.AddLineToPoint(rect.GetMinX(), rect.GetMaxY());
					Context.ClosePath();
					Context.DrawPath(CGPathDrawingMode.FillStroke);
					Context.RestoreState();
				}
			}
		}
		if (isGradientPaint)
		{
			return;
		}
		Context.SetFillColor(fillColor.CGColor);
		// A null stroke colour means fill only.
		if (strokeColor is not null)
		{
			Context.SetStrokeColor(strokeColor.CGColor);
			Context.SetLineWidth(strokeWidth);
			Context.DrawPath(CGPathDrawingMode.FillStroke);
		}
		else
		{
			Context.DrawPath(CGPathDrawingMode.Fill);
		}
		Context.RestoreState();
	}

	/// <summary>
	/// Draw a scatter inverted Triangle.
	/// </summary>
	/// <param name="x">The x-axix of the rect where the InvertedTriangle shape is drawn.</param>
	/// <param name="y">The y-axix of the rect where the InvertedTriangle shape is drawn.</param>
	/// <param name="width">The width of the rect where the InvertedTriangle shape is drawn.</param>
	/// <param name="height">The height of the rect where the InvertedTriangle shape is drawn.</param>
	/// <param name="fillColor">The circle fill color.</param>
	/// <param name="strokeColor">The circle stroke color.</param>
	/// <param name="strokeWidth">The circle stroke weight.</param>
	/// <param name="chartSegmentPaint">The chartSegmentPaint instance.</param>
	internal override void DrawInvertedTriangle(float x, float y, float width, float height, UIColor fillColor, UIColor strokeColor, float strokeWidth, ChartSegmentPaint chartSegmentPaint)
	{
		Context.SaveState();
		Context.SetShouldAntialias(chartSegmentPaint.EnableAntiAliasing);
		CGRect rect = new System.Drawing.RectangleF(x, y, width, height);
		// The base runs along the top edge and the apex is at the bottom middle.
		Context.MoveTo(rect.GetMinX(), rect.GetMinY());
		Context.AddLineToPoint(rect.GetMaxX(), rect.GetMinY());
		Context.AddLineToPoint(rect.GetMidX(), rect.GetMaxY());
		Context.AddLineToPoint(rect.GetMinX(), rect.GetMinY());
		Context.ClosePath();
		var isGradientPaint = false;
		if (chartSegmentPaint != null)
		{
			var segment = chartSegmentPaint.Segment;
			if (segment != null && segment.Gradient != null)
			{
				isGradientPaint = true;
				Context.SetAlpha((nfloat)segment.Alpha);
				Context.Clip();
				segment.ApplyGradientColors(Context);
				Context.RestoreState();
				if (chartSegmentPaint.Stroke is not null)
				{
					Context.SaveState();
					Context.SetStrokeColor(strokeColor.CGColor);
					Context.SetLineWidth(strokeWidth);
					Context.SetFillColor(UIColor.Clear.CGColor);
					Context.MoveTo(rect.GetMinX(), rect.GetMinY());
					Context.AddLineToPoint(rect.GetMaxX(), rect.GetMinY());
					Context.AddLineToPoint(rect.GetMidX(), rect.GetMaxY());
					Context.AddLineToPoint(rect.GetMinX(), rect.GetMinY());
					Context.ClosePath();
					Context.DrawPath(CGPathDrawingMode.FillStroke);
					Context.RestoreState();
				}
			}
		}
		if (isGradientPaint)
		{
			return;
		}
		Context.SetFillColor(fillColor.CGColor);
		if (strokeColor is not null)
		{
			Context.SetStrokeColor(strokeColor.CGColor);
			Context.SetLineWidth(strokeWidth);
			Context.DrawPath(CGPathDrawingMode.FillStroke);
		}
		else
		{
			Context.DrawPath(CGPathDrawingMode.Fill);
		}
		Context.RestoreState();
	}

	/// <summary>
	/// Draw a scatter diamond.
	/// </summary>
	/// <param name="x">The x-axix of the rect where the Diamond shape is drawn.</param>
	/// <param name="y">The y-axix of the rect where the Diamond shape is drawn.</param>
	/// <param name="width">The width of the rect where the Diamond shape is drawn.</param>
	/// <param name="height">The height of the rect where the Diamond shape is drawn.</param>
	/// <param name="fillColor">The circle fill color.</param>
	/// <param name="strokeColor">The circle stroke color.</param>
	/// <param name="strokeWidth">The circle stroke weight.</param>
	/// <param name="chartSegmentPaint">The chartSegmentPaint instance.</param>
	internal override void DrawDiamond(float x, float y, float width, float height, UIColor fillColor, UIColor strokeColor, float strokeWidth, ChartSegmentPaint chartSegmentPaint)
	{
		Context.SaveState();
		Context.SetShouldAntialias(chartSegmentPaint.EnableAntiAliasing);
		CGRect rect = new System.Drawing.RectangleF(x, y, width, height);
		// The diamond's corners are the midpoints of the four rectangle edges.
		Context.MoveTo(rect.GetMidX(), +rect.GetMinY());
		Context.AddLineToPoint(rect.GetMaxX(), rect.GetMidY());
		Context.AddLineToPoint(rect.GetMidX(), rect.GetMaxY());
		Context.AddLineToPoint(rect.GetMinX(), rect.GetMidY());

		Context.AddLineToPoint(rect.GetMidX(), rect.GetMinY());
		Context.ClosePath();
		
		var isGradientPaint = false;
		if (chartSegmentPaint != null)
		{
			var segment = chartSegmentPaint.Segment;
			if (segment != null && segment.Gradient != null)
			{
				isGradientPaint = true;
				Context.SetAlpha((nfloat)segment.Alpha);
				Context.Clip();
				segment.ApplyGradientColors(Context);
				Context.RestoreState();
				if (chartSegmentPaint.Stroke is not null)
				{
					Context.SaveState();
					Context.SetStrokeColor(strokeColor.CGColor);
					Context.SetLineWidth(strokeWidth);
					Context.SetFillColor(UIColor.Clear.CGColor);
					Context.MoveTo(rect.GetMidX(), +rect.GetMinY());
					Context.AddLineToPoint(rect.GetMaxX(), rect.GetMidY());
					Context.AddLineToPoint(rect.GetMidX(), rect.GetMaxY());
					Context.AddLineToPoint(rect.GetMinX(), rect.GetMidY());

					Context.AddLineToPoint(rect.GetMidX(), rect.GetMinY());
					Context.ClosePath();
					Context.DrawPath(CGPathDrawingMode.FillStroke);
					Context.RestoreState();
				}
			}
		}
		if (isGradientPaint)
		{
			return;
		}
		Context.SetFillColor(fillColor.CGColor);
		if (strokeColor is not null)
		{
			Context.SetStrokeColor(strokeColor.CGColor);
			Context.SetLineWidth(strokeWidth);
			Context.DrawPath(CGPathDrawingMode.FillStroke);
		}
		else
		{
			Context.DrawPath(CGPathDrawingMode.Fill);
		}
		Context.RestoreState();
	}

	/// <summary>
	/// Draw a scatter plus.
	/// </summary>
	/// <param name="x">The x-axix of the rect where the Plus shape is drawn.</param>
	/// <param name="y">The y-axix of the rect where the Plus shape is drawn.</param>
	/// <param name="width">The width of the rect where the Plus shape is drawn.</param>
	/// <param name="height">The height of the rect where the Plus shape is drawn.</param>
	/// <param name="fillColor">The circle fill color.</param>
	/// <param name="strokeColor">The circle stroke color.</param>
	/// <param name="strokeWidth">The circle stroke weight.</param>
	/// <param name="chartSegmentPaint">The chartSegmentPaint instance.</param>
	internal override void DrawPlus(float x, float y, float width, float height, UIColor fillColor, UIColor strokeColor, float strokeWidth, ChartSegmentPaint chartSegmentPaint)
	{
		Context.SaveState();
		Context.SetShouldAntialias(chartSegmentPaint.EnableAntiAliasing);
		CGRect rect = new System.Drawing.RectangleF(x, y, width, height);
		// Each arm is two fifths of the rectangle across. For example, width 10 puts the vertical
		// arm between midX - 2 and midX + 2, a thickness of 4. The outline is traced clockwise
		// from the top-right corner of the top arm.
		Context.MoveTo(rect.GetMidX() + rect.Width / 5, rect.GetMinY());
		Context.AddLineToPoint(rect.GetMidX() + rect.Width / 5, rect.GetMidY() - rect.Height / 5);
		Context.AddLineToPoint(rect.GetMaxX(), rect.GetMidY() - rect.Height / 5);
		Context.AddLineToPoint(rect.GetMaxX(), rect.GetMidY() + rect.Height / 5);
		Context.AddLineToPoint(rect.GetMidX() + rect.Width / 5, rect.GetMidY() + rect.Height / 5);
		Context.AddLineToPoint(rect.GetMidX() + rect.Width / 5, rect.GetMidY() + rect.Height / 5);
		Context.AddLineToPoint(rect.GetMidX() + rect.Width / 5, rect.GetMaxY());
		Context.AddLineToPoint(rect.GetMidX() - rect.Width / 5, rect.GetMaxY());
		Context.AddLineToPoint(rect.GetMidX() - rect.Width / 5, rect.GetMidY() + rect.Height / 5);
		Context.AddLineToPoint(rect.GetMinX(), rect.GetMidY() + rect.Height / 5);
		Context.AddLineToPoint(rect.GetMinX(), rect.GetMidY() - rect.Height / 5);
		Context.AddLineToPoint(rect.GetMidX() - rect.Width / 5, rect.GetMidY() - rect.Height / 5);
		Context.AddLineToPoint(rect.GetMidX() - rect.Width / 5, rect.GetMinY());
		Context.AddLineToPoint(rect.GetMidX() + rect.Width / 5, rect.GetMinY());

		Context.ClosePath();
		
		var isGradientPaint = false;
		if (chartSegmentPaint != null)
		{
			var segment = chartSegmentPaint.Segment;
			if (segment != null && segment.Gradient != null)
			{
				isGradientPaint = true;
				Context.SetAlpha((nfloat)segment.Alpha);
				// The clip consumes the path and lasts until the RestoreState below, so the stroke
				// outline is rebuilt point for point after it.
				Context.Clip();
				segment.ApplyGradientColors(Context);
				Context.RestoreState();
				if (chartSegmentPaint.Stroke is not null)
				{
					Context.SaveState();
					Context.SetStrokeColor(strokeColor.CGColor);
					Context.SetLineWidth(strokeWidth);
					Context.SetFillColor(UIColor.Clear.CGColor);
					Context.MoveTo(rect.GetMidX() + rect.Width / 5, rect.GetMinY());
					Context.AddLineToPoint(rect.GetMidX() + rect.Width / 5, rect.GetMidY() - rect.Height / 5);
					Context.AddLineToPoint(rect.GetMaxX(), rect.GetMidY() - rect.Height / 5);
					Context.AddLineToPoint(rect.GetMaxX(), rect.GetMidY() + rect.Height / 5);
					Context.AddLineToPoint(rect.GetMidX() + rect.Width / 5, rect.GetMidY() + rect.Height / 5);
					Context.AddLineToPoint(rect.GetMidX() + rect.Width / 5, rect.GetMidY() + rect.Height / 5);
					Context.AddLineToPoint(rect.GetMidX() + rect.Width / 5, rect.GetMaxY());
					Context.AddLineToPoint(rect.GetMidX() - rect.Width / 5, rect.GetMaxY());
					Context.AddLineToPoint(rect.GetMidX() - rect.Width / 5, rect.GetMidY() + rect.Height / 5);
					Context.AddLineToPoint(rect.GetMinX(), rect.GetMidY() + rect.Height / 5);
					Context.AddLineToPoint(rect.GetMinX(), rect.GetMidY() - rect.Height / 5);
					Context.AddLineToPoint(rect.GetMidX() - rect.Width / 5, rect.GetMidY() - rect.Height / 5);
					Context.AddLineToPoint(rect.GetMidX() - rect.Width / 5, rect.GetMinY());
					Context.AddLineToPoint(rect.GetMidX() + rect.Width / 5, rect.GetMinY());

					Context.ClosePath();
					Context.DrawPath(CGPathDrawingMode.FillStroke);
					Context.RestoreState();
				}
			}
		}
		if (isGradientPaint)
		{
			return;
		}
		Context.SetFillColor(fillColor.CGColor);
		if (strokeColor is not null)
		{
			Context.SetStrokeColor(strokeColor.CGColor);
			Context.SetLineWidth(strokeWidth);
			Context.DrawPath(CGPathDrawingMode.FillStroke);
		}
		else
		{
			Context.DrawPath(CGPathDrawingMode.Fill);
		}
		Context.RestoreState();
	}
}
