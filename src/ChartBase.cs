/*
 * Base UIKit view for a chart that owns the series, axes, technical indicator, behavior and
 * annotation collections and keeps them wired to one another. Each collection setter unsubscribes
 * from the old collection and subscribes to the new one. The CollectionChanged handlers then
 * attach or detach items, register series with their axes, add or drop axes and layers, and finish
 * with ScheduleUpdateArea, which asks UIKit for one layout and redraw. InvalidateVisibleSeries
 * chooses which series are drawn and sets the area type from the first series. InvalidateMinWidth,
 * CalculateSbsPosition and UpdateSBS together compute the x-range each side-by-side series takes
 * within one category.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Several handlers cast this instance to BriteZo and call into it without a null check, so
    /// the runtime instance is expected to be a BriteZo.
    /// </summary>
    public class ChartBase : UIView
    {
        #region Fields

        #region Internal Fields

        /// <summary>
        /// Set by ScheduleUpdateArea to merge repeated requests. This class only ever sets it to
        /// true, so while it stays true every later ScheduleUpdateArea call returns without doing
        /// anything.
        /// </summary>
        internal bool IsScheduled { get; set; }

        #endregion

        #region Private Fields
        //EdgeDependent axes which are depend on primary and secondary axes edge values
        List<FTAxis> dependentSeriesAxes;

        /// <summary>
        /// Set to false at initialization and to true whenever the visible series list is rebuilt
        /// or reset. This class only writes the flag and never reads it.
        /// </summary>
        internal bool NeedToUpdateTrackball { get; set; }

        /// <summary>
        /// Set by UpdateMinWidth when any x-value list it sees has exactly one value.
        /// InvalidateMinWidth then runs a second pass that compares neighbouring series, and clears
        /// the flag afterwards.
        /// </summary>
        private bool isSbsWithOneData;

        #endregion
        #endregion

        #region Properties
        #region Public Properties

        public ChartAxisCollection Axes { get; internal set; }

        private UIColor areaBackgroundColor;
        /// <summary>
        /// The plot-area appearance properties request a redraw only when the value really changes,
        /// through OnPlotAreaChanged. They call SetNeedsDisplay only and schedule no layout pass.
        /// </summary>
        public UIColor AreaBackgroundColor
        {
            get => areaBackgroundColor;
            set
            {
                if (value == areaBackgroundColor)
                    return;
                areaBackgroundColor = value;
                OnPlotAreaChanged();
            }
        }

        private UIColor areaBorderColor;
        public UIColor AreaBorderColor
        {
            get => areaBorderColor;
            set
            {
                if (value == areaBorderColor)
                    return;
                areaBorderColor = value;
                OnPlotAreaChanged();
            }
        }

        private float areaBorderWidth;
        public float AreaBorderWidth
        {
            get => areaBorderWidth;
            set
            {
                if (value == areaBorderWidth)
                    return;
                areaBorderWidth = value;
                OnPlotAreaChanged();
            }
        }

        private BriteZoTitle title;
        public BriteZoTitle Title
        {
            get => title;
            internal set => title = value;
        }

        private BriteZoColorModel colorModel;

        /// <summary>
        /// Assigning a model points its Chart back at this view and recolors every visible series.
        /// VisibleSeries must therefore exist before the first assignment, which is why
        /// BaseInitialize creates it earlier.
        /// </summary>
        public BriteZoColorModel ColorModel
        {
            get => colorModel;
            set
            {
                if (colorModel == value)
                    return;
                colorModel = value;
                ColorModel.Chart = this;
                OnColorModelChanged();
            }
        }

        private bool sideBySideSeriesPlacement = true;
        /// <summary>
        /// Defaults to true. Changing it clears the segments of every visible series and schedules
        /// an update, so all series are laid out again.
        /// </summary>
        public bool SideBySideSeriesPlacement
        {
            get => sideBySideSeriesPlacement;
            set
            {
                if (value == sideBySideSeriesPlacement)
                {
                    return;
                }
                sideBySideSeriesPlacement = value;
                // A null position map is the signal for CalculateSbsPosition to rebuild it,
                // because that method returns early while a map exists.
                SideBySideSeriesPosition = null;
                OnSideBySideSeriesPlacement();
            }
        }

        private RectangleF seriesBounds;
        /// <summary>
        /// Also written whenever ActualSeriesClipRect is set, so both properties hold the same
        /// rectangle after any clip-rect update.
        /// </summary>
        public RectangleF SeriesBounds
        {
            get { return seriesBounds; }
            internal set
            {
                seriesBounds = value;
            }
        }

        private ChartSeriesCollection series;
        public ChartSeriesCollection Series
        {
            get => series;
            // OnSeriesPropertyChanged runs before the field is stored, so while it runs the series
            // field still refers to the old collection, and it can detach and clear it.
            set
            {
                if (Equals(value, series))
                {
                    return;
                }
                OnSeriesPropertyChanged(value);
                series = value;
            }
        }

        private bool enableSeriesSelection;

        /// <summary>
        /// Turning this on adds a selection behavior unless the chart already has one, and does not
        /// select any series by itself. Turning it off marks each series unselected and recolors
        /// it.
        /// </summary>
        public bool EnableSeriesSelection
        {
            get { return enableSeriesSelection; }
            set
            {
                if (value == enableSeriesSelection)
                    return;
                enableSeriesSelection = value;
                if (enableSeriesSelection)
                    SeriesSelection();
                else
                {
                    if (Series == null)
                        return;
                    foreach (var item in Series)
                    {
                        item.IsSelected = false;
                        item.UpdateColor();
                    }
                }
            }
        }

        private bool isLoading = true;
        /// <summary>
        /// Starts as true. SeriesRendered is raised only when the value goes from true to false.
        /// AddSeries sets it back to true, so each added series arms the event again.
        /// </summary>
        internal bool IsLoading
        {
            get { return isLoading; }
            set
            {
                if (isLoading == value)
                {
                    return;
                }
                isLoading = value;
                if (isLoading)
                {
                    return;
                }
                SeriesRendered?.Invoke(this, new EventArgs());
            }
        }

        private UIColor seriesSelectionColor = ChartColor.CreateColor(81, 63, 63, 255);
        public UIColor SeriesSelectionColor
        {
            get => seriesSelectionColor;
            // When selection is disabled or Series is null, the color is only stored. Otherwise
            // only the first selected series found is recolored, because the loop stops after it.
            set
            {
                if (value == seriesSelectionColor)
                    return;
                seriesSelectionColor = value;
                if (!EnableSeriesSelection || Series == null)
                    return;
                foreach (var series in Series)
                {
                    if (!series.IsSelected)
                        continue;
                    series.UpdateColor();
                    break;
                }
            }
        }
        #endregion

        #region Internal Properties
        private RectangleF actualSeriesClipRect;
        /// <summary>
        /// Plot-area rectangle in view coordinates. Setting it also sets SeriesBounds. PointToValue
        /// and ValueToPoint use its Left and Top as the origin for axis coordinates.
        /// </summary>
        internal RectangleF ActualSeriesClipRect
        {
            get { return actualSeriesClipRect; }
            set
            {
                actualSeriesClipRect = value;
                SeriesBounds = value;
            }
        }

        /// <summary>
        /// Private list of the annotations that are attached to this chart. A Reset notification
        /// carries no old items, so this list is the only way to find the annotations to detach.
        /// </summary>
        private ChartAnnotationCollection chartAnnotations;

        private ChartAnnotationCollection annotations;

        public ChartAnnotationCollection Annotations
        {
            get => annotations;
            set
            {
                if (Equals(value, annotations))
                {
                    return;
                }
                // A fresh list is created before OnAnnotationsPropertyChanged runs. Removals for
                // the old annotations therefore find nothing, and afterwards the list holds only
                // the annotations of the new collection.
                chartAnnotations = new ChartAnnotationCollection();
                OnAnnotationsPropertyChanged(annotations, value);
                annotations = value;
            }
        }

        private ChartTechnicalIndicatorCollection technicalIndicators;

        public ChartTechnicalIndicatorCollection TechnicalIndicators
        {
            get => technicalIndicators;
            // As with Series, the change handler runs before the field is stored, so it can still
            // unsubscribe from the old collection held in technicalIndicators.
            set
            {
                if (Equals(value, technicalIndicators))
                {
                    return;
                }
                OnTechincalIndicatorPropertyChanged(value);
                technicalIndicators = value;
            }
        }

        /// <summary>
        /// Static, so one value is shared by every chart instance.
        /// </summary>
        internal static float Density { get; set; }

        internal SizeF AvailableSize { get; set; }

        internal Thickness AxisThickness { get; set; }

        /// <summary>
        /// InvalidateVisibleSeries clears this collection in place for Cartesian charts, but
        /// assigns a new collection for accumulation, polar and other series kinds.
        /// </summary>
        internal ObservableCollection<FTSeries> VisibleSeries { get; set; }

        /// <summary>
        /// Smallest gap between x-values across side-by-side series, in axis units. double.MaxValue
        /// means not yet computed; InvalidateMinWidth and UpdateSBS treat that value as 1.
        /// </summary>
        internal double SideBySideMinWidth { get; set; }

        internal ChartAxisRenderer AxisRenderer { get; set; }

        internal GridLinesRenderer GridLinesRenderer { get; set; }

        internal ChartAnnotationRenderer AnnotationRenderer { get; set; }

        internal List<FTAxis> DependentSeriesAxes
        {
            get => dependentSeriesAxes;
            set => dependentSeriesAxes = value;
        }

        /// <summary>
        /// Maps a slot index, stored as a boxed int, to the series drawn in that side-by-side slot.
        /// Stacking series that share a group and stack share one slot. Null means stale.
        /// </summary>
        internal Dictionary<object, List<FTSeries>> SideBySideSeriesPosition { get; set; }

        /// <summary>
        /// Holds the SideBySideMinWidth value from before the most recent InvalidateMinWidth call
        /// reset it.
        /// </summary>
        internal double PreviousSBSMinWidth { get; set; }

        internal DataMarkerRenderer DataMarkerRenderer { get; set; }


        private FTAxis primaryAxis;
        public FTAxis PrimaryAxis
        {
            get => primaryAxis;
            // The equality check means OnPrimaryAxisChanged is never called with null while the
            // field is already null. That method stores the new axis itself, so the setter never
            // writes the field.
            set
            {
                if (primaryAxis == value)
                    return;
                OnPrimaryAxisChanged(value);
            }
        }

        private FTRangeAxisBase secondaryAxis;

        public FTRangeAxisBase SecondaryAxis
        {
            get => secondaryAxis;
            // Same pattern as PrimaryAxis: OnSecondaryAxisChanged stores the value, and the early
            // return keeps null-to-null changes away from it.
            set
            {
                if (secondaryAxis == value)
                    return;
                OnSecondaryAxisChanged(value);
            }
        }

        private ChartAreaType areaType;

        internal ChartAreaType AreaType
        {
            get { return areaType; }
            // There is no equality check, so every assignment calls OnAreaTypeChanged. For
            // Cartesian this creates new layout objects even when the type did not change.
            set
            {
                areaType = value;
                OnAreaTypeChanged();
            }
        }


        private ChartBehaviorCollection behaviors;

        public ChartBehaviorCollection Behaviors
        {
            get => behaviors;
            // The change handler runs before the field is stored, so it can unsubscribe from the
            // collection still held in behaviors.
            set
            {
                if (Equals(value, behaviors))
                    return;
                OnBehaviorPropertyChanged(value);
                behaviors = value;
            }
        }
        #endregion
        #endregion
        #region ctor
        #region internal ctor
        /// <summary>
        /// Builds every collection and default through Initialize.
        /// </summary>
        public ChartBase()
        {
            Initialize();
        }

        /// <summary>
        /// Skips Initialize, so the collections, defaults and handlers created there are not set up
        /// by this constructor.
        /// </summary>
        public ChartBase(IntPtr handle) : base(handle)
        {
        }
        #endregion
        #endregion
        #region Events

        #region Public Events
        private event EventHandler<ChartAnnotationClickedEventArgs> annotationClicked;

        public event EventHandler<ChartAnnotationClickedEventArgs> AnnotationClicked
        {
            // Each subscription and each unsubscription also calls AddTapGesture or
            // RemoveTapGesture on the BriteZo instance, in addition to changing the private
            // delegate.
            add
            {
                annotationClicked += value;
                (this as BriteZo).AddTapGesture();
            }
            remove
            {
                annotationClicked -= value;
                (this as BriteZo).RemoveTapGesture();
            }
        }

        public event EventHandler<ChartLegendItemClickedEventArgs> LegendItemClicked;

        public event EventHandler<ChartLegendItemCreatedEventArgs> LegendItemCreated;

        public event EventHandler<EventArgs> SeriesRendered;
        #endregion

        #endregion
        #region Methods
        #region Private Methods

        /// <summary>
        /// Redraws only; the plot-area color and border setters need no new layout.
        /// </summary>
        private void OnPlotAreaChanged()
        {
            SetNeedsDisplay();
        }
        #endregion
        #region Internal Methods

        internal void Initialize()
        {
            BaseInitialize();
        }

        /// <summary>
        /// The order matters. Axes and DependentSeriesAxes must exist before any axis is set.
        /// VisibleSeries must exist before ColorModel, because OnColorModelChanged enumerates it.
        /// Assigning a collection property sends it through its change handler, which subscribes to
        /// it.
        /// </summary>
        internal virtual void BaseInitialize()
        {
            NeedToUpdateTrackball = false;
            Series = new ChartSeriesCollection();
            VisibleSeries = new ObservableCollection<FTSeries>();
            Axes = new ChartAxisCollection();
            DependentSeriesAxes = new List<FTAxis>();
            SideBySideMinWidth = double.MaxValue;
            TechnicalIndicators = new ChartTechnicalIndicatorCollection();
            Behaviors = new ChartBehaviorCollection();
            Annotations = new ChartAnnotationCollection();
            // OnAreaTypeChanged dereferences GridLinesRenderer and AxisRenderer for Cartesian, so
            // both must already be assigned when this line runs.
            AreaType = ChartAreaType.Cartesian;
            ColorModel = new BriteZoColorModel(BriteZoColorPalette.Metro);

            // From here on, every change to Axes attaches or detaches the axis and schedules an
            // update.
            Axes.CollectionChanged += Axes_CollectionChanged;
        }

        /// <summary>
        /// Only the first entry of NewItems and of OldItems is handled. An added axis gets this
        /// chart as owner only if it has none yet, so an axis that already has an owner keeps it.
        /// </summary>
        internal void Axes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null && e.NewItems.Count > 0)
            {
                var axis = e.NewItems[0] as FTAxis;
                if (axis.Chart == null)
                    axis.Chart = this;
            }
            if (e.OldItems != null && e.OldItems.Count > 0)
            {
                (e.OldItems[0] as FTAxis).OnDetachedFromChart();
            }
            ScheduleUpdateArea();
        }

        /// <summary>
        /// Attaches an indicator and adds its own X and Y axes to Axes if they are missing. Each
        /// Axes.Add fires Axes_CollectionChanged. These axes are not added to DependentSeriesAxes,
        /// unlike series axes in AddSeries.
        /// </summary>
        void OnSetTechnicalIndicatorProperties(FTTechnicalIndicator financialTechnicalIndicator)
        {
            financialTechnicalIndicator.Chart = this;
            if (financialTechnicalIndicator.XAxis != null && !Axes.Contains(financialTechnicalIndicator.XAxis))
            {
                financialTechnicalIndicator.XAxis.Chart = this;
                Axes.Add(financialTechnicalIndicator.XAxis);
            }
            if (financialTechnicalIndicator.YAxis != null && !Axes.Contains(financialTechnicalIndicator.YAxis))
            {
                financialTechnicalIndicator.YAxis.Chart = this;
                Axes.Add(financialTechnicalIndicator.YAxis);
            }
            financialTechnicalIndicator.ValidateRegisterSeries();
            ScheduleUpdateArea();
        }


        /// <summary>
        /// None, the type used for accumulation series, changes nothing. Cartesian installs new
        /// grid-line and axis layouts. Polar makes no change in this method.
        /// </summary>
        void OnAreaTypeChanged()
        {
            if (areaType == ChartAreaType.None)
                return;
            if (areaType == ChartAreaType.Cartesian)
            {
                GridLinesRenderer.AxisLayout = new CartesianGridLinesRenderer(this);
                AxisRenderer.AxisLayout = new ChartCartesianAxisLayout(this);
            }
        }

        /// <summary>
        /// Only visible series are recolored; hidden ones keep their colors until they are
        /// recolored by other code.
        /// </summary>
        internal void OnColorModelChanged()
        {
            foreach (FTSeries series in VisibleSeries)
            {
                series.UpdateColor();
            }
        }

        /// <summary>
        /// Two paths. Clearing the axis removes it and marks segments for rebuilding. Setting an
        /// axis detaches the previous one if it is in Axes and then installs the new one as a
        /// dependent vertical axis.
        /// </summary>
        void OnSecondaryAxisChanged(FTRangeAxisBase newAxis)
        {
            if (newAxis == null && secondaryAxis != null)
            {
                // The second argument passes whether the axis is one of the dependent axes.
                Axes.RemoveItem(secondaryAxis, DependentSeriesAxes.Contains(secondaryAxis));
                DependentSeriesAxes.Remove(secondaryAxis);
                foreach (var series in VisibleSeries)
                {
                    if (series is FTCartesianSeries)
                    {
                        FTCartesianSeries cartesianSeries = (FTCartesianSeries)series;
                        if (cartesianSeries.YAxis == secondaryAxis)
                            cartesianSeries.YAxis = null;
                        // Segments are cleared on every Cartesian series and every polar series,
                        // not only on those that used the removed axis.
                        cartesianSeries.SegmentsCreated = false;
                    }
                    else if (series is FTPolarSeries)
                    {
                        series.SegmentsCreated = false;
                    }
                }
                // newAxis is null on this path, so the field is cleared.
                secondaryAxis = newAxis;
                ScheduleUpdateArea();
            }
            else
            {
                if (secondaryAxis != null && Axes.Contains(secondaryAxis))
                {
                    Axes.RemoveItem(secondaryAxis, DependentSeriesAxes.Contains(secondaryAxis));
                    DependentSeriesAxes.Remove(secondaryAxis);
                    // Series that used the old axis lose their YAxis. SetAxisForSeries can later
                    // fill it with the new SecondaryAxis.
                    foreach (FTCartesianSeries cartesianSeries in VisibleSeries.OfType<FTCartesianSeries>())
                    {
                        if (cartesianSeries.YAxis == secondaryAxis)
                            cartesianSeries.YAxis = null;
                    }
                }
                newAxis.Chart = this;
                // Vertical by default. UpdateVerticalChart may swap this for transposed series.
                newAxis.IsVertical = true;
                secondaryAxis = newAxis;
                // Inserted at the front of Axes. Primary and secondary both insert at index 0, so
                // whichever was set last ends up first.
                Axes.Insert(0, newAxis);
                DependentSeriesAxes.Add(newAxis);
                ScheduleUpdateArea();
            }
        }

        /// <summary>
        /// Mirrors OnSecondaryAxisChanged for the X axis, with horizontal orientation. When an axis
        /// is set, it also recalculates the side-by-side width, which depends on the series
        /// x-values.
        /// </summary>
        void OnPrimaryAxisChanged(FTAxis newAxis)
        {
            if (newAxis == null && primaryAxis != null)
            {
                Axes.RemoveItem(primaryAxis, DependentSeriesAxes.Contains(primaryAxis));
                DependentSeriesAxes.Remove(primaryAxis);
                foreach (var series in VisibleSeries)
                {
                    if (series is FTCartesianSeries)
                    {
                        FTCartesianSeries cartesianSeries = (FTCartesianSeries)series;
                        if (cartesianSeries.XAxis == primaryAxis)
                            cartesianSeries.XAxis = null;
                        cartesianSeries.SegmentsCreated = false;
                    }
                    else if (series is FTPolarSeries)
                    {
                        series.SegmentsCreated = false;
                    }
                }
                // newAxis is null here, so this clears the default X axis.
                primaryAxis = null;
                ScheduleUpdateArea();
            }
            else
            {
                if (primaryAxis != null && Axes.Contains(primaryAxis))
                {
                    Axes.RemoveItem(primaryAxis, DependentSeriesAxes.Contains(primaryAxis));
                    DependentSeriesAxes.Remove(primaryAxis);
                    foreach (FTCartesianSeries cartesianSeries in VisibleSeries.OfType<FTCartesianSeries>())
                    {
                        if (cartesianSeries.XAxis == primaryAxis)
                            cartesianSeries.XAxis = null;
                    }
                }
                newAxis.Chart = this;
                newAxis.IsVertical = false;
                primaryAxis = newAxis;
                Axes.Insert(0, newAxis);
                DependentSeriesAxes.Add(newAxis);
                // Keeps the old width in PreviousSBSMinWidth and recomputes SideBySideMinWidth
                // before the update is scheduled.
                InvalidateMinWidth();
                ScheduleUpdateArea();
            }
        }

        /// <summary>
        /// Clears segments so every visible series rebuilds them with the new placement on the next
        /// layout.
        /// </summary>
        void OnSideBySideSeriesPlacement()
        {
            ResetSegments();
            ScheduleUpdateArea();
        }

        /// <summary>
        /// Marks the view for both layout and display once. While IsScheduled stays true, later
        /// calls are ignored.
        /// </summary>
        internal void ScheduleUpdateArea()
        {
            if (IsScheduled)
                return;
            IsScheduled = true;
            SetNeedsLayout();
            SetNeedsDisplay();
        }

        /// <summary>
        /// Asks each annotation to recompute itself. Annotations must not be null here, because it
        /// is enumerated without a check.
        /// </summary>
        internal void UpdateAnnotations()
        {
            foreach (ChartAnnotation annotation in Annotations)
            {
                annotation.UpdateAnnotation();
            }
        }

        /// <summary>
        /// Hides each trackball behavior that is currently active. Other behaviors are left as they
        /// are.
        /// </summary>
        internal void TrackballDeactivate()
        {
            foreach (BriteZoBehavior behavior in Behaviors)
            {
                if (behavior is BriteZoTrackballBehavior trackballBehavior && trackballBehavior.IsActive())
                    trackballBehavior.Hide();
            }
        }

        /// <summary>
        /// Fills in a Cartesian series' missing axes with the chart defaults. Axes the series set
        /// explicitly are kept. Null input does nothing.
        /// </summary>
        internal void SetAxisForSeries(FTCartesianSeries cartesianSeries)
        {
            if (cartesianSeries == null)
                return;
            if (cartesianSeries.XAxis == null)
                cartesianSeries.XAxis = PrimaryAxis;
            if (cartesianSeries.YAxis == null)
                cartesianSeries.YAxis = SecondaryAxis;
        }
        #endregion
        #endregion
        #region public methods
        #region internal Methods
        /// <summary>
        /// Overload that splits the point into X and Y.
        /// </summary>
        internal double PointToValue(FTAxis axis, PointF point)
        {
            return PointToValue(axis, point.X, point.Y);
        }

        /// <summary>
        /// Converts view coordinates to axis-local ones by subtracting the plot-area origin. For
        /// example, x = 150 with a clip-rect Left of 50 passes 100 to the axis.
        /// </summary>
        internal double PointToValue(FTAxis axis, double x, double y)
        {
            return axis.PointToValue(x - ActualSeriesClipRect.Left, y - ActualSeriesClipRect.Top);
        }

        /// <summary>
        /// Returns NaN when there is no axis. Otherwise it adds the plot-area Left for horizontal
        /// axes or Top for vertical ones. For example, an axis result of 100 with Left 40 gives
        /// 140.
        /// </summary>
        internal float ValueToPoint(FTAxis axis, double value)
        {
            if (axis == null)
                return float.NaN;
            return (float)(!axis.IsVertical
        ? axis.ValueToPoint(value) + (double)ActualSeriesClipRect.Left
        : axis.ValueToPoint(value) + (double)ActualSeriesClipRect.Top);
        }

        /// <summary>
        /// Recomputes SideBySideMinWidth from the x-values of side-by-side Cartesian series. A
        /// first pass takes per-series gaps. A second pass compares neighbouring series when some
        /// series had a single point. If no gap is found, the result is 1.
        /// </summary>
        internal void InvalidateMinWidth()
        {
            PreviousSBSMinWidth = SideBySideMinWidth;
            SideBySideMinWidth = double.MaxValue;
            double minWidth = double.MaxValue;
            // If Series is null, SideBySideMinWidth stays at double.MaxValue, which later readers
            // treat as 1.
            if (Series == null)
                return;
            foreach (FTSeries chartSeries in Series)
            {
                FTCartesianSeries cartesianSeries = chartSeries as FTCartesianSeries;
                // Skips series that are not Cartesian, not side-by-side, or have no ItemsSource.
                if (cartesianSeries == null || !cartesianSeries.IsSideBySide || cartesianSeries.ItemsSource == null)
                    continue;
                // Series with data feed their gaps into minWidth. Empty series on a date-time axis
                // take the axis's single-point width. Other empty series set 1, but only if
                // nothing has been set yet.
                if (cartesianSeries.DataCount >= 1)
                    UpdateMinWidth(cartesianSeries, ref minWidth, cartesianSeries.GetXValues());
                else if (cartesianSeries.ActualXAxis is FTDateTimeAxis dateTimeAxis)
                    SideBySideMinWidth = dateTimeAxis.GetMinWidthForSingleDataPoint();
                else if (SideBySideMinWidth == double.MaxValue)
                    SideBySideMinWidth = 1d;
            }
            // Runs only when more than one series is visible and some series had exactly one
            // x-value, so that lone points still get a width from the gaps between series.
            if (VisibleSeries.Count > 1 && isSbsWithOneData)
            {
                List<double> combinedXValues = new List<double>();
                foreach (FTSeries visibleSeries in VisibleSeries)
                {
                    FTCartesianSeries cartesianSeries = visibleSeries as FTCartesianSeries;
                    if (cartesianSeries == null || cartesianSeries.IsIndexed || !cartesianSeries.IsSideBySide)
                        continue;
                    List<double> xValues = cartesianSeries.GetXValues();
                    if (xValues == null || xValues.Count == 0)
                        continue;
                    List<double> currentXValues = xValues.ToList();
                    combinedXValues.AddRange(currentXValues);
                    UpdateMinWidth(cartesianSeries, ref minWidth, combinedXValues);
                    // The list is replaced with the current series' values alone, so each series
                    // is compared only with its predecessor. For example, A with {2} and then B
                    // with {5} gives the combined list [2, 5], a gap of 3, so minWidth is 3.
                    combinedXValues = currentXValues;
                }
                isSbsWithOneData = false;
            }
            // Takes the smaller of the per-axis value and the gap found. When no gap was found,
            // minWidth is still MaxValue and 1 is used in its place.
            SideBySideMinWidth = Math.Min(SideBySideMinWidth, minWidth == double.MaxValue ? 1d : minWidth);
        }

        /// <summary>
        /// Lowers minWidth to the smallest nonzero gap between sorted x-values. Indexed series and
        /// empty lists force minWidth to 1. A single value on a date-time axis can take the axis's
        /// single-point width.
        /// </summary>
        internal void UpdateMinWidth(FTCartesianSeries cartesianSeries, ref double minWidth, List<double> xValues)
        {
            int count = xValues.Count;
            // Raises the flag that triggers the cross-series pass in InvalidateMinWidth.
            if (count == 1)
                isSbsWithOneData = true;
            if (xValues != null && xValues.Count > 0 && !cartesianSeries.IsIndexed)
            {
                // Uses the date-time single-point width only when every visible side-by-side
                // series with data has exactly one point, all at this same x-value.
                if (count == 1 && cartesianSeries.ActualXAxis is FTDateTimeAxis dateTimeAxis)
                {
                    var sideBySideSeries = new ObservableCollection<FTSeries>(VisibleSeries.Where(chartSeries => chartSeries.IsSideBySide && chartSeries.DataCount > 0));
                    if (sideBySideSeries != null && sideBySideSeries.All(item => item.DataCount == 1 && item.GetXValues() != null && item.GetXValues()[0] == xValues[0]))
                        minWidth = dateTimeAxis.GetMinWidthForSingleDataPoint();
                }
                // Sorts a copy, so the caller's list keeps its order.
                double[] sortedValues = new double[xValues.Count];
                xValues.CopyTo(sortedValues, 0);
                Array.Sort(sortedValues, 0, count);
                for (int i = 0; i < count - 1; i++)
                {
                    double difference = sortedValues[i + 1] - sortedValues[i];
                    // Equal neighbours are skipped. For example, {3, 1, 5, 5} sorts to {1, 3, 5,
                    // 5}, with gaps 2, 2 and 0. The 0 is ignored, so minWidth becomes 2.
                    minWidth = Math.Min(difference == 0d ? minWidth : Math.Abs(difference), minWidth);
                }
            }
            else
            {
                // Reached for indexed series or an empty list.
                minWidth = 1d;
            }
        }

        /// <summary>
        /// Builds SideBySideSeriesPosition when it is null. For each visible Cartesian series' x
        /// axis, it gives each side-by-side series registered on that axis a slot index, sets the
        /// axis's SideBySideSeriesCount, and then calls UpdateSBS.
        /// </summary>
        internal void CalculateSbsPosition()
        {
            int position = -1;
            // The map is reused until it is set to null by a series change, an axis change or a
            // placement change.
            if (SideBySideSeriesPosition != null)
                return;
            SideBySideSeriesPosition = new Dictionary<object, List<FTSeries>>();
            // Clears every visible series' flag so each one gets exactly one slot during this
            // pass.
            foreach (FTCartesianSeries cartesianSeries in VisibleSeries.OfType<FTCartesianSeries>())
            {
                cartesianSeries.IsSbsValueCalculated = false;
            }
            foreach (FTCartesianSeries cartesianSeries in VisibleSeries.OfType<FTCartesianSeries>())
            {
                if (cartesianSeries.ActualXAxis == null)
                    continue;
                // Maps a stacking group label to its most recent slot on this x axis.
                var groupPositions = new Dictionary<string, int>();
                foreach (FTSeries registeredSeries in cartesianSeries.ActualXAxis.RegisteredSeries)
                {
                    if (!registeredSeries.IsSideBySide)
                        continue;
                    FTCartesianSeries sideBySideSeries = (FTCartesianSeries)registeredSeries;
                    if (sideBySideSeries.IsSbsValueCalculated)
                        continue;
                    // Stacking series are placed together with every stacking series on the same Y
                    // axis that is also registered on this X axis, so that stacks sharing a label
                    // can share a slot.
                    if (sideBySideSeries is FTStackingSeries)
                    {
                        if (sideBySideSeries.ActualYAxis == null)
                            continue;
                        foreach (FTSeries yAxisSeries in sideBySideSeries.ActualYAxis.RegisteredSeries)
                        {
                            if (!sideBySideSeries.ActualXAxis.RegisteredSeries.Contains(yAxisSeries))
                                continue;
                            FTStackingSeries stackingSeries = yAxisSeries as FTStackingSeries;
                            if (stackingSeries == null || stackingSeries.IsSbsValueCalculated)
                                continue;
                            // A null GroupingLabel is treated as the empty label, so all
                            // unlabelled stacking series form one group.
                            string group = stackingSeries.GroupingLabel ?? "";
                            // Number of series already in the slot last used by this group, or 0
                            // when the group has no slot yet on this axis.
                            int groupCount = SideBySideSeriesPosition.Count <= 0 || groupPositions.Count <= 0 || !groupPositions.ContainsKey(group)
                                ? 0
                                : SideBySideSeriesPosition[groupPositions[group]].Count;
                            bool isSameStack = false;
                            if (groupCount > 0)
                            {
                                FTStackingSeries lastSeries = (FTStackingSeries)SideBySideSeriesPosition[groupPositions[group]][groupCount - 1];
                                // A series joins the existing slot only if the slot's last series
                                // is registered on the same Y axis and has the same runtime type,
                                // as checked by CompareSeries.
                                isSameStack = lastSeries != null && lastSeries.ActualYAxis.RegisteredSeries.Contains(stackingSeries) && CompareSeries(lastSeries, stackingSeries);
                            }
                            if (groupPositions.ContainsKey(group) && isSameStack)
                            {
                                SideBySideSeriesPosition[groupPositions[group]].Add(stackingSeries);
                                stackingSeries.SideBySideIndex = groupPositions[group];
                                stackingSeries.IsSbsValueCalculated = true;
                            }
                            else
                            {
                                // Opens a new slot and raises the axis's slot count. For example,
                                // a column series followed by two same-type stacked series
                                // labelled "g" gives slots 0 and 1, with both stacked series in
                                // slot 1, so the count is 2.
                                position++;
                                groupPositions[group] = position;
                                sideBySideSeries.ActualXAxis.SideBySideSeriesCount = position + 1;
                                SideBySideSeriesPosition[position] = new List<FTSeries>();
                                SideBySideSeriesPosition[position].Add(stackingSeries);
                                stackingSeries.SideBySideIndex = position;
                                stackingSeries.IsSbsValueCalculated = true;
                            }
                        }
                    }
                    else
                    {
                        // Non-stacking series always take a slot of their own.
                        position++;
                        SideBySideSeriesPosition[position] = new List<FTSeries>();
                        sideBySideSeries.ActualXAxis.SideBySideSeriesCount = position + 1;
                        SideBySideSeriesPosition[position].Add(sideBySideSeries);
                        sideBySideSeries.SideBySideIndex = position;
                        sideBySideSeries.IsSbsValueCalculated = true;
                    }
                }
                // Offsets are recomputed after each visible series' axis is processed. The
                // position counter then restarts at -1 for the next axis.
                UpdateSBS();
                position = -1;
            }
        }

        /// <summary>
        /// Two stacking series count as the same stack only when their runtime types are identical.
        /// </summary>
        internal static bool CompareSeries(FTStackingSeries series1, FTStackingSeries series2)
        {
            return series1.GetType() == series2.GetType();
        }

        /// <summary>
        /// Turns slot assignments into an x-range around each category value, scaled by
        /// SideBySideMinWidth. Slots are laid out left to right, and each series is narrowed by its
        /// spacing. With placement off, every series is centred on the category and they overlap.
        /// </summary>
        internal void UpdateSBS()
        {
            if (SideBySideSeriesPosition == null)
                return;
            // Mean slot width. For example, two slots whose widest series are 0.8 each give a
            // total of 1.6 and an average of 0.8.
            double averageWidth = GetTotalWidth() / SideBySideSeriesPosition.Count;
            double start = 0d;
            double end = 0d;
            for (int i = 0; i < SideBySideSeriesPosition.Count; i++)
            {
                List<FTSeries> seriesGroup = SideBySideSeriesPosition.Values.ToList()[i];
                double groupMaxWidth = GetSBSMaxWidth(seriesGroup);
                foreach (FTCartesianSeries cartesianSeries in seriesGroup)
                {
                    // Spacing and width are clamped to the range 0 to 1 here. GetSBSMaxWidth and
                    // GetTotalWidth use the raw width.
                    double spacing = Math.Clamp(cartesianSeries.GetActualSpacing(), 0d, 1d);
                    double width = Math.Clamp(cartesianSeries.GetActualWidth(), 0d, 1d);
                    if (!SideBySideSeriesPlacement)
                    {
                        // Centred range. For example, width 0.8 and a minimum width of 1 give
                        // (-0.4, 0.4).
                        cartesianSeries.SbsInfo = new DoubleRange(-width * SideBySideMinWidth / 2d, width * SideBySideMinWidth / 2d);
                        continue;
                    }
                    if (cartesianSeries.ActualXAxis == null)
                        cartesianSeries.SbsInfo = DoubleRange.Empty;
                    double minWidth = SideBySideMinWidth == double.MaxValue ? 1d : SideBySideMinWidth;
                    int seriesCount = cartesianSeries.ActualXAxis.SideBySideSeriesCount;
                    // Only slot 0 resets the start. Each later slot begins where the previous one
                    // ended. For example, with an average of 0.8 and a minimum width of 1, the
                    // start is -0.4.
                    if (cartesianSeries.SideBySideIndex == 0)
                        start = -minWidth * (averageWidth / 2d);
                    // Moves a series narrower than the widest one in its slot toward the middle of
                    // that slot.
                    double offset = (groupMaxWidth - width) / seriesCount;
                    double rangeStart = start + offset * minWidth / 2d;
                    // For example, width 0.8 with 2 slots and offset 0 gives end = -0.4 + 0.4 = 0,
                    // so slot 0 covers (-0.4, 0) and slot 1 covers (0, 0.4).
                    end = rangeStart + width / seriesCount * minWidth;
                    double actualSpacing = spacing * minWidth / seriesCount;
                    if (!double.IsNaN(rangeStart))
                    {
                        // Half of the spacing is trimmed from each side. For example, spacing 0.2
                        // gives an actual spacing of 0.1, which turns (-0.4, 0) into (-0.35,
                        // -0.05).
                        rangeStart += actualSpacing / 2d;
                        end -= actualSpacing / 2d;
                    }
                    cartesianSeries.SbsInfo = new DoubleRange(rangeStart, end);
                    // Adds back the trailing half of the spacing, so the next slot starts at the
                    // undivided boundary: 0 in the example above.
                    end += actualSpacing / 2d;
                }
                start = end;
            }
        }

        /// <summary>
        /// A null item raises nothing; otherwise the item is wrapped in new event args for
        /// subscribers.
        /// </summary>
        internal void RaiseLegendCreated(ChartLegendItem item)
        {
            if (item == null)
                return;
            var args = new ChartLegendItemCreatedEventArgs();
            args.LegendItem = item;
            LegendItemCreated?.Invoke(this, args);
        }

        /// <summary>
        /// Same null rule as RaiseLegendCreated, for the click event.
        /// </summary>
        internal void RaiseLegendClicked(ChartLegendItem item)
        {
            if (item == null)
                return;
            var args = new ChartLegendItemClickedEventArgs();
            args.LegendItem = item;
            LegendItemClicked?.Invoke(this, args);
        }

        /// <summary>
        /// Lets callers skip hit-testing for annotations when nothing is subscribed to the click
        /// event.
        /// </summary>
        internal bool IsAnnotationClickedEventHooked()
        {
            return annotationClicked != null;
        }

        internal void RaiseAnnotationClicked(ChartAnnotationClickedEventArgs args)
        {
            annotationClicked?.Invoke(this, args);
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Forwards to each series; Resume must be called to let the series notify again.
        /// </summary>
        public void SuspendSeriesNotification()
        {
            if (Series == null)
                return;
            foreach (FTSeries series in Series)
                series.SuspendNotification();
        }

        /// <summary>
        /// Counterpart of SuspendSeriesNotification; a null Series is ignored.
        /// </summary>
        public void ResumeSeriesNotification()
        {
            if (Series == null)
                return;
            foreach (FTSeries series in Series)
                series.ResumeNotification();
        }
        #endregion
        #region Private Methods

        /// <summary>
        /// Sum of the widest raw series width in each slot. Returns 0 when no map exists.
        /// </summary>
        private double GetTotalWidth()
        {
            double totalWidth = 0d;
            if (SideBySideSeriesPosition != null)
            {
                List<List<FTSeries>> groups = SideBySideSeriesPosition.Values.ToList();
                for (int i = 0; i < SideBySideSeriesPosition.Count; i++)
                {
                    totalWidth += GetSBSMaxWidth(groups[i]);
                }
            }
            return totalWidth;
        }

        /// <summary>
        /// Widest GetActualWidth in the group, not clamped. An empty group gives 0. Every member
        /// must be an FTCartesianSeries because of the cast.
        /// </summary>
        private static double GetSBSMaxWidth(List<FTSeries> seriesGroup)
        {
            double maxWidth = 0d;
            foreach (FTSeries chartSeries in seriesGroup)
            {
                double width = ((FTCartesianSeries)chartSeries).GetActualWidth();
                maxWidth = maxWidth > width ? maxWidth : width;
            }
            return maxWidth;
        }

        /// <summary>
        /// Detaches each annotation of the old collection and unsubscribes from it. It then
        /// subscribes to the new collection and attaches each annotation, recording them in the
        /// private list.
        /// </summary>
        void OnAnnotationsPropertyChanged(ChartAnnotationCollection oldValue, ChartAnnotationCollection newValue)
        {
            if (oldValue != null)
            {
                foreach (ChartAnnotation annotation in oldValue)
                {
                    annotation.Chart = null;
                    chartAnnotations?.Remove(annotation);
                }
                oldValue.CollectionChanged -= Annotations_CollectionChanged;
            }
            if (newValue != null)
            {
                newValue.CollectionChanged += Annotations_CollectionChanged;

                foreach (ChartAnnotation annotation in newValue)
                {
                    annotation.Chart = this;
                    chartAnnotations?.Add(annotation);
                }
            }
        }

        /// <summary>
        /// Keeps annotation ownership and the private list in step with the collection. Only the
        /// first old or new item of an event is handled. Afterwards it schedules an update and
        /// shows or hides the annotation renderer.
        /// </summary>
        internal void Annotations_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    var annotationAdd = (ChartAnnotation)e.NewItems[0];
                    annotationAdd.Chart = this;
                    chartAnnotations.Add(annotationAdd);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    var annotationRemove = (ChartAnnotation)e.OldItems[0];
                    annotationRemove.Chart = null;
                    chartAnnotations.Remove(annotationRemove);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    if (e.Action == NotifyCollectionChangedAction.Replace)
                    {
                        var annotationReplaceOld = (ChartAnnotation)e.OldItems[0];
                        annotationReplaceOld.Chart = null;
                        chartAnnotations.Remove(annotationReplaceOld);
                        var annotationReplace = (ChartAnnotation)e.NewItems[0];
                        annotationReplace.Chart = this;
                        chartAnnotations.Add(annotationReplace);

                    }
                    break;
                case NotifyCollectionChangedAction.Move:
                    break;
                // A Reset supplies no old items, so the private list is used to detach every
                // annotation before it is emptied.
                case NotifyCollectionChangedAction.Reset:
                    if (chartAnnotations != null)
                    {
                        foreach (ChartAnnotation chartAnnotation in chartAnnotations)
                        {
                            chartAnnotation.Chart = null;
                        }

                        chartAnnotations.Clear();
                    }

                    break;
                default:
                    // Reached only for an action value outside the five that are handled.
                    throw new ArgumentOutOfRangeException();
            }
            ScheduleUpdateArea();
            // The renderer is hidden when no annotations remain, and shown again only if it was
            // hidden.
            if (Annotations == null || Annotations.Count == 0)
            {
                if (AnnotationRenderer != null)
                {
                    AnnotationRenderer.SetVisibility(false);
                }
            }
            else
            {
                if (AnnotationRenderer?.Hidden == true)
                {
                    AnnotationRenderer.SetVisibility(true);
                }
            }
        }

        /// <summary>
        /// Returns true for the first crossed axis whose arranged rectangle lies outside the plot
        /// area, and sets that axis's NeedToUpdateCrossingLayout. Axes already flagged are skipped,
        /// and the scan stops at the first axis that goes outside.
        /// </summary>
        internal bool IsAxisCrossedAtPlottingArea()
        {
            bool isARange = false;
            foreach (FTAxis axis in Axes)
            {
                if (axis.IsCrossedAxis() && !axis.NeedToUpdateCrossingLayout)
                {
                    // Plot area: the available size with the axis thickness removed on all four
                    // sides.
                    RectangleF rect = new RectangleF(
                        AxisThickness.Left, AxisThickness.Top, (float)(AvailableSize.Width - AxisThickness.Right - AxisThickness.Left), (float)(AvailableSize.Height - AxisThickness.Bottom - AxisThickness.Top)
                    );
                    axis.NeedToUpdateCrossingLayout = !rect.Contains(axis.ArrangeRect);
                    if (axis.NeedToUpdateCrossingLayout)
                    {
                        isARange = axis.NeedToUpdateCrossingLayout;
                        break;
                    }
                }
            }
            return isARange;
        }

        /// <summary>
        /// Adds a selection behavior only if none exists, so repeated enabling does not add
        /// duplicates.
        /// </summary>
        private void SeriesSelection()
        {
            if ((this as BriteZo).SelectionBehavior() != null)
                return;
            (this as BriteZo).AddSelectionBehavior(new BriteZoSelectionBehavior());
        }

        /// <summary>
        /// Moves the subscription to the new collection, attaches each indicator and its axes, and
        /// schedules an update even when the new value is null.
        /// </summary>
        void OnTechincalIndicatorPropertyChanged(ChartTechnicalIndicatorCollection newValue)
        {
            if (technicalIndicators != null)
            {
                technicalIndicators.CollectionChanged -= TechincalIndicator_CollectionChanged;
            }
            if (newValue != null)
            {
                newValue.CollectionChanged += TechincalIndicator_CollectionChanged;
                foreach (FTTechnicalIndicator indicator in newValue)
                {
                    OnSetTechnicalIndicatorProperties(indicator);
                }
            }

            ScheduleUpdateArea();
        }

        /// <summary>
        /// Add attaches the indicator and adds its renderer layer. Remove and Replace detach the
        /// old indicator. Move and Reset change nothing.
        /// </summary>
        void TechincalIndicator_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    var addedIndicator = (FTTechnicalIndicator)e.NewItems[0];
                    OnSetTechnicalIndicatorProperties(addedIndicator);
                    if (addedIndicator.SeriesRenderer != null)
                        Layer.AddSublayer(addedIndicator.SeriesRenderer);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    var removedIndicator = (FTTechnicalIndicator)e.OldItems[0];
                    var rYAxis = removedIndicator.YAxis;
                    var rXAxis = removedIndicator.XAxis;
                    // An indicator's axes are removed only when no series is registered on them
                    // any more and they are not the chart's default axes.
                    if (rYAxis != null && rYAxis.RegisteredSeries.Count == 0 && rYAxis != secondaryAxis)
                    {
                        Axes.Remove(rYAxis);
                    }
                    if (rXAxis != null && rXAxis.RegisteredSeries.Count == 0 && rXAxis != primaryAxis)
                    {
                        Axes.Remove(rXAxis);
                    }

                    // Unregisters the indicator from the series it was computed from, if any.
                    if (removedIndicator.RegisteredSeries != null)
                        removedIndicator.RegisteredSeries.RegisteredTechnicalIndicator?.Remove(removedIndicator);

                    removedIndicator.SeriesRenderer?.RemoveFromSuperLayer();
                    ScheduleUpdateArea();
                    break;
                case NotifyCollectionChangedAction.Replace:
                    var newIndicator = (FTTechnicalIndicator)e.NewItems[0];
                    OnSetTechnicalIndicatorProperties(newIndicator);
                    var oldIndicator = (FTTechnicalIndicator)e.OldItems[0];
                    // The new indicator is attached before the old one is reset, detached and has
                    // its layers removed.
                    oldIndicator.ResetData();
                    oldIndicator.OnDetachedFromChart();
                    oldIndicator.RemoveLayers();
                    if (newIndicator.SeriesRenderer != null) Layer.AddSublayer(newIndicator.SeriesRenderer);
                    break;
                case NotifyCollectionChangedAction.Move:
                case NotifyCollectionChangedAction.Reset:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Unsubscribes from the old collection. If the new collection is not null, it subscribes
        /// to it and registers each behavior on the chart.
        /// </summary>
        void OnBehaviorPropertyChanged(ChartBehaviorCollection newValue)
        {
            if (behaviors != null)
            {
                behaviors.CollectionChanged -= Behavior_CollectionChanged;
            }
            if (newValue == null)
                return;
            {
                newValue.CollectionChanged += Behavior_CollectionChanged;
                foreach (BriteZoBehavior behavior in newValue)
                {
                    (this as BriteZo).AddChartBehavior(behavior);
                }
            }
        }

        /// <summary>
        /// Add registers, Remove unregisters, and Replace does both. Reset clears every chart
        /// behavior. Move is ignored.
        /// </summary>
        void Behavior_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            BriteZo chart = this as BriteZo;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    var addedBehavior = (BriteZoBehavior)e.NewItems[0];
                    chart.AddChartBehavior(addedBehavior);
                    break;
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                    var removedBehavior = (BriteZoBehavior)e.OldItems[0];
                    chart.RemoveChartBehavior(removedBehavior);
                    if (e.Action == NotifyCollectionChangedAction.Replace)
                    {
                        var addedBehaviour = (BriteZoBehavior)e.NewItems[0];
                        chart.AddChartBehavior(addedBehaviour);
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    chart.ClearChartBehaviors();
                    break;
                case NotifyCollectionChangedAction.Move:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Clears and unsubscribes from the old collection, then subscribes to the new one and adds
        /// each series. Legend trendline items are then refreshed.
        /// </summary>
        void OnSeriesPropertyChanged(ChartSeriesCollection newValue)
        {
            if (series != null)
            {
                // The old collection is cleared while this handler is still subscribed, so any
                // Reset it raises runs the Reset cleanup in Series_CollectionChanged before the
                // subscription is removed.
                Series.Clear();
                series.CollectionChanged -= Series_CollectionChanged;
                VisibleSeries.Clear();
            }
            if (newValue != null)
            {
                newValue.CollectionChanged += Series_CollectionChanged;
                foreach (FTSeries chartSeries in newValue)
                {
                    AddSeries(chartSeries);
                }
            }
            (this as BriteZo).RefreshTrendlineLegendItems();
            ScheduleUpdateArea();
        }

        /// <summary>
        /// Keeps axes, legend, layers and the visible list consistent with Series. Only the first
        /// old or new item of an event is handled. Every action then clears the side-by-side map,
        /// hides trackballs and schedules an update.
        /// </summary>
        void Series_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    var addedSeries = (FTSeries)e.NewItems[0];
                    AddSeries(addedSeries);
                    (this as BriteZo).RefreshTrendlineLegendItems();
                    break;
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                    var removedSeries = (FTSeries)e.OldItems[0];
                    // The removed series drops its data, detaches and loses its layers before the
                    // visible list is rebuilt without it.
                    removedSeries.ResetData();
                    removedSeries.OnDetachedFromChart();
                    removedSeries.RemoveLayers();
                    VisibleSeries.Remove(removedSeries);
                    BriteZo chart = this as BriteZo;
                    if (chart.Legend != null)
                    {
                        // Only series shown on the legend have an item to remove; the legend is
                        // then marked for a refresh.
                        if (removedSeries.VisibleOnLegend)
                        {
                            chart.RemoveLegendItem(removedSeries);
                            chart.RequiredLegendRefresh = true;
                        }
                    }
                    InvalidateVisibleSeries();
                    if (removedSeries is FTCartesianSeries cartesianSeries)
                    {
                        var cSeriesXAxis = cartesianSeries.ActualXAxis;

                        if (cSeriesXAxis != null)
                        {
                            cSeriesXAxis.RegisteredSeries.Remove(removedSeries);
                            // An axis left with no registered series is removed unless it is the
                            // default axis. Both paths remove it from Axes, and dependent axes are
                            // also taken out of the dependent list.
                            if (cSeriesXAxis.RegisteredSeries.Count == 0 && cSeriesXAxis != primaryAxis)
                            {
                                if (dependentSeriesAxes.Contains(cSeriesXAxis))
                                {
                                    Axes.RemoveItem(cSeriesXAxis, dependentSeriesAxes.Contains(cSeriesXAxis));
                                    dependentSeriesAxes.Remove(cSeriesXAxis);
                                }
                                else
                                {
                                    Axes.RemoveItem(cSeriesXAxis, dependentSeriesAxes.Contains(cSeriesXAxis));
                                }
                            }
                        }

                        var cSeriesYAxis = cartesianSeries.ActualYAxis;

                        if (cSeriesYAxis != null)
                        {
                            cSeriesYAxis.RegisteredSeries.Remove(removedSeries);
                            if (cSeriesYAxis.RegisteredSeries.Count == 0 && cSeriesYAxis != secondaryAxis)
                            {
                                if (dependentSeriesAxes.Contains(cSeriesYAxis))
                                {
                                    Axes.RemoveItem(cSeriesYAxis, dependentSeriesAxes.Contains(cSeriesYAxis));
                                    dependentSeriesAxes.Remove(cSeriesYAxis);
                                }
                                else
                                {
                                    Axes.RemoveItem(cSeriesYAxis, dependentSeriesAxes.Contains(cSeriesYAxis));
                                }
                            }
                        }
                    }

                    // When both default axes are now empty and the removed series was transposed,
                    // the default orientation is restored: X horizontal and Y vertical.
                    if (primaryAxis != null && secondaryAxis != null && primaryAxis.RegisteredSeries.Count == 0 && secondaryAxis.RegisteredSeries.Count == 0 && removedSeries.IsActualTransposed)
                    {
                        primaryAxis.IsVertical = false;
                        secondaryAxis.IsVertical = true;
                    }

                    if (e.Action == NotifyCollectionChangedAction.Replace)
                    {
                        // For Replace, the new series is added, and AddSeries also resets
                        // segments. The old series' Chart is not cleared on this path.
                        AddSeries((FTSeries)e.NewItems[0]);
                        break;
                    }
                    removedSeries.Chart = null;
                    ResetSegments();
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Clears legend and trendline items, then detaches every visible series. The
                    // series are taken from VisibleSeries because the collection itself is already
                    // empty.
                    chart = this as BriteZo;
                    if (chart.LegendItems != null)
                    {
                        chart.LegendItems.Clear();
                    }
                    if (chart.TrendlineLegendItems != null)
                    {
                        chart.TrendlineLegendItems.Clear();
                    }
                    chart.RequiredLegendRefresh = true;
                    foreach (FTSeries series in VisibleSeries)
                    {
                        series.ResetData();
                        if (series is FTCartesianSeries)
                        {
                            FTAxis seriesXAxis = (series as FTCartesianSeries).ActualXAxis;
                            seriesXAxis?.RegisteredSeries.Remove(series);

                            FTAxis seriesYAxis = (series as FTCartesianSeries).ActualYAxis;
                            seriesYAxis?.RegisteredSeries.Remove(series);

                            // Clears the registration lists of the series' own axes and removes
                            // those axes from Axes unless they are the chart defaults.
                            if ((series as FTCartesianSeries).XAxis != null)
                            {
                                (series as FTCartesianSeries).XAxis.RegisteredSeries.Clear();
                                if ((series as FTCartesianSeries).XAxis != PrimaryAxis)
                                {
                                    if (dependentSeriesAxes.Contains(seriesXAxis))
                                    {
                                        Axes.RemoveItem(seriesXAxis, dependentSeriesAxes.Contains(seriesXAxis));
                                        dependentSeriesAxes.Remove(seriesXAxis);
                                    }
                                    else
                                    {
                                        Axes.RemoveItem(seriesXAxis, dependentSeriesAxes.Contains(seriesXAxis));
                                    }
                                }
                            }


                            if ((series as FTCartesianSeries).YAxis != null)
                            {
                                (series as FTCartesianSeries).YAxis.RegisteredSeries.Clear();
                                if ((series as FTCartesianSeries).YAxis != SecondaryAxis)
                                {
                                    if (dependentSeriesAxes.Contains(seriesYAxis))
                                    {
                                        Axes.RemoveItem(seriesYAxis, dependentSeriesAxes.Contains(seriesYAxis));
                                        dependentSeriesAxes.Remove(seriesYAxis);
                                    }
                                    else
                                    {
                                        Axes.RemoveItem(seriesYAxis, dependentSeriesAxes.Contains(seriesYAxis));
                                    }
                                }
                            }
                        }
                        series.RemoveLayers();
                        series.OnDetachedFromChart();
                        series.Chart = null;
                    }
                    VisibleSeries.Clear();
                    NeedToUpdateTrackball = true;
                    break;
                case NotifyCollectionChangedAction.Move:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            SideBySideSeriesPosition = null;
            TrackballDeactivate();
            ScheduleUpdateArea();
        }

        /// <summary>
        /// Rebuilds VisibleSeries from Series and makes sure each visible series has a renderer
        /// layer and a data-marker view. It also sets AreaType from the first series' kind. With no
        /// series, the list is only cleared.
        /// </summary>
        internal void InvalidateVisibleSeries()
        {
            ChartAreaType updatedArea;
            foreach (FTSeries item in VisibleSeries)
            {
                // Layers are removed first; those of series that stay visible are added back
                // below.
                item.RemoveLayers();
            }
            VisibleSeries.Clear();
            if (Series != null && Series.Count > 0 && Series.Count > 0)
            {
                // The first series decides the area type and which kind of series can be shown, so
                // series of other kinds are left out.
                if (Series[0] is FTCartesianSeries)
                {

                    updatedArea = ChartAreaType.Cartesian;
                    FTSeries previousTransposedSeries = null;
                    foreach (FTSeries chartSeries in Series)
                    {
                        FTCartesianSeries cartesianSeries = chartSeries as FTCartesianSeries;
                        if (ChartUtils.IsSeriesVisible(chartSeries) && cartesianSeries != null)
                        {
                            // The first visible Cartesian series sets the reference transposed
                            // state. Later series are kept if they match it, or if they have their
                            // own X and Y axes that are not the defaults.
                            if (VisibleSeries.Count == 0)
                            {
                                previousTransposedSeries = chartSeries;
                                VisibleSeries.Add(chartSeries);
                            }
                            else if (previousTransposedSeries != null &&
                                     chartSeries.IsActualTransposed ==
                                     previousTransposedSeries.IsActualTransposed)
                            {
                                VisibleSeries.Add(chartSeries);
                            }
                            else if (cartesianSeries?.XAxis != null && cartesianSeries.YAxis != null &&
                                     cartesianSeries.XAxis != PrimaryAxis &&
                                     cartesianSeries.YAxis != SecondaryAxis)
                            {
                                VisibleSeries.Add(chartSeries);
                            }
                        }
                    }
                }
                else if (Series[0] is FTAccumulationSeries)
                {
                    // Accumulation series use area type None, so OnAreaTypeChanged installs no
                    // axis layout.
                    updatedArea = ChartAreaType.None;
                    VisibleSeries = new ObservableCollection<FTSeries>(Series.Where(chartSeries => (ChartUtils.IsSeriesVisible(chartSeries) && chartSeries is FTAccumulationSeries)));
                }
                else if (Series[0] is FTPolarSeries)
                {
                    updatedArea = ChartAreaType.Polar;
                    VisibleSeries = new ObservableCollection<FTSeries>(Series.Where(chartSeries => (ChartUtils.IsSeriesVisible(chartSeries) && chartSeries is FTPolarSeries)));
                }
                else
                {
                    // Any other first series is treated as radar, with a polar area.
                    updatedArea = ChartAreaType.Polar;
                    VisibleSeries = new ObservableCollection<FTSeries>(Series.Where(chartSeries => (ChartUtils.IsSeriesVisible(chartSeries) && chartSeries is FTRadarSeries)));
                }
                if (VisibleSeries == null)
                {
                    VisibleSeries = new ObservableCollection<FTSeries>();
                }
                foreach (FTSeries series in VisibleSeries)
                {
                    // A renderer is created for each series. It and its data-marker renderer
                    // replace the current ones only when they differ, and are then pointed at this
                    // chart.
                    SeriesRenderer seriesRenderer = series.CreateRenderer();
                    if (series.SeriesRenderer != seriesRenderer)
                    {
                        series.SeriesRenderer = seriesRenderer;
                        series.SeriesRenderer.Chart = this;
                        SeriesDataMarkerRenderer seriesDataMarkerRenderer = seriesRenderer.SeriesDataMarkerRenderer;
                        if (series.SeriesDataMarkerRenderer != seriesDataMarkerRenderer)
                        {
                            series.SeriesDataMarkerRenderer = seriesDataMarkerRenderer;
                            series.SeriesDataMarkerRenderer.Chart = this;
                        }
                    }

                    // Adds the layer and the marker view only if they are missing, so layers are
                    // not duplicated.
                    if (!Layer.Sublayers.Contains(series.SeriesRenderer))
                        ChartUtils.AddLayer(Layer, series.SeriesRenderer);

                    if (!DataMarkerRenderer.Subviews.Contains(series.SeriesDataMarkerRenderer))
                        ChartUtils.AddView(DataMarkerRenderer, series.SeriesDataMarkerRenderer);
                }
                // Assigns only on change, because the AreaType setter always rebuilds layouts.
                if (updatedArea != AreaType)
                {
                    AreaType = updatedArea;
                }
                NeedToUpdateTrackball = true;
            }
        }

        /// <summary>
        /// Clears cached stacking values and segment flags on each visible series, so they are
        /// rebuilt on the next layout.
        /// </summary>
        internal void ResetSegments()
        {
            foreach (FTSeries chartSeries in VisibleSeries)
            {
                if (chartSeries is FTStackingSeries)
                {
                    (chartSeries as FTStackingSeries).TopValues = null;
                    (chartSeries as FTStackingSeries).BottomValues = null;
                }
                chartSeries.SegmentsCreated = false;
            }
        }

        /// <summary>
        /// Transposed series make X vertical and Y horizontal; otherwise the reverse. It does
        /// nothing if either axis is missing.
        /// </summary>
        internal static void UpdateVerticalChart(FTCartesianSeries verticalSeries)
        {
            if (verticalSeries == null || verticalSeries.ActualXAxis == null || verticalSeries.ActualYAxis == null)
                return;
            verticalSeries.ActualXAxis.IsVertical = verticalSeries.IsActualTransposed;
            verticalSeries.ActualYAxis.IsVertical = !verticalSeries.IsActualTransposed;
        }

        /// <summary>
        /// Attaches a newly added series: rebuilds the visible list, registers the series with its
        /// explicit axes, inserts its legend items, and clears segments so everything is laid out
        /// again.
        /// </summary>
        void AddSeries(FTSeries chartSeries)
        {
            // Runs before the series is attached, so it uses the Series collection, which already
            // contains the added series.
            InvalidateVisibleSeries();
            chartSeries.Chart = this;
            // Arms SeriesRendered again for this addition.
            IsLoading = true;
            FTCartesianSeries cartesianSeries = chartSeries as FTCartesianSeries;
            var waterfallSeries = chartSeries as WaterfallSeries;
            if (cartesianSeries != null)
            {
                if (cartesianSeries.XAxis != null)
                {
                    // Explicit axes not yet in Axes are added and tracked as dependent. They are
                    // removed again once their last series is removed.
                    if (!Axes.Contains(cartesianSeries.XAxis))
                    {
                        Axes.Add(cartesianSeries.XAxis);
                        dependentSeriesAxes.Add(cartesianSeries.XAxis);
                    }
                    cartesianSeries.XAxis.Chart = this;
                    cartesianSeries.XAxis.AddRegisteredSeries(cartesianSeries);
                }
                if (cartesianSeries.YAxis != null)
                {
                    if (!Axes.Contains(cartesianSeries.YAxis))
                    {
                        Axes.Add(cartesianSeries.YAxis);
                        dependentSeriesAxes.Add(cartesianSeries.YAxis);
                    }
                    cartesianSeries.YAxis.Chart = this;
                    cartesianSeries.YAxis.AddRegisteredSeries(cartesianSeries);
                }
                if (cartesianSeries.IsSideBySide)
                {
                    // Any side-by-side series invalidates the slot map, so slots are rebuilt.
                    SideBySideSeriesPosition = null;
                }
            }

            BriteZo chart = this as BriteZo;

            // Legend items are updated only when the legend already has items or this is the only
            // series.
            if (chart.LegendItems.Count != 0 || (chart.LegendItems.Count == 0 && Series.Count == 1))
            {
                if (chartSeries.VisibleOnLegend)
                {
                    chart.LegendView?.NeedsLayoutAndDisplay();
                    // Accumulation series and data-point-based legends clear the legend items and
                    // request a full refresh. Other series insert items directly.
                    if (chartSeries is FTAccumulationSeries || chart.Legend.HasDataPointBasedLegend(chartSeries))
                    {
                        chart.LegendItems?.Clear();
                        chart.RequiredLegendRefresh = true;
                    }
                    else
                    {
                        chart.RequiredLegendRefresh = false;
                        if (waterfallSeries != null)
                        {
                            waterfallSeries.CreateWaterfallSeriesLegend();
                            // A waterfall series inserts one item for each entry in
                            // WaterfallLegends, at indices 0 to n-1. Other series insert one item
                            // at their index in Series.
                            for (int i = 0; i < waterfallSeries.WaterfallLegends.Count; i++)
                            {
                                chart.InsertLegendItemAt(i, chartSeries);
                            }
                        }
                        else
                            chart.InsertLegendItemAt(Series.IndexOf(chartSeries), chartSeries);
                    }
                }
            }
            // The series is notified only after its axes and legend are set up, and its segments
            // are reset last.
            chartSeries.OnAttachedToChart();
            ResetSegments();
        }
        #endregion
        #endregion
    }
}
