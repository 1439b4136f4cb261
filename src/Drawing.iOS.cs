/*
 * Declares the drawing operations the chart calls as no-op virtual methods on an abstract base.
 * They cover lines, rectangles, arcs, marker shapes, paths, text, transforms and clipping. A
 * subclass overrides only what it supports, and calling a member it does not override draws
 * nothing and raises no error. The one member with a result, IsPathContains, returns false by
 * default. Many operations come in overloads that take either explicit colours and widths or a
 * paint or style object.
 */
using CoreGraphics;
using Foundation;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Abstract only to prevent direct instantiation; it has no abstract members, so a subclass
    /// compiles without overriding anything.
    /// </summary>
    internal abstract class Drawing
    {
        internal virtual void DrawLine(float startX, float startY, float stopX, float stopY, UIColor strokeColor, float strokeWidth)
        {
        }

        internal virtual void DrawLine(float startX, float startY, float stopX, float stopY, ChartSegmentPaint paint)
        {
        }

        /// <summary>
        /// Takes the same parameters as the paint-based DrawLine but is a separate virtual, so an
        /// override can stroke it differently from an ordinary line.
        /// </summary>
        internal virtual void DrawCandleStroke(float startX, float startY, float stopX, float stopY, ChartSegmentPaint paint)
        {
        }

        /// <summary>
        /// Shares its parameter list with the FTLineStyle overload of DrawLine, so caps are drawn
        /// only by overriding this member specifically.
        /// </summary>
        internal virtual void DrawLineWithCap(float startX, float startY, float stopX, float stopY, FTLineStyle chartLineStyle)
        { }

        internal virtual void DrawLine(float startX, float startY, float stopX, float stopY, FTAxisTickStyle style)
        { }

        internal virtual void DrawLine(float startX, float startY, float stopX, float stopY, FTLineStyle style)
        { }

        /// <summary>
        /// Rectangles are given by their four edges rather than by origin and size: left 10, top
        /// 20, right 50 and bottom 80 describe a 40 by 60 rectangle.
        /// </summary>
        internal virtual void DrawRect(float left, float top, float right, float bottom, UIColor fillColor, UIColor strokeColor, float strokeWidth)
        {
        }

        internal virtual void DrawRect(float left, float top, float right, float bottom, ChartSegmentPaint chartSegmentPaint)
        {
        }

        /// <summary>
        /// The isFill flag is the only difference from the preceding overload; how it combines with
        /// the paint is left to the override.
        /// </summary>
        internal virtual void DrawRect(float left, float top, float right, float bottom, bool isFill, ChartSegmentPaint chartSegmentPaint)
        {
        }

        internal virtual void DrawRect(float left, float top, float right, float bottom, FTLabelStyle style)
        {
        }

        internal virtual void DrawArc(RectangleF bounds, float startAngle, float endAngle, ChartSegmentPaint chartSegmentPaint, bool useCenter)
        {
        }

        internal virtual void DrawScatterType(ChartScatterShapeType shapeType, RectangleF rectF, ChartSegmentPaint chartSegmentPaint)
        {
        }

        /// <summary>
        /// Each shape method receives explicit fill, stroke and width values as well as a paint;
        /// which source an override uses is not fixed here.
        /// </summary>
        internal virtual void DrawCross(float x, float y, float width, float height, UIColor fillColor, UIColor strokeColor, float strokeWidth, ChartSegmentPaint chartSegmentPaint)
        {
        }
        internal virtual void DrawDiamond(float x, float y, float width, float height, UIColor fillColor, UIColor strokeColor, float strokeWidth, ChartSegmentPaint chartSegmentPaint)
        {
        }
        internal virtual void DrawPentagon(float x, float y, float width, float height, UIColor fillColor, UIColor strokeColor, float strokeWidth, ChartSegmentPaint chartSegmentPaint)
        {
        }
        internal virtual void DrawHexagon(float x, float y, float width, float height, UIColor fillColor, UIColor strokeColor, float strokeWidth, ChartSegmentPaint chartSegmentPaint)
        {
        }
        internal virtual void DrawTriangle(float x, float y, float width, float height, UIColor fillColor, UIColor strokeColor, float strokeWidth, ChartSegmentPaint chartSegmentPaint)
        {
        }
        internal virtual void DrawInvertedTriangle(float x, float y, float width, float height, UIColor fillColor, UIColor strokeColor, float strokeWidth, ChartSegmentPaint chartSegmentPaint)
        {
        }
        internal virtual void DrawPlus(float x, float y, float width, float height, UIColor fillColor, UIColor strokeColor, float strokeWidth, ChartSegmentPaint chartSegmentPaint)
        {
        }

        /// <summary>
        /// Unlike the overload below, this one receives coordinates as separate x and y lists, plus
        /// a dash pattern and a connector type.
        /// </summary>
        internal virtual void DrawLines(IList<float> xValues, IList<float> yValues, UIColor strokeColor, float strokeWidth, NFloat[] strokeDashArray, BriteZoConnectorLineType connectorLineType)
        {
        }
        internal virtual void DrawLines(IList<float> strokePoints, UIColor color, float strokeWidth)
        {
        }
        internal virtual void DrawSymbolType(ChartSymbolType symbolType, RectangleF rectF, ChartSegmentPaint chartSegmentPaint)
        {
        }

        internal virtual void DrawMedian(float x, float y, float width, float height, UIColor strokeColor, float strokeWidth, ChartSegmentPaint chartSegmentPaint)
        {
        }

        internal virtual void DrawOutlier(RectangleF rectF, UIColor fillColor, ChartSegmentPaint paint)
        {
        }
        /// <summary>
        /// One DrawQuad overload takes a flat float array; the other takes explicit start, end and
        /// control points with its own dash array.
        /// </summary>
        internal virtual void DrawQuad(float[] values, ChartSegmentPaint paint, NFloat[] dashArray)
        {
        }

        internal virtual void DrawPath(IList<float> xValues, IList<float> yValues, UIColor fillColor, UIColor strokeColor, float strokeWidth, NFloat[] strokeDashArray)
        {
        }

        internal virtual void DrawPath(IList<float> fillPoints, IList<float> strokePoints, ChartSegmentPaint chartSegmentPaint)
        {
        }
        /// <summary>
        /// The DrawPath overloads differ only in which fill, stroke and control-point lists they
        /// take. None forwards to another, so a subclass must override each one it needs.
        /// </summary>
        internal virtual void DrawPath(IList<float> fillPoints, IList<float> strokePoints, IList<float> startControlPoints, IList<float> endControlPoints, IList<float> strokeControlStartPoints, IList<float> strokeControlEndPoints, ChartSegmentPaint paint)
        {
        }

        internal virtual void DrawPath(IList<float> fillPoints, IList<float> startControlPoints, IList<float> endControlPoints, ChartSegmentPaint paint)
        {
        }
        internal virtual void DrawPath(IList<float> strokePoints, IList<float> startControlPoints, IList<float> strokeControlStartPoints, IList<float> strokeControlEndPoints, ChartSegmentPaint paint)
        {
        }
        internal virtual void DrawQuad(PointF startPoint, PointF endPoint, PointF controlStartPoint, PointF controlEndPoint, ChartSegmentPaint paint, NFloat[] strokeDashArray)
        {
        }
        internal virtual void DrawPyramidPath(ChartSegmentPaint chartSegmentPaint, float[] values)
        { }

        internal virtual void DrawFunnelPath(ChartSegmentPaint chartSegmentPaint, float[] values, bool isBroken)
        { }

        internal virtual void DrawDoughnutPath(RectangleF actualBounds, RectangleF currentBounds, ChartSegmentPaint chartSegmentPaint,
            float startAngle, float endAngle, float x, float y)
        { }

        /// <summary>
        /// The DrawText overloads accept either a rotation angle, or a size, colour and typeface
        /// with an optional label style. None calls another by default.
        /// </summary>
        internal virtual void DrawText(string text, float x, float y)
        {
        }
        internal virtual void DrawText(string text, float x, float y, float rotateAngle)
        {
        }
        internal virtual void DrawText(string text, float x, float y, int textSize, UIColor textColor, string typeFaceStyle)
        {
        }
        internal virtual void DrawText(string text, float x, float y, int textSize, UIColor textColor, string typeFaceStyle, FTLabelStyle labelStyle)
        {
        }

        internal virtual void DrawOval(RectangleF rectF, ChartSegmentPaint paint)
        {
        }

        internal virtual void DrawCircle(float x, float y, float radius, ChartSegmentPaint chartSegmentPaint)
        {
        }

        /// <summary>
        /// Save, Restore, Translate and Rotate have no default effect, so without overrides a
        /// transform applied between Save and Restore changes nothing.
        /// </summary>
        internal virtual void Save()
        {
        }
        internal virtual void Rotate(float degree, float x, float y)
        {
        }
        internal virtual void Restore()
        {
        }
        internal virtual void Translate(float x, float y)
        {
        }
        internal virtual void Rotate(float degree)
        {
        }
        /// <summary>
        /// Clipping takes either four edges or a RectangleF; like DrawRect, the edge form takes
        /// right and bottom, not width and height.
        /// </summary>
        internal virtual void ClipRect(float clipLeft, float clipTop, float clipRight, float clipBottom)
        {
        }
        internal virtual void ClipRect(RectangleF rectF)
        {
        }
        /// <summary>
        /// The default of false means a point counts as outside every path unless a subclass
        /// overrides this.
        /// </summary>
        internal virtual bool IsPathContains(IList<float> fillPoints, float xPos, float yPos)
        {
            return false;
        }

        internal virtual void DrawDoughnutWithCap(PointF actualCenter, float innerRadius, float outerRadius, UIColor color, DoughnutCapStyle capStyle, float startAngle, float endAngle, ChartSegmentPaint paint)
        { }

        /// <summary>
        /// Unlike the other methods here, which take dashes as NFloat[], this one takes them as an
        /// NSArray.
        /// </summary>
        internal virtual void DrawEllipse(float x, float y, float width, float height, UIColor fillColor, UIColor strokeColor, float strokeWidth, NSArray dashes)
        { }
    }
}
