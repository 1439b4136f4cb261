// Stand-in for the iOS host API (UIKit): only the members that src/ calls, so the library runs off the device.
using System;
using System.Collections.Generic;
using System.Reflection;
using CoreAnimation;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using nfloat = System.Runtime.InteropServices.NFloat;
namespace UIKit
{
    /// <summary>
    /// An RGBA colour, each component in 0..1. The named colours are single instances, as on the device.
    /// </summary>
    public class UIColor : NSObject
    {
        readonly nfloat red;

        readonly nfloat green;

        readonly nfloat blue;

        readonly nfloat alpha;

        readonly UIImage patternImage;

        CGColor cgColor;

        UIColor(UIImage patternImage)
            : this(0, 0, 0, 1)
        {
            this.patternImage = patternImage;
        }

        public UIColor(nfloat red, nfloat green, nfloat blue, nfloat alpha)
        {
            this.red = red;
            this.green = green;
            this.blue = blue;
            this.alpha = alpha;
        }

        public static UIColor Black { get; } = new UIColor(0, 0, 0, 1);

        public static UIColor Clear { get; } = new UIColor(0, 0, 0, 0);

        public static UIColor Gray { get; } = new UIColor((nfloat)0.5, (nfloat)0.5, (nfloat)0.5, 1);

        public static UIColor Green { get; } = new UIColor(0, 1, 0, 1);

        public static UIColor LightGray { get; } = new UIColor((nfloat)(2.0 / 3), (nfloat)(2.0 / 3), (nfloat)(2.0 / 3), 1);

        public static UIColor Red { get; } = new UIColor(1, 0, 0, 1);

        public static UIColor White { get; } = new UIColor(1, 1, 1, 1);

        public static UIColor FromRGBA(nfloat red, nfloat green, nfloat blue, nfloat alpha) => new UIColor(red, green, blue, alpha);

        /// <summary>
        /// Components in 0..255.
        /// </summary>
        public static UIColor FromRGBA(int red, int green, int blue, int alpha) => new UIColor(red / 255f, green / 255f, blue / 255f, alpha / 255f);

        public static UIColor FromRGB(nfloat red, nfloat green, nfloat blue) => new UIColor(red, green, blue, 1);

        /// <summary>
        /// Components in 0..255.
        /// </summary>
        public static UIColor FromRGB(int red, int green, int blue) => new UIColor(red / 255f, green / 255f, blue / 255f, 1);

        /// <summary>
        /// A colour that paints the image, repeated from the origin.
        /// </summary>
        public static UIColor FromPatternImage(UIImage image) => new UIColor(image);

        public CGColor CGColor => cgColor ?? (cgColor = patternImage != null ? new CGColor(patternImage) : new CGColor((double)red, (double)green, (double)blue, (double)alpha));

        public void GetRGBA(out nfloat red, out nfloat green, out nfloat blue, out nfloat alpha)
        {
            red = this.red;
            green = this.green;
            blue = this.blue;
            alpha = this.alpha;
        }

        public UIColor ColorWithAlpha(nfloat alpha) => new UIColor(red, green, blue, alpha);

        /// <summary>
        /// Equal when all four components are equal.
        /// </summary>
        public override bool Equals(object obj) => obj is UIColor other && other.red == red && other.green == green && other.blue == blue && other.alpha == alpha && other.patternImage == patternImage;

        public override int GetHashCode() => HashCode.Combine(red, green, blue, alpha);
    }

    /// <summary>
    /// The layer that backs a view: its content is the view's Draw, and its layout is the view's LayoutSubviews.
    /// </summary>
    internal class UIViewLayer : CALayer
    {
        internal UIViewLayer(UIView view)
        {
            View = view;
        }

        internal UIView View { get; }

        public override void DrawInContext(CGContext ctx)
        {
            base.DrawInContext(ctx);
            UIGraphics.PushContext(ctx);
            try
            {
                View.Draw(View.Bounds);
            }
            finally
            {
                UIGraphics.PopContext();
            }
        }

        public override void LayoutSublayers()
        {
            base.LayoutSublayers();
            View.LayoutSubviews();
        }
    }

    /// <summary>
    /// A rectangle in the view tree. Geometry is that of its layer: Frame in the superview's coordinates,
    /// Bounds with origin 0 and the frame's size, Center the frame's middle. A subview's layer is a sublayer
    /// of its superview's layer, in the same order as the subviews. Touches not handled go up to the
    /// superview.
    /// </summary>
    public class UIView : NSObject
    {
        readonly List<UIView> subviews = new List<UIView>();

        readonly List<UIGestureRecognizer> gestureRecognizers = new List<UIGestureRecognizer>();

        UIColor backgroundColor;

        static string animationId;

        static NSObject animationDelegate;

        static Selector animationDidStopSelector;

        public UIView()
        {
            Layer = new UIViewLayer(this);
        }

        public UIView(CGRect frame)
            : this()
        {
            Frame = frame;
        }

        public UIView(IntPtr handle)
            : base(handle)
        {
            Layer = new UIViewLayer(this);
        }

        public CALayer Layer { get; }

        public CGRect Frame
        {
            get => Layer.Frame;
            set => Layer.Frame = value;
        }

        public CGRect Bounds => Layer.Bounds;

        public CGPoint Center
        {
            get => Layer.Position;
            set => Layer.Position = value;
        }

        /// <summary>
        /// Kept for the caller; geometry and drawing do not apply it off the device.
        /// </summary>
        public CGAffineTransform Transform { get; set; } = CGAffineTransform.MakeIdentity();

        public UIColor BackgroundColor
        {
            get => backgroundColor;
            set
            {
                backgroundColor = value;
                Layer.BackgroundColor = value?.CGColor;
            }
        }

        public bool Hidden
        {
            get => Layer.Hidden;
            set => Layer.Hidden = value;
        }

        public nfloat Alpha
        {
            get => Layer.Opacity;
            set => Layer.Opacity = (float)value;
        }

        public bool UserInteractionEnabled { get; set; } = true;

        public bool ClipsToBounds { get; set; }

        public UIView Superview { get; private set; }

        public UIView[] Subviews => subviews.ToArray();

        /// <summary>
        /// The recognizers attached, or null when there are none.
        /// </summary>
        public UIGestureRecognizer[] GestureRecognizers => gestureRecognizers.Count == 0 ? null : gestureRecognizers.ToArray();

        public void AddSubview(UIView view)
        {
            if (view == null)
            {
                return;
            }

            view.Detach();
            subviews.Add(view);
            view.Superview = this;
            Layer.AddSublayer(view.Layer);
        }

        public void BringSubviewToFront(UIView view)
        {
            if (view == null || view.Superview != this)
            {
                return;
            }

            subviews.Remove(view);
            subviews.Add(view);
            Layer.AddSublayer(view.Layer);
        }

        public virtual void RemoveFromSuperview()
        {
            Detach();
        }

        void Detach()
        {
            if (Superview != null)
            {
                Superview.subviews.Remove(this);
                Superview = null;
                Layer.RemoveFromSuperLayer();
            }
        }

        /// <summary>
        /// True for the view itself and for the views below it.
        /// </summary>
        public bool IsDescendantOfView(UIView view)
        {
            for (UIView v = this; v != null; v = v.Superview)
            {
                if (v == view)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The point in the top view's coordinates.
        /// </summary>
        internal CGPoint ToWindow(CGPoint point)
        {
            for (UIView v = this; v.Superview != null; v = v.Superview)
            {
                CGRect frame = v.Frame;
                point = new CGPoint(point.X + frame.X, point.Y + frame.Y);
            }

            return point;
        }

        /// <summary>
        /// The point given in the top view's coordinates, in this view's coordinates.
        /// </summary>
        internal CGPoint FromWindow(CGPoint point)
        {
            CGPoint origin = ToWindow(new CGPoint(0, 0));
            return new CGPoint(point.X - origin.X, point.Y - origin.Y);
        }

        /// <summary>
        /// The point, given in the other view's coordinates, in this view's coordinates.
        /// </summary>
        public CGPoint ConvertPointFromView(CGPoint point, UIView fromView)
        {
            return FromWindow(fromView == null ? point : fromView.ToWindow(point));
        }

        public void AddGestureRecognizer(UIGestureRecognizer gestureRecognizer)
        {
            if (gestureRecognizer == null)
            {
                return;
            }

            gestureRecognizer.View?.RemoveGestureRecognizer(gestureRecognizer);
            gestureRecognizers.Add(gestureRecognizer);
            gestureRecognizer.View = this;
        }

        public void RemoveGestureRecognizer(UIGestureRecognizer gestureRecognizer)
        {
            if (gestureRecognizer != null && gestureRecognizers.Remove(gestureRecognizer))
            {
                gestureRecognizer.View = null;
            }
        }

        public virtual void SetNeedsDisplay()
        {
            Layer.SetNeedsDisplay();
        }

        public void SetNeedsLayout()
        {
            Layer.SetNeedsLayout();
        }

        public virtual void AwakeFromNib()
        {
        }

        /// <summary>
        /// Lays out the subviews; the host calls it when the view's layer is laid out.
        /// </summary>
        public virtual void LayoutSubviews()
        {
        }

        /// <summary>
        /// Draws the view's content into UIGraphics.GetCurrentContext(); the host calls it with the view's
        /// context pushed.
        /// </summary>
        public virtual void Draw(CGRect rect)
        {
        }

        public virtual void TouchesBegan(NSSet touches, UIEvent evt)
        {
            Superview?.TouchesBegan(touches, evt);
        }

        public virtual void TouchesMoved(NSSet touches, UIEvent evt)
        {
            Superview?.TouchesMoved(touches, evt);
        }

        public virtual void TouchesEnded(NSSet touches, UIEvent evt)
        {
            Superview?.TouchesEnded(touches, evt);
        }

        public virtual void TouchesCancelled(NSSet touches, UIEvent evt)
        {
            Superview?.TouchesCancelled(touches, evt);
        }

        /// <summary>
        /// The deepest visible, interaction-enabled view below this one that holds the point (given in
        /// this view's coordinates), the front subviews first; null when this view does not hold it.
        /// </summary>
        public virtual UIView HitTest(CGPoint point, UIEvent uievent)
        {
            if (Hidden || !UserInteractionEnabled || Alpha < (nfloat)0.01 || !Bounds.Contains(point))
            {
                return null;
            }

            for (int i = subviews.Count - 1; i >= 0; i--)
            {
                UIView subview = subviews[i];
                CGRect frame = subview.Frame;
                UIView hit = subview.HitTest(new CGPoint(point.X - frame.X, point.Y - frame.Y), uievent);
                if (hit != null)
                {
                    return hit;
                }
            }

            return this;
        }

        /// <summary>
        /// Off the device animations end at once: the changes apply, then the completion runs.
        /// </summary>
        public static void Animate(double duration, double delay, UIViewAnimationOptions options, Action animation, Action completion)
        {
            animation?.Invoke();
            completion?.Invoke();
        }

        public static void BeginAnimations(string animationID)
        {
            animationId = animationID;
            animationDelegate = null;
            animationDidStopSelector = null;
        }

        public static void SetAnimationDuration(double duration)
        {
        }

        public static void SetAnimationDelegate(NSObject del)
        {
            animationDelegate = del;
        }

        public static void SetAnimationDidStopSelector(Selector selector)
        {
            animationDidStopSelector = selector;
        }

        /// <summary>
        /// The changes made since BeginAnimations are already applied; the animation ends at once, so the
        /// delegate's did-stop method (found by its [Export] name) is called with (animationID, finished,
        /// context).
        /// </summary>
        public static void CommitAnimations()
        {
            NSObject del = animationDelegate;
            Selector selector = animationDidStopSelector;
            string id = animationId;
            animationDelegate = null;
            animationDidStopSelector = null;
            animationId = null;
            if (del == null || selector == null)
            {
                return;
            }

            MethodInfo method = NSObject.FindExported(del.GetType(), selector.Name);
            if (method == null)
            {
                return;
            }

            object[] arguments = { id == null ? null : new NSString(id), NSNumber.FromBoolean(true), null };
            Array.Resize(ref arguments, method.GetParameters().Length);
            method.Invoke(del, arguments);
        }
    }

    [Flags]
    public enum UIViewAnimationOptions : ulong
    {
        CurveEaseIn = 1 << 16,
    }

    /// <summary>
    /// A view that draws a text in its bounds: lines aligned by TextAlignment, the block centred
    /// vertically, wrapped at the width when Lines is not 1 and LineBreakMode is WordWrap.
    /// </summary>
    public class UILabel : UIView
    {
        public UILabel()
        {
            UserInteractionEnabled = false;
        }

        public string Text { get; set; }

        public UIFont Font { get; set; } = UIFont.SystemFontOfSize(17);

        public UIColor TextColor { get; set; } = UIColor.Black;

        public UITextAlignment TextAlignment { get; set; }

        public UILineBreakMode LineBreakMode { get; set; } = UILineBreakMode.TailTruncation;

        public nint Lines { get; set; } = 1;

        public override void Draw(CGRect rect)
        {
            CGContext context = UIGraphics.GetCurrentContext();
            if (context == null || string.IsNullOrEmpty(Text))
            {
                return;
            }

            UIFont font = Font ?? UIFont.SystemFontOfSize(17);
            CGRect bounds = Bounds;
            List<string> lines = TextLayout.Lines(Text, font, bounds.Width, Lines != 1 && LineBreakMode == UILineBreakMode.WordWrap);
            if (Lines > 0 && lines.Count > Lines)
            {
                lines.RemoveRange((int)Lines, lines.Count - (int)Lines);
            }

            nfloat top = (bounds.Height - lines.Count * font.LineHeight) / 2;
            TextLayout.Record(context, lines, new CGRect(bounds.X, bounds.Y + top, bounds.Width, bounds.Height), TextAlignment, font, (TextColor ?? UIColor.Black).CGColor);
        }
    }

    public class UIEvent : NSObject
    {
    }

    /// <summary>
    /// A finger on the screen. The host sets its point in the top view's coordinates.
    /// </summary>
    public class UITouch : NSObject
    {
        internal UITouch(CGPoint windowPoint, UIView view)
        {
            WindowPoint = windowPoint;
            View = view;
        }

        internal CGPoint WindowPoint { get; set; }

        /// <summary>
        /// The view that received the touch when it began.
        /// </summary>
        public UIView View { get; }

        public CGPoint LocationInView(UIView view)
        {
            return view == null ? WindowPoint : view.FromWindow(WindowPoint);
        }
    }

    /// <summary>
    /// Base of the gesture recognizers: the view it is attached to and the point of the last gesture.
    /// </summary>
    public class UIGestureRecognizer : NSObject
    {
        public UIView View { get; internal set; }

        public bool Enabled { get; set; } = true;

        internal CGPoint WindowPoint { get; set; }

        public CGPoint LocationInView(UIView view)
        {
            return view == null ? WindowPoint : view.FromWindow(WindowPoint);
        }
    }

    /// <summary>
    /// Calls its action when the host delivers a tap (with the required taps and touches) on its view.
    /// </summary>
    public class UITapGestureRecognizer : UIGestureRecognizer
    {
        readonly Action<UITapGestureRecognizer> action;

        public UITapGestureRecognizer(Action<UITapGestureRecognizer> action)
        {
            this.action = action;
        }

        public nuint NumberOfTapsRequired { get; set; } = 1;

        public nuint NumberOfTouchesRequired { get; set; } = 1;

        internal void Recognize(CGPoint windowPoint)
        {
            WindowPoint = windowPoint;
            action?.Invoke(this);
        }
    }

    public enum UIFontWeight
    {
        Regular,
        Bold,
    }

    /// <summary>
    /// A font by name and size. Text metrics are fixed: 0.6 * PointSize per character wide, LineHeight
    /// 1.2 * PointSize high.
    /// </summary>
    public class UIFont : NSObject
    {
        UIFont(string name, nfloat size)
        {
            Name = name;
            PointSize = size;
        }

        public static UIFont FromName(string name, nfloat size) => new UIFont(name, size);

        public static UIFont SystemFontOfSize(nfloat size) => new UIFont(".SFUI-Regular", size);

        public static UIFont SystemFontOfSize(nfloat size, UIFontWeight weight) => new UIFont(weight == UIFontWeight.Bold ? ".SFUI-Bold" : ".SFUI-Regular", size);

        public string Name { get; }

        public nfloat PointSize { get; }

        public nfloat LineHeight => (nfloat)(1.2 * (double)PointSize);

        /// <summary>
        /// The name before any "-Style" suffix, words split at a lower-to-upper case change and capitalised:
        /// "HelveticaNeue-Bold" and "Helvetica neue" are both "Helvetica Neue".
        /// </summary>
        public string FamilyName
        {
            get
            {
                string name = Name.Split('-')[0];
                var family = new System.Text.StringBuilder();
                for (int i = 0; i < name.Length; i++)
                {
                    char c = name[i];
                    bool wordStart = i == 0 || name[i - 1] == ' ';
                    if (i > 0 && char.IsUpper(c) && char.IsLower(name[i - 1]))
                    {
                        family.Append(' ');
                        wordStart = true;
                    }

                    family.Append(wordStart ? char.ToUpperInvariant(c) : c);
                }

                return family.ToString();
            }
        }

        public NSObject Copy() => new UIFont(Name, PointSize);
    }

    public class NSParagraphStyle : NSObject
    {
        public UILineBreakMode LineBreakMode { get; set; }

        public UITextAlignment Alignment { get; set; }
    }

    public class NSMutableParagraphStyle : NSParagraphStyle
    {
    }

    public class UIStringAttributes
    {
        public UIFont Font { get; set; }

        public UIColor ForegroundColor { get; set; }

        public NSParagraphStyle ParagraphStyle { get; set; }
    }

    public class NSStringDrawingContext : NSObject
    {
    }

    /// <summary>
    /// Measuring and drawing of strings with the fixed text metrics of UIFont. Drawing records each line
    /// in the current UIGraphics context (CGContext.RecordText with the line's top-left).
    /// </summary>
    internal static class TextLayout
    {
        /// <summary>
        /// Font of attributed strings that name none.
        /// </summary>
        internal static UIFont FontOf(UIStringAttributes attributes) => attributes?.Font ?? UIFont.FromName("Helvetica", 12);

        internal static CGColor ColorOf(UIStringAttributes attributes) => (attributes?.ForegroundColor ?? UIColor.Black).CGColor;

        internal static bool Wraps(UIStringAttributes attributes) => (attributes?.ParagraphStyle?.LineBreakMode ?? UILineBreakMode.WordWrap) == UILineBreakMode.WordWrap;

        internal static double Width(string line, UIFont font) => 0.6 * (double)font.PointSize * line.Length;

        /// <summary>
        /// The lines of the text: one per paragraph ('\n'), and when wrapping, paragraphs wider than
        /// maxWidth broken between words (a word wider than the line between characters).
        /// </summary>
        internal static List<string> Lines(string text, UIFont font, nfloat maxWidth, bool wrap)
        {
            double width = (double)maxWidth;
            var lines = new List<string>();
            foreach (string paragraph in text.Split('\n'))
            {
                if (!wrap || Width(paragraph, font) <= width)
                {
                    lines.Add(paragraph);
                    continue;
                }

                string line = string.Empty;
                foreach (string word in paragraph.Split(' '))
                {
                    string candidate = line.Length == 0 ? word : line + " " + word;
                    if (Width(candidate, font) <= width)
                    {
                        line = candidate;
                        continue;
                    }

                    if (line.Length > 0)
                    {
                        lines.Add(line);
                    }

                    line = word;
                    while (line.Length > 1 && Width(line, font) > width)
                    {
                        int fit = Math.Min(line.Length - 1, Math.Max(1, (int)Math.Floor(width / (0.6 * (double)font.PointSize))));
                        lines.Add(line.Substring(0, fit));
                        line = line.Substring(fit);
                    }
                }

                lines.Add(line);
            }

            return lines;
        }

        internal static CGSize Size(List<string> lines, UIFont font)
        {
            double width = 0;
            foreach (string line in lines)
            {
                width = Math.Max(width, Width(line, font));
            }

            return new CGSize(width, lines.Count * (double)font.LineHeight);
        }

        /// <summary>
        /// Records the lines from the rect's top, each placed in the rect's width by the alignment.
        /// </summary>
        internal static void Record(CGContext context, List<string> lines, CGRect rect, UITextAlignment alignment, UIFont font, CGColor color)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                double x = (double)rect.X;
                double free = (double)rect.Width - Width(lines[i], font);
                if (alignment == UITextAlignment.Center)
                {
                    x += free / 2;
                }
                else if (alignment == UITextAlignment.Right)
                {
                    x += free;
                }

                context.RecordText(lines[i], new CGPoint(x, (double)rect.Y + i * (double)font.LineHeight), (double)font.PointSize, color);
            }
        }

        internal static void DrawInRect(NSString text, CGRect rect, bool wrap, UIStringAttributes attributes)
        {
            CGContext context = UIGraphics.GetCurrentContext();
            if (context == null || text == null)
            {
                return;
            }

            UIFont font = FontOf(attributes);
            UITextAlignment alignment = attributes?.ParagraphStyle?.Alignment ?? UITextAlignment.Left;
            Record(context, Lines(text, font, rect.Width, wrap), rect, alignment, font, ColorOf(attributes));
        }
    }

    public static class NSStringDrawing
    {
        /// <summary>
        /// Draws the text with its top-left at the point, one line per paragraph.
        /// </summary>
        public static void DrawString(this NSString This, CGPoint point, UIStringAttributes attrs)
        {
            CGContext context = UIGraphics.GetCurrentContext();
            if (context == null || This == null)
            {
                return;
            }

            UIFont font = TextLayout.FontOf(attrs);
            TextLayout.Record(context, TextLayout.Lines(This, font, 0, false), new CGRect(point, CGSize.Empty), UITextAlignment.Left, font, TextLayout.ColorOf(attrs));
        }

        /// <summary>
        /// Draws the text from the rect's top, wrapped at its width unless the paragraph style's break mode
        /// is Clip, lines aligned by the paragraph style.
        /// </summary>
        public static void DrawString(this NSString This, CGRect rect, UIStringAttributes attrs)
        {
            TextLayout.DrawInRect(This, rect, TextLayout.Wraps(attrs), attrs);
        }

        /// <summary>
        /// Size of the text on one line per paragraph.
        /// </summary>
        public static CGSize GetSizeUsingAttributes(this NSString This, UIStringAttributes attrs)
        {
            UIFont font = TextLayout.FontOf(attrs);
            return TextLayout.Size(TextLayout.Lines(This, font, 0, false), font);
        }
    }

    public static class NSExtendedStringDrawing
    {
        /// <summary>
        /// Size of the text; with UsesLineFragmentOrigin it wraps at size.Width unless the paragraph
        /// style's break mode is Clip.
        /// </summary>
        public static CGRect GetBoundingRect(this NSString This, CGSize size, NSStringDrawingOptions options, UIStringAttributes attributes, NSStringDrawingContext context)
        {
            UIFont font = TextLayout.FontOf(attributes);
            bool wrap = (options & NSStringDrawingOptions.UsesLineFragmentOrigin) != 0 && TextLayout.Wraps(attributes);
            return new CGRect(new CGPoint(0, 0), TextLayout.Size(TextLayout.Lines(This, font, size.Width, wrap), font));
        }

        public static void DrawString(this NSString This, CGRect rect, NSStringDrawingOptions options, UIStringAttributes attributes, NSStringDrawingContext context)
        {
            TextLayout.DrawInRect(This, rect, (options & NSStringDrawingOptions.UsesLineFragmentOrigin) != 0 && TextLayout.Wraps(attributes), attributes);
        }
    }

    public static class UIStringDrawing
    {
        /// <summary>
        /// Size of the text in the font on one line per paragraph.
        /// </summary>
        public static CGSize StringSize(this string This, UIFont font)
        {
            return TextLayout.Size(TextLayout.Lines(This, font, 0, false), font);
        }

        public static CGSize StringSize(this NSString This, UIFont font)
        {
            return StringSize((string)This, font);
        }
    }

    public class UIScreen : NSObject
    {
        public static UIScreen MainScreen { get; } = new UIScreen();

        public nfloat Scale => 2;
    }

    public class UIDevice : NSObject
    {
        public static UIDevice CurrentDevice { get; } = new UIDevice();

        public UIDeviceOrientation Orientation => UIDeviceOrientation.Portrait;
    }

    /// <summary>
    /// A bitmap image: its size and the drawing calls that painted it.
    /// </summary>
    public class UIImage
    {
        internal UIImage(CGContext context)
        {
            Size = context.Bounds.Size;
            Commands = context.Commands.ToArray();
        }

        public CGSize Size { get; }

        public DrawCommand[] Commands { get; }
    }

    public struct UIEdgeInsets
    {
        public nfloat Top;

        public nfloat Left;

        public nfloat Bottom;

        public nfloat Right;

        public UIEdgeInsets(nfloat top, nfloat left, nfloat bottom, nfloat right)
        {
            Top = top;
            Left = left;
            Bottom = bottom;
            Right = right;
        }

        public static readonly UIEdgeInsets Zero;

        /// <summary>
        /// The rect moved in by the insets on each side.
        /// </summary>
        public CGRect InsetRect(CGRect rect)
        {
            return new CGRect(rect.X + Left, rect.Y + Top, rect.Width - Left - Right, rect.Height - Top - Bottom);
        }
    }

    /// <summary>
    /// A path in view coordinates (y down): clockwise arcs run with growing angles, as they look on screen.
    /// </summary>
    public class UIBezierPath : NSObject
    {
        public CGPath CGPath { get; } = new CGPath();

        public static UIBezierPath Create() => new UIBezierPath();

        public void MoveTo(CGPoint point) => CGPath.MoveToPoint(point);

        public void AddArc(CGPoint center, nfloat radius, nfloat startAngle, nfloat endAngle, bool clockwise) => CGPath.AddArc(center.X, center.Y, radius, startAngle, endAngle, !clockwise);

        public void ClosePath() => CGPath.CloseSubpath();
    }

    public enum UITextAlignment : long
    {
        Left = 0,
        Center = 1,
        Right = 2,
    }

    public enum UILineBreakMode : long
    {
        WordWrap = 0,
        Clip = 2,
        TailTruncation = 4,
    }

    public enum UIDeviceOrientation : long
    {
        Unknown = 0,
        Portrait = 1,
    }

    /// <summary>
    /// The stack of current drawing contexts.
    /// </summary>
    public static class UIGraphics
    {
        static readonly Stack<CGContext> contexts = new Stack<CGContext>();

        public static CGContext GetCurrentContext() => contexts.Count == 0 ? null : contexts.Peek();

        public static void PushContext(CGContext ctx)
        {
            contexts.Push(ctx);
        }

        public static void PopContext()
        {
            if (contexts.Count > 0)
            {
                contexts.Pop();
            }
        }

        /// <summary>
        /// Makes a new recording context of the size (origin 0) the current context, until EndImageContext.
        /// </summary>
        public static void BeginImageContext(CGSize size) => PushContext(new CGContext(new CGRect(CGPoint.Empty, size)));

        /// <summary>
        /// An image of what is drawn so far in the current image context.
        /// </summary>
        public static UIImage GetImageFromCurrentImageContext() => new UIImage(GetCurrentContext());

        public static void EndImageContext() => PopContext();
    }
}
