using System.ComponentModel;
using Foundation;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Base style of chart lines: a stroke colour and width. LineColor and LineWidth (an NSNumber)
    /// are the notifying properties; StrokeColor and StrokeWidth are the same values under their
    /// drawing names. A width change requests a layout, a colour change only a redraw.
    /// </summary>
    public class FTLineStyle : INotifyPropertyChanged
    {
        UIColor lineColor;
        float lineWidth = 1f;

        public event PropertyChangedEventHandler PropertyChanged;

        public UIColor LineColor
        {
            get
            {
                return this.lineColor;
            }
            set
            {
                if (this.lineColor == value)
                {
                    return;
                }

                this.lineColor = value;
                OnPropertyChanged(false, "LineColor");
            }
        }

        /// <summary>
        /// A null or unchanged value is ignored.
        /// </summary>
        public NSNumber LineWidth
        {
            get
            {
                return (NSNumber)this.lineWidth;
            }
            set
            {
                if (value == null || this.lineWidth == value.FloatValue)
                {
                    return;
                }

                this.lineWidth = value.FloatValue;
                OnPropertyChanged(true, "LineWidth");
            }
        }

        public UIColor StrokeColor
        {
            get { return LineColor; }
            set { LineColor = value; }
        }

        public float StrokeWidth
        {
            get { return this.lineWidth; }
            set { LineWidth = (NSNumber)value; }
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
