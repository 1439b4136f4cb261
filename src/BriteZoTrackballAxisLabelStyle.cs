/*
 * Holds the look of a chart axis's trackball label. The constructor ties the style to an axis and
 * sets defaults: hidden, bold 11-point font, black background, centered, border width 1. Copy
 * builds a new style from the current values. Date-time axes get a month/day/year formatter on
 * both paths. On other axes, Copy falls back to a number formatter with up to two decimals when
 * none is set.
 */
using Foundation;
using UIKit;

namespace BriteZo.iOS
{
    public class BriteZoTrackballAxisLabelStyle : BriteZoTrackballLabelStyle
    {
        BriteZoAlignment labelAlignment;

        #region Public properties

        internal FTAxis Axis { get; set; }

        public BriteZoTrackballAxisLabelStyle (FTAxis axis)
        {
            this.Axis = axis;

            // Only date-time axes get a formatter here; other axes leave LabelFormatter untouched.
            if (axis is FTDateTimeAxis)
                LabelFormatter = new NSDateFormatter () { DateFormat = "MM/dd/yyyy" };

            Visible = false;
            Font = ChartUtils.FromName ("HelveticaNeue-Bold", 11f);
            BackgroundColor = UIColor.Black;
            LabelAlignment = BriteZoAlignment.Center;
            BorderWidth = 1f;
        }

        public BriteZoAlignment LabelAlignment
        {
            set
            {
                if (labelAlignment == value)
                    return;

                labelAlignment = value;
            }
            get
            {
                return labelAlignment;
            }
        }

        #endregion

        #region Internal methods

        internal BriteZoTrackballAxisLabelStyle Copy ()
        {
            // The font is copied, but an existing LabelFormatter is shared with the original
            // rather than duplicated.
            var style = new BriteZoTrackballAxisLabelStyle (Axis) {
                Color = Color,
                BackgroundColor = BackgroundColor,
                BorderColor = BorderColor,
                BorderWidth = BorderWidth,
                Font = Font != null ? Font.Copy () as UIFont : (UIFont)ChartUtils.FromName ("HelveticaNeue-Bold", 11f),
                Margin = Margin,
                LabelAlignment = LabelAlignment,
                LabelFormatter = LabelFormatter == null ? new NSNumberFormatter () { PositiveFormat = "#.##", NegativeFormat = "-#.##" } : LabelFormatter,
                Visible = Visible
            };
            // Replaces the number formatter set above, so copying a date-time style that has no
            // formatter yields dates, not numbers.
            if (Axis is FTDateTimeAxis)
            {
                style.LabelFormatter = LabelFormatter == null ? new NSDateFormatter () { DateFormat = "MM/dd/yyyy" } : LabelFormatter;
            }
            return style;
        }

        #endregion
    }
}
