/*
 * Sizes and spaces the chart's legend cells for a UIKit flow layout. An item index first points
 * into Chart.LegendItems, and indexes past that list point into Chart.TrendlineLegendItems. Each
 * cell's size is chosen from the legend's overflow mode, orientation and dock position. It is
 * either measured for that one item or taken from LegendView.CellMaxWidth() so that cells share
 * one size. Section insets and both spacings all come from Legend.ItemMargin.
 */
using UIKit;
using Foundation;
using CoreGraphics;

namespace BriteZo.iOS
{
    internal class LegendFlowLayoutDelegate : UICollectionViewDelegateFlowLayout
    {
        private readonly BriteZo Chart;

        public LegendFlowLayoutDelegate(BriteZo chart)
        {
            Chart = chart;
        }

        /// <summary>
        /// Trendline entries come after the ordinary legend entries. With 3 legend items, item 4
        /// maps to trendline index 4 - 3 = 1. A null index path yields a zero size.
        /// </summary>
        public override CGSize GetSizeForItem(UICollectionView collectionView, UICollectionViewLayout layout, NSIndexPath indexPath)
        {
            if (indexPath == null)
            {
                return CGSize.Empty;
            }

            ChartLegendItem cellItem;
            if (indexPath.Item < Chart.LegendItems.Count)
            {
                cellItem = Chart.LegendItems[(int)indexPath.Item];
            }
            else
            {
                var trendlineIndex = (int)indexPath.Item - Chart.LegendItems.Count;
                cellItem = Chart.TrendlineLegendItems[trendlineIndex];
                // This writes to the shared trendline item object, so the index stays set after
                // the call returns.
                cellItem.Index = trendlineIndex;
            }

            var legend = Chart.Legend;
            var size = CGSize.Empty;
            // Wrap mode always measures each item. Otherwise, a vertical orientation uses the
            // common max-width size and a horizontal one measures each item. Any other orientation
            // falls back to the dock position: left or right gives the common size, top or bottom
            // measures each item, and anything else gives the common size.
            if (legend.OverflowMode == ChartLegendOverflowMode.Wrap)
            {
                size = Chart.LegendView.CellSize(cellItem);
            }
            else if (legend.Orientation == BriteZoLegendOrientation.Vertical)
            {
                size = Chart.LegendView.CellMaxWidth();
            }
            else if (legend.Orientation == BriteZoLegendOrientation.Horizontal)
            {
                size = Chart.LegendView.CellSize(cellItem);
            }
            else
            {
                if (legend.DockPosition == BriteZoLegendPosition.Left || legend.DockPosition == BriteZoLegendPosition.Right)
                {
                    size = Chart.LegendView.CellMaxWidth();
                }
                else if (legend.DockPosition == BriteZoLegendPosition.Top || legend.DockPosition == BriteZoLegendPosition.Bottom)
                {
                    size = Chart.LegendView.CellSize(cellItem);
                }
                else
                {
                    size = Chart.LegendView.CellMaxWidth();
                }
            }

            return size;
        }

        public override UIEdgeInsets GetInsetForSection(UICollectionView collectionView, UICollectionViewLayout layout, nint section)
        {
            return Chart.Legend.ItemMargin;
        }

        /// <summary>
        /// Rows are spaced by the sum of the vertical margins, for example Top 2 plus Bottom 3
        /// gives 5. This comes on top of the section inset, which uses the same margins.
        /// </summary>
        public override nfloat GetMinimumLineSpacingForSection(UICollectionView collectionView, UICollectionViewLayout layout, nint section)
        {
            return (Chart.Legend.ItemMargin.Top + Chart.Legend.ItemMargin.Bottom);
        }

        /// <summary>
        /// Items in a row are spaced by the sum of the horizontal margins. LegendLayout adds this
        /// value after each previous cell when it left-aligns a row.
        /// </summary>
        public override nfloat GetMinimumInteritemSpacingForSection(UICollectionView collectionView, UICollectionViewLayout layout, nint section)
        {
            return (Chart.Legend.ItemMargin.Left + Chart.Legend.ItemMargin.Right);
        }
    }
}
