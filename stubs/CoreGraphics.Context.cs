// Stand-in for the iOS host API (CoreGraphics): only the members that src/ calls, so the library runs off the device.
using System;
using System.Collections.Generic;
using nfloat = System.Runtime.InteropServices.NFloat;

namespace CoreGraphics
{
    /// <summary>
    /// One recorded drawing call. Points, Rect, Path and ClipRect are in device space (already
    /// mapped by the CTM in Transform); the colours, width, dash and alpha are those in force.
    /// </summary>
    public class DrawCommand
    {
        /// <summary>
        /// "FillPath", "StrokePath", "FillStrokePath", "FillRect", "Clip", "ClipToRect",
        /// "RadialGradient", "LinearGradient", "Text", "SaveState", "RestoreState" or "ConcatCTM".
        /// </summary>
        public string Kind;

        /// <summary>End points of the path elements; gradient centres; the text origin.</summary>
        public CGPoint[] Points = new CGPoint[0];

        /// <summary>Bounding box of what is drawn or clipped.</summary>
        public CGRect Rect;

        /// <summary>The figure of a path command.</summary>
        public CGPath Path;

        public CGColor FillColor;
        public CGColor StrokeColor;
        public nfloat LineWidth;
        public nfloat[] Dash;
        public nfloat Alpha;
        public CGLineCap LineCap;
        public CGLineJoin LineJoin;
        public CGAffineTransform Transform;
        public CGRect ClipRect;

        public string Text;
        public double FontSize;

        public CGGradient Gradient;

        /// <summary>Start and end radius of a radial gradient.</summary>
        public nfloat[] Radii;

        public override string ToString()
        {
            return Kind + " " + (Text ?? "") + " " + Rect;
        }
    }

    /// <summary>
    /// A drawing context that records every drawing call into <see cref="Commands"/> instead of
    /// painting, with a graphics state stack and a current path built in device space.
    /// </summary>
    public class CGContext
    {
        private class GState
        {
            public CGColor Fill = new CGColor(0, 0, 0, 1);
            public CGColor Stroke = new CGColor(0, 0, 0, 1);
            public nfloat LineWidth = 1;
            public nfloat[] Dash;
            public nfloat DashPhase;
            public CGLineCap LineCap = CGLineCap.Butt;
            public CGLineJoin LineJoin = CGLineJoin.Miter;
            public nfloat Alpha = 1;
            public bool Antialias = true;
            public CGAffineTransform Ctm = CGAffineTransform.MakeIdentity();
            public CGRect Clip;

            public GState Copy()
            {
                return (GState)MemberwiseClone();
            }
        }

        private readonly Stack<GState> saved = new Stack<GState>();
        private GState state = new GState();
        private readonly CGPath path = new CGPath();

        /// <summary>Creates a recording context for a surface of the given bounds (the first clip).</summary>
        public CGContext(CGRect bounds)
        {
            Bounds = bounds;
            state.Clip = bounds;
        }

        public static CGContext CreateRecording(CGRect bounds)
        {
            return new CGContext(bounds);
        }

        public CGRect Bounds { get; }

        /// <summary>The drawing calls in the order they were made.</summary>
        public List<DrawCommand> Commands { get; } = new List<DrawCommand>();

        /// <summary>The current path, with every point added so far mapped by the CTM.</summary>
        private CGPath CurrentPath
        {
            get
            {
                path.UserTransform = state.Ctm;
                return path;
            }
        }

        private DrawCommand Record(string kind)
        {
            DrawCommand command = new DrawCommand
            {
                Kind = kind,
                FillColor = state.Fill,
                StrokeColor = state.Stroke,
                LineWidth = state.LineWidth,
                Dash = state.Dash,
                Alpha = state.Alpha,
                LineCap = state.LineCap,
                LineJoin = state.LineJoin,
                Transform = state.Ctm,
                ClipRect = state.Clip,
            };
            Commands.Add(command);
            return command;
        }

        private static CGPoint[] EndPoints(CGPath figure)
        {
            List<CGPoint> points = new List<CGPoint>();
            foreach (CGPathElement e in figure.Elements)
            {
                if (e.Type != CGPathElementType.CloseSubpath)
                {
                    points.Add(e.EndPoint);
                }
            }
            return points.ToArray();
        }

        private CGPath TakePath()
        {
            CGPath figure = new CGPath();
            figure.AppendPath(path);
            path.Clear();
            return figure;
        }

        private CGRect DeviceRect(CGRect rect)
        {
            CGPath figure = new CGPath();
            figure.UserTransform = state.Ctm;
            figure.AddRect(rect);
            return figure.BoundingBox;
        }

        public void SaveState()
        {
            saved.Push(state.Copy());
            Record("SaveState");
        }

        public void RestoreState()
        {
            if (saved.Count > 0)
            {
                state = saved.Pop();
            }
            Record("RestoreState");
        }

        public void SetFillColor(CGColor color)
        {
            state.Fill = color;
        }

        public void SetStrokeColor(CGColor color)
        {
            state.Stroke = color;
        }

        public void SetLineWidth(nfloat width)
        {
            state.LineWidth = width;
        }

        public void SetLineDash(nfloat phase, nfloat[] lengths)
        {
            SetLineDash(phase, lengths, lengths == null ? 0 : lengths.Length);
        }

        public void SetLineDash(nfloat phase, nfloat[] lengths, int n)
        {
            state.DashPhase = phase;
            state.Dash = lengths == null || n == 0 ? null : lengths[..n];
        }

        public void SetLineCap(CGLineCap cap)
        {
            state.LineCap = cap;
        }

        public void SetLineJoin(CGLineJoin join)
        {
            state.LineJoin = join;
        }

        public void SetAlpha(nfloat alpha)
        {
            state.Alpha = alpha;
        }

        public void SetShouldAntialias(bool shouldAntialias)
        {
            state.Antialias = shouldAntialias;
        }

        public void ConcatCTM(CGAffineTransform transform)
        {
            state.Ctm = CGAffineTransform.Multiply(transform, state.Ctm);
            Record("ConcatCTM");
        }

        public void TranslateCTM(nfloat tx, nfloat ty)
        {
            ConcatCTM(CGAffineTransform.MakeTranslation(tx, ty));
        }

        public void RotateCTM(nfloat angle)
        {
            ConcatCTM(CGAffineTransform.MakeRotation(angle));
        }

        public void BeginPath()
        {
            path.Clear();
        }

        public void MoveTo(nfloat x, nfloat y)
        {
            CurrentPath.MoveToPoint(x, y);
        }

        public void AddLineToPoint(nfloat x, nfloat y)
        {
            CurrentPath.AddLineToPoint(x, y);
        }

        public void AddLines(CGPoint[] points)
        {
            CurrentPath.AddLines(CGAffineTransform.MakeIdentity(), points);
        }

        public void AddCurveToPoint(nfloat cp1x, nfloat cp1y, nfloat cp2x, nfloat cp2y, nfloat x, nfloat y)
        {
            CurrentPath.AddCurveToPoint(cp1x, cp1y, cp2x, cp2y, x, y);
        }

        public void AddQuadCurveToPoint(nfloat cpx, nfloat cpy, nfloat x, nfloat y)
        {
            CurrentPath.AddQuadCurveToPoint(cpx, cpy, x, y);
        }

        public void AddArc(nfloat x, nfloat y, nfloat radius, nfloat startAngle, nfloat endAngle, bool clockwise)
        {
            CurrentPath.AddArc(x, y, radius, startAngle, endAngle, clockwise);
        }

        public void AddArcToPoint(nfloat x1, nfloat y1, nfloat x2, nfloat y2, nfloat radius)
        {
            CurrentPath.AddArcToPoint(x1, y1, x2, y2, radius);
        }

        public void AddRect(CGRect rect)
        {
            CurrentPath.AddRect(rect);
        }

        public void AddEllipseInRect(CGRect rect)
        {
            CurrentPath.AddEllipseInRect(rect);
        }

        public void ClosePath()
        {
            path.CloseSubpath();
        }

        /// <summary>Records the current path as filled, stroked or both, then clears it.</summary>
        public void DrawPath(CGPathDrawingMode mode)
        {
            string kind = mode == CGPathDrawingMode.Fill ? "FillPath" : mode == CGPathDrawingMode.Stroke ? "StrokePath" : "FillStrokePath";
            CGPath figure = TakePath();
            DrawCommand command = Record(kind);
            command.Path = figure;
            command.Points = EndPoints(figure);
            command.Rect = figure.BoundingBox;
        }

        public void FillPath()
        {
            DrawPath(CGPathDrawingMode.Fill);
        }

        public void StrokePath()
        {
            DrawPath(CGPathDrawingMode.Stroke);
        }

        public void FillRect(CGRect rect)
        {
            DrawCommand command = Record("FillRect");
            command.Rect = DeviceRect(rect);
            command.Points = new[] { command.Rect.Location, new CGPoint(command.Rect.Right, command.Rect.Bottom) };
        }

        /// <summary>The current path becomes the outline of its stroke with the current line width.</summary>
        public void ReplacePathWithStrokedPath()
        {
            CGPath stroked = path.CopyByStrokingPath(state.LineWidth, state.LineCap, state.LineJoin, 10);
            path.Clear();
            path.AppendPath(stroked);
        }

        /// <summary>Narrows the clip to the current path (kept as its bounding box), then clears the path.</summary>
        public void Clip()
        {
            CGPath figure = TakePath();
            state.Clip = CGRect.Intersect(state.Clip, figure.BoundingBox);
            DrawCommand command = Record("Clip");
            command.Path = figure;
            command.Points = EndPoints(figure);
            command.Rect = figure.BoundingBox;
        }

        public void ClipToRect(CGRect rect)
        {
            CGRect device = DeviceRect(rect);
            state.Clip = CGRect.Intersect(state.Clip, device);
            Record("ClipToRect").Rect = device;
        }

        public void DrawRadialGradient(CGGradient gradient, CGPoint startCenter, nfloat startRadius, CGPoint endCenter, nfloat endRadius, CGGradientDrawingOptions options)
        {
            CGPoint start = state.Ctm.TransformPoint(startCenter);
            CGPoint end = state.Ctm.TransformPoint(endCenter);
            DrawCommand command = Record("RadialGradient");
            command.Gradient = gradient;
            command.Points = new[] { start, end };
            command.Radii = new[] { startRadius, endRadius };
            command.Rect = DeviceRect(new CGRect(endCenter.X - endRadius, endCenter.Y - endRadius, endRadius * 2, endRadius * 2));
        }

        public void DrawLinearGradient(CGGradient gradient, CGPoint startPoint, CGPoint endPoint, CGGradientDrawingOptions options)
        {
            DrawCommand command = Record("LinearGradient");
            command.Gradient = gradient;
            command.Points = new[] { state.Ctm.TransformPoint(startPoint), state.Ctm.TransformPoint(endPoint) };
            command.Rect = state.Clip;
        }

        /// <summary>
        /// Records a text drawn by the UIKit string helpers at <paramref name="origin"/> (user space,
        /// top-left of the text) in the given font size and colour.
        /// </summary>
        public void RecordText(string text, CGPoint origin, double fontSize, CGColor color)
        {
            DrawCommand command = Record("Text");
            command.Text = text;
            command.FontSize = fontSize;
            command.FillColor = color ?? state.Fill;
            command.Points = new[] { state.Ctm.TransformPoint(origin) };
            command.Rect = new CGRect(command.Points[0], CGSize.Empty);
        }
    }
}
