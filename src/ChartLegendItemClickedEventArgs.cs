using System;
using UIKit;
using Foundation;
using CoreGraphics;

namespace BriteZo.iOS
{
    /// <summary>
    /// Legend item clicked event arguments.
    /// </summary>
    public class ChartLegendItemClickedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets legend item.
        /// </summary>
        public ChartLegendItem LegendItem { get; internal set; }
    }  
}
