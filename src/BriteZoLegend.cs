using CoreGraphics;
using Foundation;
using System.ComponentModel;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Represents a legend class that provides features to customize the legend in the chart.
    /// <code>
    /// //Initialize Chart instance    
    /// BriteZo chart = new BriteZo();
    /// //Initializing legend
    /// BriteZoLegend _legend = new BriteZoLegend();                                         
    /// ///Modifying chart properties        
    /// _legend.IconHeight = 15;
    /// _legend.IconWidth = 10;
    /// chart.Legend = _legend;  
    /// _legend.Orientation = BriteZoLegendOrientation.Horizontal;
    /// _legend.ToggleSeriesVisibility = true;
    /// _legend.DockPosition = BriteZoLegendPosition.Top;
    /// _legend.ItemMargin = new UIEdgeInsets(0, 10, 10, 0);
    /// _legend.Visible = true;
    /// </code>
    /// </summary>
    public class BriteZoLegend
    {
        #region Fields

        private BriteZoLegendPosition _dockPosition = BriteZoLegendPosition.Top;
        private UIEdgeInsets _labelMargin;
        private float _iconHeight = 10;
        private float _iconWidth = 10;
        private BriteZoLegendOrientation _orientation = BriteZoLegendOrientation.Horizontal;
        private UIColor backgroundColor = UIColor.Clear;
        private UIColor borderColor = UIColor.Clear;
        private float _offsetX;
        private float _offsetY;
        private FTSeries series;
        private bool visible;
        private bool isIconVisible;
        private float borderWidth;
        private NSArray dashes;
        private UIEdgeInsets edgeInsets = new UIEdgeInsets(0, 0, 0, 0);
        private UIEdgeInsets itemMargin;
        private ChartCornerRadius cornerRadius = ChartCornerRadius.Empty();
        private BriteZoTitle title;
        private bool _toggleSeriesVisibility;
        private ChartLegendOverflowMode overflowMode;
        private double maxWidth = double.NaN;
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BriteZoLegend"/> class.
        /// </summary>
        public BriteZoLegend()
            : base()
        {
            // The handler is attached before Color and Font are assigned. At this point Chart is
            // still null, so the handler returns at once.
            this.LabelStyle = new FTLegendLabelStyle();
            this.LabelStyle.PropertyChanged += LabelStyle_PropertyChanged;
            this.LabelStyle.Color = ChartUtils.FromRGBA(117, 117, 117, 255);
            this.LabelStyle.Font = ChartUtils.FromName("Helvetica neue", 12);
            // Several of these setters reach Chart or ApplyAllLengendItems, and each one no-ops
            // because Chart is not yet set.
            this.IsIconVisible = true;
            this.IconHeight = 10f;
            this.IconWidth = 10f;
            this.ItemMargin = new UIEdgeInsets(0, 3, 10, 3);
            this.Placement = LegendPosition.Outside;
            this.DockPosition = BriteZoLegendPosition.Top;
            this.Orientation = BriteZoLegendOrientation.Auto;
            this.OffsetX = 0;
            this.OffsetY = 0;
            this.TitleAlias = new UIKit.UILabel();
            this.TitleAlias.Font = UIKit.UIFont.SystemFontOfSize(11, UIFontWeight.Bold);
            this.TitleAlias.TextAlignment = UITextAlignment.Center;
            this.ToggleSeriesVisibility = false;
            // Visible starts false and Visible already holds false, so this assignment hits the
            // early return and builds no collection view.
            this.Visible = false;
            this.PercentageWidth = 30;
            this.Margin = new UIEdgeInsets(5, 5, 5, 5);
        }
        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the label style of the chart legend.
        /// </summary>
        /// <returns>It returns Legend Label Style.</returns>
        public FTLegendLabelStyle LabelStyle { get; internal set; }

        /// <summary>
        /// Gets the chart of the chart legend.
        /// </summary>
        /// <returns>It returns chart.</returns>
        internal ChartBase Chart { get; set; }

        #endregion

        #region Internal Properties

        internal UIEdgeInsets Margin { get; set; }

        internal double PercentageWidth { get; set; }
        ///<summary>
        ///Gets or sets the position to be docked of the chart legend.
        /// </summary>
        public BriteZoLegendPosition DockPosition
        {
            get
            {
                return this._dockPosition;
            }

            set
            {
                this._dockPosition = value;
                // The area update is scheduled rather than run, so several property changes can
                // share one layout pass.
                this.Chart?.ScheduleUpdateArea();
            }
        }

        ///<summary>
        ///Gets or sets a value indicating whether to toggle series visibility on tap of legend icon of the chart legend.
        ///    Set ToggleVisibility to true to enable series visibility on tap of legend icon.
        /// </summary>
        public bool ToggleSeriesVisibility
        {
            get
            {
                return _toggleSeriesVisibility;
            }
            set
            {
                _toggleSeriesVisibility = value;
            }
        }
        ///<summary>
        ///Gets or sets the icon height of the chart legend.
        /// </summary>
        ///<returns>It returns icon height.</returns>
        public float IconHeight
        {
            get
            {
                return this._iconHeight;
            }

            set
            {
                // Icon size feeds the gradient brush bounds in ApplyGradientColor, so existing
                // items are recoloured before the relayout.
                this._iconHeight = value;
                this.ApplyAllLengendItems();
                this.Chart?.ScheduleUpdateArea();
            }
        }

        ///<summary>
        ///Gets or sets the icon width of the chart legend.
        /// </summary>
        ///<returns>It returns icon width.</returns>
        public float IconWidth
        {
            get
            {
                return this._iconWidth;
            }

            set
            {
                this._iconWidth = value;
                this.ApplyAllLengendItems();
                this.Chart?.ScheduleUpdateArea();
            }
        }

        /// <summary>
        /// Gets or sets the orientation type of the legend.
        /// </summary>
        /// <returns>It returns the orientation</returns>
        public BriteZoLegendOrientation Orientation
        {
            get
            {
                return this._orientation;
            }

            set
            {
                this._orientation = value;
                this.Chart?.ScheduleUpdateArea();
            }
        }

        /// <summary>
        /// Gets or sets the offset in X direction.
        /// </summary>
        /// <returns>It returns offset in X Direction.</returns>
        public float OffsetX
        {
            get
            {
                return this._offsetX;
            }

            set
            {
                if (this._offsetX == value)
                {
                    return;
                }

                // NaN is stored as 0. The equality check above never matches NaN, so NaN always
                // gets here.
                this._offsetX = float.IsNaN(value) ? 0 : value;

                if (this.Chart != null)
                {
                    this.Chart.ScheduleUpdateArea();
                }
            }
        }

        /// <summary>
        /// Gets or sets the offset in  Y direction.
        /// </summary>
        /// <returns>It returns offset in Y Direction.</returns>
        public float OffsetY
        {
            get
            {
                return this._offsetY;
            }

            set
            {
                if (this._offsetY == value)
                {
                    return;
                }

                // NaN is stored as 0, as with OffsetX.
                this._offsetY = float.IsNaN(value) ? 0 : value;

                if (this.Chart != null)
                {
                    this.Chart.ScheduleUpdateArea();
                }
            }
        }

        /// <summary>
        /// Gets or sets the series of the chart legend.
        /// </summary>
        /// <returns>It returns series.</returns>
        public FTSeries Series
        {
            get
            {
                return this.series;
            }

            set
            {
                if (this.series == value)
                {
                    return;
                }

                this.series = value;

                // The series reference is kept even without a chart. The refresh flag is set only
                // once the legend is attached to an BriteZo.
                var chart = this.Chart as BriteZo;
                if (chart == null)
                {
                    return;
                }

                // Switching the series changes the legend items, so they must be rebuilt and not
                // merely relaid out.
                chart.RequiredLegendRefresh = true;
                chart.ScheduleUpdateArea();
            }
        }

        #endregion Properties

        #region Public Properties
        ///<summary>
        ///Gets or sets the visibility of chart legend.
        ///
        ///Set Visibility to True to show Legend.
        /// </summary>
        /// <returns>Returns visible or for hiding.</returns>
        public bool Visible
        {
            get
            {
                return this.visible;
            }

            set
            {
                if (value == this.visible)
                {
                    return;
                }

                this.visible = value;
                // Showing the legend builds a new collection view with its own layout, data source
                // and delegate each time. Hiding it disposes the view, so repeated toggles do not
                // stack views.
                if (this.visible)
                {
                    if (this.Chart != null)
                    {
                        var chart = (this.Chart as BriteZo);
                        var legendView = chart.LegendView.CollectionView;
                        chart.LegendView.LegendLayout = new LegendLayout(chart);
                        var rect = chart.LegendView.CollectionViewFrame;
                        UICollectionView legendCollectionView = new UICollectionView(rect, chart.LegendView.LegendLayout);
                        // Cells are registered under the "LegendCell" identifier.
                        legendCollectionView.RegisterClassForCell(typeof(ChartLegendCell), "LegendCell");
                        var resource = new ChartLegendSource(chart);
                        legendCollectionView.DataSource = resource;
                        var layout = new LegendFlowLayoutDelegate(chart);
                        legendCollectionView.Delegate = layout;
                        legendCollectionView.BackgroundColor = UIColor.Clear;
                        chart.LegendView.CollectionView = legendCollectionView;
                        chart.LegendView.AddSubview(legendCollectionView);
                    }
                }
                else
                {
                    (this.Chart as BriteZo)?.LegendView?.DisposeCollectionView();
                    // The title frame is cleared so a hidden legend reserves no space for its
                    // title.
                    this.TitleAlias.Frame = CGRect.Empty;
                }

                // With no chart attached, only the flag changes. Attaching the legend and then
                // setting Visible is what builds the view.
                if (this.Chart == null)
                {
                    return;
                }

                this.Chart.ScheduleUpdateArea();
                (this.Chart as BriteZo).LegendView?.SetNeedsDisplay();
            }
        }

        ///<summary>
        ///Gets or sets isIconVisible of chart legend.
        ///
        ///Set isIconVisible to True to show Legend-Icon.
        /// </summary>
        public bool IsIconVisible
        {
            get
            {
                return this.isIconVisible;
            }

            set
            {
                if (value == this.isIconVisible)
                {
                    return;
                }

                this.isIconVisible = value;
                this.Chart?.ScheduleUpdateArea();
                // Items are reloaded so each cell shows or hides its icon.
                RefreshLegendItems();
            }
        }
        ///<summary>
        ///Gets or sets the background color of the chart legend.
        /// </summary>
        ///<returns>Returns background color.</returns>
        public UIColor BackgroundColor
        {
            get
            {
                return this.backgroundColor;
            }

            set
            {
                // Pure appearance changes only redraw the legend view and skip chart relayout.
                if (value == this.backgroundColor)
                {
                    return;
                }

                this.backgroundColor = value;
                (this.Chart as BriteZo)?.LegendView?.SetNeedsDisplay();
            }
        }
        ///<summary>
        ///Gets or sets the border color of the chart legend.
        /// </summary>
        ///<returns>Returns border color.</returns>
        public UIColor BorderColor
        {
            get
            {
                return this.borderColor;
            }

            set
            {
                if (value == this.borderColor)
                {
                    return;
                }

                this.borderColor = value;
                (this.Chart as BriteZo)?.LegendView?.SetNeedsDisplay();
            }
        }
        ///<summary>
        ///Gets or sets the border width of the chart legend.
        /// </summary>
        ///<returns>It returns border width.</returns>
        public float BorderWidth
        {
            get
            {
                return this.borderWidth;
            }

            set
            {
                if (value == this.borderWidth)
                {
                    return;
                }

                this.borderWidth = value;
                (this.Chart as BriteZo)?.LegendView?.SetNeedsDisplay();
            }
        }

        /// <summary>
        /// Gets or sets the edge insets of the legend.
        /// </summary>
        /// <returns>It returns the edge insets.</returns>
        public UIEdgeInsets EdgeInsets
        {
            get
            {
                return this.edgeInsets;
            }

            set
            {
                this.edgeInsets = value;
                this.Chart?.ScheduleUpdateArea();
            }
        }

        /// <summary>
        /// Gets or sets the dashes of the legend
        /// </summary>
        /// <returns>It returns the dashes.</returns>
        public NSArray Dashes
        {
            get
            {
                return this.dashes;
            }

            set
            {
                // Compares by reference, so a new array with the same dashes still triggers a
                // redraw.
                if (this.dashes == value)
                {
                    return;
                }

                this.dashes = value;
                (this.Chart as BriteZo)?.LegendView?.SetNeedsDisplay();
            }
        }

        /// <summary>
        /// Gets or sets the corner radius of the legend.
        /// </summary>
        /// <returns>It returns corner radius.</returns>
        public ChartCornerRadius CornerRadius
        {
            get
            {
                return this.cornerRadius;
            }

            set
            {
                if (this.cornerRadius == value)
                {
                    return;
                }

                this.cornerRadius = value;
                (this.Chart as BriteZo)?.LegendView?.SetNeedsDisplay();
            }
        }

        /// <summary>
        /// Gets or sets the item margin of the legend.
        /// </summary>
        /// <returns>It returns item margin.</returns>
        public UIEdgeInsets ItemMargin
        {
            get
            {
                return this.itemMargin;
            }

            set
            {
                this.itemMargin = value;
                this.Chart?.ScheduleUpdateArea();
            }
        }
        #endregion Public Properties

        #region Private Properties
        internal UILabel TitleAlias { get; set; }

        internal LegendPosition Placement { get; set; }
        #endregion Private Properties

        #region Public Properties
        ///<summary>
        ///Gets the title for legend.
        /// </summary>
        public BriteZoTitle Title
        {
            get
            {
                // The title is created lazily with the chart current at first access. A later
                // change of Chart is not copied into it here.
                if (title == null)
                {
                    title = new BriteZoTitle() { Chart = this.Chart };
                }
                return title;
            }
        }


        ///<summary>
        ///Gets or sets the overflow mode for legend.
        /// </summary>
        public ChartLegendOverflowMode OverflowMode
        {
            get
            {
                return overflowMode;
            }
            set
            {
                if (overflowMode == value)
                {
                    return;
                }
                overflowMode = value;
                Chart?.ScheduleUpdateArea();
                this.RefreshLegendItems();
            }
        }

        /// <summary>
        /// Gets or sets the maximum width of the legend.
        /// </summary>
        public double MaxWidth
        {
            get
            {
                return maxWidth;
            }
            set
            {
                // NaN never equals itself, so setting NaN always reschedules layout. NaN is the
                // default.
                if (maxWidth == value)
                {
                    return;
                }
                maxWidth = value;
                Chart?.ScheduleUpdateArea();
            }
        }
        #endregion Public Properties

        #region Private Methods
        private void LabelStyle_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.Chart == null)
            {
                return;
            }

            // A colour change needs only a redraw. Margin or Font change the item sizes, so they
            // need a chart relayout. Items are reloaded in every case.
            if (e.PropertyName == "Color")
            {
                (this.Chart as BriteZo).LegendView?.NeedsLayoutAndDisplay();
            }
            else if (e.PropertyName == "Margin" || e.PropertyName == "Font")
            {
                this.Chart.ScheduleUpdateArea();
            }
            this.RefreshLegendItems();
        }

        private void ApplyAllLengendItems()
        {
            var chart = this.Chart as BriteZo;
            if (chart == null || chart.LegendItems == null)
            {
                return;
            }

            // The item's position in the list is the index that selects the gradient, so
            // reordering items changes their colours.
            for (int i = 0; i < chart.LegendItems.Count; i++)
            {
                ApplyGradientColor(chart.LegendItems[i], i);
            }
        }

        #endregion Private Methods
        #region Internal Methods

        internal void RefreshLegendItems()
        {
            var chart = this.Chart as BriteZo;
            // Reloading is skipped when the legend is hidden, has no collection view, or has no
            // items.
            if (chart == null || !chart.Legend.Visible || chart.LegendView?.CollectionView == null || chart.LegendItems == null || chart.LegendItems.Count <= 0)
            {
                return;
            }

            chart.LegendView.CollectionView.ReloadData();
        }

        internal bool HasDataPointBasedLegend(FTSeries chartSeries)
        {
            // The legend lists data points instead of series only for the one series assigned
            // here, and only while that series is visible.
            return this.series != null && this.Chart.VisibleSeries.Contains(this.series) && this.series == chartSeries;
        }

        internal void ApplyGradientColor(ChartLegendItem legendItem, int index)
        {
            // The series gradient takes priority over the chart gradient. Each one applies only
            // with the Custom palette and gradient colours set, with no plain custom colours.
            var seriesColorModel = legendItem.Series.ColorModel;
            var chartColorModel = this.Chart.ColorModel;
            if (legendItem.Series != null && seriesColorModel.Palette == BriteZoColorPalette.Custom && seriesColorModel.CustomGradientColors != null && (seriesColorModel.CustomColors == null || seriesColorModel.CustomColors.Count == 0))
            {
                var gradientColor = seriesColorModel.GetGradientColor(index);
                // The gradient is sized to the icon, so IconWidth and IconHeight must be current
                // before this is called.
                var brushBounds = new CGRect(0, 0, this.IconWidth, this.IconHeight);
                legendItem.IconColor = ChartColor.CreateGradientColor(gradientColor, brushBounds, brushBounds);
                return;
            }
            if (this.Chart != null && chartColorModel.Palette == BriteZoColorPalette.Custom && chartColorModel.CustomGradientColors != null && (chartColorModel.CustomColors == null || chartColorModel.CustomColors.Count == 0))
            {
                var gradientColor = chartColorModel.GetGradientColor(index);
                var brushBounds = new CGRect(0, 0, this.IconWidth, this.IconHeight);
                legendItem.IconColor = ChartColor.CreateGradientColor(gradientColor, brushBounds, brushBounds);
            }
        }
        #endregion Internal Methods
    }
}
