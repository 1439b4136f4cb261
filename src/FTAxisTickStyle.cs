/*
 * Line style for tick marks that exposes the tick length as the NSNumber LineSize, backed by the
 * float TickSize. It defaults to light gray, and its second constructor sets both width and
 * length.
 */
using UIKit;
using Foundation;

namespace BriteZo.iOS
{
    public class FTAxisTickStyle : FTLineStyle
    {
        internal float TickSize { get; set; }

        public NSNumber LineSize {
            get {
                return (NSNumber)this.TickSize;
            }
            set {
                // A null or unchanged value is ignored, so TickSize keeps its previous value, 0 if
                // never set.
                if (value == null || TickSize == value.FloatValue)
                {
                    return;
                }

                this.TickSize = value.FloatValue;
                OnPropertyChanged(true,"LineSize");
            }
        }

        public FTAxisTickStyle ()
        {
            LineColor = UIColor.LightGray;
        }

        public FTAxisTickStyle (NSNumber lineWidth, NSNumber lineSize)
        {
            LineWidth = lineWidth;
            // This goes through the setter, so a null lineSize leaves the length at 0 and a new
            // one raises the notification.
            LineSize = lineSize;
            LineColor = UIColor.LightGray;
        }
    }
}
