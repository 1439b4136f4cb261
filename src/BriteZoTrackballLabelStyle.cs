/*
 * Holds the look of trackball labels. The defaults are a black 0.1-wide border, 3-point margins,
 * an 11-point bold Helvetica Neue font and a two-decimal number formatter. Clone builds a new
 * instance and copies these settings across.
 */
using CoreGraphics;
using Foundation;
using UIKit;

namespace BriteZo.iOS
{
    public class BriteZoTrackballLabelStyle : FTLabelStyle
    {
        public bool Visible { get; set; }

        public BriteZoTrackballLabelStyle()
            : base()
        {
            Visible = true;
            BorderColor = UIColor.Black;
            BorderWidth = 0.1f;
            Margin = new UIEdgeInsets(3, 3, 3, 3);
            Font = ChartUtils.FromName("HelveticaNeue-Bold", 11);
            LabelFormatter = new NSNumberFormatter()
            {
                PositiveFormat = "#.##",
                NegativeFormat = "-#.##"
            };
        }

        internal BriteZoTrackballLabelStyle Clone()
        {
            var labelStyle = new BriteZoTrackballLabelStyle
            {
                Color = Color,
                BackgroundColor = BackgroundColor,
                BorderColor = BorderColor,
                BorderWidth = BorderWidth
            };
            // A null font falls back to the same default font the constructor uses; otherwise the
            // font is copied.
            labelStyle.Font = Font != null ? Font.Copy() as UIFont : ChartUtils.FromName("HelveticaNeue-Bold", 11);
            labelStyle.Margin = Margin;
            // The formatter is assigned by reference, so the clone and the source share one
            // formatter object; only a null one is replaced with a new default.
            labelStyle.LabelFormatter = (LabelFormatter != null) ? LabelFormatter : new NSNumberFormatter()
            {
                PositiveFormat = "#.##",
                NegativeFormat = "-#.##"
            };
            labelStyle.Visible = Visible;

            return labelStyle;
        }
    }
}
