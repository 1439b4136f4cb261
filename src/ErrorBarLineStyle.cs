/*
 * Line style for error bars, defaulting to a black stroke of width 2, with a line cap and a dash
 * pattern whose setters raise a property change only when the value changes.
 */
using CoreGraphics;
using Foundation;
using UIKit;

namespace BriteZo.iOS
{
    public class ErrorBarLineStyle : FTLineStyle
    {
        public ErrorBarLineStyle()
        {
            StrokeColor = UIColor.Black;
            StrokeWidth = 2;
        }

        CGLineCap lineCap;
        public CGLineCap LineCap
        {
            get
            {
                return lineCap;
            }
            set
            {
                if (lineCap == value)
                {
                    return;
                }

                lineCap = value;
                OnPropertyChanged(true, nameof(LineCap));
            }
        }

        NSArray dashes;
        public NSArray Dashes
        {
            get
            {
                return dashes;
            }
            set
            {
                // Dashes are compared by reference, so assigning a new array with the same entries
                // still raises a change.
                if (ReferenceEquals(dashes, value))
                {
                    return;
                }

                dashes = value;
                OnPropertyChanged(true, nameof(Dashes));
            }
        }
    }
}
