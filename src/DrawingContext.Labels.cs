/*
 * Draws chart shapes on a Core Graphics context: rectangles with per-corner rounding and an
 * optional gradient fill, solid or gradient-stroked lines, and callout label backgrounds with a
 * triangular nose pointing at a connector point. DrawRect and DrawLine draw on the instance
 * Context. Each wraps its work in SaveState/RestoreState so dash, alpha, clip and color settings
 * do not carry over to later drawing. DrawLabelBackground draws on UIGraphics' current context
 * instead, so a UIKit graphics context must be current when it is called. It places the nose base
 * on the label edge that faces the connector, then hands off to one of four path builders, one for
 * each side.
 */
using System;
using System.Linq;
using CoreGraphics;
using Foundation;
using System.Drawing;
using ObjCRuntime;
using UIKit;

namespace BriteZo.iOS
{
	internal partial class DrawingContext : Drawing
	{
		/// <summary>
		/// Builds either a rounded path or a plain rectangle. It then fills the shape with color,
		/// or, when the segment has a GradientColor, clips to the shape and paints the gradient.
		/// segment may be null; in that case color must be non-null because its CGColor is read.
		/// Both branches restore the state saved below, and the gradient branch does so before it
		/// recurses to draw the border.
		/// </summary>
		internal void DrawRoundedRect(CGRect rect, UIColor color, UIColor borderColor, float borderWidth, NSArray dashes, ChartCornerRadius cornerRadius, BriteZoSegment segment = null)
		{
			Context.SaveState();

			if (segment != null)
			{
				// Antialiasing follows the segment's paint only when a segment is given; otherwise
				// the context's current setting stays.
				Context.SetShouldAntialias(segment.Paint.EnableAntiAliasing);
			}

			if (!ChartCornerRadius.IsEmpty(cornerRadius))
			{
				// Each radius is clamped to half the shorter side so that opposite arcs cannot
				// overlap. A 40x20 rect with TopLeft 15 gets min(15, min(20, 10)) = 10.
				double halfWidth = (double)(rect.Width / 2);
				double halfHeight = (double)(rect.Height / 2);

				float topLeft = (float)Math.Min(cornerRadius.TopLeft, Math.Min(halfWidth, halfHeight));
				float topRight = (float)Math.Min(cornerRadius.TopRight, Math.Min(halfWidth, halfHeight));
				float bottomLeft = (float)Math.Min(cornerRadius.BottomLeft, Math.Min(halfWidth, halfHeight));
				float bottomRight = (float)Math.Min(cornerRadius.BottomRight, Math.Min(halfWidth, halfHeight));

				float minX = (float)rect.X;
				float minY = (float)rect.Y;
				float maxY = (float)rect.Y + (float)rect.Height;
				float maxX = (float)rect.X + (float)rect.Width;

				// These are the tangent points where each corner arc meets a straight edge.
				// xBeforeCornersTopRight holds the y where the right edge begins below the
				// top-right arc. yBeforeCorners holds the y where the left edge begins above the
				// bottom-left arc.
				float xAfterCorners = minX + topLeft;
				float yAfterCorners = minY + topLeft;
				float xBeforeCorners = maxX - topRight;
				float xBeforeCornersTopRight = minY + topRight;
				float xBeforeCornersBottomRight = maxX - bottomRight;
				float xAfterCornersBottomLeft = minX + bottomLeft;
				float yBeforeCornersBottomRight = maxY - bottomRight;
				float yBeforeCorners = maxY - bottomLeft;

				// The path starts on the left edge just below the top-left arc and runs along the
				// top, right, bottom and left edges. AddArcToPoint uses each rect corner as its
				// control point, so a radius of 0 gives a square corner.
				Context.MoveTo(minX, yAfterCorners);
				Context.AddArcToPoint(minX, minY, xAfterCorners, minY, topLeft);
				Context.AddLineToPoint(xBeforeCorners, minY);
				Context.AddArcToPoint(maxX, minY, maxX, xBeforeCornersTopRight, topRight);
				Context.AddLineToPoint(maxX, yBeforeCornersBottomRight);
				Context.AddArcToPoint(maxX, maxY, xBeforeCornersBottomRight, maxY, bottomRight);
				Context.AddLineToPoint(xAfterCornersBottomLeft, maxY);
				Context.AddArcToPoint(minX, maxY, minX, yBeforeCorners, bottomLeft);
				Context.AddLineToPoint(minX, yAfterCorners);
				Context.ClosePath();
			}
			else
			{
				Context.AddRect(rect);
			}

			// Dashes only affect a later stroke; a null or empty conversion leaves the line solid.
			var dashesArray = ChartUtils.NSArrayTonfloat(dashes);
			if (dashesArray != null && dashesArray.Length != 0)
			{
				Context.SetLineDash(0, dashesArray);
			}

			if (segment != null && segment.GradientColor != null)
			{
				// Clip consumes the current path, so the gradient paints only the rounded shape,
				// further limited to rect. The state is restored right afterwards so this clip
				// does not limit the border pass.
				Context.SetAlpha((nfloat)(segment.Alpha));
				Context.Clip();
				segment.ApplyGradientColors(Context);
				Context.ClipToRect(rect);
				Context.RestoreState();

				if (borderColor != null)
				{
					// The border is drawn by a second call with a clear fill, no dashes and no
					// segment. That call takes the solid-color branch and strokes the same shape
					// on top of the gradient.
					DrawRoundedRect(rect, UIColor.Clear, borderColor, borderWidth, new NSArray(), cornerRadius, null);
				}
			}
			else
			{
				Context.SetFillColor(color.CGColor);

				// The border is stroked only when borderColor is non-null and the rect has
				// positive width and height; otherwise the path is only filled.
				if (borderColor != null && rect.Height > 0 && rect.Width > 0)
				{
					Context.SetStrokeColor(borderColor.CGColor);
					Context.SetLineWidth((nfloat)borderWidth);
					Context.DrawPath(CGPathDrawingMode.FillStroke);
				}
				else
				{
					Context.DrawPath(CGPathDrawingMode.Fill);
				}

				// Balances the SaveState at the top on the solid-color branch.
				Context.RestoreState();
			}
		}

		/// <summary>
		/// Shrinks the nose, finds where its base sits on the label edge facing the connector, and
		/// calls the matching side builder. Top and Bottom put the base on a horizontal edge; every
		/// other alignment puts it on a vertical edge.
		/// </summary>
		internal static void DrawLabelBackground(CGRect labelRect, CGPoint connectorPoint, UIColor backgroundColor, UIColor borderColor, float borderWidth, BriteZoElementPosition labelAlignment, nfloat noseLength, nfloat cornerRadius)
		{
			// The nose base half-width is noseLength / 3, capped at 4 once noseLength exceeds 8: 6
			// gives 2, 12 gives 4. x1 and x2 are how far the base extends before and after its
			// center.
			noseLength = noseLength > 8 ? 4 : noseLength / 3;
			var x1 = noseLength;
			var x2 = noseLength;
			var ctx = UIGraphics.GetCurrentContext();

			if (labelAlignment != BriteZoElementPosition.Top && labelAlignment != BriteZoElementPosition.Bottom)
			{
				nfloat centerY = connectorPoint.Y;

				// When the connector lies beyond an edge, or within cornerRadius of it, the base
				// center is moved onto that edge or just past the corner. The base then becomes
				// one-sided with double length. Example: label Y 100, height 30, radius 5,
				// connector Y 103 and noseLength 6 give centerY 105, x1 = 0 and x2 = 4, so the
				// base runs from y 105 to y 109.
				if (connectorPoint.Y <= labelRect.Y)
				{
					centerY = labelRect.Y;
					x1 = 0;
					x2 *= 2;
				}
				else if (connectorPoint.Y >= labelRect.Y + labelRect.Height)
				{
					centerY = labelRect.Y + labelRect.Height;
					x2 = 0;
					x1 *= 2;
				}
				else if (connectorPoint.Y <= labelRect.Y + cornerRadius)
				{
					centerY = labelRect.Y + cornerRadius;
					x1 = 0;
					x2 *= 2;
				}
				else if (connectorPoint.Y >= labelRect.Y + labelRect.Height - cornerRadius)
				{
					centerY = labelRect.Y + labelRect.Height - cornerRadius;
					x1 *= 2;
					x2 = 0;
				}

				// Left puts the base on the label's right edge; any other alignment here puts it
				// on the left edge.
				if (labelAlignment == BriteZoElementPosition.Left)
				{
					DrawLeftLabelRoundedRect(ctx, labelRect, connectorPoint, new CGPoint(labelRect.GetMaxX(), centerY - x1), new CGPoint(labelRect.GetMaxX(), centerY + x2), backgroundColor, borderColor, borderWidth, cornerRadius);
				}
				else
				{
					DrawRightLabelRoundedRect(ctx, labelRect, connectorPoint, new CGPoint(labelRect.GetMinX(), centerY - x1), new CGPoint(labelRect.GetMinX(), centerY + x2), backgroundColor, borderColor, borderWidth, cornerRadius);
				}
			}
			else
			{
				nfloat centerX = connectorPoint.X;

				if (connectorPoint.X <= labelRect.X)
				{
					// The same clamping, along x; this first case also rounds the left edge to
					// four decimals.
					centerX = (nfloat)(float)Math.Round((double)labelRect.X, 4);
					x1 = 0;
					x2 *= 2;
				}
				else if (connectorPoint.X >= labelRect.X + labelRect.Width)
				{
					centerX = labelRect.X + labelRect.Width;
					x1 *= 2;
					x2 = 0;
				}
				else if (connectorPoint.X <= labelRect.X + cornerRadius)
				{
					centerX = labelRect.X + cornerRadius;
					x1 = 0;
					x2 *= 2;
				}
				else if (connectorPoint.X >= labelRect.X + labelRect.Width - cornerRadius)
				{
					centerX = labelRect.X + labelRect.Width - cornerRadius;
					x1 *= 2;
					x2 = 0;
				}

				// Bottom puts the base on the label's top edge, and Top puts it on the bottom
				// edge.
				if (labelAlignment == BriteZoElementPosition.Bottom)
				{
					DrawBottomLabelRoundedRect(ctx, labelRect, connectorPoint, new CGPoint(centerX - x1, labelRect.GetMinY()), new CGPoint(centerX + x2, labelRect.GetMinY()), backgroundColor, borderColor, borderWidth, cornerRadius);
				}
				else
				{
					DrawTopLabelRoundedRect(ctx, labelRect, connectorPoint, new CGPoint(centerX - x1, labelRect.GetMaxY()), new CGPoint(centerX + x2, labelRect.GetMaxY()), backgroundColor, borderColor, borderWidth, cornerRadius);
				}
			}
		}

		/// <summary>
		/// Traces the label outline with the nose on the top edge, then fills and strokes it in one
		/// pass. color and borderColor must be non-null. The tip is moved half a point in +y.
		/// </summary>
		internal static void DrawBottomLabelRoundedRect(CGContext ctx, CGRect rect, CGPoint connectorPoint, CGPoint rectCornerStart, CGPoint rectCornerEnd, UIColor color, UIColor borderColor, nfloat borderWidth, nfloat cornerRadius)
		{
			connectorPoint.Y = connectorPoint.Y + 0.5f;
			ctx.SaveState();
			ctx.SetStrokeColor(borderColor.CGColor);
			ctx.SetLineWidth(borderWidth);
			ctx.SetFillColor(color.CGColor);
			// lowX/hiX and lowY/hiY are the tangent points cornerRadius in from each edge.
			nfloat minx = rect.X, lowX = minx + cornerRadius, hiX = minx + rect.Width - cornerRadius, maxx = minx + rect.Width;
			nfloat miny = rect.Y, lowY = miny + cornerRadius, hiY = miny + rect.Height - cornerRadius, maxy = miny + rect.Height;
			ctx.BeginPath();
			ctx.MoveTo(minx, lowY);

			// The top-left corner is squared when the base starts at or left of minx, so the nose
			// can sit flush against that corner.
			if (rectCornerStart.X <= minx)
			{
				ctx.AddLineToPoint(minx, miny);
			}
			else
			{
				ctx.AddArcToPoint(minx, miny, lowX, miny, cornerRadius);
			}

			// The path visits base start, then the tip, then base end, and the top-right arc
			// resumes from the base end.
			ctx.AddLineToPoint(rectCornerStart.X, rectCornerStart.Y);
			ctx.AddLineToPoint(connectorPoint.X, connectorPoint.Y);
			ctx.AddLineToPoint(rectCornerEnd.X, rectCornerEnd.Y);
			ctx.AddArcToPoint(maxx, miny, maxx, lowY, cornerRadius);
			ctx.AddLineToPoint(maxx, hiY);
			ctx.AddArcToPoint(maxx, maxy, hiX, maxy, cornerRadius);
			ctx.AddLineToPoint(lowX, maxy);
			ctx.AddArcToPoint(minx, maxy, minx, hiY, cornerRadius);
			ctx.AddLineToPoint(minx, lowY);
			ctx.ClosePath();
			ctx.DrawPath(CGPathDrawingMode.FillStroke);
			ctx.RestoreState();
		}

		/// <summary>
		/// The same outline with the nose on the bottom edge, and the tip moved half a point in -y.
		/// The path reaches the bottom edge from the right, so it visits base end, tip and base
		/// start in that order. It squares the bottom-right or bottom-left corner when the base
		/// touches it.
		/// </summary>
		internal static void DrawTopLabelRoundedRect(CGContext ctx, CGRect rect, CGPoint connectorPoint, CGPoint rectCornerStart, CGPoint rectCornerEnd, UIColor color, UIColor borderColor, nfloat borderWidth, nfloat cornerRadius)
		{
			connectorPoint.Y = connectorPoint.Y - 0.5f;
			ctx.SaveState();
			ctx.SetStrokeColor(borderColor.CGColor);
			ctx.SetLineWidth(borderWidth);
			ctx.SetFillColor(color.CGColor);
			nfloat minx = rect.X, lowX = minx + cornerRadius, hiX = minx + rect.Width - cornerRadius, maxx = minx + rect.Width;
			nfloat miny = rect.Y, lowY = miny + cornerRadius, hiY = miny + rect.Height - cornerRadius, maxy = miny + rect.Height;
			ctx.BeginPath();
			ctx.MoveTo(minx, lowY);
			ctx.AddArcToPoint(minx, miny, lowX, miny, cornerRadius);
			ctx.AddLineToPoint(hiX, miny);
			ctx.AddArcToPoint(maxx, miny, maxx, lowY, cornerRadius);
			ctx.AddLineToPoint(maxx, hiY);

			if (rectCornerEnd.X >= maxx)
			{
				ctx.AddLineToPoint(maxx, maxy);
			}
			else
			{
				ctx.AddArcToPoint(maxx, maxy, hiX, maxy, cornerRadius);
			}

			ctx.AddLineToPoint(rectCornerEnd.X, rectCornerEnd.Y);
			ctx.AddLineToPoint(connectorPoint.X, connectorPoint.Y);
			ctx.AddLineToPoint(rectCornerStart.X, rectCornerStart.Y);

			if (rectCornerStart.X <= minx)
			{
				ctx.AddLineToPoint(minx, maxy);
			}
			else
			{
				ctx.AddArcToPoint(minx, maxy, minx, hiY, cornerRadius);
			}

			ctx.AddLineToPoint(minx, lowY);
			ctx.ClosePath();
			ctx.DrawPath(CGPathDrawingMode.FillStroke);
			ctx.RestoreState();
		}

		/// <summary>
		/// Outline with the nose on the right edge, and the tip moved half a point in -x. The
		/// top-right arc is skipped when the base starts at miny, so the top edge runs straight
		/// into the base start at the corner.
		/// </summary>
		internal static void DrawLeftLabelRoundedRect(CGContext ctx, CGRect rect, CGPoint connectorPoint, CGPoint rectCornerStart, CGPoint rectCornerEnd, UIColor color, UIColor borderColor, nfloat borderWidth, nfloat cornerRadius)
		{
			connectorPoint.X = connectorPoint.X - 0.5f;
			ctx.SaveState();
			ctx.SetStrokeColor(borderColor.CGColor);
			ctx.SetLineWidth(borderWidth);
			ctx.SetFillColor(color.CGColor);
			nfloat minx = rect.X, lowX = minx + cornerRadius, hiX = minx + rect.Width - cornerRadius, maxx = minx + rect.Width;
			nfloat miny = rect.Y, lowY = miny + cornerRadius, hiY = miny + rect.Height - cornerRadius, maxy = miny + rect.Height;
			ctx.BeginPath();
			ctx.MoveTo(minx, lowY);
			ctx.AddArcToPoint(minx, miny, lowX, miny, cornerRadius);
			ctx.AddLineToPoint(hiX, miny);

			if (rectCornerStart.Y > miny)
			{
				ctx.AddArcToPoint(maxx, miny, maxx, lowY, cornerRadius);
			}

			ctx.AddLineToPoint(rectCornerStart.X, rectCornerStart.Y);
			ctx.AddLineToPoint(connectorPoint.X, connectorPoint.Y);
			ctx.AddLineToPoint(rectCornerEnd.X, rectCornerEnd.Y);
			ctx.AddArcToPoint(maxx, maxy, hiX, maxy, cornerRadius);
			ctx.AddLineToPoint(lowX, maxy);
			ctx.AddArcToPoint(minx, maxy, minx, hiY, cornerRadius);
			ctx.AddLineToPoint(minx, lowY);
			ctx.ClosePath();
			ctx.DrawPath(CGPathDrawingMode.FillStroke);
			ctx.RestoreState();
		}

		/// <summary>
		/// Outline with the nose on the left edge; the path starts at the tip, moved half a point
		/// in +x, and closes back to it. The bottom-left arc is drawn only when the base ends above
		/// maxy.
		/// </summary>
		internal static void DrawRightLabelRoundedRect(CGContext ctx, CGRect rect, CGPoint connectorPoint, CGPoint rectCornerStart, CGPoint rectCornerEnd, UIColor color, UIColor borderColor, nfloat borderWidth, nfloat cornerRadius)
		{
			connectorPoint.X = connectorPoint.X + 0.5f;
			ctx.SaveState();
			ctx.SetStrokeColor(borderColor.CGColor);
			ctx.SetLineWidth(borderWidth);
			ctx.SetFillColor(color.CGColor);
			nfloat minx = rect.X, lowX = minx + cornerRadius, hiX = minx + rect.Width - cornerRadius, maxx = minx + rect.Width;
			nfloat miny = rect.Y, lowY = miny + cornerRadius, hiY = miny + rect.Height - cornerRadius, maxy = miny + rect.Height;
			ctx.BeginPath();
			ctx.MoveTo(connectorPoint.X, connectorPoint.Y);
			ctx.AddLineToPoint(rectCornerStart.X, rectCornerStart.Y);
			ctx.AddArcToPoint(minx, miny, lowX, miny, cornerRadius);
			ctx.AddLineToPoint(hiX, miny);
			ctx.AddArcToPoint(maxx, miny, maxx, lowY, cornerRadius);
			ctx.AddLineToPoint(maxx, hiY);
			ctx.AddArcToPoint(maxx, maxy, hiX, maxy, cornerRadius);

			if (rectCornerEnd.Y < maxy)
			{
				ctx.AddArcToPoint(minx, maxy, minx, hiY, cornerRadius);
			}

			ctx.AddLineToPoint(rectCornerEnd.X, rectCornerEnd.Y);
			ctx.AddLineToPoint(connectorPoint.X, connectorPoint.Y);
			ctx.ClosePath();
			ctx.DrawPath(CGPathDrawingMode.FillStroke);
			ctx.RestoreState();
		}

		internal override void DrawRect(float left, float top, float right, float bottom, ChartSegmentPaint chartSegmentPaint)
		{
			// Converts edge coordinates to origin and size: left 10 and right 50 give width 40. An
			// empty dash array is passed, so rectangles drawn this way are never dashed.
			RectangleF rectangle = new RectangleF(left, top, right - left, bottom - top);
			DrawRoundedRect((CGRect)rectangle, chartSegmentPaint.Color, chartSegmentPaint.Stroke, chartSegmentPaint.StrokeWidth, new NSArray(), chartSegmentPaint.CornerRadius, chartSegmentPaint.Segment);
		}

		/// <summary>
		/// Unlike DrawRoundedRect, this reads paint.Segment without a null check, so it must be
		/// set.
		/// </summary>
		internal override void DrawLine(float startX, float startY, float stopX, float stopY, ChartSegmentPaint paint)
		{
			Context.SaveState();
			var dashesArray = ChartUtils.NSArrayTonfloat(paint.Dashes);

			if (dashesArray != null && dashesArray.Length != 0)
			{
				Context.SetLineDash(0, dashesArray, dashesArray.Length);
			}

			Context.SetLineWidth((nfloat)paint.StrokeWidth);
			Context.SetShouldAntialias(paint.EnableAntiAliasing);
			Context.SetLineJoin(CGLineJoin.Round);
			Context.SetLineCap(CGLineCap.Round);
			BriteZoSegment segment = paint.Segment;

			if (segment.Gradient != null)
			{
				CGPoint[] points = { new CGPoint(startX, startY), new CGPoint(stopX, stopY) };

				Context.SetAlpha((nfloat)segment.Alpha);
				Context.MoveTo(startX, startY);
				Context.AddLines(points);
				// Turns the line into the outline of its stroke, so the clip covers the stroke's
				// full width and the gradient paints only that area.
				Context.ReplacePathWithStrokedPath();
				Context.Clip();
				segment.ApplyGradientColors(Context);
				Context.StrokePath();
			}
			else
			{
				Context.MoveTo(startX, startY);
				Context.AddLineToPoint(stopX, stopY);
				Context.SetStrokeColor(paint.Color.CGColor);
				Context.StrokePath();
			}

			Context.RestoreState();
		}
	}
}
