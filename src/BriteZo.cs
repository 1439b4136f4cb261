/*
 * A UIKit view that turns the series and technical indicators supplied by an BriteZoDataSource
 * into a laid-out chart, and routes touches and taps to annotations and chart behaviors.
 * ReloadData removes the old series, indicators and their axes, asks the data source for new ones,
 * rebinds their paths and schedules layout; each LayoutSubviews then runs UpdateChart. UpdateChart
 * rebuilds segments and legend items and shrinks ChartClipRect in order: edge insets, title,
 * legend, then axes. The result is ActualSeriesClipRect, which frames series layers, data markers,
 * strip lines and indicators, and which Draw also uses for the area background. Dispose tears down
 * every renderer, layer and subview the constructors created.
 */
using CoreAnimation;
using CoreGraphics;
using Foundation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Register exposes the class to the Objective-C runtime as "BriteZo", so storyboards and nibs
    /// can create it by that name; the other two attributes serve design-time tools.
    /// </summary>
    [Register("BriteZo")]
    [DesignTimeVisible(true)]
    [DisplayName("BriteZo")]
    public class BriteZo : ChartBase, IComponent, IDisposable
    {
        #region Private_Field

        /// <summary>
        /// Backing field for the lazily created Legend. BriteZoInitialize reads Legend, so the
        /// field is set before any layout code runs, which is why legend methods below read the
        /// field directly.
        /// </summary>
        private BriteZoLegend legend;
        /// <summary>
        /// Outer padding of the chart inside its bounds; UpdateChart insets the bounds by it before
        /// the title, legend and axes are measured.
        /// </summary>
        private UIEdgeInsets edgeInsets;
        private BriteZoDataSource dataSource;
        /// <summary>
        /// Set by MeasureChartTitle on each UpdateChart and read by Draw. It stays empty when the
        /// title has no text or font, and an empty rect makes Draw skip the title background and
        /// border.
        /// </summary>
        private CGRect titleBackgroundRect;
        /// <summary>
        /// Last orientation seen by UpdateChart; comparing against it makes DidOrientationChanged
        /// fire once per change instead of on every layout.
        /// </summary>
        private UIDeviceOrientation deviceOrientation;

        #endregion

        #region constructors

        /// <summary>
        /// Creates a new instance of the <see cref="BriteZo"/> class.
        /// </summary>
        public BriteZo(nint handle) : base(handle)
        {
            // The handle constructor runs BaseInitialize first because BriteZoInitialize adds
            // AxisRenderer to the layer and AnnotationRenderer as a subview, and BaseInitialize is
            // what creates those renderers.
            BaseInitialize();
            BriteZoInitialize();
        }

        public BriteZo()
        {
            BriteZoInitialize();
        }

        #endregion

        #region BriteZo

        #region IComponent Members

        /// <summary>
        /// IComponent site; AwakeFromNib checks Site.DesignMode to decide whether to fill the chart
        /// with design-time sample series.
        /// </summary>
        public ISite Site { get; set; }

        public event EventHandler Disposed;

        #endregion

        #region properties

        /// <summary>
        /// Tooltip view placed in the chart; UpdateChart brings it in front of every other subview,
        /// and RemoveTooltipView and DisposeChart detach it and reset this to null.
        /// </summary>
        internal UIView TooltipView { get; set; }

        /// <summary>
        /// Centre used by polar layouts, set in UpdateChart to half the ChartClipRect size. It is
        /// relative to the clip rect origin, not to the view: a 280 by 390 clip rect gives (140,
        /// 195) wherever the rect sits.
        /// </summary>
        internal CGPoint PolarSeriesCenter { get; set; }

        /// <summary>
        /// When true, UpdateChart does not redraw AdornmentsLayer at the end of a layout pass.
        /// </summary>
        internal bool IsCustomTrackballView { get; set; }

        internal ChartPolarAxisLayout PolarAxisLayout { get; set; }

        internal ChartLegendView LegendView { get; set; }

        /// <summary>
        /// Legend entries, one per series or, for accumulation and data-point-based legends, one
        /// per data point. Each item's Index is kept in step with its position by UpdateLegendItem.
        /// </summary>
        internal ObservableCollection<ChartLegendItem> LegendItems { get; set; }

        /// <summary>
        /// Created on the first AddTrendlineLegendItem call and rebuilt from scratch by
        /// RefreshTrendlineLegendItems on every legend refresh.
        /// </summary>
        internal ObservableCollection<ChartLegendItem> TrendlineLegendItems { get; set; }

        /// <summary>
        /// Exported to Objective-C under the selector name stripLinesLayer. The layer is created in
        /// BriteZoInitialize; UpdateChart sets its frame to the plot area each pass.
        /// </summary>
        [Export("stripLinesLayer")]
        internal BriteZoStripLinesLayer StripLinesLayer { get; set; }

        internal AdornmentLayer AdornmentsLayer { get; set; }

        /// <summary>
        /// Legend rebuild flag. Construction, ReloadData and orientation changes set it.
        /// UpdateChart rebuilds LegendItems while it is set, and MeasureLegend clears it only when
        /// the legend is visible and placed outside, so otherwise items are rebuilt on every
        /// layout.
        /// </summary>
        internal bool RequiredLegendRefresh { get; set; }

        /// <summary>
        /// Drawing area left after edge insets, title and legend have been removed; axis
        /// measurement works relative to its origin, and Draw translates gridline drawing by it.
        /// </summary>
        public CGRect ChartClipRect { get; internal set; }

        /// <summary>
        /// Plot area in view coordinates, copied from ActualSeriesClipRect into a new CGRect each
        /// time it is read.
        /// </summary>
        public CGRect SeriesClipRect
        {
            get { return new CGRect((float)this.ActualSeriesClipRect.Left, (float)this.ActualSeriesClipRect.Top, this.ActualSeriesClipRect.Width, this.ActualSeriesClipRect.Height); }
        }

        /// <summary>
        /// Label that shows the title text. Title.SetLabel copies the title settings into it, and
        /// UpdateChart sets its frame inside the measured title rect.
        /// </summary>
        internal UILabel TitleAlias { get; set; }

        #endregion

        #region property_use_UIKit_framework

        /// <summary>
        /// Single-tap recognizer that drives axis label clicks, pie explode, annotation clicks and
        /// the selection and tooltip taps. It is created in BriteZoInitialize but attached only by
        /// AddTapGesture.
        /// </summary>
        internal UITapGestureRecognizer TapGestureRecognizer { get; set; }

        #endregion

        /// <summary>
        /// Creates the legend on first access and links it back to this chart, so every read
        /// returns the same instance.
        /// </summary>
        public BriteZoLegend Legend
        {
            get
            {
                if (this.legend == null)
                {
                    this.legend = new BriteZoLegend { Chart = this };
                }

                return this.legend;
            }
        }

        public BriteZoDelegate Delegate { get; set; }

        /// <summary>
        /// Setting an equal value returns early, so no area update is scheduled; any real change
        /// schedules one through ScheduleUpdateArea.
        /// </summary>
        public UIEdgeInsets EdgeInsets
        {
            get
            {
                return this.edgeInsets;
            }

            set
            {
                if (this.edgeInsets.Equals(value))
                {
                    return;
                }

                this.edgeInsets = value;
                this.ScheduleUpdateArea();
            }
        }

        /// <summary>
        /// Assigning null clears the reference and returns without touching series already loaded.
        /// Assigning any non-null source, including the one already set, runs a full ReloadData,
        /// which discards and re-requests every series and indicator.
        /// </summary>
        public BriteZoDataSource DataSource
        {
            get
            {
                return this.dataSource;
            }

            set
            {
                if (value != this.dataSource)
                {
                    this.dataSource = value;
                }

                if (this.dataSource == null)
                {
                    return;
                }

                this.ReloadData();
            }
        }

        /// <summary>
        /// Shared setup for both constructors. Sublayers are added in the order AxisRenderer,
        /// PolarAxisLayout, AdornmentsLayer, so adornments sit above axes; subviews are added in
        /// the order DataMarkerRenderer, TitleAlias, LegendView, AnnotationRenderer. UpdateChart
        /// later reorders the subviews on every layout.
        /// </summary>
        private void BriteZoInitialize()
        {
            this.RequiredLegendRefresh = true;
            // Set through the property, so the first update is scheduled here. With 10 on each
            // side, a 300 by 450 chart gets a ChartClipRect of (10, 10, 280, 430) before title and
            // legend are removed.
            this.EdgeInsets = new UIEdgeInsets(10, 10, 10, 10);
            this.BackgroundColor = UIColor.Clear;
            // Records the starting orientation so the first layout does not treat it as a change.
            this.deviceOrientation = UIDevice.CurrentDevice.Orientation;
            this.ClipsToBounds = true;
            this.LegendItems = new ObservableCollection<ChartLegendItem>();
            // The strip-lines layer is created here but not added to the view's layer in this
            // method.
            this.StripLinesLayer = new BriteZoStripLinesLayer(this);
            this.DataMarkerRenderer = new DataMarkerRenderer(this);
            this.PolarAxisLayout = new ChartPolarAxisLayout(this);
            this.AdornmentsLayer = new AdornmentLayer(this);
            this.AddSubview(DataMarkerRenderer);
            ChartUtils.AddLayer(Layer, AxisRenderer);
            ChartUtils.AddLayer(Layer, PolarAxisLayout);
            ChartUtils.AddLayer(Layer, AdornmentsLayer);
            this.LegendView = new ChartLegendView(this);
            this.Title = new BriteZoTitle { Chart = this };
            // Cross-links legend, legend title and legend view, so the view can read legend
            // settings and the title can reach the view.
            this.Legend.Title.LegendView = this.LegendView;
            this.LegendView.ChartLegend = this.Legend;
            this.TitleAlias = new UILabel();
            this.TitleAlias.Frame = this.Bounds;
            this.TitleAlias.TextAlignment = UITextAlignment.Center;
            this.Title.SetLabel(TitleAlias);
            this.AddSubview(this.TitleAlias);
            this.AddSubview(this.LegendView);
            this.AddSubview(this.AnnotationRenderer);
            // The recognizer is only created here; taps reach InternalTapWithGestureRecognizer
            // once AddTapGesture attaches it to the view.
            this.TapGestureRecognizer = new UITapGestureRecognizer(this.InternalTapWithGestureRecognizer);
            this.TapGestureRecognizer.NumberOfTapsRequired = 1;
        }

        #region Overrides

        /// <summary>
        /// In design mode, with a site that reports it, the chart fills itself with sample series
        /// so design tools have something to show.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            if (this.Site != null && this.Site.DesignMode)
            {
                ChartUtils.CreateDesignTimeChart(this, this.Series);
            }
        }

        #endregion

        #region BaseImplementation

        /// <summary>
        /// Creates the renderers before the base setup runs. Density is a static value on
        /// ChartBase, so setting it to 1 applies to every chart. The annotation renderer starts
        /// hidden, and charts default to a Cartesian area.
        /// </summary>
        internal override void BaseInitialize()
        {
            ChartBase.Density = 1.0f;
            AxisRenderer = new ChartAxisRenderer(this);
            GridLinesRenderer = new GridLinesRenderer();
            AnnotationRenderer = new ChartAnnotationRenderer(this);
            AnnotationRenderer.Hidden = true;
            AreaType = ChartAreaType.Cartesian;
            base.BaseInitialize();
        }

        #endregion

        #region Static_Methods

        /// <summary>
        /// Replaces the user's binding paths with fixed property names that the series read from
        /// their items. The checks run in order and only the first matching type is set, so a type
        /// matching several branches gets the earliest one; types matching none get only the X
        /// path.
        /// </summary>
        private static void SetBindingPath(FTSeries series)
        {
            series.XBindingPath = "ActualXValue";
            if (series is FTFinancialSeries)
            {
                (series as FTFinancialSeries).Open = "ActualOpen";
                (series as FTFinancialSeries).High = "ActualHigh";
                (series as FTFinancialSeries).Low = "ActualLow";
                (series as FTFinancialSeries).Close = "ActualClose";
            }
            else if (series is FTRangeSeries)
            {
                (series as FTRangeSeries).High = "ActualHigh";
                (series as FTRangeSeries).Low = "ActualLow";
            }
            else if (series is FTBubbleSeries)
            {
                (series as FTBubbleSeries).YBindingPath = "ActualYValue";
                (series as FTBubbleSeries).Size = "ActualSize";
            }
            else if (series is FTPolarRadarSeriesBase)
            {
                (series as FTPolarRadarSeriesBase).YBindingPath = "ActualYValue";
            }
            else if (series is FTAccumulationSeries)
            {
                (series as FTAccumulationSeries).YBindingPath = "ActualYValue";
            }
            else if (series is FTXyDataSeries)
            {
                (series as FTXyDataSeries).YBindingPath = "ActualYValue";
            }
        }

        /// <summary>
        /// Every indicator gets the X and open, high, low, close paths; only an FTADIndicator also
        /// gets the volume path.
        /// </summary>
        private static void SetBindingPath(FTTechnicalIndicator indicator)
        {
            indicator.XBindingPath = "ActualXValue";
            indicator.Open = "ActualOpen";
            indicator.High = "ActualHigh";
            indicator.Low = "ActualLow";
            indicator.Close = "ActualClose";
            var adIndicator = indicator as FTADIndicator;
            if (adIndicator == null)
            {
                return;
            }

            adIndicator.Volume = "ActualVolume";
        }

        #endregion

        /// <summary>
        /// Starts animation only for series in VisibleSeries.
        /// </summary>
        public void AnimateSeries()
        {
            foreach (var series in this.VisibleSeries)
            {
                series.Animate();
            }
        }

        /// <summary>
        /// Starts animation for every technical indicator, whether or not it is visible.
        /// </summary>
        public void AnimateIndicators()
        {
            foreach (var indicator in this.TechnicalIndicators)
            {
                indicator.Animate();
            }
        }

        /// <summary>
        /// Rebuilds the chart from DataSource. Old indicators and series are first removed together
        /// with their axes and layers, so stale axes do not stay in Axes. The data source is then
        /// asked for a count and for each item by index. Nothing is laid out here; the method only
        /// flags the legend and requests layout and display, which later runs UpdateChart.
        /// </summary>
        public virtual void ReloadData()
        {
            if (this.DataSource == null)
            {
                return;
            }

            // Indicator axes must leave Axes before the indicator collection is cleared, or they
            // would remain registered with no owner.
            foreach (var indicator in this.TechnicalIndicators)
            {
                this.Axes.Remove(indicator.XAxis);
                this.Axes.Remove(indicator.YAxis);
                indicator.RemoveLayers();
            }

            this.TechnicalIndicators.Clear();
            foreach (var series in this.Series)
            {
                // Only Cartesian series own their own X and Y axes, so only those axes are
                // removed; the chart's primary and secondary axes stay.
                var cartesianSeries = series as FTCartesianSeries;
                if (cartesianSeries != null)
                {
                    FTAxis xAxis = cartesianSeries.XAxis;
                    FTAxis yAxis = cartesianSeries.YAxis;
                    if (xAxis != this.PrimaryAxis && xAxis != this.SecondaryAxis)
                        this.Axes.RemoveItem(xAxis, this.DependentSeriesAxes.Contains(xAxis));
                    if (yAxis != this.PrimaryAxis && yAxis != this.SecondaryAxis)
                        this.Axes.RemoveItem(yAxis, this.DependentSeriesAxes.Contains(yAxis));
                }

                series.RemoveLayers();
            }

            this.Series.Clear();
            this.VisibleSeries.Clear();
            var indicatorsCount = this.DataSource.NumberOfIndicatorsInChart(this);
            for (nint index = 0; index < indicatorsCount; index++)
            {
                // Each indicator is bound to this chart and rebound before insertion; an instance
                // returned twice is added only once.
                var indicator = this.DataSource.GetIndicator(this, index);
                indicator.Chart = this;
                SetBindingPath(indicator);
                if (!this.TechnicalIndicators.Contains(indicator))
                {
                    this.TechnicalIndicators.Add(indicator);
                }
            }

            var count = this.DataSource.NumberOfSeriesInChart(this);
            for (nint index = 0; index < count; index++)
            {
                // A series returned twice is added once and reloads its data only on that first
                // insertion.
                var series = this.DataSource.GetSeries(this, index);
                series.Chart = this;
                SetBindingPath(series);
                if (!this.Series.Contains(series))
                {
                    this.Series.Add(series);
                    series.ReloadData();
                }
            }

            // Indicators reload only after every series from the data source has been added.
            foreach (var indicator in this.TechnicalIndicators)
            {
                indicator.ReloadData();
            }

            // Forces a legend rebuild on the next UpdateChart, because the set of series may have
            // changed.
            this.RequiredLegendRefresh = true;
            this.SetNeedsLayout();
            this.SetNeedsDisplay();
        }

        /// <summary>
        /// Every layout pass, including ones caused by rotation or resizing, recomputes the whole
        /// chart through UpdateChart.
        /// </summary>
        public override void LayoutSubviews()
        {
            base.LayoutSubviews();
            this.UpdateChart();
        }

        /// <summary>
        /// Runs the whole layout. In order: registers series with axes, prepares segments and
        /// animations for series and indicators, rebuilds the legend if flagged, measures title,
        /// legend and axes into the plot area, then frames series, markers, indicators,
        /// annotations, strip lines and adornments. Each later step reads the rects computed by the
        /// earlier ones, so the order matters.
        /// </summary>
        private void UpdateChart()
        {
            // A chart with no size at all gets a default 300 by 450 frame; a chart with only one
            // dimension at zero keeps its frame.
            if (this.Bounds.Width == 0 && this.Bounds.Height == 0)
            {
                this.Frame = new CGRect(0, 0, 300, 450);
            }

            if (this.Annotations != null && this.AnnotationRenderer != null)
            {
                this.AnnotationRenderer.Frame = this.Bounds;
            }

            // Links each visible series to its actual axes, skipping ones already registered, so
            // repeated layouts do not register a series twice.
            foreach (FTSeries series in this.VisibleSeries)
            {
                var xAxis = series.ActualXAxis;
                var yAxis = series.ActualYAxis;
                if (xAxis != null && !xAxis.RegisteredSeries.Contains(series))
                {
                    xAxis.AddRegisteredSeries(series);
                }

                if (yAxis != null && !yAxis.RegisteredSeries.Contains(series))
                {
                    yAxis.AddRegisteredSeries(series);
                }
            }

            // Cartesian series get their vertical setting and axes assigned before any range or
            // segment work below.
            foreach (var item in this.VisibleSeries)
            {
                FTCartesianSeries series = item as FTCartesianSeries;
                if (series != null)
                {
                    ChartBase.UpdateVerticalChart(series);
                    this.SetAxisForSeries(series);
                }
            }

            // When the primary axis is a category axis that does not arrange by index, data of all
            // series is grouped by category.
            var categoryAxis = this.PrimaryAxis as FTCategoryAxis;
            if (categoryAxis != null && !categoryAxis.ArrangeByIndex)
            {
                FTCategoryAxis.GroupData(this.Series);
            }

            // Side-by-side positions are computed only for Cartesian charts.
            if (this.AreaType == ChartAreaType.Cartesian)
            {
                this.CalculateSbsPosition();
            }

            if (this.RequiredLegendRefresh)
            {
                this.UpdateLegendItemsSource();
            }

            // Running segment and marker animations are stopped on every animatable series before
            // segments are rebuilt or armed again.
            foreach (FTSeries series in this.Series)
            {
                if (series.CanAnimate())
                {
                    series.StopSegmentAnimation();
                    series.SeriesRenderer.RemoveAllAnimations();
                    series.SeriesDataMarkerRenderer.Layer.RemoveAllAnimations();
                }

                FTCartesianSeries cartesianSeries = series as FTCartesianSeries;
                if (series.Visible)
                {
                    // Segments are rebuilt only while SegmentsCreated is false. Ranges are reset
                    // to Empty first so InternalCreateSegments computes them from the current
                    // data. Later in this method the flag is set to true, so the next layout
                    // reuses the segments unless something clears it, as an explode tap does.
                    if (!series.SegmentsCreated)
                    {
                        series.XRange = DoubleRange.Empty;
                        series.YRange = DoubleRange.Empty;
                        series.InternalCreateSegments();
                    }

                    // Arms the animation on every series segment and on every trendline segment of
                    // a Cartesian series, using the series' duration, then adds the marker
                    // animation.
                    if (series.CanAnimate())
                    {
                        foreach (BriteZoSegment segment in series.Segments)
                        {
                            segment.AnimationDuration = series.AnimationDuration;
                            segment.EnableAnimation = true;
                        }

                        if (cartesianSeries != null && cartesianSeries.Trendlines != null)
                        {
                            var trendlines = cartesianSeries.Trendlines;
                            if (trendlines.Count > 0)
                            {
                                foreach (BriteZoTrendline trendline in trendlines)
                                {
                                    foreach (BriteZoSegment segment in trendline.Segments)
                                    {
                                        segment.AnimationDuration = cartesianSeries.AnimationDuration;
                                        segment.EnableAnimation = true;
                                    }
                                }
                            }
                        }

                        series.AddMarkerAnimation();
                        series.NeedToStopMarkerAnimation = false;
                    }
                }
                else
                {
                    // Hidden series drop their segments and clear the flag, so the segments are
                    // rebuilt when the series becomes visible again.
                    series.Segments.Clear();
                    series.SegmentsCreated = false;
                }

                // Only Cartesian and polar or radar series update their ranges; accumulation
                // series skip this.
                if (cartesianSeries != null || series is FTPolarRadarSeriesBase)
                {
                    series.UpdateRange();
                }

                series.SeriesRenderer.SetNeedsDisplay();
            }

            foreach (FTTechnicalIndicator indicator in this.TechnicalIndicators)
            {
                if (indicator.Visible)
                {
                    // Indicator points are generated once, and only when an items source is set;
                    // the old segments are cleared before new ones are created.
                    if (!indicator.PointsGenerated && indicator.ItemsSource != null)
                    {
                        indicator.InternalGeneratePoints();
                        indicator.Segments.Clear();
                        indicator.CreateSegments();
                    }

                    if (indicator.CanAnimate())
                    {
                        // Only the first indicator segment has its animation layer reset and its
                        // animation armed.
                        if (indicator.Segments.Count > 0)
                        {
                            var segment = indicator.Segments[0];
                            if (segment.ActualAnimationLayer != null)
                            {
                                segment.ActualAnimationLayer.RemoveFromSuperLayer();
                                segment.ActualAnimationLayer = null;
                                indicator.NeedToStopMarkerAnimation = false;
                            }

                            segment.AnimationDuration = indicator.AnimationDuration;
                            segment.EnableAnimation = true;
                        }
                    }
                }

                // Ranges are updated for every indicator, hidden ones included.
                indicator.UpdateRange();
                indicator.SeriesRenderer.SetNeedsDisplay();
            }

            this.SetNeedsDisplay();
            // Orientation changes are detected here, during layout, rather than through a
            // notification.
            if (this.deviceOrientation != UIDevice.CurrentDevice.Orientation)
            {
                this.deviceOrientation = UIDevice.CurrentDevice.Orientation;
                this.DidOrientationChanged();
            }

            this.AxisRenderer?.SetNeedsDisplay();
            this.PolarAxisLayout?.SetNeedsDisplay();
            // ChartClipRect starts as the full bounds minus EdgeInsets: bounds of 300 by 450 with
            // insets of 10 give (10, 10, 280, 430).
            nfloat x = 0;
            nfloat y = 0;
            nfloat width = this.Bounds.Width;
            nfloat height = this.Bounds.Height;
            this.ChartClipRect = new CGRect(x, y, width, height);
            var edgeInsets = this.EdgeInsets;
            this.ChartClipRect = edgeInsets.InsetRect(this.ChartClipRect);
            this.Title.SetLabel(this.TitleAlias);
            // The title rect spans the full clip width and is empty when there is no title text.
            this.titleBackgroundRect = this.MeasureChartTitle(this.ChartClipRect);
            nfloat titleLeftWidth = this.Title.EdgeInsets.Left;
            nfloat titleRightWidth = this.Title.EdgeInsets.Right;
            nfloat titleTopHeight = this.Title.EdgeInsets.Top;
            nfloat titleBottomHeight = this.Title.EdgeInsets.Bottom;
            nfloat titleBorderWidth = (nfloat)this.Title.BorderWidth;
            // The label fits inside the title rect less its insets and border. Example: title rect
            // (10, 10, 280, 40) with all insets 5 and border 1 gives size (280, 30) and label
            // frame (16, 15, 268, 30): x is 10 + 5 + 1, and the width loses both side insets and
            // both borders.
            var titleActualSize = new CGSize(titleBackgroundRect.Width, titleBackgroundRect.Height - (titleTopHeight + titleBottomHeight));
            this.TitleAlias.Frame = new CGRect(titleBackgroundRect.X + titleLeftWidth + titleBorderWidth, titleBackgroundRect.Y + titleTopHeight, titleActualSize.Width - titleLeftWidth - titleRightWidth - (titleBorderWidth * 2), titleActualSize.Height);
            // Moves the clip rect below the title: (10, 10, 280, 430) with a 40 high title becomes
            // (10, 50, 280, 390).
            this.ChartClipRect = new CGRect(this.ChartClipRect.X, this.ChartClipRect.Y + this.titleBackgroundRect.Height, this.ChartClipRect.Width, this.ChartClipRect.Height - this.titleBackgroundRect.Height);
            this.MeasureLegend();
            // A top-docked legend that has items gets an extra 5 point gap between it and the plot
            // area.
            if (this.Legend.Visible && this.Legend.DockPosition == BriteZoLegendPosition.Top)
            {
                if (this.LegendItems.Count > 0)
                {
                    this.ChartClipRect = new CGRect(this.ChartClipRect.X, this.ChartClipRect.Y + (nfloat)5, this.ChartClipRect.Width, this.ChartClipRect.Height - (nfloat)5);
                }
            }

            // Axis measurement works against the size of the remaining clip rect.
            this.AvailableSize = ChartUtils.ConvertSizeF(this.ChartClipRect.Size);
            // Cartesian charts repeat axis measurement while IsAxisCrossedAtPlottingArea returns
            // true; the other area types run this block once.
            do
            {
                if (AreaType != ChartAreaType.None && AreaType != ChartAreaType.Polar)
                {
                    var AxisRenderer = this.AxisRenderer;
                    if (AxisRenderer != null)
                    {
                        ChartUtils.StopAnimationAndSetFrameForLayer(AxisRenderer, Bounds);
                    }

                    foreach (var axis in this.Axes)
                    {
                        axis.IsScrolling = false;
                    }

                    this.MeasureAxis();
                    // MeasureAxis yields a plot rect relative to ChartClipRect; adding the clip
                    // origin moves it into view coordinates. Plot rect (40, 0, 230, 360) with clip
                    // origin (10, 50) becomes (50, 50, 230, 360).
                    double seriesX = ActualSeriesClipRect.X + this.ChartClipRect.X;
                    double seriesY = ActualSeriesClipRect.Y + this.ChartClipRect.Y;
                    double seriesWidth = ActualSeriesClipRect.Width;
                    double seriesHeight = ActualSeriesClipRect.Height;
                    ActualSeriesClipRect = new RectangleF((float)seriesX, (float)seriesY, (float)seriesWidth, (float)seriesHeight);
                    var stripLinesLayer = this.StripLinesLayer;
                    if (stripLinesLayer != null)
                    {
                        ChartUtils.StopAnimationAndSetFrameForLayer(stripLinesLayer, ChartUtils.ConvertCGRect(ActualSeriesClipRect));
                    }
                }
                else if (AreaType == ChartAreaType.Polar)
                {
                    var polarAxisLayout = PolarAxisLayout;
                    if (polarAxisLayout != null)
                    {
                        ChartUtils.StopAnimationAndSetFrameForLayer(polarAxisLayout, Bounds);
                    }

                    // Polar charts use the whole clip rect as the plot area, and the centre is
                    // half its size.
                    this.PolarSeriesCenter = new CGPoint(ChartClipRect.Size.Width / 2, ChartClipRect.Size.Height / 2);
                    this.PolarAxisLayout.Measure(ChartClipRect.Size);
                    this.ActualSeriesClipRect = ChartUtils.ConvertRectangleF(this.ChartClipRect);
                    var stripLinesLayer = this.StripLinesLayer;
                    if (stripLinesLayer != null)
                    {
                        ChartUtils.StopAnimationAndSetFrameForLayer(stripLinesLayer, ChartUtils.ConvertCGRect(ActualSeriesClipRect));
                    }
                }
                else
                {
                    // Charts with no axes, such as pie charts, plot over the whole clip rect.
                    this.ActualSeriesClipRect = ChartUtils.ConvertRectangleF(ChartClipRect);
                }
            }
            while (this.AreaType == ChartAreaType.Cartesian && this.IsAxisCrossedAtPlottingArea());

            // After the crossing loop settles, every axis clears its crossing-layout flag.
            if (this.AreaType == ChartAreaType.Cartesian)
            {
                foreach (var axis in this.Axes)
                {
                    axis.NeedToUpdateCrossingLayout = false;
                }
            }

            // Data markers are drawn in a view that exactly covers the plot area.
            if (this.DataMarkerRenderer != null)
            {
                this.DataMarkerRenderer.Frame = (CGRect)this.ActualSeriesClipRect;
            }

            // Series that are not visible get an empty frame instead of the plot area.
            var clipRect = CGRect.Empty;
            foreach (FTSeries series in this.VisibleSeries)
            {
                series.LayerFrame = series.Visible ? (CGRect)this.ActualSeriesClipRect : clipRect;
                series.Invalidate();
                if (series.DataMarker != null)
                {
                    series.CreateDataMarkerLabels();
                }

                // Marks segments as built, so the next layout pass skips InternalCreateSegments
                // for this series.
                series.SegmentsCreated = true;
                series.SeriesDataMarkerRenderer?.SetNeedsDisplay();
            }

            // Fixes the z-order on every layout: data markers, then annotations, legend and
            // tooltip, each placed above the one before.
            if (this.DataMarkerRenderer != null)
            {
                this.BringSubviewToFront(this.DataMarkerRenderer);
            }

            if (this.AnnotationRenderer != null && this.Annotations != null)
            {
                this.BringSubviewToFront(this.AnnotationRenderer);
            }

            if (this.LegendView != null)
            {
                this.BringSubviewToFront(this.LegendView);
            }

            if (this.TooltipView != null)
            {
                this.BringSubviewToFront(this.TooltipView);
            }

            foreach (FTTechnicalIndicator indicator in this.TechnicalIndicators)
            {
                indicator.LayerFrame = indicator.Visible ? (CGRect)this.ActualSeriesClipRect : clipRect;
            }

            // Annotations, strip lines and the trackball are updated last because they depend on
            // the final plot area.
            this.UpdateAnnotations();
            this.AnnotationRenderer?.SetNeedsDisplay();
            this.UpdateStripLines();
            this.StripLinesLayer?.SetNeedsDisplay();
            this.UpdateTrackball();
            if (this.Layer.Sublayers != null)
            {
                CALayer[] sublayers = this.Layer.Sublayers;
                CALayer lastLayer = sublayers[sublayers.Length - 1];
                bool isSublayerExist = false;
                foreach (var layer in this.Layer.Sublayers)
                {
                    isSublayerExist = layer == this.AdornmentsLayer;
                }

                if (this.AdornmentsLayer != lastLayer && isSublayerExist)
                {
                    this.AdornmentsLayer.RemoveFromSuperLayer();
                }

                if (!isSublayerExist)
                {
                    ChartUtils.AddLayer(Layer, AdornmentsLayer);
                }

                // The adornments layer is resized to the bounds only when its frame differs, with
                // animation stopped while the frame changes.
                if (!this.Bounds.Equals(this.AdornmentsLayer.Frame))
                {
                    var AdornmentsLayer = this.AdornmentsLayer;
                    if (AdornmentsLayer != null)
                    {
                        ChartUtils.StopAnimationAndSetFrameForLayer(AdornmentsLayer, Bounds);
                    }
                }

                if (!this.IsCustomTrackballView)
                {
                    this.AdornmentsLayer.SetNeedsDisplay();
                }
            }

            // Clears the pending-update flag once layout has finished.
            this.IsScheduled = false;
            // When nothing is left to draw, the loading state ends here.
            if (this.VisibleSeries.Count == 0 && this.TechnicalIndicators.Count == 0 && this.IsLoading)
            {
                this.IsLoading = false;
            }
        }

        /// <summary>
        /// Runs only when flagged. Each active trackball is shown again at its last location, so it
        /// follows the new layout; then the flag is cleared.
        /// </summary>
        private void UpdateTrackball()
        {
            if (!this.NeedToUpdateTrackball)
            {
                return;
            }

            foreach (BriteZoBehavior behavior in Behaviors)
            {
                var trackBallBehavior = behavior as BriteZoTrackballBehavior;
                if (trackBallBehavior != null && trackBallBehavior.IsActive())
                {
                    trackBallBehavior.Show(trackBallBehavior.LocationInChart);
                }
            }

            this.NeedToUpdateTrackball = false;
        }

        /// <summary>
        /// Cartesian and polar charts measure through the axis layout and return if it has none.
        /// For charts without axes, the plot area is the available size at origin (0, 0), which
        /// callers offset by the clip rect.
        /// </summary>
        internal void MeasureAxis()
        {
            if (this.AreaType == ChartAreaType.Cartesian || this.AreaType == ChartAreaType.Polar)
            {
                if (this.AxisRenderer.AxisLayout == null)
                {
                    return;
                }

                this.AxisRenderer.AxisLayout.Measure(this.AvailableSize);
                this.AxisRenderer.Invalidate();
            }
            else if (this.AreaType == ChartAreaType.None)
            {
                this.ActualSeriesClipRect = new RectangleF(0f, 0f, (float)this.AvailableSize.Width, (float)this.AvailableSize.Height);
            }
        }

        /// <summary>
        /// Rebuilds LegendItems. Data-point-based legends come from only one series: the first such
        /// series fills the empty list, and later ones find it non-empty. If the first series is an
        /// accumulation series, all other series kinds are skipped; if legend.Series is set, only
        /// that series counts. Trendline items are rebuilt at the end.
        /// </summary>
        internal void UpdateLegendItemsSource()
        {
            if (this.Series == null)
            {
                return;
            }

            this.LegendItems?.Clear();
            foreach (FTSeries series in this.Series)
            {
                if (series.VisibleOnLegend && legend.Visible)
                {
                    var accumulationSeries = series as FTAccumulationSeries;
                    if ((this.Series[0] is FTAccumulationSeries && accumulationSeries == null) || (this.legend.Series != null && this.legend.Series != series))
                    {
                        continue;
                    }

                    if (accumulationSeries != null || this.legend.HasDataPointBasedLegend(series))
                    {
                        if (this.LegendItems.Count == 0)
                        {
                            int count = 0;
                            FTCircularSeries circularSeries = accumulationSeries as FTCircularSeries;
                            double sum = double.NaN;
                            // Grouping applies only to circular series with a GroupTo value; the
                            // sum of all Y values is passed to GetGroupModeValue for each point.
                            if (circularSeries != null && !double.IsNaN(circularSeries.GroupTo))
                            {
                                sum = circularSeries.SumOfYValues();
                            }

                            for (int i = 0; i < series.DataCount; i++)
                            {
                                if (!double.IsNaN(sum))
                                {
                                    // Points whose group-mode value exceeds GroupTo get their own
                                    // item, and the rest are counted. If the values were 40, 30,
                                    // 5, 20 and 5 with GroupTo 10, indices 0, 1 and 3 get items
                                    // and the last point adds one combined item for the other two.
                                    if (circularSeries.GetGroupModeValue(circularSeries.YValues[i], sum) > circularSeries.GroupTo)
                                    {
                                        this.InsertLegendItemAt(i, series);
                                    }
                                    else
                                    {
                                        count++;
                                    }

                                    if (i == series.DataCount - 1)
                                    {
                                        if (count > 0)
                                        {
                                            // Index -1 asks InsertLegendItemAt for the single
                                            // combined entry at the end of the list.
                                            this.InsertLegendItemAt(-1, series);
                                        }
                                    }
                                }
                                else
                                {
                                    this.InsertLegendItemAt(i, series);
                                }
                            }
                        }
                    }
                    else
                    {
                        // A waterfall series gets one legend item per entry of its waterfall
                        // legend list.
                        var waterfallSeries = series as WaterfallSeries;
                        if (waterfallSeries != null)
                        {
                            waterfallSeries.CreateWaterfallSeriesLegend();
                            for (int i = 0; i < waterfallSeries.WaterfallLegends.Count; i++)
                            {
                                this.InsertLegendItemAt(i, series);
                            }
                        }
                        else
                        {
                            // Other series get one item placed at their index in Series.
                            this.InsertLegendItemAt(this.Series.IndexOf(series), series);
                        }
                    }
                }
            }

            this.RefreshTrendlineLegendItems();
        }

        /// <summary>
        /// Removing an item shifts those after it, so all remaining items are refreshed to pick up
        /// their new Index.
        /// </summary>
        internal void RemoveLegendItemAt(int index)
        {
            this.LegendItems.RemoveAt(index);
            foreach (ChartLegendItem item in this.LegendItems)
            {
                this.UpdateLegendItem(item);
            }
        }

        /// <summary>
        /// Builds one legend item per trendline, taking label, visibility and line color from the
        /// trendline, and links it back to the trendline.
        /// </summary>
        internal void AddTrendlineLegendItem(BriteZoTrendline trendline)
        {
            if (this.TrendlineLegendItems == null)
            {
                this.TrendlineLegendItems = new ObservableCollection<ChartLegendItem>();
            }

            ChartLegendItem legendItem = new ChartLegendItem();
            legendItem.Trendline = trendline;
            legendItem.Label = trendline.Label;
            legendItem.IsEnabled = trendline.Visible;
            legendItem.IconColor = trendline.LineColor;
            legendItem.ActualIconColor = trendline.LineColor;
            trendline.LegendItem = legendItem;
            this.TrendlineLegendItems.Add(legendItem);
        }

        /// <summary>
        /// Builds a legend item, places it in LegendItems, sets its colors, then re-indexes the
        /// items after it. In the data-point branch, index starts as a data index; in the else
        /// branch, as a series index or waterfall legend index.
        /// </summary>
        internal void InsertLegendItemAt(int index, FTSeries series)
        {
            ChartLegendItem item = new ChartLegendItem();
            FTAccumulationSeries accSeries = series as FTAccumulationSeries;
            FTCircularSeries circularSeries = series as FTCircularSeries;
            WaterfallSeries waterfallSeries = series as WaterfallSeries;
            bool isWaterfallLegend = circularSeries != null && !double.IsNaN(circularSeries.GroupTo);
            if (accSeries != null || this.legend.HasDataPointBasedLegend(series))
            {
                item.Series = series;
                // The combined group entry uses the grouping label only for grouped circular
                // series. Its position resolves to the end of the list: with three items, 3 + 1 =
                // 4 is clamped to 3 on the next step.
                if (index == -1)
                {
                    item.Label = isWaterfallLegend ? circularSeries.GroupingLabel : string.Empty;
                    index = this.LegendItems.Count == 0 ? 0 : this.LegendItems.Count + 1;
                }
                else
                {
                    item.Label = series.GetActualXValue(index)?.ToString() ?? string.Empty;
                }

                // Clamping keeps data-point items packed when grouped points were skipped: with
                // items at 0 and 1, data index 3 becomes position 2, and DataPoint is read from
                // GroupToDataPoints at that position.
                index = index > this.LegendItems.Count ? this.LegendItems.Count : index;
                item.DataPoint = isWaterfallLegend ? circularSeries.GroupToDataPoints[index] :
                        waterfallSeries != null ? null : series.ActualData[index];
            }
            else
            {
                item.Series = series;
                item.Label = waterfallSeries != null ? WaterfallSeries.GetLocalizedWaterfallLegendLabel(waterfallSeries.WaterfallLegends[index]) : series.Label;
            }

            item.Index = index;
            // Series items are appended when their series index is past the end: with one item
            // present, series index 2 appends.
            if (this.LegendItems.Count < index)
            {
                this.LegendItems.Add(item);
            }
            else
            {
                this.LegendItems.Insert(index, item);
            }

            item.IsEnabled = series.Visible;
            // Data-point legends take the series fill color for the item's position. Waterfall
            // items take a color that depends on the label, and other series take their legend
            // icon color.
            item.IconColor = accSeries != null || this.legend.HasDataPointBasedLegend(series) ? series.GetFillColor(index) :
                    waterfallSeries != null ? waterfallSeries.UpdateWaterfallSeriesLegendColor(index, item.Label) : series.ColorForLegendIcon(index);
            // The color is captured before the gradient and the LegendCreated event, so any change
            // they make can be detected afterwards.
            UIColor tempActualIconColor = item.IconColor;
            // A gradient is applied when the series has no own color, or the legend is per data
            // point, and a Custom palette on the series or the chart has gradient colors but no
            // solid custom colors.
            if ((item.Series.Color == null || accSeries != null || this.legend.HasDataPointBasedLegend(series)) && ((item.Series.ColorModel.Palette == BriteZoColorPalette.Custom && item.Series.ColorModel.CustomGradientColors != null && (item.Series.ColorModel.CustomColors == null || item.Series.ColorModel.CustomColors.Count == 0)) || (this.ColorModel.Palette == BriteZoColorPalette.Custom && this.ColorModel.CustomGradientColors != null && (this.ColorModel.CustomColors == null || this.ColorModel.CustomColors.Count == 0))))
            {
                this.legend.ApplyGradientColor(item, item.Index);
            }

            this.RaiseLegendCreated(item);
            // Only a changed color is stored as ActualIconColor; otherwise it is set to empty,
            // which makes UpdateLegendItem recompute the color from the series later.
            item.ActualIconColor = !ChartColor.IsEqual(tempActualIconColor, item.IconColor) ? item.IconColor : ChartColor.CreateEmtpy();
            // Inserting at the last position, or past it, moves no other item, so the re-indexing
            // loop is skipped.
            if (index >= this.LegendItems.Count - 1)
            {
                return;
            }

            for (int i = index; i < this.LegendItems.Count; i++)
            {
                this.UpdateLegendItem(this.LegendItems[i]);
            }
        }

        /// <summary>
        /// Data-point-based legends belong to a single series, so removing it clears every item;
        /// otherwise only the series' own item is removed and the rest re-indexed.
        /// </summary>
        internal void RemoveLegendItem(FTSeries series)
        {
            if (series is FTAccumulationSeries || this.legend.HasDataPointBasedLegend(series))
            {
                this.LegendItems.Clear();
                return;
            }

            if (this.LegendItems == null)
            {
                return;
            }

            var legendOfSeries = LegendItems.FirstOrDefault(item => item.Series.Equals(series));
            if (legendOfSeries == null)
            {
                return;
            }

            this.RemoveLegendItemAt(this.LegendItems.IndexOf(legendOfSeries));
        }

        /// <summary>
        /// Rebuilds trendline items from the visible Cartesian series, adding one for each
        /// trendline marked to show on the legend.
        /// </summary>
        internal void RefreshTrendlineLegendItems()
        {
            this.TrendlineLegendItems?.Clear();
            if (this.VisibleSeries == null)
            {
                return;
            }

            foreach (FTSeries series in this.VisibleSeries)
            {
                var XySeries = series as FTCartesianSeries;
                if (XySeries != null && XySeries.Trendlines != null)
                {
                    foreach (BriteZoTrendline trendline in XySeries.Trendlines)
                    {
                        if (trendline.VisibilityOnLegend)
                        {
                            this.AddTrendlineLegendItem(trendline);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes an item after its position may have changed. For data-point legends, the index
        /// is the item's position in LegendItems; the color is the selected color when that index
        /// is the selected data point, else the stored override, else the fill color; DataPoint is
        /// re-read. For series legends, the index is the series' position in the chart. Gradients
        /// are applied only when the item has no custom view.
        /// </summary>
        internal void UpdateLegendItem(ChartLegendItem legendItem)
        {
            FTSeries series = legendItem.Series;
            if ((series is FTAccumulationSeries || this.Legend.HasDataPointBasedLegend(series)) && this.LegendItems.Count > 0)
            {
                legendItem.Index = this.LegendItems.IndexOf(legendItem);
                legendItem.IconColor = (legendItem.Index == series.ActualSelectedDataPointIndex) ? series.SelectedDataPointColor : ChartColor.IsEmpty(legendItem.ActualIconColor) ? series.GetFillColor(legendItem.Index) : legendItem.ActualIconColor;
                FTCircularSeries circularSeries = series as FTCircularSeries;
                legendItem.DataPoint = circularSeries == null || double.IsNaN(circularSeries.GroupTo) ? series.ActualData[legendItem.Index] : circularSeries.GroupToDataPoints[legendItem.Index];
            }
            else
            {
                legendItem.Index = series.Chart.Series.IndexOf(series);
                legendItem.IconColor = ChartColor.IsEmpty(legendItem.ActualIconColor) ? series.ColorForLegendIcon(legendItem.Index) : legendItem.ActualIconColor;
            }

            if (legendItem.View != null)
            {
                return;
            }

            legend.ApplyGradientColor(legendItem, legendItem.Index);
        }

        /// <summary>
        /// Removes the space of an outside, visible legend from ChartClipRect. With clip (10, 50,
        /// 280, 390) and a legend 30 high, Top gives (10, 80, 280, 360) and Bottom (10, 50, 280,
        /// 360); Left and Right subtract the legend width instead, Left also moving x.
        /// </summary>
        private void MeasureLegend()
        {
            if (!this.Legend.Visible || this.Legend.Placement != LegendPosition.Outside)
            {
                return;
            }

            var size = this.LegendView.Measure(this.ChartClipRect);
            var clipRect = this.ChartClipRect;
            nfloat x = clipRect.X;
            clipRect = this.ChartClipRect;
            nfloat y = clipRect.Y;
            nfloat height = this.ChartClipRect.Height;
            nfloat width = this.ChartClipRect.Width;
            if (this.Legend.DockPosition == BriteZoLegendPosition.Top)
            {
                y += size.Height;
                height -= size.Height;
            }
            else if (this.Legend.DockPosition == BriteZoLegendPosition.Bottom)
            {
                height -= size.Height;
            }
            else if (this.Legend.DockPosition == BriteZoLegendPosition.Left)
            {
                x += size.Width;
                width -= size.Width;
            }
            else if (this.Legend.DockPosition == BriteZoLegendPosition.Right)
            {
                width -= size.Width;
            }

            this.ChartClipRect = new CGRect(x, y, width, height);
            // The legend view is asked to lay out only once per refresh request; the flag is then
            // cleared.
            if (!this.RequiredLegendRefresh)
            {
                return;
            }

            this.LegendView.SetNeedsLayout();
            this.RequiredLegendRefresh = false;
        }

        /// <summary>
        /// Returns a rect spanning the full width of rect, with the height the title needs, capped
        /// at rect's height. Returns empty when the title has no text, empty text or no font.
        /// </summary>
        private CGRect MeasureChartTitle(CGRect rect)
        {
            CGRect titleRect = CGRect.Empty;
            if (this.Title != null && this.Title.Text != null && this.Title.Text.Length > 0 && this.Title.Font != null)
            {
                CGSize actualSize = UIStringDrawing.StringSize(this.Title.Text, this.Title.Font);
                // With any break mode other than Clip, the text is measured against the available
                // width, so it may wrap to several lines and grow taller.
                if (this.Title.LineBreakMode != UILineBreakMode.Clip)
                {
                    NSString titleText = new NSString(this.Title.Text);
                    var attribs = new UIStringAttributes { Font = this.Title.Font };
                    attribs.ParagraphStyle = new NSMutableParagraphStyle { LineBreakMode = this.Title.LineBreakMode };
                    var rectsize = new CGSize(rect.Width, double.MaxValue);
                    var attribute = attribs;
                    var bounds = NSExtendedStringDrawing.GetBoundingRect(titleText, rectsize, NSStringDrawingOptions.UsesLineFragmentOrigin, attribute, null);
                    actualSize.Width = bounds.Width;
                    actualSize.Height = bounds.Height;
                }

                // Helvetica Neue text gets 15 percent more height. A 20 point text height becomes
                // 23; adding top and bottom insets of 5 and a border of 1 on each side gives a
                // title 35 high.
                var actualFontHeight = (this.Title.Font != null && this.Title.Font.FamilyName.Equals("Helvetica Neue")) ? actualSize.Height * 1.15 : actualSize.Height;
                actualSize.Height = (nfloat)(actualFontHeight + this.Title.EdgeInsets.Bottom + this.Title.EdgeInsets.Top + (this.Title.BorderWidth * 2));
                actualSize.Width = actualSize.Width + this.Title.EdgeInsets.Right + this.Title.EdgeInsets.Left;
                var titleSize = (nfloat)Math.Min(actualSize.Height, rect.Height);
                titleRect.X = rect.X;
                titleRect.Y = rect.Y;
                titleRect.Width = rect.Width;
                titleRect.Height = titleSize;
            }

            return titleRect;
        }

        /// <summary>
        /// Maps a data point to screen coordinates on a polar chart. The radius comes from the
        /// secondary axis: ValueToPoint of yValue, measured against the centre, less half the chart
        /// height after removing twice the axis rendered height, plus twice the plot offset. The
        /// angle is the primary axis' polar coefficient of xValue times 360, shifted by its start angle.
        /// </summary>
        internal CGPoint PolarPoint(double xValue, double yValue)
        {
            CGPoint center = this.PolarSeriesCenter;
            FTAxis primaryAxis = this.PrimaryAxis;
            FTAxis secondaryAxis = this.SecondaryAxis;
            var chartHeight = this.ChartClipRect.Size.Height;
            SizeF renderedRectSize = secondaryAxis.RenderedRect.Size;
            nfloat offset = (nfloat)(2 * renderedRectSize.Height);
            nfloat renderedHeight = chartHeight - offset;
            var rangeOffset = secondaryAxis.ValueToPoint(yValue);
            var radiusvalue = (float)(center.Y - (nfloat)rangeOffset - (renderedHeight / 2) + (2 * secondaryAxis.ActualPlotOffset));
            var angleCoefficient = primaryAxis.ValueToPolarCoefficient(xValue) * 360;
            return primaryAxis.PointForRadius(radiusvalue, FTAxis.AngleToRadians(angleCoefficient + primaryAxis.PolarStartAngle));
        }

        /// <summary>
        /// Indexes are converted to int and passed to the series at seriesIndex, which removes its
        /// own data point.
        /// </summary>
        public void RemoveDataPointAtIndex(nint index, nint seriesIndex)
        {
            this.Series[(int)seriesIndex]?.RemoveDataPointAtIndex(index);
        }

        /// <summary>
        /// Removes the data point straight from the indicator's ItemsSource, treated as an IList.
        /// </summary>
        public void RemoveDataPointInIndicatorAtIndex(nint index, nint indicatorIndex)
        {
            var genericIndicator = this.TechnicalIndicators[(int)indicatorIndex];

            if (genericIndicator == null)
            {
                return;
            }
            (genericIndicator.ItemsSource as System.Collections.IList).RemoveAt((int)index);
        }

        public void InsertDataPointAtIndex(nint index, nint seriesIndex)
        {
            this.Series[(int)seriesIndex]?.InsertDataPointAtIndex(index);
        }

        public void InsertDataPointInIndicatorAtIndex(nint index, nint indicatorIndex)
        {
            this.TechnicalIndicators[(int)indicatorIndex]?.InsertDataPointAtIndex(index);
        }

        public void RemoveIndicatorAtIndex(nint indicatorIndex)
        {
            this.TechnicalIndicators.RemoveAt((int)indicatorIndex);
        }

        /// <summary>
        /// Each indicator's renderer layer is removed from its superlayer and released before the
        /// collection is cleared.
        /// </summary>
        public void ClearAllIndicators()
        {
            foreach (var indicator in TechnicalIndicators)
            {
                if (indicator.SeriesRenderer != null)
                {
                    indicator.SeriesRenderer.RemoveFromSuperLayer();
                    indicator.SeriesRenderer = null;
                }
            }

            TechnicalIndicators.Clear();
        }

        public nint IndexOfSeries(FTSeries series)
        {
            return this.Series.IndexOf(series);
        }

        public nint IndexOfIndicator(FTTechnicalIndicator indicator)
        {
            return TechnicalIndicators.IndexOf(indicator);
        }

        /// <summary>
        /// Returns null only for an empty collection; any other index is used as given.
        /// </summary>
        public FTSeries SeriesAtIndex(nint index)
        {
            if (this.Series == null || this.Series.Count <= 0)
            {
                return null;
            }

            return this.Series[(int)index];
        }

        public FTTechnicalIndicator IndicatorAtIndex(nint index)
        {
            if (this.TechnicalIndicators == null || this.TechnicalIndicators.Count <= 0)
            {
                return null;
            }

            return this.TechnicalIndicators[(int)index];
        }

        /// <summary>
        /// The coefficient conversions go straight to the axis, while the point conversions below
        /// go through the chart's ValueToPoint and PointToValue.
        /// </summary>
        public double CoefficientForValue(double value, FTAxis axis)
        {
            return axis.ValueToCoefficient(value);
        }

        public double ValueForCoefficient(double value, FTAxis axis)
        {
            return axis.CoefficientToValue(value);
        }

        public double PointForValue(double value, FTAxis axis)
        {
            return this.ValueToPoint(axis, value);
        }

        public double ValueForPoint(CGPoint point, FTAxis axis)
        {
            return this.PointToValue(axis, ChartUtils.ConvertPointF(point));
        }

        /// <summary>
        /// Forces a legend rebuild on the next layout, refreshes the legend items now, and tells
        /// every behavior about the change.
        /// </summary>
        private void DidOrientationChanged()
        {
            this.RequiredLegendRefresh = true;
            this.Legend.RefreshLegendItems();
            foreach (BriteZoBehavior behavior in this.Behaviors)
            {
                behavior.OrientationChanged();
            }
        }

        #endregion

        /// <summary>
        /// Draws the title background and border, then the plot-area background and border, then
        /// the gridlines. The border rect is inset by half the border width so the stroke stays
        /// inside the title rect: border 2 on (10, 10, 280, 40) strokes (11, 11, 278, 38).
        /// </summary>
        public override void Draw(CGRect rect)
        {
            base.Draw(rect);
            DrawingContext context = new DrawingContext();
            if (!this.titleBackgroundRect.IsEmpty)
            {
                context.DrawRectangle(this.titleBackgroundRect, this.Title.BackgroundColor == null ? UIColor.Clear : this.Title.BackgroundColor, UIColor.Clear, 0, null);
                var borderRect = new CGRect(titleBackgroundRect.X + (this.Title.BorderWidth / 2), titleBackgroundRect.Y + (this.Title.BorderWidth / 2), titleBackgroundRect.Width - this.Title.BorderWidth, titleBackgroundRect.Height - this.Title.BorderWidth);
                context.DrawRectangle(borderRect, UIColor.Clear, this.Title.BorderColor == null ? UIColor.Clear : this.Title.BorderColor, this.Title.BorderWidth, null);
            }

            if (this.AreaBackgroundColor != null || this.AreaBorderColor != null)
            {
                context.DrawRectangle((CGRect)this.ActualSeriesClipRect, this.AreaBackgroundColor != null ? this.AreaBackgroundColor : UIColor.Clear, this.AreaBorderColor != null ? this.AreaBorderColor : UIColor.Clear, (nfloat)this.AreaBorderWidth);
            }

            var drawContext = context.Context;
            drawContext.SaveState();
            // Gridlines are drawn with the context translated to ChartClipRect's origin, so axes
            // draw in clip-relative coordinates; the two saved states are both restored
            // afterwards.
            drawContext.ConcatCTM(CGAffineTransform.MakeTranslation(this.ChartClipRect.X, this.ChartClipRect.Y));
            drawContext.SaveState();
            if (this.AreaType != ChartAreaType.None)
            {
                foreach (var axis in this.Axes)
                {
                    axis.DrawGridLinesInContext(drawContext);
                }
            }

            drawContext.RestoreState();
            drawContext.RestoreState();
        }

        /// <summary>
        /// Each strip line of each axis recomputes itself after the plot area is known.
        /// </summary>
        private void UpdateStripLines()
        {
            foreach (FTAxis axis in this.Axes)
            {
                foreach (BriteZoStripLine stripline in axis.ChartStripLines)
                {
                    stripline.UpdateStripLine();
                }
            }
        }

        /// <summary>
        /// Charts without axes or with polar layout do not redraw the Cartesian axis renderer.
        /// </summary>
        internal void NeedsLayoutAndDisplay()
        {
            this.SetNeedsLayout();
            this.SetNeedsDisplay();
            if (this.AreaType == ChartAreaType.None || this.AreaType == ChartAreaType.Polar)
            {
                return;
            }

            this.AxisRenderer.SetNeedsDisplay();
        }

        /// <summary>
        /// Each touch override calls the UIView base first, then passes the first touch point to
        /// the matching chart handler.
        /// </summary>
        public override void TouchesBegan(NSSet touches, UIEvent evt)
        {
            base.TouchesBegan(touches, evt);
            this.TapRaise(ChartUtils.GetTouchPoint(touches), touches, evt);
        }

        public override void TouchesEnded(NSSet touches, UIEvent evt)
        {
            base.TouchesEnded(touches, evt);
            this.TapEnd(ChartUtils.GetTouchPoint(touches), touches, evt);
        }

        public override void TouchesCancelled(NSSet touches, UIEvent evt)
        {
            base.TouchesCancelled(touches, evt);
            this.TapCanceled(ChartUtils.GetTouchPoint(touches), touches, evt);
        }

        public override void TouchesMoved(NSSet touches, UIEvent evt)
        {
            base.TouchesMoved(touches, evt);
            this.TouchMove(ChartUtils.GetTouchPoint(touches), touches, evt);
        }

        /// <summary>
        /// Annotations are tried from the end of the collection; the first one that reports a touch
        /// down after TouchDown gets TouchBegan, and the search stops there. Every behavior then
        /// gets the touch, whether or not an annotation took it.
        /// </summary>
        internal void TapRaise(CGPoint point, NSSet touches, UIEvent evt)
        {
            if (this.Annotations != null)
            {
                foreach (ChartAnnotation annotation in this.Annotations.Reverse())
                {
                    annotation.TouchDown((float)point.X, (float)point.Y);
                    if (annotation.IsTouchDown)
                    {
                        annotation.TouchBegan(touches, evt);
                        break;
                    }
                }
            }

            if (this.Behaviors == null)
            {
                return;
            }

            foreach (BriteZoBehavior behavior in this.Behaviors)
            {
                behavior.TouchesBegan(touches, evt);
            }
        }

        /// <summary>
        /// IsTouchDown is read before TouchUp, so the check reflects whether the annotation was
        /// touched at the start; only that first touched annotation gets TouchEnded.
        /// </summary>
        internal void TapEnd(CGPoint point, NSSet touches, UIEvent evt)
        {
            if (this.Annotations != null)
            {
                foreach (ChartAnnotation annotation in this.Annotations.Reverse())
                {
                    bool isTouchDown = annotation.IsTouchDown;
                    annotation.TouchUp((float)point.X, (float)point.Y);
                    if (isTouchDown)
                    {
                        annotation.TouchEnded(touches, evt);
                        break;
                    }
                }
            }

            if (this.Behaviors != null && this.Behaviors != null)
            {
                foreach (BriteZoBehavior behavior in this.Behaviors)
                {
                    behavior.TouchesEnded(touches, evt);
                }
            }
        }

        /// <summary>
        /// Moves go only to the first annotation, from the end of the collection, that is currently
        /// touched, then to every behavior.
        /// </summary>
        internal void TouchMove(CGPoint point, NSSet touches, UIEvent evt)
        {
            if (this.Annotations != null)
            {
                foreach (ChartAnnotation annotation in this.Annotations.Reverse())
                {
                    if (annotation.IsTouchDown)
                    {
                        annotation.TouchMove(touches, evt);
                        break;
                    }
                }
            }

            if (this.Behaviors == null)
            {
                return;
            }

            foreach (BriteZoBehavior behavior in this.Behaviors)
            {
                behavior.TouchesMoved(touches, evt);
            }
        }

        /// <summary>
        /// Mirrors TapEnd but gives the touched annotation TouchCancelled.
        /// </summary>
        internal void TapCanceled(CGPoint point, NSSet touches, UIEvent evt)
        {
            if (this.Annotations != null)
            {
                foreach (ChartAnnotation annotation in this.Annotations.Reverse())
                {
                    bool isTouchDown = annotation.IsTouchDown;
                    annotation.TouchUp((float)point.X, (float)point.Y);
                    if (isTouchDown)
                    {
                        annotation.TouchCancelled(touches, evt);
                        break;
                    }
                }
            }

            if (this.Behaviors == null)
            {
                return;
            }

            foreach (BriteZoBehavior behavior in this.Behaviors)
            {
                behavior.TouchesCancelled(touches, evt);
            }
        }

        /// <summary>
        /// Keeps at most one selection behavior and one tooltip behavior. Adding a second selection
        /// behavior detaches and removes the first; adding the same instance again keeps it. Other
        /// behavior types may be added several times and are only deduplicated by instance. A null
        /// behavior is ignored.
        /// </summary>
        public void AddChartBehavior(BriteZoBehavior behavior)
        {
            if (behavior == null)
            {
                return;
            }

            if (behavior is BriteZoSelectionBehavior)
            {
                this.RemoveExistingSelectionBehavior(behavior as BriteZoSelectionBehavior);
                this.AddSelectionBehavior(behavior as BriteZoSelectionBehavior);
            }
            else if (behavior is BriteZoTooltipBehavior)
            {
                this.RemoveExistingTooltipBehavior(behavior as BriteZoTooltipBehavior);
                this.AddTooltipBehavior(behavior as BriteZoTooltipBehavior);
            }
            else
            {
                behavior.Chart = this;
                if (!Behaviors.Contains(behavior))
                {
                    Behaviors.Add(behavior);
                }
            }

            if (this.AdornmentsLayer == null)
            {
                return;
            }

            this.AdornmentsLayer.SetNeedsDisplay();
        }

        /// <summary>
        /// The behavior is detached from the chart even when it is not in the list.
        /// </summary>
        public void RemoveChartBehavior(BriteZoBehavior behavior)
        {
            if (this.AdornmentsLayer != null)
            {
                this.AdornmentsLayer.SetNeedsDisplay();
            }

            behavior.Chart = null;
            if (this.Behaviors.Contains(behavior))
            {
                this.Behaviors.Remove(behavior);
            }
        }

        /// <summary>
        /// Every behavior is detached before the list is cleared.
        /// </summary>
        public void ClearChartBehaviors()
        {
            foreach (BriteZoBehavior behavior in this.Behaviors)
            {
                behavior.Chart = null;
            }

            if (this.Behaviors.Count > 0)
            {
                this.Behaviors.Clear();
            }

            if (this.AdornmentsLayer == null)
            {
                return;
            }

            this.AdornmentsLayer.SetNeedsDisplay();
        }

        #region BriteZoBehavior

        /// <summary>
        /// Attaches the behavior even when it is already in the list, which re-links an instance
        /// that RemoveExistingSelectionBehavior just detached.
        /// </summary>
        internal void AddSelectionBehavior(BriteZoSelectionBehavior behavior)
        {
            if (behavior == null)
            {
                return;
            }

            behavior.Chart = this;
            if (this.Behaviors.Contains(behavior))
            {
                return;
            }

            this.Behaviors.Add(behavior);
        }

        /// <summary>
        /// Returns the first selection behavior in the list, or null.
        /// </summary>
        internal BriteZoSelectionBehavior SelectionBehavior()
        {
            foreach (BriteZoBehavior behavior in this.Behaviors)
            {
                var selectionBehavior = behavior as BriteZoSelectionBehavior;
                if (selectionBehavior != null)
                {
                    return selectionBehavior;
                }
            }

            return null;
        }

        /// <summary>
        /// The existing selection behavior is always detached, but it is removed from the list only
        /// when it is a different instance from the one being added.
        /// </summary>
        internal void RemoveExistingSelectionBehavior(BriteZoSelectionBehavior behavior)
        {
            BriteZoSelectionBehavior selectionBehavior = this.SelectionBehavior();
            if (selectionBehavior == null)
            {
                return;
            }

            selectionBehavior.Chart = null;
            if (behavior == selectionBehavior || !this.Behaviors.Contains(selectionBehavior))
            {
                return;
            }

            this.Behaviors.Remove(selectionBehavior);
        }

        /// <summary>
        /// Same rule as AddSelectionBehavior, for tooltip behaviors.
        /// </summary>
        internal void AddTooltipBehavior(BriteZoTooltipBehavior behavior)
        {
            if (behavior == null)
            {
                return;
            }

            behavior.Chart = this;
            if (this.Behaviors.Contains(behavior))
            {
                return;
            }

            this.Behaviors.Add(behavior);
        }

        /// <summary>
        /// Returns the first tooltip behavior in the list, or null.
        /// </summary>
        internal BriteZoTooltipBehavior TooltipBehavior()
        {
            foreach (BriteZoBehavior behavior in this.Behaviors)
            {
                var trackBallBehavior = behavior as BriteZoTooltipBehavior;
                if (trackBallBehavior != null)
                {
                    return trackBallBehavior;
                }
            }

            return null;
        }

        /// <summary>
        /// Same rule as RemoveExistingSelectionBehavior, for tooltip behaviors.
        /// </summary>
        internal void RemoveExistingTooltipBehavior(BriteZoTooltipBehavior behavior)
        {
            BriteZoTooltipBehavior trackBallBehavior = this.TooltipBehavior();
            if (trackBallBehavior == null)
            {
                return;
            }

            trackBallBehavior.Chart = null;
            if (behavior == trackBallBehavior || !this.Behaviors.Contains(trackBallBehavior))
            {
                return;
            }

            this.Behaviors.Remove(trackBallBehavior);
        }

        #endregion

        #region Support_Methods

        /// <summary>
        /// For charts with axes, the tap is converted to ChartClipRect coordinates and offered to
        /// axes with label-click handlers; the first one that contains the point and handles it
        /// ends the search. Otherwise the tap is hit-tested against visible series from the end of
        /// the collection.
        /// </summary>
        private void TapAxisAndPieSegment(CGPoint location)
        {
            if (this.AreaType != ChartAreaType.None)
            {
                foreach (var axis in this.Axes)
                {
                    if (axis.IsLabelClickedEventHooked())
                    {
                        float x = (float)(location.X - ChartClipRect.Left);
                        float y = (float)(location.Y - ChartClipRect.Top);
                        if (axis.RenderRectContains(x, y) && axis.OnTouchUp(x, y))
                        {
                            break;
                        }
                    }
                }
            }
            else
            {
                foreach (FTAccumulationSeries series in this.VisibleSeries.Reverse())
                {
                    if (series != null)
                    {
                        var index = series.DataPointIndexAtPoint(location);
                        // A returned index below DataCount means a segment was hit. Tapping an
                        // exploded segment again sets ExplodeIndex to -1, and clearing
                        // SegmentsCreated makes the next layout rebuild the segments.
                        if (index < series.DataCount)
                        {
                            if (series.ExplodeOnTouch)
                            {
                                series.ExplodeIndex = index == series.ExplodeIndex ? -1 : index;
                                series.SegmentsCreated = false;
                            }

                            series.StopAnimation();
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the shared tap recognizer once; an already attached recognizer is not added again.
        /// </summary>
        internal void AddTapGesture()
        {
            if (this.GestureRecognizers == null)
            {
                this.AddGestureRecognizer(this.TapGestureRecognizer);
                return;
            }

            if (this.GestureRecognizers.Contains(this.TapGestureRecognizer))
            {
                return;
            }

            this.AddGestureRecognizer(this.TapGestureRecognizer);
        }

        /// <summary>
        /// The recognizer stays attached while anything still needs taps: a label-click handler on
        /// an axis, an explode-on-touch series, or an annotation click handler.
        /// </summary>
        internal void RemoveTapGesture()
        {
            if (!this.GestureRecognizers.Contains(this.TapGestureRecognizer))
            {
                return;
            }

            if (this.AreaType != ChartAreaType.None)
            {
                if (this.Axes.Any(axis => axis.IsLabelClickedEventHooked()))
                {
                    return;
                }
            }
            else
            {
                foreach (FTAccumulationSeries series in this.VisibleSeries)
                {
                    if (series != null && series.ExplodeOnTouch)
                    {
                        return;
                    }
                }
            }

            if (this.IsAnnotationClickedEventHooked())
            {
                return;
            }

            this.RemoveGestureRecognizer(this.TapGestureRecognizer);
        }

        /// <summary>
        /// Handles a single tap in this order: axis labels or pie explode, then the annotation
        /// under the point, from the end of the collection, then selection and tooltip. The
        /// selection and tooltip behaviors get the tap only when their own gesture needs the same
        /// number of taps and touches as the chart's recognizer.
        /// </summary>
        internal void InternalTapWithGestureRecognizer(UITapGestureRecognizer tapGestureRecognizer)
        {
            CGPoint location = tapGestureRecognizer.LocationInView(this);
            this.TapAxisAndPieSegment(location);
            if (this.Annotations != null && this.IsAnnotationClickedEventHooked())
            {
                float x = (float)location.X;
                float y = (float)location.Y;
                foreach (ChartAnnotation annotation in this.Annotations.Reverse())
                {
                    if (annotation.IsRectContains(x, y))
                    {
                        annotation.RaiseAnnotationClickedEvent(x, y);
                        break;
                    }
                }
            }

            BriteZoSelectionBehavior selectionBehavior = this.SelectionBehavior();
            if (selectionBehavior != null && selectionBehavior.TapGesture.NumberOfTapsRequired == this.TapGestureRecognizer.NumberOfTapsRequired && selectionBehavior.TapGesture.NumberOfTouchesRequired == this.TapGestureRecognizer.NumberOfTouchesRequired)
            {
                selectionBehavior.TapWithGestureRecognizer(tapGestureRecognizer);
            }

            BriteZoTooltipBehavior trackBallBehavior = this.TooltipBehavior();
            if (trackBallBehavior == null || trackBallBehavior.TapGesture.NumberOfTapsRequired != this.TapGestureRecognizer.NumberOfTapsRequired || trackBallBehavior.TapGesture.NumberOfTouchesRequired != this.TapGestureRecognizer.NumberOfTouchesRequired)
            {
                return;
            }

            trackBallBehavior.TapWithGestureRecognizer(tapGestureRecognizer);
        }

        /// <summary>
        /// Detaches the tooltip view and drops the reference; does nothing when none is shown.
        /// </summary>
        internal void RemoveTooltipView()
        {
            if (this.TooltipView == null)
            {
                return;
            }

            this.TooltipView.RemoveFromSuperview();
            this.TooltipView = null;
        }

        #endregion

        #region Dispose

        /// <summary>
        /// The base dispose runs first, then DisposeChart, whatever the disposing argument.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            this.DisposeChart();
        }

        /// <summary>
        /// Releases everything the chart owns, including the data source it was given. Each
        /// renderer is detached from its superview or superlayer, disposed and set to null, so a
        /// second call skips those blocks.
        /// </summary>
        internal void DisposeChart()
        {
            this.DataSource?.Dispose();
            if (this.TechnicalIndicators != null)
            {
                foreach (var item in this.TechnicalIndicators)
                {
                    item?.DisposeSeries();
                }

                this.TechnicalIndicators.Clear();
            }

            if (this.Behaviors != null)
            {
                foreach (var behavior in this.Behaviors)
                {
                    behavior?.Dispose();
                }

                this.Behaviors.Clear();
            }

            if (this.Series != null)
            {
                foreach (FTSeries series in this.Series)
                {
                    series.DisposeSeries();
                }

                this.Series.Clear();
            }

            if (this.Annotations != null)
            {
                foreach (var annotation in this.Annotations)
                {
                    annotation.Dispose();
                }

                this.Annotations.Clear();
            }

            if (this.AnnotationRenderer != null)
            {
                this.AnnotationRenderer.RemoveFromSuperview();
                this.AnnotationRenderer.Dispose();
                this.AnnotationRenderer = null;
            }

            if (this.DataMarkerRenderer != null)
            {
                this.DataMarkerRenderer.RemoveFromSuperview();
                this.DataMarkerRenderer.Dispose();
                this.DataMarkerRenderer = null;
            }

            if (this.StripLinesLayer != null)
            {
                this.StripLinesLayer.RemoveFromSuperLayer();
                this.StripLinesLayer.Dispose();
                this.StripLinesLayer = null;
            }

            if (this.PolarAxisLayout != null)
            {
                this.PolarAxisLayout.RemoveFromSuperLayer();
                this.PolarAxisLayout.Dispose();
                this.PolarAxisLayout = null;
            }

            if (this.AxisRenderer != null)
            {
                this.AxisRenderer.RemoveFromSuperLayer();
                this.AxisRenderer.Dispose();
                this.AxisRenderer = null;
            }

            if (this.GridLinesRenderer != null)
            {
                this.GridLinesRenderer.RemoveFromSuperview();
                this.GridLinesRenderer.Dispose();
                this.GridLinesRenderer = null;
            }

            if (this.AdornmentsLayer != null)
            {
                this.AdornmentsLayer.RemoveFromSuperLayer();
                this.AdornmentsLayer.Dispose();
                this.AdornmentsLayer = null;
            }

            if (this.LegendView != null)
            {
                this.LegendView.RemoveFromSuperview();
                this.LegendView.Dispose();
                this.LegendView = null;
            }

            if (this.TooltipView != null)
            {
                var view = this.TooltipView as BriteZoTooltip;
                // Handle checks keep the code from using a tooltip or custom view whose native
                // object is already released; series and behavior links are cut before the custom
                // view is disposed.
                if (view != null && view.Handle != IntPtr.Zero && view.CustomView != null && view.CustomView.Handle != IntPtr.Zero)
                {
                    view.Series.Chart = null;
                    view.Series = null;
                    view.Behavior.Chart = null;
                    view.Behavior = null;
                    view.CustomView.RemoveFromSuperview();
                    view.CustomView.Dispose();
                    view.CustomView = null;
                }

                if (this.TooltipView.Handle != IntPtr.Zero)
                {
                    this.TooltipView.RemoveFromSuperview();
                    this.TooltipView.Dispose();
                    this.TooltipView = null;
                }
            }

            if (this.Superview != null)
            {
                this.RemoveFromSuperview();
            }

            if (this.Axes == null)
            {
                return;
            }

            // The collection-changed handler is removed before the axes are removed, so removing
            // them does not call back into this chart.
            this.Axes.CollectionChanged -= this.Axes_CollectionChanged;
            this.Axes.RemoveItems();
        }

        #endregion
    }
}
