/*
 * Styles an axis title: its text, a Helvetica Neue 11 black default, and Left/Top placement
 * values. GetDesiredSize measures the text with the title font, truncates the size to whole points
 * and adds the margins. Null text or zero width yields an empty size.
 */
using CoreGraphics;
using Foundation;
using UIKit;
using System.Drawing;

namespace BriteZo.iOS
{
    public class FTAxisTitleStyle : FTLabelStyle
    {
        NSString text;

        public FTAxisTitleStyle ()
        {
            Font = ChartUtils.FromName ("Helvetica neue", 11);
            Color = UIColor.Black;
        }

        internal float Left { get; set; } 
        internal float Top { get; set; }

        public NSString Text { 
            get
            {
                return this.text;
            }
            set
                {
                    if (this.text == value)
                    {
                        return;
                    }

                    this.text = value;
                    OnPropertyChanged(true,"Text");
                }
        
        }

        /// <summary>
        /// Needs Text to be non-null; GetDesiredSize checks for null before calling this.
        /// </summary>
        internal Size GetTitleSize()
        {
            // A null TextColor falls back to clear. The int casts truncate, so 57.8 by 13.1
            // becomes 57 by 13.
            CGSize size = Text.GetSizeUsingAttributes(new UIStringAttributes() { ForegroundColor = TextColor ?? UIColor.Clear, Font = Font });
            return new Size ((int)size.Width, (int)size.Height);
        }

        internal SizeF GetDesiredSize()
        {
            SizeF size =  Text != null ? GetTitleSize () : SizeF.Empty;

            // Margins are added only when the text has width, so an empty title takes no space.
            // For example, 57 by 13 with 5 on every side gives 67 by 23.
            if (size.Width > 0)
                size = new SizeF (size.Width + (float)Margin.Left + (float)Margin.Right, (float)Margin.Top + (float)Margin.Bottom + size.Height);
            
            return size;
        }
    }
}
