/*
 * Supplies the legend's collection view with one cell per legend entry in a single section. Series
 * entries come first, followed by trendline entries. GetCell maps each index to its item, sets the
 * cell's index, and then lays out icon and label or installs the item's custom view. It finishes
 * by asking the cell to color itself.
 */
using System;
using UIKit;
using Foundation;
using CoreGraphics;

namespace BriteZo.iOS
{
	class ChartLegendSource : UICollectionViewDataSource
	{
		readonly BriteZo Chart;		

		public ChartLegendSource(BriteZo chart)
		{
			this.Chart = chart;
		}
		
		/// <summary>
		/// Cells are dequeued under this identifier, so the cell class must be registered with the
		/// collection view under the same one.
		/// </summary>
		static NSString legendCellId = new NSString("LegendCell");

		public override UICollectionViewCell GetCell(UICollectionView collectionView, NSIndexPath indexPath)
		{
			if(indexPath == null || collectionView == null)
			{
				return null;
			}
			
			var cell = (ChartLegendCell)collectionView.DequeueReusableCell(legendCellId, indexPath);

			// Sometimes it returns null (even though signature says it returns a UICollectionViewCell, not a ChartLegendCell)
			if (cell == null || cell.Handle == IntPtr.Zero)
			{
				return null;
			}

			var itemIndex = (int)indexPath.Item;

			ChartLegendItem item;

			// Indices past the series entries address trendline entries. With 3 series entries and
			// 2 trendline entries, index 4 maps to trendline entry 1.
			if (itemIndex < Chart.LegendItems.Count)
				item = Chart.LegendItems[(int)indexPath.Item];
			else
            {
				item = Chart.TrendlineLegendItems[itemIndex - Chart.LegendItems.Count];
				cell.Index = itemIndex;
            }

			var cellSize = Chart.LegendView.CellSize(item);
			
			var series = item.Series;
			
			if (series != null)
			{
				// Per-point entries keep their position in the legend as the index. Per-series
				// entries use the series' position in Chart.Series.
				if (series is FTAccumulationSeries || Chart.Legend.HasDataPointBasedLegend(series))
				{
					cell.Index = (int)indexPath.Item;

					if (series.EnableDataPointSelection)
					{
						Chart.UpdateLegendItem(item);
					}
				}
				else
				{
					cell.Index = Chart.Series.IndexOf(series);
				}
			}

			cell.LegendItem = item;
			cell.Legend = Chart.LegendView;

			if (item.View == null)
			{
				cell.LegendIcon.Hidden = false;
				cell.Label.Hidden = false;
				cell.DefaultTemplate.Hidden = true;

				var legend = Chart.Legend;
				var style = item.LabelStyle != null ? item.LabelStyle : legend.LabelStyle;
				var labelSize = item.Label == null ? CGSize.Empty : item.Label.StringSize(style.Font);

				// The label starts after the icon width plus the left margin and is centered
				// vertically. With a cell height of 20 and a label height of 14, y is 10 - 7 = 3.
				cell.Label.Frame = new CGRect(legend.IconWidth + style.Margin.Left, cellSize.Height / 2 - labelSize.Height / 2, labelSize.Width, labelSize.Height);
				 
				var legendIcon = item.Trendline != null ? item.Trendline.LegendIcon : series.LegendIcon;
				// Without a visible icon, the label moves to the left margin and the icon gets
				// empty frames.
				if (legend.IsIconVisible && legendIcon != BriteZoLegendIcon.None)
				{
					cell.LegendIcon.Frame = new CGRect(0, cellSize.Height / 2 - (legend.IconHeight / 2), legend.IconWidth, legend.IconHeight);
					cell.LegendIcon.IconRect =  new CGRect(0, 0, legend.IconWidth, legend.IconHeight);					
				}
				else
				{
					cell.Label.Frame = new CGRect(style.Margin.Left, cellSize.Height / 2 - labelSize.Height / 2, labelSize.Width, labelSize.Height);
					cell.LegendIcon.Frame = CGRect.Empty;
					cell.LegendIcon.IconRect = CGRect.Empty;
				}
				
				// The icon draws either the trendline or the series, and the other reference is
				// cleared so a reused cell does not keep the previous entry's source.
				if (item.Trendline != null)
                {
					cell.LegendIcon.Trendline = item.Trendline;
					cell.LegendIcon.Series = null;
                }
				else
                {
					cell.LegendIcon.Series = series;
					cell.LegendIcon.Trendline = null;
                }

				cell.PrepareCellForLegendItem(item);
			}
			else
			{
				cell.DefaultTemplate.Hidden = false;
				cell.LegendIcon.Hidden = true;
				cell.Label.Hidden = true;

				// The item's view is wrapped in a fresh container. Assigning it to CustomView
				// replaces any wrapper left from an earlier item.
				var customView = new UIView();
				customView.AddSubview (item.View);
				cell.CustomView = customView;
			}

			return cell;
		}

		/// <summary>
		/// Counts the series entries plus the trendline entries when that list exists, matching the
		/// index split in GetCell.
		/// </summary>
		public override nint GetItemsCount(UICollectionView collectionView, nint section)
		{
            int numberCount = Chart.LegendItems.Count;
            if (Chart.TrendlineLegendItems != null)
                numberCount += Chart.TrendlineLegendItems.Count;
            return numberCount;
		}

		public override nint NumberOfSections(UICollectionView collectionView)
		{
			return 1;
		}
	}
}
