using System;
using UIKit;

namespace BriteZo.iOS
{
	/// <summary>
	/// Legend item created event arguments.
	/// </summary>
	public class ChartLegendItemCreatedEventArgs : EventArgs
	{
		/// <summary>
		/// Gets or sets the legend item of legendView.
		/// </summary>
		public ChartLegendItem LegendItem { get; internal set; }
	}	
}
