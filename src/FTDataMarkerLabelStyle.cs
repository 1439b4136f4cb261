using System.Drawing;
using CoreGraphics;
using Foundation;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Label style of data markers: besides the common label style it places the label (position,
    /// offsets in points, padding from the point) and rotates it by Angle degrees. Every placement
    /// property requests a layout when it changes.
    /// </summary>
    public class FTDataMarkerLabelStyle : FTLabelStyle
    {
        BriteZoDataMarkerLabelPosition labelPosition = BriteZoDataMarkerLabelPosition.Auto;
        double offsetX;
        double offsetY;
        double angle;
        float labelPadding = 5f;

        public BriteZoDataMarkerLabelPosition LabelPosition
        {
            get
            {
                return this.labelPosition;
            }
            set
            {
                if (this.labelPosition == value)
                {
                    return;
                }

                this.labelPosition = value;
                OnPropertyChanged(true, "LabelPosition");
            }
        }

        public double OffsetX
        {
            get
            {
                return this.offsetX;
            }
            set
            {
                if (this.offsetX == value)
                {
                    return;
                }

                this.offsetX = value;
                OnPropertyChanged(true, "OffsetX");
            }
        }

        public double OffsetY
        {
            get
            {
                return this.offsetY;
            }
            set
            {
                if (this.offsetY == value)
                {
                    return;
                }

                this.offsetY = value;
                OnPropertyChanged(true, "OffsetY");
            }
        }

        public double Angle
        {
            get
            {
                return this.angle;
            }
            set
            {
                if (this.angle == value)
                {
                    return;
                }

                this.angle = value;
                OnPropertyChanged(true, "Angle");
            }
        }

        /// <summary>
        /// Gap in points between the data point and its label when no connector line is drawn.
        /// </summary>
        public float LabelPadding
        {
            get
            {
                return this.labelPadding;
            }
            set
            {
                if (this.labelPadding == value)
                {
                    return;
                }

                this.labelPadding = value;
                OnPropertyChanged(true, "LabelPadding");
            }
        }

        /// <summary>
        /// Background colour resolved for the label most recently processed by the series; the
        /// text colour contrasts with it when Color is null.
        /// </summary>
        internal UIColor ActualBackgroundColor { get; set; }

        /// <summary>
        /// The padding scaled by the screen density, as the offsets are.
        /// </summary>
        internal float GetLabelPadding()
        {
            return LabelPadding * ChartBase.Density;
        }

        /// <summary>
        /// Draws the text of a label centred on (x, y) in the given style. The label box is the text
        /// size plus the margins, and the text sits inside it at the left and top margins.
        /// </summary>
        internal void DrawLabel(DrawingContext drawing, NSString label, float x, float y, FTDataMarkerLabelStyle style)
        {
            SizeF labelSize = style.MeasureLabel(label.ToString());
            UIEdgeInsets margin = style.Margin;
            float left = x - labelSize.Width / 2 + (float)margin.Left / 2 - (float)margin.Right / 2;
            float top = y - labelSize.Height / 2 + (float)margin.Top / 2 - (float)margin.Bottom / 2;
            DrawText(drawing, label, left + (float)margin.Left, top + (float)margin.Top, style);
        }

        /// <summary>
        /// Draws the text of a label with its top-left corner at (x, y) when rect is empty;
        /// otherwise the text starts at the rect's corner inset by the given left and top margins.
        /// </summary>
        internal void DrawLabel(DrawingContext drawing, NSString label, float x, float y, CGRect rect, float marginLeft, float marginTop, float marginRight, float marginBottom, FTDataMarkerLabelStyle style)
        {
            if (!rect.IsEmpty)
            {
                x = (float)rect.X + marginLeft;
                y = (float)rect.Y + marginTop;
            }

            DrawText(drawing, label, x, y, style);
        }

        void DrawText(DrawingContext drawing, NSString label, float x, float y, FTDataMarkerLabelStyle style)
        {
            UIColor textColor = style.Color ?? ChartUtils.ContrastColor(ActualBackgroundColor);
            // The size and typeface are taken from the style's font.
            drawing.DrawText(label.ToString(), x, y, 0, textColor, null, style);
        }
    }
}
