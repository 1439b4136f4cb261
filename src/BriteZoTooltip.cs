/*
 * A tooltip view that shows either text or a custom subview and hands its drawing and content
 * placement to the attached BriteZoTooltipBehavior. Setting Text also forwards the message to the
 * behavior when one is attached. Without a behavior, the view draws nothing and leaves a custom
 * view where it is.
 */
using System;
using UIKit;
using Foundation;
using CoreGraphics;
using System.Linq;

namespace BriteZo.iOS
{
	public class BriteZoTooltip : UIView
	{
		internal UIColor TextColor
		{
			get;
			set;
		}

		private NSString _text;
		public NSString Text
		{
			get { return _text; }
			set
			{
				if (Behavior != null)
				{
					Behavior.ActualMessage = value;
				}
				_text = value;
			}
		}
		private UIView _customView;
		public UIView CustomView
		{
			get { return _customView; }
			set
			{
				// The previous view is removed only while it is still a child of this tooltip.
				if (_customView != null && _customView != value && _customView.Superview == this)
					_customView.RemoveFromSuperview();
				_customView = value;
				// A null view or one already added is not added again; setting a new view removes
				// the previous one from this tooltip.
				if (_customView == null || Subviews.Contains(_customView))
					return;

				AddSubview(_customView);
			}
		}
		public object DataPoint { get; internal set; }
		public BriteZoTooltipBehavior Behavior { get; internal set; }
		public FTSeries Series { get; internal set; }
		public nfloat PointerLength { get; set; }
		public nfloat CornerRadius { get; set; }
		public UIColor Color { get; set; }
		public UITextAlignment TextAlignment { get; set; }

		public BriteZoTooltip()
		{
			DefaultProperties();
		}

		public BriteZoTooltip(NSString text)
		{
			// Behavior is not yet set in a constructor, so the text is stored without being
			// forwarded.
			Text = text;
			DefaultProperties();
		}

		public BriteZoTooltip(UIView customView)
		{
			CustomView = customView;
			DefaultProperties();
		}

		/// <summary>
		/// Runs after Text or CustomView is assigned and leaves them untouched; TextColor and Color
		/// stay null.
		/// </summary>
		private void DefaultProperties()
		{
			PointerLength = 8;
			CornerRadius = 3;
			TextAlignment = UITextAlignment.Left;
			BackgroundColor = UIColor.Clear;
		}

		public override void LayoutSubviews()
		{
			base.LayoutSubviews();

			if (CustomView != null && Behavior != null)
			{
				var frame = Behavior.ContentFrame();
				// The custom view keeps its own size and moves to the content frame origin shifted
				// by the left and top insets. For example, a content frame at (20, 30) with insets
				// left 4 and top 2 places it at (24, 32).
				var point = new CGPoint(Behavior.EdgeInsets.Left + frame.X, Behavior.EdgeInsets.Top + frame.Y);
				var rect = CustomView.Frame;
				var size = rect.Size;
				frame = new CGRect(point, size);
				CustomView.Frame = frame;
			}
		}

		public override void Draw(CGRect rect)
		{
			if (Behavior == null)
				return;

			UIGraphics.PushContext(UIGraphics.GetCurrentContext());
			Behavior.DrawRect(rect);
			UIGraphics.PopContext();
		}
	}
}
