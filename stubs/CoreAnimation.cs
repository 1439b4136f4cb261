// Stand-in for the iOS host API (CoreAnimation): only the members that src/ calls, so the library runs off the device.
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using nfloat = System.Runtime.InteropServices.NFloat;
namespace CoreAnimation
{
    /// <summary>
    /// A rectangle in a layer tree. Geometry follows the host: Frame is derived from Bounds.Size, Position and
    /// AnchorPoint (no transform is applied off the device).
    /// </summary>
    public class CALayer : NSObject
    {
        readonly List<CALayer> sublayers = new List<CALayer>();

        readonly List<KeyValuePair<string, CAAnimation>> animations = new List<KeyValuePair<string, CAAnimation>>();

        CGRect bounds;

        CGPoint position;

        CGPoint anchorPoint = new CGPoint(0.5, 0.5);

        public CALayer()
        {
        }

        public CALayer(NativeHandle handle)
            : base(handle)
        {
        }

        public CGRect Bounds
        {
            get => bounds;
            set
            {
                bool resized = value.Size != bounds.Size;
                bounds = value;
                if (resized)
                {
                    OnResized();
                }
            }
        }

        public CGPoint Position
        {
            get => position;
            set => position = value;
        }

        /// <summary>
        /// Point of the bounds (unit coordinates) that sits at Position.
        /// </summary>
        public CGPoint AnchorPoint
        {
            get => anchorPoint;
            set => anchorPoint = value;
        }

        public CGRect Frame
        {
            get
            {
                var size = bounds.Size;
                return new CGRect(
                    position.X - anchorPoint.X * size.Width,
                    position.Y - anchorPoint.Y * size.Height,
                    size.Width,
                    size.Height);
            }

            set
            {
                position = new CGPoint(value.X + anchorPoint.X * value.Width, value.Y + anchorPoint.Y * value.Height);
                Bounds = new CGRect(bounds.Location, value.Size);
            }
        }

        public CALayer SuperLayer { get; private set; }

        /// <summary>
        /// The sublayers back to front, or null when there are none.
        /// </summary>
        public CALayer[] Sublayers
        {
            get => sublayers.Count == 0 ? null : sublayers.ToArray();
            set
            {
                foreach (CALayer layer in sublayers.ToArray())
                {
                    layer.RemoveFromSuperLayer();
                }

                if (value != null)
                {
                    foreach (CALayer layer in value)
                    {
                        AddSublayer(layer);
                    }
                }
            }
        }

        /// <summary>
        /// Kept for the caller; geometry (Frame) does not apply it off the device.
        /// </summary>
        public CGAffineTransform AffineTransform { get; set; } = CGAffineTransform.MakeIdentity();

        public bool Hidden { get; set; }

        public float Opacity { get; set; } = 1f;

        public nfloat ZPosition { get; set; }

        public CGColor BackgroundColor { get; set; }

        public CGColor BorderColor { get; set; }

        public nfloat BorderWidth { get; set; }

        public nfloat ContentsScale { get; set; } = (nfloat)1;

        public bool NeedsDisplayOnBoundsChange { get; set; }

        /// <summary>
        /// Actions looked up for property changes; a null entry turns the implicit animation off.
        /// </summary>
        public NSDictionary Actions { get; set; }

        /// <summary>
        /// True from SetNeedsDisplay until the layer's content is drawn.
        /// </summary>
        public bool NeedsDisplay { get; private set; }

        /// <summary>
        /// True from SetNeedsLayout until the sublayers are laid out.
        /// </summary>
        public bool NeedsLayout { get; private set; }

        public void AddSublayer(CALayer layer)
        {
            if (layer == null)
            {
                return;
            }

            layer.RemoveFromSuperLayer();
            sublayers.Add(layer);
            layer.SuperLayer = this;
        }

        public void RemoveFromSuperLayer()
        {
            if (SuperLayer != null)
            {
                SuperLayer.sublayers.Remove(this);
                SuperLayer = null;
            }
        }

        public void SetNeedsDisplay()
        {
            NeedsDisplay = true;
        }

        public void SetNeedsLayout()
        {
            NeedsLayout = true;
        }

        /// <summary>
        /// Draws the layer's content; the host calls it with the layer's context when it displays the layer.
        /// </summary>
        public virtual void DrawInContext(CGContext ctx)
        {
            NeedsDisplay = false;
        }

        /// <summary>
        /// Lays out the sublayers; the host calls it when the layer needs layout.
        /// </summary>
        public virtual void LayoutSublayers()
        {
            NeedsLayout = false;
        }

        /// <summary>
        /// Keys of the animations still attached, or null when there are none. An animation whose end has
        /// passed (NSDate.Now, which the host run loop moves) is removed if RemovedOnCompletion is set.
        /// </summary>
        public string[] AnimationKeys
        {
            get
            {
                RemoveFinishedAnimations();
                if (animations.Count == 0)
                {
                    return null;
                }

                var keys = new string[animations.Count];
                for (int i = 0; i < keys.Length; i++)
                {
                    keys[i] = animations[i].Key;
                }

                return keys;
            }
        }

        /// <summary>
        /// Attaches a copy of the animation under the key, starting now; an animation under the same key is
        /// replaced.
        /// </summary>
        public void AddAnimation(CAAnimation animation, string key)
        {
            if (animation == null)
            {
                return;
            }

            CAAnimation copy = animation.CopyStartingAt(NSDate.Now.SecondsSinceReferenceDate);
            if (key != null)
            {
                animations.RemoveAll(entry => entry.Key == key);
            }

            animations.Add(new KeyValuePair<string, CAAnimation>(key, copy));
        }

        public void RemoveAllAnimations()
        {
            animations.Clear();
        }

        /// <summary>
        /// The point, given in the other layer's coordinates, in this layer's coordinates (transforms are
        /// not applied).
        /// </summary>
        public CGPoint ConvertPointFromLayer(CGPoint point, CALayer layer)
        {
            CGPoint root = layer == null ? point : layer.ToRoot(point);
            CGPoint origin = ToRoot(new CGPoint(0, 0));
            return new CGPoint(root.X - origin.X, root.Y - origin.Y);
        }

        CGPoint ToRoot(CGPoint point)
        {
            for (CALayer layer = this; layer.SuperLayer != null; layer = layer.SuperLayer)
            {
                CGRect frame = layer.Frame;
                point = new CGPoint(point.X + frame.X - layer.bounds.X, point.Y + frame.Y - layer.bounds.Y);
            }

            return point;
        }

        void RemoveFinishedAnimations()
        {
            double now = NSDate.Now.SecondsSinceReferenceDate;
            animations.RemoveAll(entry => entry.Value.RemovedOnCompletion && entry.Value.EndTime <= now);
        }

        void OnResized()
        {
            NeedsLayout = true;
            if (NeedsDisplayOnBoundsChange)
            {
                NeedsDisplay = true;
            }
        }
    }

    /// <summary>
    /// A layer that draws a path.
    /// </summary>
    public class CAShapeLayer : CALayer
    {
        public CGPath Path { get; set; }

        public CGColor FillColor { get; set; }

        public CGColor StrokeColor { get; set; }

        public nfloat LineWidth { get; set; } = (nfloat)1;

        public NSNumber[] LineDashPattern { get; set; }
    }

    /// <summary>
    /// Names of the fill modes.
    /// </summary>
    public static class CAFillMode
    {
        public static readonly NSString Forwards = new NSString("forwards");

        public static readonly NSString Backwards = new NSString("backwards");

        public static readonly NSString Both = new NSString("both");

        public static readonly NSString Removed = new NSString("removed");
    }

    /// <summary>
    /// Pacing curve of an animation, by name.
    /// </summary>
    public class CAMediaTimingFunction : NSObject
    {
        public static readonly NSString Linear = new NSString("linear");

        public static readonly NSString EaseIn = new NSString("easeIn");

        public static readonly NSString EaseOut = new NSString("easeOut");

        public static readonly NSString EaseInEaseOut = new NSString("easeInEaseOut");

        CAMediaTimingFunction(NSString name)
        {
            Name = name;
        }

        public NSString Name { get; }

        public static CAMediaTimingFunction FromName(NSString name) => new CAMediaTimingFunction(name);
    }

    /// <summary>
    /// Base of the animations: timing and fill settings.
    /// </summary>
    public class CAAnimation : NSObject
    {
        /// <summary>
        /// Length of one run in seconds; zero means the host's default of 0.25 seconds.
        /// </summary>
        public double Duration { get; set; }

        internal double EndTime { get; private set; }

        internal CAAnimation CopyStartingAt(double time)
        {
            var copy = (CAAnimation)MemberwiseClone();
            copy.EndTime = time + (Duration > 0 ? Duration : 0.25);
            return copy;
        }

        public bool RemovedOnCompletion { get; set; } = true;

        public string FillMode { get; set; } = CAFillMode.Removed;

        public CAMediaTimingFunction TimingFunction { get; set; }
    }

    /// <summary>
    /// Animation of one key path from a value to a value.
    /// </summary>
    public class CABasicAnimation : CAAnimation
    {
        public string KeyPath { get; set; }

        public NSObject From { get; set; }

        public NSObject To { get; set; }

        public static CABasicAnimation FromKeyPath(string path) => new CABasicAnimation { KeyPath = path };

        public void SetFrom(NSObject value)
        {
            From = value;
        }

        public void SetTo(NSObject value)
        {
            To = value;
        }
    }

    /// <summary>
    /// Animations run together.
    /// </summary>
    public class CAAnimationGroup : CAAnimation
    {
        public CAAnimation[] Animations { get; set; }
    }
}
