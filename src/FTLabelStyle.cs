using System.ComponentModel;
using System.Drawing;
using CoreGraphics;
using Foundation;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Base style of chart labels: text colour, background, border, margin, font and number or
    /// date formatter. Each setter ignores an unchanged value and raises PropertyChanged with a
    /// ChartPropertyChangedEventArgs; colour changes only need a redraw, while margin, font, border
    /// width and formatter change the label size and so request a layout. TextColor, StrokeColor
    /// and StrokeWidth are other names for Color, BorderColor and BorderWidth.
    /// </summary>
    public class FTLabelStyle : INotifyPropertyChanged
    {
        UIColor color;
        UIColor backgroundColor;
        UIColor borderColor;
        float borderWidth = 1f;
        UIEdgeInsets margin = new UIEdgeInsets(5, 5, 5, 5);
        UIFont font = UIFont.SystemFontOfSize(12);
        NSFormatter labelFormatter;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Text colour. Null lets the drawing pick a colour that contrasts with the background.
        /// </summary>
        public UIColor Color
        {
            get
            {
                return this.color;
            }
            set
            {
                if (this.color == value)
                {
                    return;
                }

                this.color = value;
                OnPropertyChanged(false, "Color");
            }
        }

        public UIColor TextColor
        {
            get { return Color; }
            set { Color = value; }
        }

        public UIColor BackgroundColor
        {
            get
            {
                return this.backgroundColor;
            }
            set
            {
                if (this.backgroundColor == value)
                {
                    return;
                }

                this.backgroundColor = value;
                OnPropertyChanged(false, "BackgroundColor");
            }
        }

        public UIColor BorderColor
        {
            get
            {
                return this.borderColor;
            }
            set
            {
                if (this.borderColor == value)
                {
                    return;
                }

                this.borderColor = value;
                OnPropertyChanged(false, "BorderColor");
            }
        }

        public UIColor StrokeColor
        {
            get { return BorderColor; }
            set { BorderColor = value; }
        }

        public float BorderWidth
        {
            get
            {
                return this.borderWidth;
            }
            set
            {
                if (this.borderWidth == value)
                {
                    return;
                }

                this.borderWidth = value;
                OnPropertyChanged(true, "BorderWidth");
            }
        }

        public float StrokeWidth
        {
            get { return BorderWidth; }
            set { BorderWidth = value; }
        }

        /// <summary>
        /// Space between the text and the edge of the label background.
        /// </summary>
        public UIEdgeInsets Margin
        {
            get
            {
                return this.margin;
            }
            set
            {
                if (this.margin.Equals(value))
                {
                    return;
                }

                this.margin = value;
                OnPropertyChanged(true, "Margin");
            }
        }

        public UIFont Font
        {
            get
            {
                return this.font;
            }
            set
            {
                if (this.font == value)
                {
                    return;
                }

                this.font = value;
                OnPropertyChanged(true, "Font");
            }
        }

        public NSFormatter LabelFormatter
        {
            get
            {
                return this.labelFormatter;
            }
            set
            {
                if (this.labelFormatter == value)
                {
                    return;
                }

                this.labelFormatter = value;
                OnPropertyChanged(true, "LabelFormatter");
            }
        }

        internal SizeF LabelSize { get; set; }

        /// <summary>
        /// Size of the text in this style's font plus the margins. For example, 40x12 text with 5
        /// on every side gives 50x22.
        /// </summary>
        internal SizeF MeasureLabel(string label)
        {
            CGSize textSize = new NSString(label ?? string.Empty).GetSizeUsingAttributes(new UIStringAttributes() { Font = Font });
            return new SizeF((float)(textSize.Width + Margin.Left + Margin.Right), (float)(textSize.Height + Margin.Top + Margin.Bottom));
        }

        /// <summary>
        /// requestLayout tells listeners whether the change needs the chart to be laid out again
        /// or only redrawn.
        /// </summary>
        protected void OnPropertyChanged(bool requestLayout, string propertyName)
        {
            PropertyChanged?.Invoke(this, new ChartPropertyChangedEventArgs(propertyName, requestLayout));
        }
    }
}
