/*
 * Shows one trackball label on screen and hands its drawing and content frame to the attached
 * trackball behavior. The behavior must be set before layout, and point info before drawing. An
 * optional custom view inside it is placed from the behavior's content frame and label margin. It
 * is detached before this view leaves its superview.
 */
using System;
using CoreGraphics;
using Foundation;
using UIKit;

namespace BriteZo.iOS
{
    internal class BriteZoTrackballView : UIView
    {
        public BriteZoTrackballView()
        {
            DefaultProperties();
        }

        public BriteZoTrackballView(UIView customView)
        {
            DefaultProperties();
            CustomView = customView;
        }

        private UIView _customView;

        internal UIView CustomView
        {
            get { return _customView; }
            set
            {
                // Each assignment also passes the new view to ChartUtils.AddView, with this view
                // as the host.
                _customView = value;
                ChartUtils.AddView(this, _customView);
            }
        }

        internal BriteZoTrackballBehavior ChartBehavior { get; set; }

        internal UITextAlignment TextAlignment { get; set; }

        internal BriteZoPointInfo pointInfo { get; set; }

        internal BriteZoElementPosition ActualPosition { get; set; }

        internal CGPoint ConnectorPoint { get; set; } = new CGPoint(0, 0);

        internal nfloat NoseLength { get; set; }

        internal nfloat CornerRadius { get; set; }

        private void DefaultProperties()
        {
            NoseLength = 4;
            CornerRadius = 2;
            TextAlignment = UITextAlignment.Left;
            BackgroundColor = UIColor.Clear;
        }  

        public override void RemoveFromSuperview()
        {
            if (CustomView != null)
            {
                ChartUtils.RemoveSuperView(CustomView);
            }
            base.RemoveFromSuperview();
        }

        public override void LayoutSubviews()
        {
            // Without a behavior there is no content frame or margin to place the custom view
            // from, so layout is skipped.
            if (ChartBehavior == null)
                return;

            var contentFrame = ChartBehavior.ContentFrameWithPointInfo(pointInfo);
            var paddingX = ChartBehavior.LabelStyle.Margin.Left + contentFrame.X;
            var paddingY = ChartBehavior.LabelStyle.Margin.Top + contentFrame.Y;
            // The custom view keeps its own size and is only moved: a content frame at x 10 with a
            // left margin of 3 puts it at x 13.
            contentFrame = new CGRect(paddingX, paddingY, CustomView.Frame.Width, CustomView.Frame.Height);

            CustomView.Frame = contentFrame;
        }

        public override void Draw(CGRect rect)
        {
            UIGraphics.PushContext(UIGraphics.GetCurrentContext());
            ChartBehavior.DrawRect(rect, pointInfo);
            UIGraphics.PopContext();
        }
    }
}
