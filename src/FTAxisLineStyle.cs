/*
 * Line style for the axis line itself: it defaults to a 1-point light-gray stroke and has an
 * optional dash pattern that notifies on change.
 */
using Foundation;
using UIKit;

namespace BriteZo.iOS
{
	public class FTAxisLineStyle : FTLineStyle
	{
		private NSArray dashes;

		public FTAxisLineStyle()
		{
			LineColor = UIColor.LightGray;
			LineWidth = (NSNumber)1.0f;
		}
		public NSArray Dashes 
		{ 
			get
			{
				return this.dashes;
			}
			set
			{
				if (this.dashes == value)
				{
					return;
				}

				this.dashes = value;
				OnPropertyChanged (false, "Dashes");
			}
		}
	}
}
