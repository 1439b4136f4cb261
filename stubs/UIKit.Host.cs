// Stand-in for the iOS host API (UIKit): the host's part off the device, which lays out, draws and touches a
// view tree the way the device would.
using System.Collections.Generic;
using System.Linq;
using CoreAnimation;
using CoreGraphics;
using Foundation;
namespace UIKit
{
    /// <summary>
    /// Drives a view tree: Render lays it out and records its drawing; Tap and TouchBegan/Moved/Ended deliver
    /// touches at points given in the root view's coordinates.
    /// </summary>
    public static class UIHost
    {
        static UIView touchedView;

        static UITouch touch;

        /// <summary>
        /// Lays out every layer top-down (a view's layer runs its LayoutSubviews), then records the tree into a
        /// context of the root's bounds: for each visible layer (not Hidden, Opacity above 0), back to front
        /// (by ZPosition, then order), translated to its frame: its background, its content clipped to its
        /// bounds (a view's Draw with the context pushed, other layers' DrawInContext), then its sublayers,
        /// which hold the subviews' layers.
        /// </summary>
        public static CGContext Render(UIView root)
        {
            Layout(root.Layer);
            CGContext context = CGContext.CreateRecording(root.Bounds);
            Draw(context, root.Layer, false);
            return context;
        }

        static void Layout(CALayer layer)
        {
            layer.SetNeedsLayout();
            layer.LayoutSublayers();
            foreach (CALayer sublayer in layer.Sublayers ?? new CALayer[0])
            {
                Layout(sublayer);
            }
        }

        static void Draw(CGContext context, CALayer layer, bool translate)
        {
            if (layer.Hidden || layer.Opacity <= 0)
            {
                return;
            }

            CGRect bounds = layer.Bounds;
            context.SaveState();
            if (translate)
            {
                CGRect frame = layer.Frame;
                context.TranslateCTM(frame.X - bounds.X, frame.Y - bounds.Y);
            }

            if (layer is UIViewLayer viewLayer && viewLayer.View.ClipsToBounds)
            {
                context.ClipToRect(bounds);
            }

            if (layer.BackgroundColor != null)
            {
                context.SetFillColor(layer.BackgroundColor);
                context.FillRect(bounds);
            }

            context.SaveState();
            context.ClipToRect(bounds);
            layer.DrawInContext(context);
            context.RestoreState();

            foreach (CALayer sublayer in (layer.Sublayers ?? new CALayer[0]).OrderBy(l => l.ZPosition))
            {
                Draw(context, sublayer, true);
            }

            context.RestoreState();
        }

        /// <summary>
        /// A single tap at the point: the hit view (HitTest of the root) gets TouchesBegan, the enabled
        /// one-tap recognizers of the nearest view up from it that has any fire, then it gets TouchesEnded.
        /// </summary>
        public static void Tap(UIView root, CGPoint point)
        {
            var evt = new UIEvent();
            UIView hit = root.HitTest(point, evt);
            if (hit == null)
            {
                return;
            }

            var tapTouch = new UITouch(root.ToWindow(point), hit);
            hit.TouchesBegan(new NSSet(tapTouch), evt);
            for (UIView view = hit; view != null; view = view.Superview)
            {
                List<UITapGestureRecognizer> taps = (view.GestureRecognizers ?? new UIGestureRecognizer[0])
                    .OfType<UITapGestureRecognizer>()
                    .Where(r => r.Enabled && r.NumberOfTapsRequired == 1 && r.NumberOfTouchesRequired == 1)
                    .ToList();
                if (taps.Count > 0)
                {
                    foreach (UITapGestureRecognizer tap in taps)
                    {
                        tap.Recognize(tapTouch.WindowPoint);
                    }

                    break;
                }
            }

            hit.TouchesEnded(new NSSet(tapTouch), evt);
        }

        /// <summary>
        /// A finger goes down at the point: the hit view gets TouchesBegan, and keeps the touch until it ends.
        /// </summary>
        public static void TouchBegan(UIView root, CGPoint point)
        {
            var evt = new UIEvent();
            touchedView = root.HitTest(point, evt);
            if (touchedView == null)
            {
                touch = null;
                return;
            }

            touch = new UITouch(root.ToWindow(point), touchedView);
            touchedView.TouchesBegan(new NSSet(touch), evt);
        }

        public static void TouchMoved(UIView root, CGPoint point)
        {
            if (touch == null)
            {
                return;
            }

            touch.WindowPoint = root.ToWindow(point);
            touchedView.TouchesMoved(new NSSet(touch), new UIEvent());
        }

        public static void TouchEnded(UIView root, CGPoint point)
        {
            if (touch == null)
            {
                return;
            }

            touch.WindowPoint = root.ToWindow(point);
            UIView view = touchedView;
            UITouch ended = touch;
            touchedView = null;
            touch = null;
            view.TouchesEnded(new NSSet(ended), new UIEvent());
        }
    }
}
