/*
 * Holds what one legend entry shows and what it belongs to. An entry has a label, an icon color
 * and an optional label style. It is tied to a series (with an index and data point for per-point
 * entries) or to a trendline, or it carries a custom view that replaces the default icon and
 * label. The data source and cell read these values, and a tap flips IsEnabled.
 */
using System;
using UIKit;

namespace BriteZo.iOS
{
	/// <summary>
	/// Chart legend item.
	/// </summary>
	public class ChartLegendItem
	{
		private UIView view;
		private string label;
		private UIColor iconColor;
		private int index;
		private object dataPoint;

		/// <summary>
		/// Gets or sets the label.
		/// </summary>
		public string Label
		{
			get 
			{
				return label;		
			}
			
			set 
			{
				label = value;
			}
		}

		/// <summary>
		/// Entries start enabled. The cell inverts this on each tap when series toggling is on, and
		/// accumulation entries render Gray while it is false.
		/// </summary>
		private bool isEnabled = true;
		
		private UIColor actualIconColor = ChartColor.CreateEmtpy();

		public ChartLegendItem()
		{
			
		}

        /// <summary>
        /// Used for series entries, which leave Trendline null.
        /// </summary>
        public ChartLegendItem(FTSeries series, string label)
        {
            this.Series = series;
            this.Label = label;
        }

		/// <summary>
		/// Get or sets Associated series with legend item.
		/// </summary>
		public FTSeries Series
		{
			get;
            internal set;
		}
        
		public int Index
        {
            get
            {
                return index;
            }

            internal set
            {
                index= value;
            }
        }

        public object DataPoint
        {
            get
            {
                return dataPoint;
            }

            internal set
            {
                dataPoint = value;
            }
        }

		/// <summary>
		/// Get or sets UIView which will use as legend.
		/// </summary>
		public UIView View
		{ 
			get 
			{
				return view;
			}

			set 
			{
                if (view == value)
                {
                    return;
                }

                if (view != null)
                {
                    view.RemoveFromSuperview();
                    view.Dispose();
                    view = null;
                }

                view = value;
            }
		}

		/// <summary>
		/// Gets or sets a value indicating the label style of legend item.
		/// </summary>
		public FTLegendLabelStyle LabelStyle
		{ 
			get ;
			set ;
		}

		/// <summary>
		/// Gets or sets the color of the icon
		/// </summary>
		public UIColor IconColor
		{
			get 
			{ 
				return iconColor;	
			}
			
			set 
			{
				iconColor = value;
			}
		}

		internal bool IsEnabled
		{
			get 
			{ 
				return isEnabled;
			}
			
			set
			{
				isEnabled = value;
			}
		}

		/// <summary>
		/// Gets the color of the icon
		/// </summary>
		internal UIColor ActualIconColor
		{
			get 
			{
				return actualIconColor;	
			}
			
			set 
			{
				actualIconColor = value;	
			}
		}

		/// <summary>
		/// Gets or sets the trandline associated to the series
		/// </summary>
        internal BriteZoTrendline Trendline { get; set; }
	}
}
