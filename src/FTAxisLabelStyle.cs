/*
 * Styles axis labels (font, color, position, alignment, corner radius, optional maximum width) and
 * measures label text. Most public setters ignore an unchanged value and raise the notification
 * with true. GetLabelSize measures text on one line with a given style's font and color. When that
 * style sets MaxWidth, it also measures the text wrapped to that width, using the style's wrap
 * mode and wrapped alignment, and returns whichever size suits.
 */
using System.Collections.Generic;
using CoreGraphics;
using System.Drawing;
using UIKit;
using Foundation;

namespace BriteZo.iOS
{
	public class FTAxisLabelStyle : FTLabelStyle
	{
		BriteZoAxisElementPosition labelsPosition;
		ChartCornerRadius cornerRadius = ChartCornerRadius.Empty();
		ChartAxisLabelAlignment labelAligment = ChartAxisLabelAlignment.Center;

		internal BriteZoAxisLabelsIntersectAction LabelsIntersectAction { get; set; } = BriteZoAxisLabelsIntersectAction.Hide;

		/// <summary>
		/// NaN means no width limit, so GetLabelSize returns the single-line size without wrapping.
		/// </summary>
		double maxWidth = double.NaN;
		ChartAxisLabelAlignment wrappedLabelAlignment;

		public FTAxisLabelStyle()
		{
			Font = UIFont.SystemFontOfSize (9);
			Color = ChartUtils.FromRGBA(0.537f, 0.537f, 0.537f, 1f);
			LabelsPosition = BriteZoAxisElementPosition.Outside;
		}

		public ChartCornerRadius CornerRadius 
		{ 
			get
			{
				return this.cornerRadius;
			}
			set
			{
				// No equality check here, so assigning the same radius still raises the
				// notification.
				this.cornerRadius = value;
				OnPropertyChanged (true, "CornerRadius");
			}
		}

		public ChartAxisLabelAlignment LabelAlignment 
		{ 
			get 
			{ 
				return this.labelAligment;
			}
			set 
			{
				if (this.labelAligment == value)
				{
					return;
				}

				this.labelAligment = value;
				OnPropertyChanged(true, "LabelAlignment");
			} 
		}
	
		public BriteZoAxisElementPosition LabelsPosition 
		{ 
			get
			{
				return this.labelsPosition;
			}
			set 
			{
				if (this.labelsPosition == value)
				{
					return;
				}

				this.labelsPosition = value;
				OnPropertyChanged (true, "LabelsPosition");
			}
		}

		public double MaxWidth 
		{
			get
			{
				return this.maxWidth;
			}
			set
			{
				// NaN never equals itself, so assigning NaN while the value is already NaN passes
				// this check and still notifies.
				if (this.maxWidth == value)
				{
					return;
				}

				this.maxWidth = value;
				OnPropertyChanged (true, "MaxWidth");
			}
		}
		public ChartAxisLabelAlignment WrappedLabelAlignment 
		{ 
			get
			{
				return this.wrappedLabelAlignment;
			}
			set
			{
				if (this.wrappedLabelAlignment == value)
				{
					return;
				}

				this.wrappedLabelAlignment = value;
				OnPropertyChanged (true, "WrappedLabelAlignment");
			}
		}

		internal ChartTextWrapMode TextWrapMode { get; set; }

		internal Dictionary<string, double> WrapWidthCollection { get; set; }

		internal SizeF MeasureAxisLabel(string label)
		{
			LabelSize = new SizeF(40, 21);
			return LabelSize;
		}

        /// <summary>
        /// Reads the font, color and MaxWidth from the labelStyle argument, not from this instance.
        /// </summary>
        internal SizeF GetLabelSize (string label, FTAxisLabelStyle labelStyle)
        {
            NSString text = (NSString)label;
            UIStringAttributes attribute = new UIStringAttributes() { ForegroundColor = labelStyle.TextColor, Font = labelStyle.Font };
            SizeF labelSize = (SizeF)text.GetSizeUsingAttributes(attribute);
            if (double.IsNaN(labelStyle.MaxWidth))
            {
                return labelSize;
            }

            // The same attribute object is passed on, so the wrapped measurement uses the same
            // font as the single-line one.
            SizeF desiredSize = GetLabelRect(labelStyle.MaxWidth, attribute, text, labelStyle);
            // The wrapped rect is used unless the single-line width is strictly smaller. For
            // example, a 120-point label with MaxWidth 50 wraps onto extra lines within that
            // width, and the wrapped rect is returned.
            return labelSize.Width < desiredSize.Width ? labelSize : desiredSize;
        }

        private static SizeF GetLabelRect(double wrapWidth, UIStringAttributes attribute, NSString text, FTAxisLabelStyle labelStyle)
        {
            NSMutableParagraphStyle paragraphStyle = new NSMutableParagraphStyle();
            paragraphStyle.LineBreakMode = ChartUtils.LineBreakMode(labelStyle.TextWrapMode);
            paragraphStyle.Alignment = ChartUtils.TextAlignment(labelStyle.WrappedLabelAlignment);
            // This changes the caller's attribute object; the paragraph style is applied only on
            // the wrapped path.
            attribute.ParagraphStyle = paragraphStyle;
            // The height bound is float.MaxValue, so only the width limits the text.
            // UsesLineFragmentOrigin measures it as multi-line, line breaks included.
            CGRect labelDesiredSize = text.GetBoundingRect(new CGSize(wrapWidth, float.MaxValue), NSStringDrawingOptions.UsesLineFragmentOrigin, attribute, null);
            return new SizeF((float)labelDesiredSize.Width, (float)labelDesiredSize.Height);
        }
	}
}
