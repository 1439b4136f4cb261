/*
 * Describes the trackball line, which by default is visible, undashed, black and 1.5 wide.
 */
using CoreGraphics;
using Foundation;
using UIKit;

namespace BriteZo.iOS
{
    public class BriteZoTrackballLineStyle : FTLineStyle
    {
        public bool Visible { get; set; } = true;

        private NSArray dashes;

        public BriteZoTrackballLineStyle()
        {
            Visible = true;
            Dashes = null;
            LineColor = UIColor.Black;
            LineWidth = (NSNumber)1.5f;
        }

        public NSArray Dashes
        {
            get
            {
                return dashes;
            }
            set
            {
                // Assigning the value already held returns early and leaves the field as it is.
                if (dashes == value)
                    return;

                dashes = value;
            }
        }
    }   
}
