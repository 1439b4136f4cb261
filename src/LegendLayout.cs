/*
 * Lays out legend cells so that each row starts at the section's left inset and the next cells
 * follow with fixed spacing, instead of flow layout's default spread. In Scroll overflow mode, and
 * whenever the collection view's delegate is not a LegendFlowLayoutDelegate, the base flow
 * positions are returned unchanged. Insets and spacing are read back through that delegate, so
 * they come from the chart's legend margins.
 */
using CoreGraphics;
using Foundation;
using UIKit;

namespace BriteZo.iOS
{
    internal class LegendLayout : UICollectionViewFlowLayout
    {
        private readonly BriteZo chart;

        public LegendLayout(BriteZo briteZo)
        {
            this.chart = briteZo;
            // AutomaticSize lets the flow layout size cells from their own content, which is how
            // UIKit enables self-sizing cells.
            this.EstimatedItemSize = UICollectionViewFlowLayout.AutomaticSize;
        }

        public override bool ShouldInvalidateLayoutForBoundsChange(CGRect newBounds)
        {
            // UIKit reports scrolling as a bounds change too, so returning true recomputes the
            // layout on every scroll as well as on every width change. The width change is what
            // lets rows re-wrap and re-align.
            return true;
        }

        public override UICollectionViewLayoutAttributes[] LayoutAttributesForElementsInRect(CGRect rect)
        {
            var layoutAttributes = base.LayoutAttributesForElementsInRect(rect);

            if (this.chart.Legend.OverflowMode == ChartLegendOverflowMode.Scroll)
            {
                return layoutAttributes;
            }

            // Each cell's attributes are rebuilt through this per-item layout, one for each
            // element the base returned for the rect; other elements are kept as returned.
            var newLayoutAttributes = new UICollectionViewLayoutAttributes[layoutAttributes.Length];
            for (var i = 0; i < layoutAttributes.Length; i++)
            {
                newLayoutAttributes[i] = layoutAttributes[i].RepresentedElementCategory == UICollectionElementCategory.Cell
                    ? this.LayoutAttributesForItem(layoutAttributes[i].IndexPath)
                    : layoutAttributes[i];
            }

            return newLayoutAttributes;
        }

        /// <summary>
        /// Places item n by asking for item n - 1 through this same override, so placing one item
        /// walks back to item 0. That costs work linear in the item index for each cell, and
        /// roughly quadratic over all cells in a rect. Item 0 is pinned to the left inset.
        /// </summary>
        public override UICollectionViewLayoutAttributes LayoutAttributesForItem(NSIndexPath indexPath)
        {
            if (indexPath == null)
            {
                return null;
            }

            var cellLayoutAttributes = base.LayoutAttributesForItem(indexPath);

            var flowDelegate = this.CollectionView.Delegate as LegendFlowLayoutDelegate;

            if (this.chart.Legend.OverflowMode == ChartLegendOverflowMode.Scroll || flowDelegate == null)
            {
                return cellLayoutAttributes;
            }

            var flowLayout = this;
            var sectionInset
                = flowDelegate.GetInsetForSection(this.CollectionView, flowLayout, indexPath.Section);

            if (indexPath.Item == 0)
            {
                // first item of section should always be left aligned
                cellLayoutAttributes.Frame = new CGRect(
                    new CGPoint(sectionInset.Left, cellLayoutAttributes.Frame.Top),
                    cellLayoutAttributes.Size);
                return cellLayoutAttributes;
            }

            var collectionView = this.CollectionView.Frame;
            // For example, a 300-point-wide view with insets of 5 on each side gives 290. The line
            // built below spans that width at the current cell's Y and height.
            var availableWidth = (float)(collectionView.Width - sectionInset.Left - sectionInset.Right);

            // layout attributes для предыдущей ячейки
            var previousIndexPath = NSIndexPath.FromItemSection(indexPath.Item - 1, indexPath.Section);
            // The previous frame comes from this override, so it is the left-aligned position.
            var previousFrame = this.LayoutAttributesForItem(previousIndexPath).Frame;
            var previousFrameRightPoint = (float)(previousFrame.X + previousFrame.Width);

            var currentFrame = cellLayoutAttributes.Frame;
            var line = new CGRect(sectionInset.Left, currentFrame.Y, availableWidth, currentFrame.Height);

            // если предыдущий фрейм НЕ пересекает линию текущего фрейма, значит это первый элемент в строке и его следует выровнять по левой кромке секции
            if (!previousFrame.IntersectsWith(line))
            {
                cellLayoutAttributes.Frame = new CGRect(
                    new CGPoint(sectionInset.Left, cellLayoutAttributes.Frame.Top),
                    cellLayoutAttributes.Size);
                return cellLayoutAttributes;
            }

            var newFrame = cellLayoutAttributes.Frame;
            // Only X moves, and Y stays where the base layout put it. For example, a previous
            // frame at X 5 with width 60 ends at 65. Margins of 2 and 2 give a spacing of 4, so
            // this cell starts at X 69.
            newFrame.X = previousFrameRightPoint + flowDelegate.GetMinimumInteritemSpacingForSection(this.CollectionView, flowLayout, indexPath.Section);
            cellLayoutAttributes.Frame = newFrame;

            return cellLayoutAttributes;
        }
    }
}
