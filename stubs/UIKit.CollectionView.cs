// Stand-in for the iOS host API (UIKit collection views): only the members that src/ calls. The collection view
// asks its data source for cells on each layout pass and places them at the frames its layout gives; the flow
// layout lines items up in rows (or columns) from the sizes, insets and spacings its delegate answers.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;
using nfloat = System.Runtime.InteropServices.NFloat;
namespace UIKit
{
    public enum UICollectionViewScrollDirection
    {
        Vertical,
        Horizontal
    }

    public class UICollectionViewDataSource : NSObject
    {
        public virtual nint NumberOfSections(UICollectionView collectionView)
        {
            return 1;
        }

        public virtual nint GetItemsCount(UICollectionView collectionView, nint section)
        {
            return 0;
        }

        public virtual UICollectionViewCell GetCell(UICollectionView collectionView, NSIndexPath indexPath)
        {
            return null;
        }
    }

    public class UICollectionViewDelegateFlowLayout : NSObject
    {
        public virtual CGSize GetSizeForItem(UICollectionView collectionView, UICollectionViewLayout layout, NSIndexPath indexPath)
        {
            return (layout as UICollectionViewFlowLayout)?.ItemSize ?? CGSize.Empty;
        }

        public virtual UIEdgeInsets GetInsetForSection(UICollectionView collectionView, UICollectionViewLayout layout, nint section)
        {
            return (layout as UICollectionViewFlowLayout)?.SectionInset ?? new UIEdgeInsets();
        }

        public virtual nfloat GetMinimumLineSpacingForSection(UICollectionView collectionView, UICollectionViewLayout layout, nint section)
        {
            return (layout as UICollectionViewFlowLayout)?.MinimumLineSpacing ?? 0;
        }

        public virtual nfloat GetMinimumInteritemSpacingForSection(UICollectionView collectionView, UICollectionViewLayout layout, nint section)
        {
            return (layout as UICollectionViewFlowLayout)?.MinimumInteritemSpacing ?? 0;
        }
    }

    public enum UICollectionElementCategory
    {
        Cell,
        SupplementaryView,
        DecorationView
    }

    public class UICollectionViewLayoutAttributes : NSObject
    {
        public NSIndexPath IndexPath { get; set; }

        public UICollectionElementCategory RepresentedElementCategory { get; set; }

        public CGRect Frame { get; set; }

        public CGSize Size => Frame.Size;
    }

    public class UICollectionViewLayout : NSObject
    {
        public UICollectionView CollectionView { get; internal set; }

        public virtual UICollectionViewLayoutAttributes[] LayoutAttributesForElementsInRect(CGRect rect)
        {
            return new UICollectionViewLayoutAttributes[0];
        }

        public virtual UICollectionViewLayoutAttributes LayoutAttributesForItem(NSIndexPath indexPath)
        {
            return null;
        }

        public virtual bool ShouldInvalidateLayoutForBoundsChange(CGRect newBounds)
        {
            return false;
        }
    }

    public class UICollectionViewFlowLayout : UICollectionViewLayout
    {
        public static readonly CGSize AutomaticSize = new CGSize(nfloat.MaxValue, nfloat.MaxValue);

        public UICollectionViewScrollDirection ScrollDirection { get; set; }

        /// <summary>
        /// ComputeAll never reads this size, so cells are always placed at the sizes the delegate
        /// or ItemSize gives and are never self-sized in this stub, unlike UIKit, where a non-zero
        /// estimated item size turns on self-sizing cells.
        /// </summary>
        public CGSize EstimatedItemSize { get; set; }

        public CGSize ItemSize { get; set; } = new CGSize(50, 50);

        public UIEdgeInsets SectionInset { get; set; }

        public nfloat MinimumLineSpacing { get; set; } = 10;

        public nfloat MinimumInteritemSpacing { get; set; } = 10;

        /// <summary>
        /// Places items of every section in lines along the scroll direction's cross axis: a line breaks when the
        /// next item would pass the collection view's width (vertical scrolling) or height (horizontal).
        /// </summary>
        public override UICollectionViewLayoutAttributes[] LayoutAttributesForElementsInRect(CGRect rect)
        {
            var all = new List<UICollectionViewLayoutAttributes>();
            foreach (UICollectionViewLayoutAttributes attributes in ComputeAll())
            {
                // A rect with zero or negative width or height returns every item in this stub,
                // whereas UIKit returns only the elements whose frames intersect the rect.
                if (attributes.Frame.IntersectsWith(rect) || rect.Width <= 0 || rect.Height <= 0)
                {
                    all.Add(attributes);
                }
            }

            return all.ToArray();
        }

        public override UICollectionViewLayoutAttributes LayoutAttributesForItem(NSIndexPath indexPath)
        {
            foreach (UICollectionViewLayoutAttributes attributes in ComputeAll())
            {
                if (attributes.IndexPath.Item == indexPath.Item && attributes.IndexPath.Section == indexPath.Section)
                {
                    return attributes;
                }
            }

            return null;
        }

        List<UICollectionViewLayoutAttributes> ComputeAll()
        {
            var result = new List<UICollectionViewLayoutAttributes>();
            UICollectionView view = CollectionView;
            if (view?.DataSource == null)
            {
                return result;
            }

            UICollectionViewDelegateFlowLayout flow = view.Delegate as UICollectionViewDelegateFlowLayout ?? new UICollectionViewDelegateFlowLayout();
            bool vertical = ScrollDirection == UICollectionViewScrollDirection.Vertical;
            nfloat limit = vertical ? view.Frame.Width : view.Frame.Height;
            nfloat lineStart = 0;
            nint sections = view.DataSource.NumberOfSections(view);
            for (nint section = 0; section < sections; section++)
            {
                UIEdgeInsets inset = flow.GetInsetForSection(view, this, section);
                nfloat lineSpacing = flow.GetMinimumLineSpacingForSection(view, this, section);
                nfloat itemSpacing = flow.GetMinimumInteritemSpacingForSection(view, this, section);
                nfloat along = vertical ? inset.Left : inset.Top;
                nfloat across = lineStart + (vertical ? inset.Top : inset.Left);
                nfloat lineDepth = 0;
                nint count = view.DataSource.GetItemsCount(view, section);
                for (nint item = 0; item < count; item++)
                {
                    NSIndexPath path = NSIndexPath.FromItemSection(item, section);
                    CGSize size = flow.GetSizeForItem(view, this, path);
                    nfloat length = vertical ? size.Width : size.Height;
                    nfloat depth = vertical ? size.Height : size.Width;
                    nfloat end = vertical ? limit - inset.Right : limit - inset.Bottom;
                    if (item > 0 && along + length > end)
                    {
                        along = vertical ? inset.Left : inset.Top;
                        across += lineDepth + lineSpacing;
                        lineDepth = 0;
                    }

                    CGRect frame = vertical ? new CGRect(along, across, size.Width, size.Height) : new CGRect(across, along, size.Width, size.Height);
                    result.Add(new UICollectionViewLayoutAttributes { IndexPath = path, Frame = frame });
                    // Items in a line are packed from the line's start exactly itemSpacing apart
                    // in this stub; UIKit's flow layout treats the inter-item spacing only as a
                    // minimum and spreads a line's spare space between its items.
                    along += length + itemSpacing;
                    lineDepth = (nfloat)Math.Max((double)lineDepth, (double)depth);
                }

                lineStart = across + lineDepth + (vertical ? inset.Bottom : inset.Right);
            }

            return result;
        }
    }

    public class UICollectionViewCell : UIView
    {
        public UICollectionViewCell(IntPtr handle)
            : base(handle)
        {
            AddContentView();
        }

        public UICollectionViewCell(CGRect frame)
            : base(frame)
        {
            AddContentView();
        }

        public UIView ContentView { get; private set; }

        internal string ReuseIdentifier { get; set; }

        internal NSIndexPath IndexPath { get; set; }

        void AddContentView()
        {
            ContentView = new UIView(Bounds);
            AddSubview(ContentView);
        }

        public override void LayoutSubviews()
        {
            base.LayoutSubviews();
            ContentView.Frame = Bounds;
        }
    }

    public class UICollectionView : UIView
    {
        readonly Dictionary<string, Type> cellTypes = new Dictionary<string, Type>();

        readonly Dictionary<string, Queue<UICollectionViewCell>> reusable = new Dictionary<string, Queue<UICollectionViewCell>>();

        readonly List<UICollectionViewCell> visibleCells = new List<UICollectionViewCell>();

        UICollectionViewLayout layout;

        bool needsReload = true;

        public UICollectionView(CGRect frame, UICollectionViewLayout layout)
            : base(frame)
        {
            CollectionViewLayout = layout;
        }

        public UICollectionViewLayout CollectionViewLayout
        {
            get
            {
                return layout;
            }
            set
            {
                layout = value;
                if (layout != null)
                {
                    layout.CollectionView = this;
                }
            }
        }

        public UICollectionViewDataSource DataSource { get; set; }

        public NSObject Delegate { get; set; }

        public UICollectionViewCell[] VisibleCells => visibleCells.ToArray();

        public void RegisterClassForCell(Type cellType, string reuseIdentifier)
        {
            cellTypes[reuseIdentifier] = cellType;
        }

        /// <summary>
        /// Gives back a cell that left the view on the last reload, or makes one of the registered class with the
        /// frame the layout holds for the index path (the class needs a constructor taking a CGRect).
        /// </summary>
        public UICollectionViewCell DequeueReusableCell(string reuseIdentifier, NSIndexPath indexPath)
        {
            if (reusable.TryGetValue(reuseIdentifier, out Queue<UICollectionViewCell> queue) && queue.Count > 0)
            {
                return queue.Dequeue();
            }

            if (!cellTypes.TryGetValue(reuseIdentifier, out Type type))
            {
                throw new InvalidOperationException("No class is registered for the identifier " + reuseIdentifier);
            }

            CGRect frame = layout?.LayoutAttributesForItem(indexPath)?.Frame ?? CGRect.Empty;
            var cell = (UICollectionViewCell)Activator.CreateInstance(type, frame);
            cell.ReuseIdentifier = reuseIdentifier;
            return cell;
        }

        public NSIndexPath IndexPathForCell(UICollectionViewCell cell)
        {
            return visibleCells.Contains(cell) ? cell.IndexPath : null;
        }

        /// <summary>
        /// Asks the data source again for the cells at the index paths, in place of the ones on show.
        /// </summary>
        public void ReloadItems(NSIndexPath[] indexPaths)
        {
            foreach (NSIndexPath path in indexPaths)
            {
                int at = visibleCells.FindIndex(c => c.IndexPath.Item == path.Item && c.IndexPath.Section == path.Section);
                if (at < 0)
                {
                    continue;
                }

                UICollectionViewCell old = visibleCells[at];
                Enqueue(old);
                UICollectionViewCell cell = DataSource.GetCell(this, path);
                if (cell != old)
                {
                    old.RemoveFromSuperview();
                }

                cell.Frame = old.Frame;
                cell.IndexPath = path;
                if (cell.Superview != this)
                {
                    AddSubview(cell);
                }

                visibleCells[at] = cell;
                cell.LayoutSubviews();
            }
        }

        void Enqueue(UICollectionViewCell cell)
        {
            if (cell.ReuseIdentifier == null)
            {
                return;
            }

            if (!reusable.TryGetValue(cell.ReuseIdentifier, out Queue<UICollectionViewCell> queue))
            {
                reusable[cell.ReuseIdentifier] = queue = new Queue<UICollectionViewCell>();
            }

            queue.Enqueue(cell);
        }

        /// <summary>
        /// Hands the cells on show to the reuse queues and asks the data source again on the next layout pass;
        /// the cells stay in the view until then, as on the device.
        /// </summary>
        public void ReloadData()
        {
            foreach (UICollectionViewCell cell in visibleCells)
            {
                Enqueue(cell);
            }

            visibleCells.Clear();
            needsReload = true;
            SetNeedsLayout();
        }

        /// <summary>
        /// Fills the view with a cell per item the data source counts, at the frames of the layout, the first
        /// time and after each ReloadData; cells left in the reuse queues then leave the view.
        /// </summary>
        public override void LayoutSubviews()
        {
            base.LayoutSubviews();
            if (DataSource == null || layout == null || !needsReload)
            {
                return;
            }

            needsReload = false;
            foreach (UICollectionViewLayoutAttributes attributes in layout.LayoutAttributesForElementsInRect(Bounds))
            {
                UICollectionViewCell cell = DataSource.GetCell(this, attributes.IndexPath);
                if (cell == null)
                {
                    continue;
                }

                cell.Frame = attributes.Frame;
                cell.IndexPath = attributes.IndexPath;
                if (cell.Superview != this)
                {
                    AddSubview(cell);
                }

                visibleCells.Add(cell);
                cell.LayoutSubviews();
            }

            foreach (Queue<UICollectionViewCell> queue in reusable.Values)
            {
                foreach (UICollectionViewCell unused in queue.Where(c => c.Superview == this).ToList())
                {
                    unused.RemoveFromSuperview();
                }
            }

            foreach (string key in reusable.Keys.ToList())
            {
                reusable[key] = new Queue<UICollectionViewCell>(reusable[key].Where(c => c.Superview == null && c.Handle != IntPtr.Zero));
            }
        }
    }
}
