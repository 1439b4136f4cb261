// Stand-in for the iOS host API (CoreGraphics): only the members that src/ calls, so the library runs off the device.
using System;
using System.Collections.Generic;
using nfloat = System.Runtime.InteropServices.NFloat;

namespace CoreGraphics
{
    /// <summary>
    /// Keeps path figures as a list of move, line, quadratic, cubic and close elements, each point
    /// mapped by the user transform as it is added, with arcs and ellipses turned into cubic
    /// curves. Hit tests flatten every curve into 16 line pieces. A stroked copy keeps its source
    /// figure together with the width and cap, and ContainsPoint tests a band around its lines
    /// instead of filling an outline.
    /// </summary>
    public enum CGPathElementType
    {
        MoveToPoint,
        AddLineToPoint,
        AddQuadCurveToPoint,
        AddCurveToPoint,
        CloseSubpath,
    }

    /// <summary>One element of a path figure; unused points stay empty.</summary>
    public struct CGPathElement
    {
        public CGPathElementType Type;
        public CGPoint Point1;
        public CGPoint Point2;
        public CGPoint Point3;

        public CGPathElement(CGPathElementType type, CGPoint point1, CGPoint point2, CGPoint point3)
        {
            Type = type;
            Point1 = point1;
            Point2 = point2;
            Point3 = point3;
        }

        /// <summary>The point the element ends at (Point1 for move/line, Point2 for quad, Point3 for cubic).</summary>
        public CGPoint EndPoint
        {
            get
            {
                switch (Type)
                {
                    case CGPathElementType.AddQuadCurveToPoint:
                        return Point2;
                    case CGPathElementType.AddCurveToPoint:
                        return Point3;
                    default:
                        return Point1;
                }
            }
        }

        public override string ToString()
        {
            return Type + " " + Point1 + " " + Point2 + " " + Point3;
        }
    }

    /// <summary>
    /// A path figure kept as a list of elements. Arcs and ellipses are stored as cubic curves, as
    /// CoreGraphics does. A path made by CopyByStrokingPath keeps its source figure and the stroke
    /// width, and hit-tests against the band around the lines.
    /// </summary>
    public class CGPath
    {
        private const int CurveSteps = 16;

        private readonly List<CGPathElement> elements = new List<CGPathElement>();
        private CGPoint subpathStart;
        private CGPoint currentPoint;
        private bool hasCurrentPoint;

        /// <summary>Applied to every point added; the context sets it to its CTM.</summary>
        internal CGAffineTransform UserTransform = CGAffineTransform.MakeIdentity();

        public CGPath()
        {
        }

        /// <summary>The elements of the figure, in device space for a context path.</summary>
        public IReadOnlyList<CGPathElement> Elements
        {
            get { return elements; }
        }

        public bool IsEmpty
        {
            get { return elements.Count == 0; }
        }

        /// <summary>Stroke width when this path is the outline of another one (0 otherwise).</summary>
        public nfloat StrokedWidth { get; private set; }

        public CGLineCap StrokedLineCap { get; private set; }

        /// <summary>The box holding every point of the figure, control points included.</summary>
        public CGRect BoundingBox
        {
            get
            {
                if (elements.Count == 0)
                {
                    // An empty path gives CGRect.Empty here, unlike CoreGraphics, which gives the
                    // null rectangle for a path with no points.
                    return CGRect.Empty;
                }
                double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
                foreach (CGPathElement e in elements)
                {
                    if (e.Type == CGPathElementType.CloseSubpath)
                    {
                        continue;
                    }
                    int count = e.Type == CGPathElementType.AddCurveToPoint ? 3 : e.Type == CGPathElementType.AddQuadCurveToPoint ? 2 : 1;
                    CGPoint[] pts = { e.Point1, e.Point2, e.Point3 };
                    for (int i = 0; i < count; i++)
                    {
                        minX = Math.Min(minX, (double)pts[i].X);
                        minY = Math.Min(minY, (double)pts[i].Y);
                        maxX = Math.Max(maxX, (double)pts[i].X);
                        maxY = Math.Max(maxY, (double)pts[i].Y);
                    }
                }
                // A stroked copy grows the box by half the width on each side only; a real stroked
                // outline can reach further at diagonal square caps and miter joins.
                double half = (double)StrokedWidth / 2;
                return new CGRect(minX - half, minY - half, maxX - minX + 2 * half, maxY - minY + 2 * half);
            }
        }

        private CGPoint T(nfloat x, nfloat y)
        {
            return UserTransform.TransformPoint(new CGPoint(x, y));
        }

        private void Append(CGPathElementType type, CGPoint p1, CGPoint p2, CGPoint p3)
        {
            elements.Add(new CGPathElement(type, p1, p2, p3));
            if (type == CGPathElementType.CloseSubpath)
            {
                currentPoint = subpathStart;
                return;
            }
            currentPoint = elements[elements.Count - 1].EndPoint;
            if (type == CGPathElementType.MoveToPoint)
            {
                subpathStart = currentPoint;
            }
            hasCurrentPoint = true;
        }

        /// <summary>Adds the elements of another (device-space) path unchanged.</summary>
        internal void AppendPath(CGPath other)
        {
            foreach (CGPathElement e in other.elements)
            {
                Append(e.Type, e.Point1, e.Point2, e.Point3);
            }
            StrokedWidth = other.StrokedWidth;
            StrokedLineCap = other.StrokedLineCap;
        }

        internal void Clear()
        {
            elements.Clear();
            hasCurrentPoint = false;
            currentPoint = CGPoint.Empty;
            subpathStart = CGPoint.Empty;
            StrokedWidth = 0;
        }

        public void MoveToPoint(nfloat x, nfloat y)
        {
            Append(CGPathElementType.MoveToPoint, T(x, y), CGPoint.Empty, CGPoint.Empty);
        }

        public void MoveToPoint(CGPoint point)
        {
            MoveToPoint(point.X, point.Y);
        }

        public void AddLineToPoint(nfloat x, nfloat y)
        {
            Append(hasCurrentPoint ? CGPathElementType.AddLineToPoint : CGPathElementType.MoveToPoint, T(x, y), CGPoint.Empty, CGPoint.Empty);
        }

        public void AddLineToPoint(CGPoint point)
        {
            AddLineToPoint(point.X, point.Y);
        }

        public void AddQuadCurveToPoint(nfloat cpx, nfloat cpy, nfloat x, nfloat y)
        {
            Append(CGPathElementType.AddQuadCurveToPoint, T(cpx, cpy), T(x, y), CGPoint.Empty);
        }

        public void AddCurveToPoint(nfloat cp1x, nfloat cp1y, nfloat cp2x, nfloat cp2y, nfloat x, nfloat y)
        {
            Append(CGPathElementType.AddCurveToPoint, T(cp1x, cp1y), T(cp2x, cp2y), T(x, y));
        }

        /// <summary>Adds the points as connected lines, each mapped by <paramref name="m"/> first.</summary>
        public void AddLines(CGAffineTransform m, CGPoint[] points)
        {
            for (int i = 0; i < points.Length; i++)
            {
                CGPoint p = m.TransformPoint(points[i]);
                if (i == 0)
                {
                    MoveToPoint(p.X, p.Y);
                }
                else
                {
                    AddLineToPoint(p.X, p.Y);
                }
            }
        }

        public void AddRect(CGRect rect)
        {
            MoveToPoint(rect.X, rect.Y);
            AddLineToPoint(rect.X + rect.Width, rect.Y);
            AddLineToPoint(rect.X + rect.Width, rect.Y + rect.Height);
            AddLineToPoint(rect.X, rect.Y + rect.Height);
            CloseSubpath();
        }

        /// <summary>An ellipse as four cubic curves, starting at the right-most point.</summary>
        public void AddEllipseInRect(CGRect rect)
        {
            double cx = (double)rect.GetMidX(), cy = (double)rect.GetMidY();
            double rx = (double)rect.Width / 2, ry = (double)rect.Height / 2;
            double k = 0.5522847498307936;
            MoveToPoint((nfloat)(cx + rx), (nfloat)cy);
            AddCurveToPoint((nfloat)(cx + rx), (nfloat)(cy + ry * k), (nfloat)(cx + rx * k), (nfloat)(cy + ry), (nfloat)cx, (nfloat)(cy + ry));
            AddCurveToPoint((nfloat)(cx - rx * k), (nfloat)(cy + ry), (nfloat)(cx - rx), (nfloat)(cy + ry * k), (nfloat)(cx - rx), (nfloat)cy);
            AddCurveToPoint((nfloat)(cx - rx), (nfloat)(cy - ry * k), (nfloat)(cx - rx * k), (nfloat)(cy - ry), (nfloat)cx, (nfloat)(cy - ry));
            AddCurveToPoint((nfloat)(cx + rx * k), (nfloat)(cy - ry), (nfloat)(cx + rx), (nfloat)(cy - ry * k), (nfloat)(cx + rx), (nfloat)cy);
            CloseSubpath();
        }

        /// <summary>
        /// An arc of the circle at (x, y); the point at angle a is (x + r cos a, y + r sin a).
        /// With clockwise false the angle grows from start to end, with true it shrinks.
        /// A line joins the current point to the start of the arc.
        /// </summary>
        public void AddArc(nfloat x, nfloat y, nfloat radius, nfloat startAngle, nfloat endAngle, bool clockwise)
        {
            double cx = (double)x, cy = (double)y, r = (double)radius;
            double start = (double)startAngle;
            double sweep = (double)endAngle - start;
            double twoPi = 2 * Math.PI;
            if (!clockwise && sweep < 0)
            {
                sweep = sweep % twoPi + twoPi;
            }
            else if (clockwise && sweep > 0)
            {
                sweep = sweep % twoPi - twoPi;
            }
            sweep = Math.Max(-twoPi, Math.Min(twoPi, sweep));

            nfloat sx = (nfloat)(cx + r * Math.Cos(start));
            nfloat sy = (nfloat)(cy + r * Math.Sin(start));
            if (hasCurrentPoint)
            {
                AddLineToPoint(sx, sy);
            }
            else
            {
                MoveToPoint(sx, sy);
            }
            int parts = (int)Math.Ceiling(Math.Abs(sweep) / (Math.PI / 2) - 1e-9);
            if (parts == 0)
            {
                return;
            }
            double step = sweep / parts;
            double k = 4.0 / 3.0 * Math.Tan(step / 4);
            double a = start;
            for (int i = 0; i < parts; i++)
            {
                double b = a + step;
                double cosA = Math.Cos(a), sinA = Math.Sin(a), cosB = Math.Cos(b), sinB = Math.Sin(b);
                AddCurveToPoint(
                    (nfloat)(cx + r * (cosA - k * sinA)), (nfloat)(cy + r * (sinA + k * cosA)),
                    (nfloat)(cx + r * (cosB + k * sinB)), (nfloat)(cy + r * (sinB - k * cosB)),
                    (nfloat)(cx + r * cosB), (nfloat)(cy + r * sinB));
                a = b;
            }
        }

        /// <summary>
        /// A rounded corner: the arc of the given radius tangent to the line from the current
        /// point to (x1, y1) and to the line from (x1, y1) to (x2, y2).
        /// </summary>
        public void AddArcToPoint(nfloat x1, nfloat y1, nfloat x2, nfloat y2, nfloat radius)
        {
            CGAffineTransform inverse = Invert(UserTransform);
            CGPoint p0 = inverse.TransformPoint(currentPoint);
            double x0 = (double)p0.X, y0 = (double)p0.Y;
            double ax = (double)x1, ay = (double)y1, bx = (double)x2, by = (double)y2, r = (double)radius;
            double d1x = x0 - ax, d1y = y0 - ay, d2x = bx - ax, d2y = by - ay;
            double l1 = Math.Sqrt(d1x * d1x + d1y * d1y), l2 = Math.Sqrt(d2x * d2x + d2y * d2y);
            if (!hasCurrentPoint || l1 == 0 || l2 == 0 || r == 0)
            {
                AddLineToPoint(x1, y1);
                return;
            }
            d1x /= l1;
            d1y /= l1;
            d2x /= l2;
            d2y /= l2;
            double cross = d1x * d2y - d1y * d2x;
            double angle = Math.Acos(Math.Max(-1, Math.Min(1, d1x * d2x + d1y * d2y)));
            if (Math.Abs(cross) < 1e-12 || angle == 0)
            {
                AddLineToPoint(x1, y1);
                return;
            }
            double tangent = r / Math.Tan(angle / 2);
            double t1x = ax + d1x * tangent, t1y = ay + d1y * tangent;
            double t2x = ax + d2x * tangent, t2y = ay + d2y * tangent;
            double bisX = d1x + d2x, bisY = d1y + d2y;
            double bisL = Math.Sqrt(bisX * bisX + bisY * bisY);
            double centreDistance = r / Math.Sin(angle / 2);
            double cx = ax + bisX / bisL * centreDistance, cy = ay + bisY / bisL * centreDistance;
            double start = Math.Atan2(t1y - cy, t1x - cx);
            double end = Math.Atan2(t2y - cy, t2x - cx);
            AddArc((nfloat)cx, (nfloat)cy, (nfloat)r, (nfloat)start, (nfloat)end, cross > 0);
        }

        public void CloseSubpath()
        {
            if (hasCurrentPoint)
            {
                Append(CGPathElementType.CloseSubpath, CGPoint.Empty, CGPoint.Empty, CGPoint.Empty);
            }
        }

        /// <summary>
        /// The outline of this path stroked with the given width. The copy keeps the figure and
        /// the width; ContainsPoint then tests the band of that width around the lines.
        /// </summary>
        public CGPath CopyByStrokingPath(nfloat lineWidth, CGLineCap lineCap, CGLineJoin lineJoin, nfloat miterLimit)
        {
            // Unlike CoreGraphics, which builds the outline of the stroke as new elements, the
            // copy holds the source elements unchanged, and lineJoin and miterLimit are ignored.
            CGPath copy = new CGPath();
            copy.AppendPath(this);
            copy.StrokedWidth = lineWidth;
            copy.StrokedLineCap = lineCap;
            return copy;
        }

        /// <summary>
        /// Whether the point is inside the filled figure (even-odd rule when <paramref name="eoFill"/>,
        /// non-zero winding otherwise), or within the band of a stroked copy.
        /// </summary>
        public bool ContainsPoint(CGPoint point, bool eoFill)
        {
            double px = (double)point.X, py = (double)point.Y;
            List<List<CGPoint>> polygons = Flatten(out List<bool> closed);
            // The band ignores joins, so the pointed corner of a miter join tests as outside,
            // unlike the outline that CoreGraphics strokes, whose fill includes it.
            if (StrokedWidth > 0)
            {
                double half = (double)StrokedWidth / 2;
                for (int p = 0; p < polygons.Count; p++)
                {
                    List<CGPoint> poly = polygons[p];
                    int count = closed[p] ? poly.Count + 1 : poly.Count;
                    bool round = StrokedLineCap == CGLineCap.Round;
                    double extend = StrokedLineCap == CGLineCap.Square ? half : 0;
                    if (poly.Count == 1 && InBand(px, py, poly[0], poly[0], half, extend, round))
                    {
                        return true;
                    }
                    for (int i = 1; i < count; i++)
                    {
                        if (InBand(px, py, poly[i - 1], poly[i % poly.Count], half, extend, round))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }

            int winding = 0;
            int crossings = 0;
            foreach (List<CGPoint> poly in polygons)
            {
                for (int i = 0; i < poly.Count; i++)
                {
                    CGPoint a = poly[i];
                    CGPoint b = poly[(i + 1) % poly.Count];
                    double ay = (double)a.Y, by = (double)b.Y;
                    if ((ay <= py) == (by <= py))
                    {
                        continue;
                    }
                    double ax = (double)a.X, bx = (double)b.X;
                    double xCross = ax + (py - ay) * (bx - ax) / (by - ay);
                    if (xCross > px)
                    {
                        crossings++;
                        winding += by > ay ? 1 : -1;
                    }
                }
            }
            return eoFill ? crossings % 2 == 1 : winding != 0;
        }

        /// <summary>
        /// Whether the point lies in the band of half-width <paramref name="half"/> around segment a-b:
        /// a capsule for round caps, otherwise a rectangle reaching <paramref name="extend"/> past the ends.
        /// </summary>
        private static bool InBand(double px, double py, CGPoint a, CGPoint b, double half, double extend, bool round)
        {
            double ax = (double)a.X, ay = (double)a.Y, bx = (double)b.X, by = (double)b.Y;
            double dx = bx - ax, dy = by - ay;
            double length = Math.Sqrt(dx * dx + dy * dy);
            if (length == 0)
            {
                return round && (px - ax) * (px - ax) + (py - ay) * (py - ay) <= half * half;
            }
            double ux = dx / length, uy = dy / length;
            double along = (px - ax) * ux + (py - ay) * uy;
            double across = Math.Abs((px - ax) * uy - (py - ay) * ux);
            if (round)
            {
                double beyond = along < 0 ? -along : along > length ? along - length : 0;
                return beyond * beyond + across * across <= half * half;
            }
            return along >= -extend && along <= length + extend && across <= half;
        }

        /// <summary>The figure as polylines, curves split into short lines.</summary>
        internal List<List<CGPoint>> Flatten(out List<bool> closed)
        {
            List<List<CGPoint>> result = new List<List<CGPoint>>();
            closed = new List<bool>();
            List<CGPoint> current = null;
            CGPoint last = CGPoint.Empty;
            foreach (CGPathElement e in elements)
            {
                if (e.Type == CGPathElementType.MoveToPoint || current == null)
                {
                    current = new List<CGPoint>();
                    result.Add(current);
                    closed.Add(false);
                    if (e.Type != CGPathElementType.MoveToPoint)
                    {
                        current.Add(last);
                    }
                }
                switch (e.Type)
                {
                    case CGPathElementType.MoveToPoint:
                    case CGPathElementType.AddLineToPoint:
                        current.Add(e.Point1);
                        break;
                    case CGPathElementType.AddQuadCurveToPoint:
                        for (int i = 1; i <= CurveSteps; i++)
                        {
                            double t = (double)i / CurveSteps, u = 1 - t;
                            current.Add(new CGPoint(
                                u * u * (double)last.X + 2 * u * t * (double)e.Point1.X + t * t * (double)e.Point2.X,
                                u * u * (double)last.Y + 2 * u * t * (double)e.Point1.Y + t * t * (double)e.Point2.Y));
                        }
                        break;
                    case CGPathElementType.AddCurveToPoint:
                        for (int i = 1; i <= CurveSteps; i++)
                        {
                            double t = (double)i / CurveSteps, u = 1 - t;
                            current.Add(new CGPoint(
                                u * u * u * (double)last.X + 3 * u * u * t * (double)e.Point1.X + 3 * u * t * t * (double)e.Point2.X + t * t * t * (double)e.Point3.X,
                                u * u * u * (double)last.Y + 3 * u * u * t * (double)e.Point1.Y + 3 * u * t * t * (double)e.Point2.Y + t * t * t * (double)e.Point3.Y));
                        }
                        break;
                    case CGPathElementType.CloseSubpath:
                        closed[closed.Count - 1] = true;
                        last = current[0];
                        current = null;
                        continue;
                }
                last = e.EndPoint;
            }
            return result;
        }

        private static CGAffineTransform Invert(CGAffineTransform m)
        {
            nfloat det = m.A * m.D - m.B * m.C;
            if (det == 0)
            {
                return CGAffineTransform.MakeIdentity();
            }
            return new CGAffineTransform(
                m.D / det, -m.B / det, -m.C / det, m.A / det,
                (m.C * m.Ty - m.D * m.Tx) / det, (m.B * m.Tx - m.A * m.Ty) / det);
        }
    }
}
