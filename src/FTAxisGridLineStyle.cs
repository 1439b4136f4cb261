/*
 * Line style for axis grid lines: it defaults to a thin light-gray stroke and adds an optional
 * dash pattern that raises a change notification only when replaced.
 */
using UIKit;
using Foundation;

namespace BriteZo.iOS
{
	public class FTAxisGridLineStyle : FTLineStyle
	{
		private NSArray dashes;

		public FTAxisGridLineStyle()
		{
			LineColor = UIColor.LightGray;
			LineWidth = (NSNumber)0.2f;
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
