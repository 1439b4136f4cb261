using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using CoreAnimation;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Represents base class for all SERIES types.
    /// </summary>
    public abstract class FTSeries
    {
        #region Fields

        #region Private Readonly Fields

        internal readonly float DefaultSelectionStrokeWidth = 20f;
        /// <summary>
        /// Backing value for AnimationDuration, in seconds. Animate copies it to every segment, and
        /// AddMarkerAnimation passes it to UIView.Animate as the delay before the markers fade in.
        /// </summary>
        private double animationDuration = 1.0;
        /// <summary>
        /// A value of -1 means no data point is selected. ItemsSource resets it to -1 when an old
        /// source had already produced segments.
        /// </summary>
        private int actualSelectedDataPointIndex = -1;

        #endregion

        #region Private Fields

        /// <summary>
        /// Set by SuspendNotification and cleared at the end of ResumeNotification. While it is
        /// set, collection Add, Replace and Reset events are not applied, and item property changes
        /// are only recorded.
        /// </summary>
        private bool isNotificationSuspended = false;
        /// <summary>
        /// Raised by OnItemPropertyChanged while notifications are suspended, so that
        /// ResumeNotification knows it must re-read every item instead of only the appended ones.
        /// </summary>
        private bool isPropertyNotificationSuspended = false;

        /// <summary>
        /// isUpdateStarted records that an Add arrived during suspension. It is paired with
        /// UpdateStartedIndex, which keeps the index of the first such Add only.
        /// </summary>
        private bool isUpdateStarted = false;
        /// <summary>
        /// -1 means no pending append. GeneratePropertyPoints and GenerateDataTablePoints skip this
        /// many leading items, so a resume reads only the items added from that index on.
        /// </summary>
        private int UpdateStartedIndex = -1;

        /// <summary>
        /// Backing field for ListenPropertyChange. HookPropertyChangedEvent checks it again, so
        /// items are subscribed only while it is true.
        /// </summary>
        private bool listenPropertyChange;

        private BriteZoDataMarker dataMarker;

        private bool enableAnimation;

        private bool isSelected;

        private string name;

        private string label;

        private ChartValueType xValueType;

        private object itemsSource;

        private string xBindingPath;

        private BriteZoColorModel colorModel;

        private bool isComplexYProperty;

        /// <summary>
        /// One-shot flag. When it is true, the next UpdateOnSelection clears it instead of calling
        /// DidRaiseSeries, so a color-only change does not report a selection.
        /// </summary>
        private bool willRaiseSelectionEvent = false;

        private bool _enableTooltip;

        private UIColor selectedDataPointColor = ChartColor.CreateColor(81, 63, 63, 255);

        /// <summary>
        /// Starts as the empty color. SetGradient, ColorForLegendIcon and
        /// UpdateDataMarkerLabelBackground test it with ChartColor.IsEmpty to decide whether an
        /// explicit series color overrides the palettes and gradients.
        /// </summary>
        private UIColor color = ChartColor.CreateEmtpy();

        private float strokeWidth = 1.0f;

        private float alpha = 1.0f;

        /// <summary>
        /// True until data has been read. The IsLoading setter combines this flag across every
        /// visible series and technical indicator before clearing the chart's own loading state.
        /// </summary>
        private bool isLoading = true;

        private bool enableDataPointSelection;

        private BriteZoLegendIcon legendIcon = BriteZoLegendIcon.Circle;

        private bool visible = true;

        private bool visibleOnLegend = true;

        /// <summary>
        /// Owning chart, assigned through the Chart property. Many members cast it to BriteZo
        /// without a null check on the cast result, so the chart is expected to be a BriteZo.
        /// </summary>
        private ChartBase chart;

        /// <summary>
        /// Frame of the series renderer layer. DataPointIndexAtPoint subtracts its origin to turn
        /// touch coordinates into layer coordinates.
        /// </summary>
        private CGRect layerFrame;

        #endregion
        #endregion

        #region Protected Abstract Method

        /// <summary>
        /// Used to create segment.
        /// </summary>
        /// <returns>Returns ChartSegment.</returns>
        protected abstract BriteZoSegment CreateSegment();

        #endregion

        #region Internal Property

        /// <summary>
        /// Layer that DrawLayer draws into. It is created in Initialize and released in
        /// DisposeSeries.
        /// </summary>
        internal SeriesRenderer SeriesRenderer { get; set; }

        /// <summary>
        /// Raised by EnableAnimation, ItemsSource, OnBindingPathChanged and Animate. CanAnimate
        /// reads it to decide whether segments should play their entry animation.
        /// </summary>
        internal bool NeedToAnimateSeries { get; set; }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets value to listen the property changes.
        /// </summary>
        /// <value>
        /// <b>true</b> if need to listen the property changes; otherwise, <b>false</b>.
        /// </value>
        /// <remarks>
        /// After enbaling the listen <see cref="FTSeries.ListenPropertyChange"/> property, automatically series gets updated and also legend will get changes.
        /// </remarks>
        public bool ListenPropertyChange
        {
            get
            {
                // Plain read of the backing field. The setter below does the work of subscribing
                // or unsubscribing the items.
                return this.listenPropertyChange;
            }

            set
            {
                // An unchanged value returns here, which avoids walking every item again to
                // re-subscribe or unsubscribe.
                if (this.listenPropertyChange == value)
                {
                    return;
                }

                this.listenPropertyChange = value;

                // A DataTable is not enumerated as items. Its changes arrive through the row and
                // clear events hooked in HookAndUnhookCollectionChangedEvent, and
                // HookOrUnhookPropertyChangedEvent needs an IEnumerable source.
                if (!this.IsDataTable)
                {
                    this.HookOrUnhookPropertyChangedEvent();
                }

                // Redraws so the series reflects the data as it stands once listening has
                // switched.
                this.UpdateArea();
            }
        }

        /// <summary>
        ///  Gets the DataMarker.
        /// </summary>
        /// <value>The DataMarker.</value>
        public BriteZoDataMarker DataMarker
        {
            get
            {
                return this.dataMarker;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [enable animation].
        /// </summary>
        /// <value><c>true</c> if [enable animation]; otherwise, <c>false</c>.</value>
        /// <remarks>
        /// After setting this property value to <b>true</b>, series will appear with animation.
        /// <code lang="C#">
        /// <![CDATA[
        /// new FTScatterSeries() { EnableAnimation = true };
        /// ]]>
        /// </code>
        /// </remarks>
        public bool EnableAnimation
        {
            get
            {
                return this.enableAnimation;
            }

            set
            {
                this.enableAnimation = value;
                // Enabling animation also marks the series for its next animation pass; disabling
                // clears that mark, so CanAnimate returns false.
                this.NeedToAnimateSeries = this.enableAnimation;

                // Triangular series never get the marker fade-in flag. Animate makes the same
                // exclusion before it calls AddMarkerAnimation.
                this.NeedToStopMarkerAnimation = this.EnableAnimation && !(this is FTTriangularSeries);
            }
        }

        /// <summary>
        /// Gets or sets double value that defines the duration for the series animation.
        /// </summary>
        /// <value>
        /// The double value of animation duration.
        /// </value>
        /// <remarks>
        /// This determines the time that the series takes to play animation from start to end, after <see cref="FTSeries.EnableAnimation"/> property sets to true. 
        /// The default value of AnimationDuration is <b>1 sec</b>.
        /// <code lang="C#">
        /// <![CDATA[
        ///     funnelSeries.EnableAnimation = true;
        ///     funnelSeries.AnimationDuration = 2;
        /// 
        ///     doughnutSeries.EnableAnimation = true;
        ///     doughnutSeries.AnimationDuration = 0.2;
        /// 
        ///     circularSeries.EnableAnimation = true;
        ///     circularSeries.AnimationDuration = 0.2;
        /// ]]>
        /// </code>
        /// </remarks>
        public double AnimationDuration
        {
            // No validation is done. The value reaches the segments only when Animate runs and
            // reaches the markers only as the fade-in delay.
            get { return this.animationDuration; }
            set { this.animationDuration = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="FTSeries"/> is selected.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is selected; otherwise, <c>false</c>.
        /// </value>
        public bool IsSelected
        {
            get
            {
                // Read by GetFillColor, ColorForLegendIcon and the data marker color methods,
                // where a selected series takes the chart's selection color ahead of every other
                // choice.
                return this.isSelected;
            }

            internal set
            {
                // Only the flag changes. Nothing is redrawn here, so the caller must trigger the
                // repaint after changing it.
                if (value == this.isSelected)
                {
                    return;
                }

                this.isSelected = value;
            }
        }

        /// <summary>
        /// Gets or sets the actual index of the selected data point.
        /// </summary>        
        internal int ActualSelectedDataPointIndex
        {
            get { return this.actualSelectedDataPointIndex; }
            set
            {
                // Equal values are ignored. This is a bare store with no recoloring or events;
                // SelectedDataPointIndex is the setter that does the selection work.
                if (this.ActualSelectedDataPointIndex == value)
                {
                    return;
                }

                this.actualSelectedDataPointIndex = value;
            }
        }

        /// <summary>
        /// Gets or sets the index of the selected data point in series.
        /// </summary>
        /// <value>
        /// The index of the selected data point in series.
        /// </value>
        public int SelectedDataPointIndex
        {
            get
            {
                // Reads the same backing index that the internal ActualSelectedDataPointIndex
                // uses, so both views always agree.
                return this.ActualSelectedDataPointIndex;
            }
            set
            {
                // Re-selecting the current index does nothing, so no event is raised and no redraw
                // happens.
                if (this.ActualSelectedDataPointIndex == value)
                {
                    return;
                }

                // The old index is kept so that UpdateOnSelection can restore that segment's
                // normal color and reload the legend cells for both indices.
                this.PreviousSelectedDataPointIndex = this.ActualSelectedDataPointIndex;
                this.ActualSelectedDataPointIndex = value;
                // StopAnimation removes the segment animation layers and the marker animations
                // before the selected segment is recolored.
                this.StopAnimation();
                // Recolors the previous and the new segment, refreshes the legend and raises the
                // selection event if a selection behavior is attached.
                this.UpdateOnSelection();
                // Asks the chart for a layout pass so the new colors reach the drawn segments.
                this.ScheduleUpdateArea();
            }
        }

        /// <summary>
        /// Gets or sets the color of the selected data point in series.
        /// </summary>
        /// <value>
        /// The color of the selected data point in series.
        /// </value>
        public UIColor SelectedDataPointColor
        {
            get
            {
                // Used by GetFillColor, GetGradientColor, UpdateSegmentColor and the marker color
                // methods whenever the point at SelectedDataPointIndex is drawn as selected.
                return this.selectedDataPointColor;
            }
            set
            {
                if (this.selectedDataPointColor == value)
                {
                    return;
                }

                this.selectedDataPointColor = value;
                // The flag is set only when a selection behavior exists, because only then does
                // the UpdateOnSelection call below reach the event call that the flag suppresses
                // once.
                if (this.Chart != null && (this.Chart as BriteZo).SelectionBehavior() != null)
                {
                    this.willRaiseSelectionEvent = true;
                }

                // Repaints the selected segment with the new color. With no chart or no selection
                // behavior, UpdateOnSelection returns at once.
                this.UpdateOnSelection();
                this.ScheduleUpdateArea();
            }
        }

        /// <summary>
        /// Gets a value indicating the IsLinearData
        /// </summary>
        internal bool IsLinearData { get; set; } = true;

        /// <summary>
        /// Scratch value holding the most recently converted x. Each generation loop writes it,
        /// then compares it with the previous stored x to maintain IsLinearData.
        /// </summary>
        internal double XData { get; set; }

        /// <summary>
        /// Gets or sets name for the <see cref="FTSeries"/>.
        /// </summary>
        /// <value>
        /// The name of the <see cref="FTSeries"/>.
        /// </value>
        public string Name
        {
            get
            {
                // Name is only stored here. Its setter refreshes nothing.
                return this.name;
            }

            set
            {
                // A repeated value returns at once and triggers no work.
                if (this.name == value)
                {
                    return;
                }

                this.name = value;
            }
        }

        /// <summary>
        /// Gets or sets the color of the series.
        /// </summary>
        /// <value>
        /// The color of the series.
        /// </value>
        public UIColor Color
        {
            get
            {
                // May be the empty color from the field initializer. GetFillColor checks only for
                // null, while SetGradient checks ChartColor.IsEmpty.
                return this.color;
            }

            set
            {
                if (this.color == value)
                {
                    return;
                }

                // The new color is pushed to every existing segment through UpdateColor, which
                // also refreshes the legend, and then InvalidateRender repaints.
                this.color = value;
                this.UpdateColor();
                this.InvalidateRender();
            }
        }

        internal float StrokeWidth
        {
            get
            {
                return this.strokeWidth;
            }

            set
            {
                // Repeated values skip the per-segment update below.
                if (this.strokeWidth == value)
                {
                    return;
                }

                // UpdateStrokeWidth copies the width to every segment; segments added later get it
                // from Segments_CollectionChanged.
                this.strokeWidth = value;
                this.UpdateStrokeWidth();
                this.InvalidateRender();
            }
        }

        /// <summary>
        /// Gets or sets the series opacity value. The value ranges from 0.0 to 1.0.
        /// </summary>
        public float Alpha
        {
            get
            {
                // Applied to each segment by UpdateAlpha and to new segments when they are added.
                // The range 0.0 to 1.0 is not enforced here.
                return alpha;
            }

            set
            {
                // An unchanged alpha avoids walking the segments and repainting.
                if (alpha == value)
                {
                    return;
                }

                // Stored first because UpdateAlpha reads the property back for each segment.
                alpha = value;
                UpdateAlpha();
                InvalidateRender();
            }
        }

        /// <summary>
        /// Gets or sets the label text to show in the series legend.
        /// </summary>
        public string Label
        {
            get
            {
                // Text shown for this series' legend item when the legend has one item per series.
                return this.label;
            }
            set
            {
                // An unchanged label returns here, so the legend is not touched.
                if (this.label == value)
                {
                    return;
                }

                // Stored even when the legend is not updated below, so a later legend rebuild
                // picks up the new text.
                this.label = value;

                var chart = this.Chart as BriteZo;
                // When the chart is missing or not a BriteZo, when the legend is built per data
                // point, or when this is an accumulation series, no per-series legend item is
                // updated.
                if (chart == null || chart.Legend.HasDataPointBasedLegend(this) || this is FTAccumulationSeries)
                {
                    return;
                }

                // Copies the text to the first legend item whose Series is this series, then flags
                // the legend for refresh and schedules a redraw.
                this.UpdateLegendLabel(this);
                chart.RequiredLegendRefresh = true;
                this.Chart.ScheduleUpdateArea();
            }
        }

        /// <summary>
        /// Base answer false makes generation fill only yLists[0]. Series that read several y
        /// values override it to true, so that every y path fills its own list.
        /// </summary>
        internal virtual bool IsMultipleYPathRequired
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Base answer false. When an override returns true, CalculateDataPointPosition and the
        /// gradient end points swap the roles of the x and y axes.
        /// </summary>
        internal virtual bool IsActualTransposed
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Value kind of the x data, set during point generation and in SetIndividualPoint. It
        /// decides whether XValues is a List&lt;double&gt; or a List&lt;string&gt;.
        /// </summary>
        internal ChartValueType XAxisValueType
        {
            get
            {
                return this.xValueType;
            }

            set
            {
                // Direct store with no side effects. A change does not rebuild the x list by
                // itself.
                xValueType = value;
            }
        }

        internal bool IsDataTable
        {
            // True only for a System.Data.DataTable source. GeneratePoints then reads columns
            // instead of item properties.
            get { return ItemsSource != null ? ItemsSource is DataTable : false; }
        }

        /// <summary>
        /// Gets or sets a collection of item, that contains the value.
        /// </summary>
        public object ItemsSource
        {
            get
            {
                // May be any object. GeneratePoints handles IEnumerable sources and DataTables,
                // and ignores other kinds.
                return itemsSource;
            }
            set
            {
                // object.Equals means that assigning the same instance again is a no-op.
                // ReloadData relies on building a new list each time so that this check passes.
                if (object.Equals(this.itemsSource, value))
                {
                    return;
                }

                // Puts both the series and the chart into the loading state before the data is
                // replaced.
                this.UpdateIsLoadingProperties();

                // Clears the current x and y lists in place while ItemsSource still refers to the
                // old source, and drops per-point legend items, segments and labels.
                this.ResetData();

                // The old source is kept so its event subscriptions can be removed after the new
                // source is stored.
                var oldValue = this.itemsSource;
                if (oldValue != null && this.SegmentsCreated)
                {
                    // Selection is cleared only when the old source had produced segments, because
                    // an index into the old data means nothing in the new data.
                    this.ActualSelectedDataPointIndex = -1;
                }

                if (this.Chart != null)
                {
                    // Hides any trackball, since it may point at data that is about to go away.
                    this.Chart.TrackballDeactivate();
                }

                this.itemsSource = value;
                // Hook for subclasses, called after the new source is stored. The base version
                // does nothing.
                this.OnDataSourceChanged(oldValue, this.itemsSource);

                // Subscribes the collection or table events of the new source and unsubscribes
                // those of the old one, including the old items' PropertyChanged handlers.
                this.HookAndUnhookCollectionChangedEvent(oldValue, this.itemsSource);

                // New data replays the entry animation only when animation is enabled.
                this.NeedToAnimateSeries = this.EnableAnimation;

                var chart = this.Chart as BriteZo;

                if (chart != null && chart.Legend != null && chart.Legend.Visible)
                {
                    var legend = chart.Legend;

                    // Per-point legends list one item per data point, so they must be rebuilt;
                    // per-series legends are left as they are.
                    if (this is FTAccumulationSeries || legend.HasDataPointBasedLegend(this))
                    {
                        chart.RequiredLegendRefresh = true;

                        if (chart.LegendView?.CollectionView != null)
                        {
                            // Reloads the legend collection view immediately when it exists, in
                            // addition to flagging the refresh.
                            chart.LegendView.CollectionView.ReloadData();
                        }
                    }
                }

                if (this.EnableAnimation)
                {
                    // Triangular series are again left out of the marker fade-in.
                    this.NeedToStopMarkerAnimation = !(this is FTTriangularSeries);
                }

                if (this.ActualXAxis != null)
                {
                    // Allows the x axis to auto-scroll to the new data range.
                    this.ActualXAxis.CanAutoScroll = true;
                }

                if (this.ActualYAxis != null)
                {
                    // Same for the y axis.
                    this.ActualYAxis.CanAutoScroll = true;
                }

                // Schedules the redraw through the virtual ScheduleUpdateArea, so subclasses may
                // change how it is requested.
                this.ScheduleUpdateArea();
                // Clearing SegmentsCreated makes the next InternalCreateSegments call
                // CreateSegments for the new data.
                this.SegmentsCreated = false;
            }
        }

        /// <summary>
        /// Gets or sets a path to get value for x co-ordinate.
        /// </summary>
        public string XBindingPath
        {
            get
            {
                // Property path for the x value. It may be a plain name, a dotted path such as
                // "Point.X", or contain an indexer such as "Values[2]".
                return this.xBindingPath;
            }

            set
            {
                // An unchanged path does nothing. A null path is accepted and keeps the previous
                // XComplexPaths.
                if (object.Equals(this.xBindingPath, value))
                {
                    return;
                }

                this.xBindingPath = value;
                if (this.xBindingPath != null)
                {
                    // Splits the path for reflection walking, for example "Point.X" becomes
                    // ["Point","X"]. The complex-path generators and SetIndividualPoint read the x
                    // value through this array.
                    this.XComplexPaths = this.xBindingPath.Split('.');
                }

                // A new x path means the data must be read again, so both the series and the chart
                // enter the loading state.
                this.UpdateIsLoadingProperties();

                // Refreshes the legend, re-arms animation, resets stacking and side-by-side state,
                // and schedules a redraw.
                this.OnBindingPathChanged();
            }
        }

        /// <summary>
        /// Gets or sets colormodel for series.
        /// </summary>      
        public BriteZoColorModel ColorModel
        {
            get
            {
                // Series-level palette. GetFillColor and SetGradient consult it before the
                // chart-level palette.
                return this.colorModel;
            }

            set
            {
                // The same instance is ignored, so UpdateColor does not run again.
                if (this.colorModel == value)
                {
                    return;
                }

                this.colorModel = value;
                // The value must not be null, because the model's back-reference is set here. The
                // constructor assigns a model with the None palette.
                this.colorModel.Series = this;
                // Re-applies fill colors or gradients to every segment and refreshes the legend
                // colors.
                this.UpdateColor();
                this.InvalidateRender();
            }
        }

        /// <summary>
        /// Occurs when a data marker label is created.
        /// </summary>
        public event EventHandler<DataMarkerLabelCreatedEventArgs> DataMarkerLabelCreated;

        /// <summary>
        /// Visible data range on the x axis. Set and read by other chart code.
        /// </summary>
        internal DoubleRange VisibleXRange { get; set; }

        internal DoubleRange VisibleYRange { get; set; }

        /// <summary>
        /// Setting it to false clears the chart's loading state only when no series or indicator is
        /// still loading.
        /// </summary>
        internal bool IsLoading
        {
            get
            {
                return this.isLoading;
            }

            set
            {
                // A repeated value returns early and leaves the chart's state untouched.
                if (this.isLoading == value)
                {
                    return;
                }

                // Stored before the loops below, so this series no longer counts as loading when
                // VisibleSeries includes it.
                this.isLoading = value;

                if (!this.isLoading)
                {
                    // Any indicator still loading keeps the chart in the loading state. Requires
                    // the chart field to be set.
                    foreach (var indicator in this.chart.TechnicalIndicators)
                    {
                        if (indicator.isLoading)
                        {
                            return;
                        }
                    }

                    foreach (var series in this.chart.VisibleSeries)
                    {
                        // Checks the field directly, so a series changed through
                        // UpdateIsLoadingProperties is still counted as loading.
                        if (series.isLoading)
                        {
                            return;
                        }
                    }

                    // Reached only when every indicator and visible series has finished loading.
                    this.chart.IsLoading = false;
                }
                else
                {
                    // A single loading series marks the whole chart as loading at once.
                    this.chart.IsLoading = true;
                }
            }
        }

        /// <summary>
        /// Grouped x labels for category grouping. Other chart code fills and reads them.
        /// </summary>
        internal List<string> GroupedXValues { get; set; }

        internal IList<double>[] GroupedSeriesYValues { get; set; }

        /// <summary>
        /// GetXValues returns this list itself, not a copy, for category axes that are not arranged
        /// by index.
        /// </summary>
        internal List<double> GroupedXValuesIndexes { get; set; } = new List<double>();

        /// <summary>
        /// Maps a grouped x position to the data indices that share it. Other chart code fills it.
        /// </summary>
        internal Dictionary<double, List<int>> DistinctValuesIndexes { get; set; } = new Dictionary<double, List<int>>();

        internal List<object> GroupedActualData { get; set; } = new List<object>();

        internal List<object> GroupedActualDatas { get; set; } = new List<object>();

        internal bool IsGrouping
        {
            // Returns false only for a category axis that is not arranged by index when the series
            // is not a waterfall, histogram, polar/radar or accumulation series. Every other axis
            // or setting returns true.
            get
            {
                if (this.ActualXAxis is FTCategoryAxis &&
                    !(this.ActualXAxis as FTCategoryAxis).ArrangeByIndex)
                {
                    if (this is WaterfallSeries
                        || this is FTHistogramSeries
                        || this is FTPolarRadarSeriesBase
                        || this is FTAccumulationSeries)
                    {
                        return true;
                    }

                    return false;
                }

                return true;
            }
        }
        #endregion

        #region Internal Properties

        /// <summary>
        /// One array of dotted-path parts per y path, built by GeneratePoints. For example,
        /// "Sales.Total" becomes ["Sales","Total"].
        /// </summary>
        internal string[][] YComplexPaths { get; private set; }

        /// <summary>
        /// Gets or sets the collection of segments.
        /// </summary>
        /// <value>The segments.</value>
        public ObservableCollection<BriteZoSegment> Segments { get; internal set; }

        /// <summary>
        /// The same list instance as XValues after generation. Its element type is double or
        /// string, depending on XAxisValueType.
        /// </summary>
        internal IEnumerable ActualXValues { get; set; }

        /// <summary>
        /// The array of y lists passed to GeneratePoints, one list per y path. It is filled in
        /// place, so the subclass's own lists receive the values.
        /// </summary>
        internal IList<double>[] SeriesYValues { get; private set; }

        /// <summary>
        /// The same array as SeriesYValues. ResumeNotification passes it back into GeneratePoints
        /// to append new values.
        /// </summary>
        internal IList<double>[] ActualSeriesYValues { get; private set; }

        /// <summary>
        /// The y paths of the last GeneratePoints call. OnItemPropertyChanged matches changed
        /// property names against them.
        /// </summary>
        internal string[] YPaths { get; private set; }
        /// <summary>
        /// Gets or sets a output values.
        /// </summary>
        /// <value> The X value. </value>
        internal IEnumerable XValues { get; set; }

        /// <summary>
        /// Gets or sets a boolean value that decides whether segments are created or not.
        /// </summary>
        internal bool SegmentsCreated { get; set; }

        /// <summary>
        /// One label per data point. ClearUnUsedDataMarkerLabels trims the extra entries when the
        /// data shrinks.
        /// </summary>
        internal List<DataMarkerLabel> DataMarkerLabels { get; set; }

        /// <summary>
        /// Gets the X axis.
        /// </summary>
        public virtual FTAxis ActualXAxis { get; }

        /// <summary>
        /// Gets the Y axis.
        /// </summary>
        public virtual FTAxis ActualYAxis { get; }

        /// <summary>
        /// Source items in the same order as XValues and every y list, so index i in each refers to
        /// the same item.
        /// </summary>
        internal List<object> ActualData { get; set; }

        /// <summary>
        /// Parts of XBindingPath split on '.', read by GenerateComplexPropertyPoints and
        /// SetIndividualPoint.
        /// </summary>
        internal string[] XComplexPaths { get; set; }

        /// <summary>
        /// Index found by the last SeriesContainsPoint hit test, used to show a tooltip for that
        /// point.
        /// </summary>
        internal int TooltipDataPointIndex { get; set; }

        internal bool IsScatterSeries
        {
            // True for both scatter kinds. CalculateAutoPositionForDataMarkerLabels uses it to
            // offset labels by the scatter height.
            get { return this is FTScatterSeries || this is FTFastScatterSeries; }
        }

        internal virtual bool IsSideBySide
        {
            // Base answer false. When an override returns true, data changes re-compute
            // side-by-side widths and rebuild every series' segments.
            get
            {
                return false;
            }
        }

        internal virtual bool IsStacked
        {
            // Base answer false. Together with IsSideBySide, it decides whether a visibility
            // change resets the segments of all series.
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Animation progress value, set to 1 in the constructor.
        /// </summary>
        internal float AnimationValue { get; set; }
        #endregion

        #region Constructor

        public FTSeries()
        {
            // Segments must exist before ColorModel is assigned, because the ColorModel setter
            // runs UpdateColor over them.
            this.Segments = new ObservableCollection<BriteZoSegment>();
            // Assigning through the setter links the model back to this series. UpdateColor skips
            // the data marker through its null-conditional call and returns before the legend code
            // because there is no chart yet.
            this.ColorModel = new BriteZoColorModel(BriteZoColorPalette.None);
            // From here on, every segment added receives its paint, colors, stroke width and alpha
            // automatically.
            this.Segments.CollectionChanged += this.Segments_CollectionChanged;
            // Starts at 1.
            this.AnimationValue = 1;
            // The marker is created after the color model, so the earlier UpdateColor call found
            // no marker to update.
            this.dataMarker = new BriteZoDataMarker(this);
            DataMarkerLabels = new List<DataMarkerLabel>();
            // Builds the two renderers. The chart field is still null at this point.
            this.Initialize();
        }

        #endregion

        #region Methods
        internal List<double> GetXValues()
        {
            // No x values have been generated yet, so there is nothing to return.
            if (this.ActualXValues == null)
            {
                return null;
            }

            var xIndexValues = 0d;
            // Null when x values are strings, which forces the index path below.
            var xValues = this.ActualXValues as List<double>;
            // Category-style axes and string x values are plotted by position, not by value.
            if (this.IsIndexed || xValues == null)
            {
                var categoryAxis = this.ActualXAxis as FTCategoryAxis;
                // A category axis that is not arranged by index plots grouped positions, except
                // for waterfall, histogram and polar/radar series.
                if (categoryAxis != null && !categoryAxis.ArrangeByIndex)
                {
                    if (!(this is WaterfallSeries)
                        && !(this is FTHistogramSeries)
                        && !(this is FTPolarRadarSeriesBase))
                    {
                        // Returns the grouped index list itself, so the caller must not modify it.
                        xValues = this.GroupedXValuesIndexes;

                        return xValues;
                    }
                }

                // Replaces each x with its ordinal through a counter captured by the lambda. For
                // example, ["Jan","Feb","Mar"] or [5, 9, 12] both become [0, 1, 2].
                xValues = xValues != null ? xValues.Select(val => { var index = xIndexValues; xIndexValues += 1; return index; }).ToList() :
                                            (this.ActualXValues as List<string>).Select(val => { var index = xIndexValues; xIndexValues += 1; return index; }).ToList();
            }

            // For a non-indexed numeric axis this is the stored x list itself, not a copy.
            return xValues;
        }

        internal object GetActualXValue(int index)
        {
            // Indices at or past DataCount return null instead of throwing.
            if (index >= this.DataCount)
            {
                return null;
            }

            if (this.XAxisValueType == ChartValueType.String)
            {
                // String x values are returned as stored.
                return (this.XValues as IList<string>)[index];
            }
            else if (this.XAxisValueType == ChartValueType.DateTime)
            {
                // Date x values are stored as OLE Automation dates. They are converted back and
                // formatted with the "MM/dd/yyyy" pattern.
                return (this.XValues as IList<double>)[index].FromOADate().ToString("MM/dd/yyyy");
            }
            else if (this.XAxisValueType == ChartValueType.Logarithmic || this.XAxisValueType == ChartValueType.Double || this.XAxisValueType == ChartValueType.TimeSpan)
            {
                // Numeric, logarithmic and time-span values are returned boxed as stored. Time
                // spans are stored as total milliseconds.
                return (this.XValues as IList)[index];
            }

            // Any other value type is also returned raw.
            return (this.XValues as IList)[index];
        }

        internal bool IsIndexed
        {
            get
            {
                // True for both category axis kinds. GetXValues then plots points by position
                // instead of by x value.
                return this.ActualXAxis is FTCategoryAxis || this.ActualXAxis is FTDateTimeCategoryAxis;
            }
        }

        /// <summary>
        /// Calculates the position of dataMarker label.
        /// </summary>
        /// <returns>The data marker position.</returns>
        /// <param name="dataMarkerLabel">Data marker label.</param>
        /// <param name="labelSize">Label size.</param>
        /// <param name="labelPoint">Label point.</param>
        /// <param name="padding">Padding.</param>
        /// <param name="isCustomView">If set to <c>true</c> is custom view.</param>
        internal virtual PointF CalculateDataMarkerLabelPosition(DataMarkerLabel dataMarkerLabel, SizeF labelSize, PointF labelPoint, float padding, bool isCustomView)
        {
            // The label style chosen in OnDataMarkerLabelCreated decides whether the label sits
            // above or below the point.
            var labelStyle = dataMarkerLabel.ActualLabelStyle;
            if (labelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Outer)
            {
                // Outer moves the label up, since UIKit y grows downward. For a point at y=100,
                // height 20 and padding 5, the result is 100-10-5=85.
                labelPoint.Y = labelPoint.Y - (labelSize.Height / 2) - padding;
            }
            else if (labelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Inner)
            {
                // Inner moves it down by the same amount: 100+10+5=115. Any other position returns
                // the point unchanged.
                labelPoint.Y = labelPoint.Y + (labelSize.Height / 2) + padding;
            }

            return labelPoint;
        }

        internal PointF CalculateAutoPositionForDataMarkerLabels(float x, float y, SizeF labelSize, float padding, bool isCustomView, float borderWidth)
        {
            // The x connector offset stays 0, so the scatter-specific x adjustments below add or
            // subtract nothing.
            float defaultXconnectorHeight = 0;
            float defaultYconnectorHeight = 0;

            var scatterSeries = this as FTScatterSeries;
            var fastScatterSeries = this as FTFastScatterSeries;
            if (this.IsScatterSeries)
            {
                // Scatter labels with no connector line are pushed away from the edge by half the
                // scatter height, scaled by the screen density. IsScatterSeries ensures that one
                // of the two casts is non-null.
                defaultYconnectorHeight = this.DataMarker.ConnectorLineStyle.ConnectorHeight > 0 ? 0 : (float)((scatterSeries != null ? scatterSeries.ScatterHeight : fastScatterSeries.ScatterHeight) / 2) * ChartBase.Density;
            }

            // A standard label is centered on x, so half its width plus padding must fit. A custom
            // view is left-aligned on x, so only x itself is tested.
            if (x - (isCustomView ? 0 : (labelSize.Width / 2) + padding) <= 0)
            {
                // Clamps to the left edge. For width 40, padding 5 and border 1, a standard label
                // at x=10 fails 10-25<=0 and moves to 20+5+1=26.
                x = (isCustomView ? padding : ((labelSize.Width / 2) + padding + borderWidth));
                if (this.IsScatterSeries)
                {
                    x += defaultXconnectorHeight;
                }
            }
            else if (x + (isCustomView ? labelSize.Width : (labelSize.Width / 2) + padding) >= this.Chart.ActualSeriesClipRect.Width)
            {
                // Clamps to the right edge of the series clip rect. With a clip width of 300 and
                // the same label, x=290 fails 290+25>=300 and moves to 300-20-5-1=274.
                x = this.Chart.ActualSeriesClipRect.Width - (isCustomView ? labelSize.Width : (labelSize.Width / 2)) - padding - borderWidth;
                if (this.IsScatterSeries)
                {
                    x -= defaultXconnectorHeight;
                }
            }

            // The same rule vertically: a standard label is centered on y, a custom view is
            // top-aligned.
            if (y - (isCustomView ? 0 : (labelSize.Height / 2) + padding) <= 0)
            {
                // Clamps below the top edge, adding the scatter offset afterwards when it applies.
                y = isCustomView ? padding : ((labelSize.Height / 2) + padding + borderWidth);
                if (this.IsScatterSeries)
                {
                    y += defaultYconnectorHeight;
                }
            }
            else if (y + (isCustomView ? labelSize.Height : (labelSize.Height / 2) + padding) >= this.Chart.ActualSeriesClipRect.Height)
            {
                // Clamps above the bottom edge of the clip rect, subtracting the scatter offset
                // for scatter series.
                y = this.Chart.ActualSeriesClipRect.Height - (isCustomView ? labelSize.Height : (labelSize.Height / 2)) - padding - borderWidth;
                if (this.IsScatterSeries)
                {
                    y -= defaultYconnectorHeight;
                }
            }

            // Only the x and y that crossed an edge change; coordinates that fit are returned as
            // given.
            return new PointF(x, y);
        }

        internal bool CanAnimate()
        {
            // EnableAnimation is the user's setting; NeedToAnimateSeries is raised again by data,
            // binding and Animate calls and lowered once the animation has started, which then
            // runs while the segments hold their animation layers (the next layout drops them).
            return this.EnableAnimation && (this.NeedToAnimateSeries || this.Segments.Any(segment => segment.ActualAnimationLayer != null));
        }

        protected void ClearUnUsedDataMarkerLabels(int dataCount)
        {
            // Nothing to trim when there are no more labels than data points.
            if (this.DataMarkerLabels.Count <= dataCount)
            {
                return;
            }

            // The original count is captured in j because the list shrinks inside the loop. With 7
            // labels and dataCount 4, three removals at index 4 leave 4 labels.
            for (int j = this.DataMarkerLabels.Count, i = dataCount; i < j; i++)
            {
                this.DataMarkerLabels.RemoveAt(dataCount);
            }
        }

        #region PointsGenerationion

        /// <summary>
        /// Generates the points.
        /// </summary>
        /// <param name="yPaths">The y paths.</param>
        /// <param name="yValueLists">The y value lists.</param>
        protected void GeneratePoints(string[] yPaths, params IList<double>[] yValueLists)
        {
            // Without y paths nothing is read, and the previous lists stay as they are.
            if (yPaths == null)
            {
                return;
            }

            // Reset on every call, so it reflects only the paths passed this time.
            this.isComplexYProperty = false;
            bool isYPath = false;

            // Rebuilt on each call, with one slot per y path.
            this.YComplexPaths = new string[yPaths.Length][];
            for (int i = 0; i < yPaths.Length; i++)
            {
                // An empty y path normally aborts before any list is touched.
                if (string.IsNullOrEmpty(yPaths[i]))
                {
                    // A range column series with a single y list stops scanning at the first empty
                    // path but still generates. The remaining YComplexPaths slots stay null.
                    if (this is FTRangeColumnSeries && !this.IsMultipleYPathRequired)
                    {
                        break;
                    }

                    return;
                }

                // Split on '.' for reflection walking. A plain name becomes a one-element array.
                this.YComplexPaths[i] = yPaths[i].Split('.');
                // A dot in any y path sends generation to the reflection path walker instead of
                // single-property reads.
                if (yPaths[i].Contains("."))
                {
                    this.isComplexYProperty = true;
                }

                // An indexer in any y path needs the array-aware getter.
                if (yPaths[i].Contains("["))
                {
                    isYPath = true;
                }
            }

            // The caller's lists become the series' y storage. The generators append to them in
            // place, so the subclass sees the values in its own lists.
            var actualSeriesValues = this.SeriesYValues = this.ActualSeriesYValues = yValueLists;

            this.YPaths = yPaths;
            // While notifications are suspended, an existing ActualData list is kept so that a
            // resume appends to it. Otherwise a fresh list replaces it.
            if ((!this.isNotificationSuspended) || this.ActualData == null)
            {
                this.ActualData = new List<object>();
            }

            // Needs both a source and an x path. The y storage assigned above stays as it is.
            if (this.ItemsSource == null || string.IsNullOrEmpty(this.XBindingPath))
            {
                return;
            }

            // DataTable does not implement IEnumerable, so it skips this branch and reaches the
            // DataTable branch below.
            if (this.ItemsSource is IEnumerable)
            {
                // An indexer in the x path or in any y path selects GetArrayPropertyValue, which
                // also walks plain dotted parts.
                if (this.XBindingPath.Contains("[") | isYPath)
                {
                    this.GenerateComplexPropertyPoints(yPaths, actualSeriesValues, GetArrayPropertyValue);
                    return;
                }

                // A dotted path without indexers uses GetPropertyValue, which rejects array-valued
                // results.
                if (this.XBindingPath.Contains(".") || this.isComplexYProperty)
                {
                    this.GenerateComplexPropertyPoints(yPaths, actualSeriesValues, GetPropertyValue);
                    return;
                }

                // Plain property names use a single FastReflection accessor per path, which is
                // also the only generator here that honors UpdateStartedIndex among the
                // IEnumerable paths.
                this.GeneratePropertyPoints(yPaths, actualSeriesValues);

                return;
            }

            // Sources that are neither IEnumerable nor DataTable produce no points.
            if (!this.IsDataTable)
            {
                return;
            }

            // Reads named columns from each row. The x column and every y column must exist.
            this.GenerateDataTablePoints(this.YPaths, actualSeriesValues);
        }

        /// <summary>
        /// Shared signature of GetPropertyValue and GetArrayPropertyValue, so
        /// GenerateComplexPropertyPoints can take either reader.
        /// </summary>
        private delegate object GetReflectedProperty(object obj, string[] paths);

        /// <summary>
        /// Gets the property value.
        /// </summary>
        /// <returns>The property value.</returns>
        /// <param name="obj">Object.</param>
        /// <param name="paths">Paths.</param>
        private static object GetPropertyValue(object obj, string[] paths)
        {
            // Walks one path part at a time: ["Point","X"] reads obj.Point and then .X from that
            // result.
            object options = obj;
            for (int i = 0; i < paths.Length; i++)
            {
                options = ReflectedObject(options, paths[i]);
            }

            // Array results are treated as missing and return null. Scalars, objects and null pass
            // through.
            if (options == null || !options.GetType().IsArray)
            {
                return options;
            }

            return null;
        }

        /// <summary>
        /// Reflecteds the object.
        /// </summary>
        /// <returns>The object.</returns>
        /// <param name="parentObj">Parent object.</param>
        /// <param name="actualPath">Actual path.</param>
        private static object ReflectedObject(object parentObj, string actualPath)
        {
            // A new accessor is created for every path part on every item, because each part may
            // resolve on a different type.
            var fastReflection = new FastReflection();

            // Returns null when the property name cannot be bound on the object.
            if (!fastReflection.SetPropertyName(actualPath, parentObj))
            {
                return null;
            }

            return fastReflection.GetValue(parentObj);
        }

        /// <summary>
        /// Gets the array property value.
        /// </summary>
        /// <returns>The array property value.</returns>
        /// <param name="obj">Object.</param>
        /// <param name="paths">Paths.</param>
        private static object GetArrayPropertyValue(object obj, string[] paths)
        {
            // Walks parts such as ["Data","Values[2]"]. Indexed parts read a list element; plain
            // parts read a property.
            object innerObject = obj;
            for (int i = 0; i < paths.Length; i++)
            {
                string path = paths[i];
                if (path.Contains("["))
                {
                    // Parses the number between the brackets: "Values[2]" gives 2. A non-numeric
                    // index makes Convert.ToInt32 throw.
                    int index = Convert.ToInt32(path.Substring(path.IndexOf('[') + 1, path.IndexOf(']') - path.IndexOf('[') - 1));
                    // Removes everything from '[' on, leaving the property name "Values".
                    string actualPath = path.Replace(path.Substring(path.IndexOf('[')), string.Empty);
                    object outerObject = ReflectedObject(innerObject, actualPath);
                    if (outerObject == null)
                    {
                        return null;
                    }

                    IList list = outerObject as IList;
                    // The property must be an IList with more than index items, otherwise the
                    // whole value is null.
                    if (list == null || list.Count <= index)
                    {
                        return null;
                    }

                    // The element becomes the object for the next path part.
                    innerObject = list[index];
                }
                else
                {
                    innerObject = ReflectedObject(innerObject, path);
                    if (innerObject == null)
                    {
                        return null;
                    }

                    // An array reached through a plain part cannot be plotted, so the value is
                    // null.
                    if (innerObject.GetType().IsArray)
                    {
                        return null;
                    }
                }
            }

            // The last part's value, which may itself be null.
            return innerObject;
        }

        /// <summary>
        /// Gets the type of the data.
        /// </summary>
        /// <returns>The data type.</returns>
        /// <param name="xValue">X value.</param>
        internal static ChartValueType GetDataType(object xValue)
        {
            // NSString and NSDate are recognized alongside the .NET types, so native values pick
            // the same value kind.
            bool isNSString = xValue is NSString;
            bool isNSDate = xValue is NSDate;

            if (xValue is string || xValue is string[] || isNSString)
            {
                // A string or string array means category-style x values.
                return ChartValueType.String;
            }
            else if (xValue is DateTime || xValue is DateTime[] || isNSDate)
            {
                return ChartValueType.DateTime;
            }
            else if (xValue is TimeSpan || xValue is TimeSpan[])
            {
                return ChartValueType.TimeSpan;
            }

            // Everything else, including null and numbers, maps to Double; Logarithmic is never
            // returned.
            return ChartValueType.Double;
        }

        /// <summary>
        /// Gets the type of the data.
        /// </summary>
        /// <returns>The data type.</returns>
        /// <param name="itemSource">Item source.</param>
        /// <param name="paths">Paths.</param>
        internal static ChartValueType GetDataType(IEnumerable itemSource, string[] paths)
        {
            // Only the first item decides the type. An empty source yields a null value and
            // therefore Double.
            var enumerator = itemSource.GetEnumerator();
            object xValue = null;
            if (enumerator.MoveNext())
            {
                xValue = GetArrayPropertyValue(enumerator.Current, paths);
            }

            return GetDataType(xValue);
        }

        /// <summary>
        /// Schedule the update area.
        /// </summary>
        protected virtual void ScheduleUpdateArea()
        {
            // Without a chart there is nothing to redraw. Overrides may schedule the update
            // differently.
            if (this.Chart == null)
            {
                return;
            }

            this.Chart.ScheduleUpdateArea();
        }

        internal void UpdateIsLoadingProperties()
        {
            // Marks the chart as loading directly, without the aggregation in the IsLoading
            // setter.
            if (this.chart != null)
            {
                this.chart.IsLoading = true;
            }

            // Writes the field, not the property, so the chart-wide checks in the IsLoading setter
            // do not run.
            this.isLoading = true;
        }

        /// <summary>
        /// Gets the type of the data.
        /// </summary>
        /// <returns>The data type.</returns>
        /// <param name="fastReflection">Fast reflection.</param>
        /// <param name="dataSource">Data source.</param>
        internal static ChartValueType GetDataType(FastReflection fastReflection, IEnumerable dataSource)
        {
            // No source counts as numeric data.
            if (dataSource == null)
            {
                return ChartValueType.Double;
            }

            var enumerator = dataSource.GetEnumerator();
            object xValue = null;

            if (enumerator.MoveNext())
            {
                // Leading items whose value is null are skipped, and the first non-null value
                // decides. For [null, null, 3.5] the type is Double; for [null, "A"] it is String.
                do
                {
                    xValue = fastReflection.GetValue(enumerator.Current);
                }
                while (enumerator.MoveNext() && xValue == null);
            }

            // When every value is null, GetDataType receives null and returns Double.
            return GetDataType(xValue);
        }

        /// <summary>
        /// Generates the Property points.
        /// </summary>
        /// <param name="yPaths">The y paths.</param>
        /// <param name="yLists">The y lists.</param>
        private void GeneratePropertyPoints(string[] yPaths, params IList<double>[] yLists)
        {
            // The ItemsSource is enumerable here because GeneratePoints checked it before calling.
            var source = this.ItemsSource as IEnumerable;
            var enumerator = source.GetEnumerator();

            // An empty source adds nothing and leaves the property subscriptions untouched.
            if (!enumerator.MoveNext())
            {
                return;
            }

            // The enumerator already sits on item 0, so k extra moves land on item k. With
            // UpdateStartedIndex 3 reading starts at the fourth item; -1 skips nothing.
            for (int i = 0; i < this.UpdateStartedIndex; i++)
            {
                enumerator.MoveNext();
            }

            // The first item read binds every accessor, so all items are expected to share its
            // property layout.
            var innerObject = enumerator.Current;
            var fastReflection = new FastReflection();
            // A missing x property or an array item stops generation before any value is added.
            if (!fastReflection.SetPropertyName(this.XBindingPath, innerObject) || fastReflection.IsArray(innerObject))
            {
                return;
            }

            // Type detection enumerates the source again from its first item, so it is not
            // affected by the skip above.
            this.XAxisValueType = GetDataType(fastReflection, source);
            // Every numeric-like kind is stored in a List<double>. An existing list of that type
            // is reused, so a resume appends to the values already stored.
            if (this.XAxisValueType == ChartValueType.DateTime ||
                this.XAxisValueType == ChartValueType.Double ||
                this.XAxisValueType == ChartValueType.Logarithmic ||
                this.XAxisValueType == ChartValueType.TimeSpan)
            {
                if (!(this.ActualXValues is List<double>))
                {
                    this.ActualXValues = this.XValues = new List<double>();
                }
            }
            else if (!(this.ActualXValues is List<string>))
            {
                // A List<string> is created only when the current list is not already one.
                this.ActualXValues = this.XValues = new List<string>();
            }

            if (this.IsMultipleYPathRequired)
            {
                List<FastReflection> yReflectionCollection = new List<FastReflection>();
                // An empty first path means there is nothing to read, even when several y lists
                // are expected.
                if (string.IsNullOrEmpty(yPaths[0]))
                {
                    return;
                }

                // Every y path must bind on the first item. A single failure aborts before any
                // value is added.
                for (int i = 0; i < yPaths.Length; i++)
                {
                    var yFastRelection = new FastReflection();
                    if (!yFastRelection.SetPropertyName(yPaths[i], innerObject) || yFastRelection.IsArray(innerObject))
                    {
                        return;
                    }

                    yReflectionCollection.Add(yFastRelection);
                }

                // String x values are stored as text; a null value becomes an empty string.
                if (this.XAxisValueType == ChartValueType.String)
                {
                    IList<string> newXValues = this.XValues as List<string>;
                    do
                    {
                        var innerXValue = fastReflection.GetValue(enumerator.Current);
                        newXValues.Add(innerXValue != null ? innerXValue.ToString() : string.Empty);

                        for (int i = 0; i < yReflectionCollection.Count; i++)
                        {
                            var innerYValue = yReflectionCollection[i].GetValue(enumerator.Current);
                            // Each y list i receives the value read through y path i, converted by
                            // ChartUtils.ConvertToDouble.
                            yLists[i].Add(ChartUtils.ConvertToDouble(innerYValue));
                        }

                        this.ActualData.Add(enumerator.Current);
                    }
                    while (enumerator.MoveNext());
                    // DataCount is the length of the x list, which includes any values kept from
                    // before a resume.
                    this.DataCount = newXValues.Count;
                }
                else if (this.XAxisValueType == ChartValueType.Double ||
                         this.XAxisValueType == ChartValueType.Logarithmic)
                {
                    // Double and Logarithmic x values both go into the numeric list unchanged
                    // after conversion.
                    IList<double> newXValues = this.XValues as List<double>;
                    do
                    {
                        var innerXValue = fastReflection.GetValue(enumerator.Current);
                        this.XData = ChartUtils.ConvertToDouble(innerXValue);

                        // IsLinearData turns false as soon as an x does not exceed the previous
                        // one. For 1, 2, 2 it turns false at the third value.
                        if (this.IsLinearData && newXValues.Count > 0 && this.XData <= newXValues[newXValues.Count - 1])
                        {
                            this.IsLinearData = false;
                        }

                        newXValues.Add(this.XData);

                        for (int i = 0; i < yReflectionCollection.Count; i++)
                        {
                            var innerYValue = yReflectionCollection[i].GetValue(enumerator.Current);
                            yLists[i].Add(ChartUtils.ConvertToDouble(innerYValue));
                        }

                        this.ActualData.Add(enumerator.Current);
                    }
                    while (enumerator.MoveNext());
                    this.DataCount = newXValues.Count;
                }
                else if (this.XAxisValueType == ChartValueType.DateTime)
                {
                    IList<double> newXValues = this.XValues as List<double>;
                    do
                    {
                        var innerXValue = fastReflection.GetValue(enumerator.Current);
                        this.XData = ChartUtils.ConvertToDouble(innerXValue);

                        if (this.IsLinearData && newXValues.Count > 0 && this.XData <= newXValues[newXValues.Count - 1])
                        {
                            this.IsLinearData = false;
                        }

                        newXValues.Add(this.XData);

                        for (int i = 0; i < yReflectionCollection.Count; i++)
                        {
                            var innerYValue = yReflectionCollection[i].GetValue(enumerator.Current);
                            yLists[i].Add(ChartUtils.ConvertToDouble(innerYValue));
                        }

                        this.ActualData.Add(enumerator.Current);
                    }
                    while (enumerator.MoveNext());

                    this.DataCount = newXValues.Count;
                }
                else if (this.XAxisValueType == ChartValueType.TimeSpan)
                {
                    IList<double> newXValues = this.XValues as List<double>;
                    do
                    {
                        var innerXValue = fastReflection.GetValue(enumerator.Current);
                        // Time spans are stored as total milliseconds, so 1.5 seconds becomes
                        // 1500. The value must be a non-null TimeSpan, or the cast throws.
                        this.XData = ((TimeSpan)innerXValue).TotalMilliseconds;

                        if (this.IsLinearData && newXValues.Count > 0 && this.XData <= newXValues[newXValues.Count - 1])
                        {
                            this.IsLinearData = false;
                        }

                        newXValues.Add(this.XData);

                        for (int i = 0; i < yReflectionCollection.Count; i++)
                        {
                            var innerYValue = yReflectionCollection[i].GetValue(enumerator.Current);
                            yLists[i].Add(ChartUtils.ConvertToDouble(innerYValue));
                        }

                        this.ActualData.Add(enumerator.Current);
                    }
                    while (enumerator.MoveNext());

                    this.DataCount = newXValues.Count;
                }
            }
            else
            {
                // Single-y series fill only yLists[0].
                var combinedPath = string.Empty;

                // Range column series with one y list take the first non-empty path, so either the
                // high or the low path may be the one set.
                if (this is FTRangeColumnSeries && !this.IsMultipleYPathRequired)
                {
                    for (int i = 0; i < yPaths.Length; i++)
                    {
                        if (!string.IsNullOrEmpty(yPaths[i]))
                        {
                            combinedPath = yPaths[i];
                            break;
                        }
                    }
                }
                else
                {
                    // Other series require the first path and abort when it is empty.
                    if (string.IsNullOrEmpty(yPaths[0]))
                    {
                        return;
                    }

                    combinedPath = yPaths[0];
                }

                // The y path must bind on the first item as well, or nothing is generated.
                var yfastReflection = new FastReflection();
                if (!yfastReflection.SetPropertyName(combinedPath, innerObject) || yfastReflection.IsArray(innerObject))
                {
                    return;
                }

                // The only y list that is written in this branch.
                IList<double> newYValues = yLists[0];

                if (this.XAxisValueType == ChartValueType.String)
                {
                    IList<string> newXValues = this.XValues as List<string>;
                    do
                    {
                        var innerXValue = fastReflection.GetValue(enumerator.Current);
                        var innerYValue = yfastReflection.GetValue(enumerator.Current);

                        // A null x becomes an empty string, keeping the x and y lists the same
                        // length.
                        newXValues.Add(innerXValue != null ? innerXValue.ToString() : string.Empty);
                        newYValues.Add(ChartUtils.ConvertToDouble(innerYValue));

                        this.ActualData.Add(enumerator.Current);
                    }
                    while (enumerator.MoveNext());
                    this.DataCount = newXValues.Count;
                }
                else if (this.XAxisValueType == ChartValueType.Double ||
                         this.XAxisValueType == ChartValueType.Logarithmic)
                {
                    IList<double> newXValues = this.XValues as List<double>;
                    do
                    {
                        var innerXValue = fastReflection.GetValue(enumerator.Current);
                        var innerYValue = yfastReflection.GetValue(enumerator.Current);

                        this.XData = ChartUtils.ConvertToDouble(innerXValue);

                        // The same increasing-x test as in the multi-y branch.
                        if (this.IsLinearData && newXValues.Count > 0 && this.XData <= newXValues[newXValues.Count - 1])
                        {
                            this.IsLinearData = false;
                        }

                        newXValues.Add(this.XData);
                        newYValues.Add(ChartUtils.ConvertToDouble(innerYValue));

                        this.ActualData.Add(enumerator.Current);
                    }
                    while (enumerator.MoveNext());
                    this.DataCount = newXValues.Count;
                }
                else if (this.XAxisValueType == ChartValueType.DateTime)
                {
                    IList<double> newXValues = this.XValues as List<double>;
                    do
                    {
                        var innerXValue = fastReflection.GetValue(enumerator.Current);
                        var innerYValue = yfastReflection.GetValue(enumerator.Current);

                        this.XData = ChartUtils.ConvertToDouble(innerXValue);

                        if (this.IsLinearData && newXValues.Count > 0 && this.XData <= newXValues[newXValues.Count - 1])
                        {
                            this.IsLinearData = false;
                        }

                        newXValues.Add(this.XData);
                        newYValues.Add(ChartUtils.ConvertToDouble(innerYValue));

                        this.ActualData.Add(enumerator.Current);
                    }
                    while (enumerator.MoveNext());

                    this.DataCount = newXValues.Count;
                }
                else if (this.XAxisValueType == ChartValueType.TimeSpan)
                {
                    IList<double> newXValues = this.XValues as List<double>;
                    do
                    {
                        var innerXValue = fastReflection.GetValue(enumerator.Current);
                        var innerYValue = yfastReflection.GetValue(enumerator.Current);

                        // Milliseconds again, so time spans compare like numbers on the axis.
                        this.XData = ((TimeSpan)innerXValue).TotalMilliseconds;

                        if (this.IsLinearData && newXValues.Count > 0 && this.XData <= newXValues[newXValues.Count - 1])
                        {
                            this.IsLinearData = false;
                        }

                        newXValues.Add(this.XData);
                        newYValues.Add(ChartUtils.ConvertToDouble(innerYValue));

                        this.ActualData.Add(enumerator.Current);
                    }
                    while (enumerator.MoveNext());

                    this.DataCount = newXValues.Count;
                }
            }

            // After generation, the items are subscribed or unsubscribed according to
            // ListenPropertyChange.
            this.HookOrUnhookPropertyChangedEvent();
        }

        /// <summary>
        /// Generates the Datatable points.
        /// </summary>
        /// <param name="yPaths">The y paths.</param>
        /// <param name="yLists">The y lists.</param>
        private void GenerateDataTablePoints(string[] yPaths, params IList<double>[] yLists)
        {
            // ItemsSource is a DataTable here because GeneratePoints checked IsDataTable first.
            var dataTable = this.ItemsSource as DataTable;

            // Every y path and the x path must name existing columns; otherwise nothing is read.
            if (!ChartUtils.ColumnsContain(dataTable, yPaths) || !dataTable.Columns.Contains(this.XBindingPath))
            {
                return;
            }

            // Rows are read in table order, so index i in the lists matches row i.
            var enumerator = dataTable.Rows.GetEnumerator();

            // An empty table adds nothing.
            if (!enumerator.MoveNext())
            {
                return;
            }

            // The same skip as for property sources: after k moves, reading starts at row k.
            for (int i = 0; i < this.UpdateStartedIndex; i++)
            {
                enumerator.MoveNext();
            }

            // The type comes from the first row read, not from a scan like GetDataType does for
            // property sources.
            this.XAxisValueType = ChartUtils.GetAxisDataType((enumerator.Current as DataRow)[this.XBindingPath]);
            // String x columns use a List<string>; every other kind is stored in a List<double>.
            if (this.XAxisValueType == ChartValueType.String)
            {
                if (!(this.ActualXValues is List<string>))
                {
                    this.ActualXValues = this.XValues = new List<string>();
                }
            }
            else
            {
                if (!(this.ActualXValues is List<double>))
                {
                    this.ActualXValues = this.XValues = new List<double>();
                }
            }

            if (this.IsMultipleYPathRequired)
            {
                // An empty first y path means there is nothing to read.
                if (string.IsNullOrEmpty(yPaths[0]))
                {
                    return;
                }

                if (this.XAxisValueType == ChartValueType.String)
                {
                    IList<string> newXValues = this.XValues as List<string>;
                    do
                    {
                        var row = enumerator.Current as DataRow;
                        var xValue = row[this.XBindingPath];

                        // A null cell value becomes an empty string.
                        newXValues.Add(xValue != null ? xValue.ToString() : string.Empty);
                        for (int i = 0; i < yPaths.Count(); i++)
                        {
                            var innerYvalue = row[yPaths[i]];

                            // A null value falls back to NaN before conversion.
                            yLists[i].Add(Convert.ToDouble(innerYvalue ?? double.NaN));
                        }

                        this.ActualData.Add(enumerator.Current);
                    }
                    while (enumerator.MoveNext());

                    this.DataCount = newXValues.Count;
                }
                else
                {
                    IList<double> newXValues = this.XValues as List<double>;
                    do
                    {
                        var row = enumerator.Current as DataRow;
                        this.XData = ChartUtils.ConvertToDouble(row[this.xBindingPath]);

                        // Here only a decrease clears IsLinearData; equal consecutive x values
                        // keep it true, unlike the property-source loops.
                        if (this.IsLinearData && newXValues.Count > 0 && this.XData < newXValues[newXValues.Count - 1])
                        {
                            this.IsLinearData = false;
                        }

                        newXValues.Add(this.XData);

                        for (int i = 0; i < yPaths.Count(); i++)
                        {
                            var innerYvalue = row[yPaths[i]];

                            // Each y list i is filled from the column named by y path i.
                            yLists[i].Add(ChartUtils.ConvertToDouble(innerYvalue));
                        }

                        this.ActualData.Add(enumerator.Current);
                    }
                    while (enumerator.MoveNext());

                    this.DataCount = newXValues.Count;
                }
            }
            else
            {
                string combinedPath = string.Empty;

                // Range column series with one y list take the first non-empty column name.
                if (this is FTRangeColumnSeries && !this.IsMultipleYPathRequired)
                {
                    for (int i = 0; i < yPaths.Length; i++)
                    {
                        if (!string.IsNullOrEmpty(yPaths[i]))
                        {
                            combinedPath = yPaths[i];
                            break;
                        }
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(yPaths[0]))
                    {
                        return;
                    }

                    combinedPath = yPaths[0];
                }

                // Single-y series write only the first list.
                IList<double> newYValues = yLists[0];

                if (this.XAxisValueType == ChartValueType.String)
                {
                    IList<string> newXValues = this.XValues as List<string>;
                    do
                    {
                        var row = enumerator.Current as DataRow;

                        var xValue = row[this.XBindingPath];
                        var yValue = row[combinedPath];

                        newXValues.Add(xValue != null ? xValue.ToString() : string.Empty);
                        newYValues.Add(Convert.ToDouble(ChartUtils.ConvertToDouble(yValue)));

                        this.ActualData.Add(enumerator.Current);
                    }
                    while (enumerator.MoveNext());

                    this.DataCount = newXValues.Count;
                }
                else
                {
                    IList<double> newXValues = this.XValues as List<double>;
                    do
                    {
                        var row = enumerator.Current as DataRow;

                        var xValue = row[this.XBindingPath];
                        var yValue = row[combinedPath];

                        this.XData = ChartUtils.ConvertToDouble(xValue);

                        // This loop uses the non-strict test, so equal x values do clear
                        // IsLinearData.
                        if (this.IsLinearData && newXValues.Count > 0 && this.XData <= newXValues[newXValues.Count - 1])
                        {
                            this.IsLinearData = false;
                        }

                        newXValues.Add(this.XData);
                        newYValues.Add(ChartUtils.ConvertToDouble(yValue));

                        this.ActualData.Add(enumerator.Current);
                    }
                    while (enumerator.MoveNext());
                    this.DataCount = newXValues.Count;
                }
            }
        }

        /// <summary>
        /// Hooks or unhooks the property changed event.
        /// </summary>
        private void HookOrUnhookPropertyChangedEvent()
        {
            // With no source there are no items to subscribe.
            if (this.ItemsSource == null)
            {
                return;
            }

            // ItemsSource must be enumerable here; callers skip DataTable sources.
            var enumerator = (this.ItemsSource as IEnumerable).GetEnumerator();

            // An empty source has nothing to subscribe.
            if (!enumerator.MoveNext())
            {
                return;
            }

            if (this.ListenPropertyChange)
            {
                // Every item is re-subscribed. Items that are not INotifyPropertyChanged are
                // skipped inside the helper.
                do
                {
                    this.HookPropertyChangedEvent(enumerator.Current);
                }
                while (enumerator.MoveNext());
            }
            else
            {
                // When listening is off, every item is unsubscribed, which undoes earlier
                // subscriptions.
                do
                {
                    this.UnHookPropertyChangedEvent(enumerator.Current);
                }
                while (enumerator.MoveNext());
            }
        }

        /// <summary>
        /// Unhooks the property changed event.
        /// </summary>
        /// <param name="currentEnumerator">Current enumerator.</param>
        private void UnHookPropertyChangedEvent(object currentEnumerator)
        {
            // Items without change notification are ignored.
            var inpc = currentEnumerator as INotifyPropertyChanged;

            if (inpc == null)
            {
                return;
            }

            // Removing a handler that was never added is a no-op for .NET events.
            inpc.PropertyChanged -= this.OnItemPropertyChanged;
        }

        /// <summary>
        /// Hooks the property changed event.
        /// </summary>
        /// <param name="currentEnumerator">Current enumerator.</param>
        private void HookPropertyChangedEvent(object currentEnumerator)
        {
            var inpc = currentEnumerator as INotifyPropertyChanged;

            // Also rechecks the setting, so callers such as SetIndividualPoint can call it without
            // checking ListenPropertyChange first.
            if (inpc == null || !this.ListenPropertyChange)
            {
                return;
            }

            // Removing before adding keeps exactly one subscription, even when generation and
            // single-point updates both hook the same item.
            inpc.PropertyChanged -= this.OnItemPropertyChanged;
            inpc.PropertyChanged += this.OnItemPropertyChanged;
        }

        #endregion

        #region Protected Method
        protected internal virtual UIColor GetSelectionColor()
        {
            // Without a chart, a selected series is drawn clear.
            if (this.Chart == null)
            {
                return UIColor.Clear;
            }

            // One selection color shared by all series, taken from the chart.
            return this.Chart.SeriesSelectionColor;
        }

        protected internal virtual CGPoint GetGradientStartPoint(BriteZoSegment segment)
        {
            // Segments without data start the gradient at the origin.
            if (segment == null)
            {
                return new CGPoint(0, 0);
            }

            CGPoint startpoint = new CGPoint();
            var gradientRect = segment.GradientBounds;
            var point = segment.GradientColor.ActualStartPoint;
            // A NaN coordinate means no explicit start was given. The default runs bottom to top,
            // (0.5, 1), or left to right, (0, 0.5), when transposed.
            var alignX = (double.IsNaN(point.X) ? this.IsActualTransposed ? 0.0f : 0.5f : point.X);
            var alignY = double.IsNaN(point.Y) ? this.IsActualTransposed ? 0.5f : 1.0f : point.Y;
            // Relative points are scaled into the segment's gradient bounds. For bounds (10, 20,
            // 100, 50) and the default start, the result is (10+50, 20+50) = (60, 70).
            startpoint = new CGPoint(gradientRect.Left + gradientRect.Width * alignX, gradientRect.Top + gradientRect.Height * alignY);

            return startpoint;
        }

        protected internal virtual CGPoint GetGradientEndPoint(BriteZoSegment segment)
        {
            if (segment == null)
            {
                return new CGPoint(0, 0);
            }

            CGPoint endpoint = new CGPoint();
            var gradientRect = segment.GradientBounds;
            var point = segment.GradientColor.ActualEndPoint;
            // The default end is the top center, (0.5, 0), or the right center, (1, 0.5), when
            // transposed.
            var alignX = (double.IsNaN(point.X) ? this.IsActualTransposed ? 1.0f : 0.5f : point.X);
            var alignY = double.IsNaN(point.Y) ? this.IsActualTransposed ? 0.5f : 0.0f : point.Y;
            // For the same bounds, the default end is (60, 20), so the gradient runs straight up
            // the segment.
            endpoint = new CGPoint(gradientRect.Left + gradientRect.Width * alignX, gradientRect.Top + gradientRect.Height * alignY);

            return endpoint;
        }

        /// <summary>
        /// Called when on property changed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event Arg.</param>
        internal void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // While suspended, the change is only noted; ResumeNotification then re-reads every
            // item.
            if (this.isNotificationSuspended)
            {
                this.isPropertyNotificationSuspended = true;
                return;
            }

            // Only changes to the x path or a y path matter. Names are compared with the whole
            // path strings, so "A.B" matches only a change reported with that exact name.
            if (this.XBindingPath != e.PropertyName && (this.YPaths == null || !this.YPaths.Contains(e.PropertyName)))
            {
                return;
            }

            int index = -1;

            // Finds the sender by reference. The loop leaves index at the sender's position; it is
            // -1 only when the source has no items.
            foreach (var item in this.ItemsSource as IEnumerable)
            {
                index++;
                if (item == sender)
                {
                    break;
                }
            }

            if (index == -1)
            {
                return;
            }

            // Replaces the stored values at that index with the item's current values.
            this.SetIndividualPoint(index, sender, true);

            // The chart is expected to be a BriteZo with a Legend here.
            BriteZo briteZo = this.chart as BriteZo;

            if (briteZo.Legend != null && briteZo.Legend.Visible)
            {
                // Per-point legends show values from the data, so they are refreshed.
                if ((this is FTAccumulationSeries) || briteZo.Legend.HasDataPointBasedLegend(this))
                {
                    briteZo.RequiredLegendRefresh = true;
                    briteZo.Legend.RefreshLegendItems();
                }
            }

            // Forces segment recreation, recomputes stacked totals across the chart, and schedules
            // a redraw.
            this.SegmentsCreated = false;
            this.ResetStackingValues();
            this.UpdateArea();
        }

        /// <summary>
        /// Generates the complex property points.
        /// </summary>
        /// <param name="yPaths">The y paths.</param>
        /// <param name="yLists">The y lists.</param>
        /// <param name="getPropertyValue">Get property value delegate.</param>
        private void GenerateComplexPropertyPoints(string[] yPaths, IList<double>[] yLists, GetReflectedProperty getPropertyValue)
        {
            // Reads through the supplied getter so that dotted and indexed paths share one loop.
            var enumerator = (this.ItemsSource as IEnumerable).GetEnumerator();

            if (!enumerator.MoveNext())
            {
                return;
            }

            // The type is decided from the first item's x value using the array-aware getter,
            // whichever getter the loop itself uses.
            this.XAxisValueType = GetDataType(this.ItemsSource as IEnumerable, this.XComplexPaths);
            if (this.XAxisValueType == ChartValueType.DateTime ||
                this.XAxisValueType == ChartValueType.Double ||
                this.XAxisValueType == ChartValueType.Logarithmic ||
                this.XAxisValueType == ChartValueType.TimeSpan)
            {
                // The existing list is kept when its type already matches, so previous values
                // remain at the front.
                if (!(this.XValues is List<double>))
                {
                    this.ActualXValues = this.XValues = new List<double>();
                }
            }
            else if (!(this.XValues is List<string>))
            {
                this.ActualXValues = this.XValues = new List<string>();
            }

            if ((this.IsMultipleYPathRequired))
            {
                // An empty first y path means there is nothing to read.
                if (string.IsNullOrEmpty(yPaths[0]))
                {
                    return;
                }

                // The first item must yield a non-null x and a non-null value for every y path, or
                // generation stops before anything is added.
                if (getPropertyValue(enumerator.Current, this.XComplexPaths) == null)
                {
                    return;
                }

                for (int i = 0; i < yPaths.Count(); i++)
                {
                    if (getPropertyValue(enumerator.Current, this.YComplexPaths[i]) == null)
                    {
                        return;
                    }
                }

                if (this.XAxisValueType == ChartValueType.String)
                {
                    IList<string> newXValues = this.XValues as List<string>;
                    do
                    {
                        //// added support for complex type                  
                        var data = getPropertyValue(enumerator.Current, this.XComplexPaths);
                        // The value is cast to string, so a string x type requires string values
                        // on every item.
                        newXValues.Add((string)data);

                        for (int i = 0; i < yPaths.Count(); i++)
                        {
                            var yvalue = getPropertyValue(enumerator.Current, this.YComplexPaths[i]);
                            // Missing y values become NaN, which keeps all lists the same length.
                            yLists[i].Add(Convert.ToDouble(yvalue ?? double.NaN));
                        }

                        this.ActualData.Add(enumerator.Current);
                    }
                    while (enumerator.MoveNext());

                    this.DataCount = newXValues.Count;
                }
                else if (this.XAxisValueType == ChartValueType.Double ||
                         this.XAxisValueType == ChartValueType.Logarithmic)
                {
                    IList<double> newXValues = this.XValues as List<double>;
                    do
                    {
                        //// added support for complex type                               
                        this.XData = Convert.ToDouble(getPropertyValue(enumerator.Current, this.XComplexPaths) ?? double.NaN);

                        if (this.IsLinearData && newXValues.Count > 0 && this.XData <= newXValues[newXValues.Count - 1])
                        {
                            this.IsLinearData = false;
                        }

                        newXValues.Add(this.XData);

                        for (int i = 0; i < yPaths.Count(); i++)
                        {
                            var yvalue = getPropertyValue(enumerator.Current, this.YComplexPaths[i]);
                            yLists[i].Add(Convert.ToDouble(yvalue ?? double.NaN));
                        }

                        this.ActualData.Add(enumerator.Current);
                    }
                    while (enumerator.MoveNext());

                    this.DataCount = newXValues.Count;
                }
                else if (this.XAxisValueType == ChartValueType.DateTime)
                {
                    IList<double> newXValues = this.XValues as List<double>;
                    do
                    {
                        //// added support for complex type 
                        this.XData = ((DateTime)getPropertyValue(enumerator.Current, this.XComplexPaths)).ToOADate();

                        if (this.IsLinearData && newXValues.Count > 0 && this.XData <= newXValues[newXValues.Count - 1])
                        {
                            this.IsLinearData = false;
                        }

                        newXValues.Add(this.XData);

                        for (int i = 0; i < yPaths.Count(); i++)
                        {
                            var yvalue = getPropertyValue(enumerator.Current, this.YComplexPaths[i]);
                            yLists[i].Add(Convert.ToDouble(yvalue ?? double.NaN));
                        }

                        this.ActualData.Add(enumerator.Current);
                    }
                    while (enumerator.MoveNext());

                    this.DataCount = newXValues.Count;
                }
                else if (this.XAxisValueType == ChartValueType.TimeSpan)
                {
                    IList<double> newXValues = this.XValues as List<double>;
                    do
                    {
                        //// added support for complex type 
                        this.XData = ((TimeSpan)getPropertyValue(enumerator.Current, this.XComplexPaths)).TotalMilliseconds;

                        if (this.IsLinearData && newXValues.Count > 0 && this.XData <= newXValues[newXValues.Count - 1])
                        {
                            this.IsLinearData = false;
                        }

                        newXValues.Add(this.XData);

                        for (int i = 0; i < yPaths.Count(); i++)
                        {
                            var yvalue = getPropertyValue(enumerator.Current, this.YComplexPaths[i]);
                            yLists[i].Add(Convert.ToDouble(yvalue ?? double.NaN));
                        }

                        this.ActualData.Add(enumerator.Current);
                    }
                    while (enumerator.MoveNext());

                    this.DataCount = newXValues.Count;
                }
            }
            else
            {
                // Single-y series read through the first y path's parts.
                string[] combinedPath = this.YComplexPaths[0];

                if (string.IsNullOrEmpty(yPaths[0]))
                {
                    return;
                }

                IList<double> newYValues = yLists[0];

                if (this.XAxisValueType == ChartValueType.String)
                {
                    IList<string> newXValues = this.XValues as List<string>;
                    do
                    {
                        //// added support for complex type                  
                        var xvalue = getPropertyValue(enumerator.Current, this.XComplexPaths);
                        var yvalue = getPropertyValue(enumerator.Current, combinedPath);

                        // A null x ends generation at that item; items before it stay added.
                        if (xvalue == null)
                        {
                            return;
                        }

                        newXValues.Add((string)xvalue);
                        // A null y becomes NaN, so the point keeps its x position.
                        newYValues.Add(Convert.ToDouble(yvalue ?? double.NaN));

                        this.ActualData.Add(enumerator.Current);
                    }
                    while (enumerator.MoveNext());

                    this.DataCount = newXValues.Count;
                }
                else if (this.XAxisValueType == ChartValueType.Double ||
                         this.XAxisValueType == ChartValueType.Logarithmic)
                {
                    IList<double> newXValues = this.XValues as List<double>;
                    do
                    {
                        //// added support for complex type                              
                        var xvalue = getPropertyValue(enumerator.Current, this.XComplexPaths);
                        var yvalue = getPropertyValue(enumerator.Current, combinedPath);

                        if (xvalue == null)
                        {
                            return;
                        }

                        // Numeric x values are converted directly, with no NaN fallback after the
                        // null check.
                        this.XData = Convert.ToDouble(xvalue);

                        if (this.IsLinearData && newXValues.Count > 0 && this.XData <= newXValues[newXValues.Count - 1])
                        {
                            this.IsLinearData = false;
                        }

                        newXValues.Add(this.XData);
                        newYValues.Add(Convert.ToDouble(yvalue ?? double.NaN));

                        this.ActualData.Add(enumerator.Current);
                    }
                    while (enumerator.MoveNext());

                    this.DataCount = newXValues.Count;
                }
                else if (this.XAxisValueType == ChartValueType.DateTime)
                {
                    IList<double> newXValues = this.XValues as List<double>;
                    do
                    {
                        //// added support for complex type 
                        var xvalue = getPropertyValue(enumerator.Current, this.XComplexPaths);
                        var yvalue = getPropertyValue(enumerator.Current, combinedPath);

                        if (xvalue == null)
                        {
                            return;
                        }

                        // Converts the date to its OLE Automation double.
                        this.XData = ((DateTime)xvalue).ToOADate();

                        if (this.IsLinearData && newXValues.Count > 0 && this.XData <= newXValues[newXValues.Count - 1])
                        {
                            this.IsLinearData = false;
                        }

                        newXValues.Add(this.XData);
                        newYValues.Add(Convert.ToDouble(yvalue ?? double.NaN));

                        this.ActualData.Add(enumerator.Current);
                    }
                    while (enumerator.MoveNext());

                    this.DataCount = newXValues.Count;
                }
                else if (this.XAxisValueType == ChartValueType.TimeSpan)
                {
                    IList<double> newXValues = this.XValues as List<double>;
                    do
                    {
                        //// added support for complex type 
                        var xvalue = getPropertyValue(enumerator.Current, this.XComplexPaths);
                        var yvalue = getPropertyValue(enumerator.Current, combinedPath);

                        if (xvalue == null)
                        {
                            return;
                        }

                        // Stores the time span as total milliseconds.
                        this.XData = ((TimeSpan)xvalue).TotalMilliseconds;

                        if (this.IsLinearData && newXValues.Count > 0 && this.XData <= newXValues[newXValues.Count - 1])
                        {
                            this.IsLinearData = false;
                        }

                        newXValues.Add(this.XData);
                        newYValues.Add(Convert.ToDouble(yvalue ?? double.NaN));

                        this.ActualData.Add(enumerator.Current);
                    }
                    while (enumerator.MoveNext());

                    this.DataCount = newXValues.Count;
                }
            }

            // Subscribes or unsubscribes the items according to ListenPropertyChange, as the
            // simple-property path does.
            this.HookOrUnhookPropertyChangedEvent();
        }

        /// <summary>
        /// Called when on data source changed.
        /// </summary>
        /// <param name="oldValue">Old value of datasource.</param>
        /// <param name="newValue">New value of datasource.</param>
        internal virtual void OnDataSourceChanged(object oldValue, object newValue)
        {
        }

        /// <summary>
        /// Generates the data points.
        /// </summary>
        internal virtual void GenerateDataPoints()
        {
        }

        /// <summary>
        /// Update legend label when changed.
        /// </summary>
        /// <param name="series">FTSeries</param>
        private void UpdateLegendLabel(FTSeries series)
        {
            // The chart is expected to be a BriteZo; the Label setter checked this before calling.
            var fc = this.Chart as BriteZo;

            if (fc.LegendItems == null)
            {
                return;
            }

            // Only the first legend item belonging to this series gets the new text.
            foreach (ChartLegendItem item in fc.LegendItems)
            {
                if (item.Series == series)
                {
                    item.Label = series.label;
                    break;
                }
            }
        }

        /// <summary>
        /// Hooks or unhooks the Collection changed event.
        /// </summary>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        private void HookAndUnhookCollectionChangedEvent(object oldValue, object newValue)
        {
            // The new source is subscribed before the old one is unsubscribed. Passing null as the
            // new source, as DisposeSeries does, only unsubscribes.
            if (newValue != null)
            {
                var data = newValue as INotifyCollectionChanged;
                if (data != null)
                {
                    // Observable collections report adds, removes, replaces and resets through
                    // OnDataSource_CollectionChanged.
                    data.CollectionChanged += this.OnDataSource_CollectionChanged;
                }
                else
                {
                    var dataTable = newValue as DataTable;
                    if (dataTable != null)
                    {
                        // Row changes and row deletions share one handler, which switches on the
                        // row action.
                        dataTable.RowChanged += this.DataTableRowChanged;
                        dataTable.RowDeleting += this.DataTableRowChanged;
                        // Both clearing and cleared route to DataTableCleared, so a clear resets
                        // the data twice.
                        dataTable.TableCleared += this.DataTableCleared;
                        dataTable.TableClearing += this.DataTableCleared;
                    }
                }
            }

            if (oldValue != null)
            {
                var data = oldValue as INotifyCollectionChanged;
                if (data != null)
                {
                    // Detaches the old collection and each of its items' PropertyChanged handlers.
                    data.CollectionChanged -= this.OnDataSource_CollectionChanged;

                    var enumerator = (oldValue as IEnumerable).GetEnumerator();
                    if (enumerator.MoveNext())
                    {
                        do
                        {
                            this.UnHookPropertyChangedEvent(enumerator.Current);
                        }
                        while (enumerator.MoveNext());
                    }
                }
                else
                {
                    var dataTable = oldValue as DataTable;
                    if (dataTable != null)
                    {
                        // Removes the same four table subscriptions that were added for a
                        // DataTable source.
                        dataTable.RowChanged -= this.DataTableRowChanged;
                        dataTable.RowDeleting -= this.DataTableRowChanged;
                        dataTable.TableClearing -= this.DataTableCleared;
                        dataTable.TableCleared -= this.DataTableCleared;
                    }
                }
            }

            if (this.Chart == null)
            {
                return;
            }

            // Side-by-side slot positions depend on the data, so they are dropped for
            // recalculation.
            this.Chart.SideBySideSeriesPosition = null;
        }

        private void DataTableCleared(object sender, DataTableClearEventArgs e)
        {
            // Empties the stored lists and schedules a redraw, without regenerating from the
            // table.
            this.ResetData();
            this.UpdateArea();
        }

        private void DataTableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            // The row's position in the table, used as the index into every stored list.
            var index = (this.ItemsSource as DataTable).Rows.IndexOf(e.Row);

            switch (e.Action)
            {
                case DataRowAction.Delete:
                    // The x value, every y value and the source row at index are removed together
                    // so the lists stay aligned.
                    if (this.XValues is IList<double>)
                    {
                        (this.XValues as IList<double>).RemoveAt(index);
                        this.DataCount -= 1;
                    }
                    else if (this.XValues is IList<string>)
                    {
                        (this.XValues as IList<string>).RemoveAt(index);
                        this.DataCount -= 1;
                    }

                    for (int i = 0; i < this.SeriesYValues.Count(); i++)
                    {
                        this.SeriesYValues[i].RemoveAt(index);
                    }

                    this.ActualData.RemoveAt(index);
                    break;

                case DataRowAction.Change:
                    // Overwrites the stored values at the row's index.
                    this.SetIndividualDataTablePoint(index, e.Row, true);
                    break;

                case DataRowAction.Add:
                    // Inserts or appends the new row's values at its index.
                    this.SetIndividualDataTablePoint(index, e.Row, false);
                    break;
            }

            var chart = this.Chart as BriteZo;

            if (chart != null && chart.Legend != null && chart.Legend.Visible)
            {
                var legend = chart.Legend;

                // Waterfall series also refresh here, in addition to accumulation and per-point
                // legends.
                if (this is FTAccumulationSeries || legend.HasDataPointBasedLegend(this) || this is WaterfallSeries)
                {
                    chart.RequiredLegendRefresh = true;
                    legend.RefreshLegendItems();
                }
            }

            if (!this.isNotificationSuspended)
            {
                // Running entry animations are cut short so the changed data is drawn at once.
                if (this.EnableAnimation)
                {
                    this.StopAnimation();
                }
            }

            // Signals that the auto-scrolling delta must be recalculated for the new data count.
            this.RequiredAutoScrollingDeltaRefresh = true;

            if (this.ActualXAxis != null)
            {
                this.ActualXAxis.CanAutoScroll = true;
            }

            if (this.ActualYAxis != null)
            {
                this.ActualYAxis.CanAutoScroll = true;
            }

            // Side-by-side widths depend on every such series, so all segments in the chart are
            // rebuilt.
            if (this.IsSideBySide)
            {
                this.InvalidateSideBySideSeries();
                this.ResetAllSegments();
            }
            else
            {
                this.SegmentsCreated = false;

                // Indicators also recompute their derived points.
                if (this is FTTechnicalIndicator)
                {
                    (this as FTTechnicalIndicator).PointsGenerated = false;
                }
            }

            // While suspended, the redraw waits for ResumeNotification.
            if (isNotificationSuspended)
            {
                return;
            }

            this.UpdateArea();
        }

        /// <summary>
        /// Sets the individual data table point.
        /// </summary>
        /// <param name="index">Index.</param>
        /// <param name="obj">Object.</param>
        /// <param name="replace">If set to <c>true</c> replace.</param>
        private void SetIndividualDataTablePoint(int index, object obj, bool replace)
        {
            // Nothing is stored until a first generation has set the y lists, the paths and the
            // source.
            if (this.SeriesYValues == null || this.YPaths == null || this.ItemsSource == null)
            {
                return;
            }

            var dataRow = obj as DataRow;

            // Uses the x type found when the table was first read.
            if (this.xValueType == ChartValueType.String)
            {
                if (!(this.XValues is List<string>))
                {
                    this.XValues = this.ActualXValues = new List<string>();
                }

                IList<string> xValues = this.XValues as List<string>;
                var xValue = dataRow[this.XBindingPath];
                var xvalue = xValue != null ? xValue.ToString() : string.Empty;

                // Replace overwrites an existing entry. Otherwise, an index equal to the count
                // appends and a smaller one inserts: with 5 values, index 5 appends, and index 2
                // inserts and shifts the later values.
                if (replace && xValues.Count > index)
                {
                    xValues[index] = xvalue;
                }
                else
                {
                    if (xValues.Count == index)
                    {
                        xValues.Add(xvalue);
                    }
                    else
                    {
                        xValues.Insert(index, xvalue);
                    }
                }

                // DataCount follows the x list length after the change.
                this.DataCount = xValues.Count;
            }
            else
            {
                if (!(this.XValues is List<double>))
                {
                    this.XValues = this.ActualXValues = new List<double>();
                }

                var xValues = this.XValues as List<double>;
                this.XData = ChartUtils.ConvertToDouble(dataRow[this.XBindingPath]);

                // The new x is compared with the entry before its position; only a decrease clears
                // IsLinearData.
                if (this.IsLinearData && index > 0 && this.XData < xValues[index - 1])
                {
                    this.IsLinearData = false;
                }

                if (replace && xValues.Count > index)
                {
                    xValues[index] = this.XData;
                }
                else
                {
                    if (xValues.Count == index)
                    {
                        xValues.Add(this.XData);
                    }
                    else
                    {
                        xValues.Insert(index, this.XData);
                    }
                }

                this.DataCount = xValues.Count;
            }

            if (this.IsMultipleYPathRequired)
            {
                for (int i = 0; i < this.YPaths.Count(); i++)
                {
                    // Reads the column named by the first part of y path i, so "Sales" reads the
                    // column "Sales".
                    var yData = dataRow[this.YComplexPaths[i][0]];
                    // A y list of another type is replaced by an empty List<double> before the
                    // value is written.
                    if (!(this.SeriesYValues[i] is List<double>))
                    {
                        this.SeriesYValues[i] = new List<double>();
                    }

                    if (replace && this.SeriesYValues[i].Count > index)
                    {
                        this.SeriesYValues[i][index] = ChartUtils.ConvertToDouble(yData);
                    }
                    else
                    {
                        if (this.SeriesYValues[i].Count == index)
                        {
                            this.SeriesYValues[i].Add(ChartUtils.ConvertToDouble(yData));
                        }
                        else
                        {
                            this.SeriesYValues[i].Insert(index, ChartUtils.ConvertToDouble(yData));
                        }
                    }
                }
            }
            else
            {
                var newYValues = this.SeriesYValues[0];
                string[] combinedPath = this.YComplexPaths[0];
                // Single-y series read the first y path's column.
                var yData = dataRow[combinedPath[0]];

                if (replace && newYValues.Count > index)
                {
                    newYValues[index] = ChartUtils.ConvertToDouble(yData);
                }
                else
                {
                    if (newYValues.Count == index)
                    {
                        newYValues.Add(ChartUtils.ConvertToDouble(yData));
                    }
                    else
                    {
                        newYValues.Insert(index, ChartUtils.ConvertToDouble(yData));
                    }
                }
            }

            // The source row follows the same replace, append or insert rule, keeping ActualData
            // aligned with the values.
            if (replace && this.ActualData.Count > index)
            {
                this.ActualData[index] = obj;
            }
            else
            {
                if (this.ActualData.Count == index)
                {
                    this.ActualData.Add(obj);
                }
                else
                {
                    this.ActualData.Insert(index, obj);
                }
            }
        }

        /// <summary>
        /// Called when on binding path changed.
        /// </summary>
        protected virtual void OnBindingPathChanged()
        {
            // Per-point and accumulation legends show values read through the paths, so they are
            // refreshed.
            var fc = this.Chart as BriteZo;
            if (fc != null && fc.Legend != null && fc.Legend.Visible)
            {
                var legend = fc.Legend;

                if (this is FTAccumulationSeries || legend.HasDataPointBasedLegend(this))
                {
                    fc.RequiredLegendRefresh = true;
                    legend.RefreshLegendItems();
                }
            }

            // A new path replays the entry animation when animation is enabled; triangular series
            // skip the marker fade-in.
            if (this.EnableAnimation)
            {
                this.NeedToAnimateSeries = true;
                this.NeedToStopMarkerAnimation = this is FTTriangularSeries ? false : true;
            }

            // Segments, stacked totals and side-by-side positions all depend on the bound values,
            // so each is reset.
            this.SegmentsCreated = false;
            this.ResetStackingValues();
            if (this.Chart != null)
            {
                this.Chart.SideBySideSeriesPosition = null;
            }

            // Side-by-side widths are recomputed only when more than one point is stored.
            if (this.DataCount > 1)
            {
                this.InvalidateSideBySideSeries();
            }

            // Redraws through the virtual scheduler. The data itself is regenerated by subclass
            // code when the update runs.
            this.ScheduleUpdateArea();
        }

        /// <summary>
        /// Called when on collection changed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event Arg.</param>
        internal virtual void OnDataSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Only NewItems[0] is read, at NewStartingIndex.
                    if (!this.isNotificationSuspended)
                    {
                        this.SetIndividualPoint(e.NewStartingIndex, e.NewItems[0], false);
                    }
                    else
                    {
                        // During suspension only the first added index is remembered.
                        // ResumeNotification generates every item from there on.
                        if (!this.isUpdateStarted)
                        {
                            this.UpdateStartedIndex = e.NewStartingIndex;
                            this.isUpdateStarted = true;
                        }
                    }

                    break;

                case NotifyCollectionChangedAction.Remove:
                    // Removals are applied at once even while suspended, at OldStartingIndex, one
                    // item only.
                    this.RemoveData(e.OldStartingIndex);
                    break;

                case NotifyCollectionChangedAction.Replace:
                    // A replacement is applied only at a stored index, with a non-null item, and
                    // when not suspended.
                    if (e.NewStartingIndex > -1 && e.NewStartingIndex < this.DataCount && e.NewItems[0] != null && !this.isNotificationSuspended)
                    {
                        this.SetIndividualPoint(e.NewStartingIndex, e.NewItems[0], true);
                    }

                    break;

                case NotifyCollectionChangedAction.Reset:
                    if (!this.isNotificationSuspended)
                    {
                        // A reset clears everything and lets the subclass generate again through
                        // GenerateDataPoints, if the source still has items.
                        this.ResetData();
                        if (this.ItemsSource != null)
                        {
                            // Non-IList sources are copied into a list only to count them.
                            var list = this.ItemsSource as IList ?? (this.ItemsSource as IEnumerable).Cast<object>().ToList();
                            if (list != null && list.Count > 0)
                            {
                                this.GenerateDataPoints();
                            }
                        }
                    }
                    break;
            }

            var tcircleseries = this as FTCircularSeries;
            // A circular series with a GroupTo number groups small values, so its legend is
            // refreshed as a whole instead of edited at single indices.
            var circlesbooleanvalue = tcircleseries != null && !double.IsNaN(tcircleseries.GroupTo);
            var chart = this.Chart as BriteZo;

            if (chart != null && chart.Legend != null && chart.Legend.Visible)
            {
                var legend = chart.Legend;

                if (this is FTAccumulationSeries || legend.HasDataPointBasedLegend(this))
                {
                    if (circlesbooleanvalue)
                    {
                        if (e.OldStartingIndex >= 0 || e.NewStartingIndex >= 0)
                        {
                            chart.RequiredLegendRefresh = true;
                        }
                    }
                    else
                    {
                        if (e.OldStartingIndex >= 0)
                        {
                            // For other per-point legends, the removed point's legend item is
                            // removed at the same index.
                            chart.RemoveLegendItemAt(e.OldStartingIndex);
                        }

                        if (e.NewStartingIndex >= 0)
                        {
                            var waterfall = this as WaterfallSeries;

                            if (waterfall != null && chart != null)
                            {
                                // Waterfall series add Increase, Decrease or Total entries instead
                                // of one item per point.
                                this.InsertWaterfallSeriesLegend(waterfall, e.NewStartingIndex);
                            }
                            else
                            {
                                // Other series insert a legend item for the new point at its
                                // index.
                                chart.InsertLegendItemAt(e.NewStartingIndex, this);
                            }
                        }
                    }

                    chart.RequiredLegendRefresh = true;
                    legend.RefreshLegendItems();
                }
            }

            // Running animations stop only for changes applied right away, not during suspension.
            if (!this.isNotificationSuspended)
            {
                if (this.EnableAnimation)
                {
                    this.StopAnimation();
                }
            }

            // The same post-change steps as DataTableRowChanged: recalculate the auto-scrolling
            // delta and allow both axes to auto-scroll.
            this.RequiredAutoScrollingDeltaRefresh = true;

            if (this.ActualXAxis != null)
            {
                this.ActualXAxis.CanAutoScroll = true;
            }

            if (this.ActualYAxis != null)
            {
                this.ActualYAxis.CanAutoScroll = true;
            }

            // Side-by-side series rebuild every series' segments; others rebuild only their own,
            // and indicators recompute their points.
            if (this.IsSideBySide)
            {
                this.InvalidateSideBySideSeries();
                this.ResetAllSegments();
            }
            else
            {
                this.SegmentsCreated = false;

                if (this is FTTechnicalIndicator)
                {
                    (this as FTTechnicalIndicator).PointsGenerated = false;
                }
            }

            if (this.Chart != null)
            {
                // Hides any trackball that may point at changed data.
                this.Chart.TrackballDeactivate();
            }

            // While suspended, the redraw waits for ResumeNotification.
            if (this.isNotificationSuspended)
            {
                return;
            }

            this.UpdateArea();
        }

        private void ResetAllSegments()
        {
            // Touches every series in the chart, not just this one, because they share slot
            // widths.
            foreach (var series in this.Chart.Series)
            {
                series.SegmentsCreated = false;
            }
        }

        /// <summary>
        /// Sets the individual point.
        /// </summary>
        /// <param name="index">Index.</param>
        /// <param name="value">Value.</param>
        /// <param name="replace">If set to <c>true</c> replace.</param>
        protected virtual void SetIndividualPoint(int index, object value, bool replace)
        {
            // Before the first generation, only circular grouping is updated and the item is
            // subscribed.
            if (this.SeriesYValues == null || this.YPaths == null || this.ItemsSource == null)
            {
                (this as FTCircularSeries)?.CalculateGroupToYValues();
                this.HookPropertyChangedEvent(value);
                return;
            }

            // The x type is re-detected from each new item. A null x value keeps the previous
            // type.
            var xValueData = GetArrayPropertyValue(value, this.XComplexPaths);
            if (xValueData != null)
            {
                this.XAxisValueType = GetDataType(xValueData);
            }

            // Series with several y values write every y list; others write only the first.
            if (this.IsMultipleYPathRequired)
            {
                switch (this.XAxisValueType)
                {
                    case ChartValueType.Logarithmic:
                    case ChartValueType.Double:
                        if (!(this.XValues is List<double>))
                        {
                            this.ActualXValues = this.XValues = new List<double>();
                        }

                        IList<double> newXValues = this.XValues as IList<double>;
                        // A missing x becomes NaN.
                        this.XData = Convert.ToDouble(GetArrayPropertyValue(value, this.XComplexPaths) ?? double.NaN);
                        // The new x is compared with the last stored x, not with its neighbor at
                        // index.
                        if (this.IsLinearData && newXValues.Count > 0 && this.XData <= newXValues[newXValues.Count - 1])
                        {
                            this.IsLinearData = false;
                        }

                        if (replace && newXValues.Count > index)
                        {
                            newXValues[index] = this.XData;
                        }
                        else
                        {
                            // Insert at an index equal to the count appends, so adds at the end
                            // and in the middle share this call.
                            newXValues.Insert(index, this.XData);
                        }

                        for (int i = 0; i < this.YPaths.Count(); i++)
                        {
                            var innerYValue = Convert.ToDouble(GetArrayPropertyValue(value, this.YComplexPaths[i]) ?? double.NaN);

                            if (replace && this.SeriesYValues[i].Count > index)
                            {
                                this.SeriesYValues[i][index] = innerYValue;
                            }
                            else
                            {
                                // Each y list i gets the value read through y path i at the same
                                // index; a missing value becomes NaN.
                                this.SeriesYValues[i].Insert(index, innerYValue);
                            }
                        }

                        // DataCount follows the x list length after the change.
                        this.DataCount = newXValues.Count;

                        break;

                    case ChartValueType.DateTime:
                        if (!(this.XValues is List<double>))
                        {
                            this.ActualXValues = this.XValues = new List<double>();
                        }

                        IList<double> newDataXValues = this.XValues as IList<double>;

                        // Dates are stored as OLE Automation doubles.
                        var innerXValueDate = Convert.ToDateTime(GetArrayPropertyValue(value, this.XComplexPaths));
                        this.XData = innerXValueDate.ToOADate();

                        if (this.IsLinearData && newDataXValues.Count > 0 && this.XData <= newDataXValues[newDataXValues.Count - 1])
                        {
                            this.IsLinearData = false;
                        }

                        if (replace && newDataXValues.Count > index)
                        {
                            newDataXValues[index] = this.XData;
                        }
                        else
                        {
                            newDataXValues.Insert(index, this.XData);
                        }

                        for (int i = 0; i < this.YPaths.Count(); i++)
                        {
                            var yValue = Convert.ToDouble(GetArrayPropertyValue(value, this.YComplexPaths[i]) ?? double.NaN);

                            if (replace && this.SeriesYValues[i].Count > index)
                            {
                                this.SeriesYValues[i][index] = yValue;
                            }
                            else
                            {
                                this.SeriesYValues[i].Insert(index, yValue);
                            }
                        }

                        this.DataCount = newDataXValues.Count;
                        break;

                    case ChartValueType.String:
                        if (!(this.XValues is List<string>))
                        {
                            this.ActualXValues = this.XValues = new List<string>();
                        }

                        IList<string> newXDataValues = this.XValues as List<string>;

                        // A non-string x value is stored as null here.
                        var innerXValueString = GetArrayPropertyValue(value, this.XComplexPaths) as string;

                        if (replace && newXDataValues.Count > index)
                        {
                            newXDataValues[index] = innerXValueString;
                        }
                        else
                        {
                            newXDataValues.Insert(index, innerXValueString);
                        }

                        for (int i = 0; i < this.YPaths.Count(); i++)
                        {
                            var yValue = Convert.ToDouble(GetArrayPropertyValue(value, this.YComplexPaths[i]) ?? double.NaN);

                            if (replace && this.SeriesYValues[i].Count > index)
                            {
                                this.SeriesYValues[i][index] = yValue;
                            }
                            else
                            {
                                this.SeriesYValues[i].Insert(index, yValue);
                            }
                        }

                        this.DataCount = newXDataValues.Count;

                        break;

                    case ChartValueType.TimeSpan:
                        if (!(this.XValues is List<double>))
                        {
                            this.ActualXValues = this.XValues = new List<double>();
                        }

                        IList<double> newXDataValue = this.XValues as IList<double>;

                        // The x value must be a TimeSpan, or the cast throws; it is stored as
                        // total milliseconds.
                        var innerXValueTimeSpan = (TimeSpan)GetArrayPropertyValue(value, this.XComplexPaths);
                        this.XData = innerXValueTimeSpan.TotalMilliseconds;

                        if (this.IsLinearData && newXDataValue.Count > 0 && this.XData <= newXDataValue[newXDataValue.Count - 1])
                        {
                            this.IsLinearData = false;
                        }

                        if (replace && newXDataValue.Count > index)
                        {
                            newXDataValue[index] = this.XData;
                        }
                        else
                        {
                            newXDataValue.Insert(index, this.XData);
                        }

                        for (int i = 0; i < this.YPaths.Count(); i++)
                        {
                            var yValue = Convert.ToDouble(GetArrayPropertyValue(value, this.YComplexPaths[i]) ?? double.NaN);

                            if (replace && this.SeriesYValues[i].Count > index)
                            {
                                this.SeriesYValues[i][index] = yValue;
                            }
                            else
                            {
                                this.SeriesYValues[i].Insert(index, yValue);
                            }
                        }

                        this.DataCount = newXDataValue.Count;
                        break;
                }
            }
            else
            {
                // Single-y series read the first y path and write the first y list.
                string[] combinedPath = this.YComplexPaths[0];

                IList<double> newYValues = this.SeriesYValues[0];

                switch (this.XAxisValueType)
                {
                    case ChartValueType.Logarithmic:
                    case ChartValueType.Double:
                        if (!(this.XValues is List<double>))
                        {
                            this.ActualXValues = this.XValues = new List<double>();
                        }

                        IList<double> newXValues = this.XValues as IList<double>;

                        var xValue = GetArrayPropertyValue(value, this.XComplexPaths);
                        var yvalue = GetArrayPropertyValue(value, combinedPath);
                        // Missing x or y values become NaN.
                        this.XData = xValue != null ? Convert.ToDouble(xValue) : double.NaN;
                        double yValue = yvalue != null ? Convert.ToDouble(yvalue) : double.NaN;

                        if (this.IsLinearData && newXValues.Count > 0 && this.XData <= newXValues[newXValues.Count - 1])
                        {
                            this.IsLinearData = false;
                        }

                        if (replace && newXValues.Count > index)
                        {
                            newXValues[index] = this.XData;
                        }
                        else
                        {
                            // An index equal to the count appends; a smaller index inserts and
                            // shifts the later values.
                            newXValues.Insert(index, this.XData);
                        }

                        if (replace && newYValues.Count > index)
                        {
                            newYValues[index] = yValue;
                        }
                        else
                        {
                            newYValues.Insert(index, yValue);
                        }

                        // DataCount follows the x list length after the change.
                        this.DataCount = newXValues.Count;

                        break;

                    case ChartValueType.DateTime:
                        if (!(this.XValues is List<double>))
                        {
                            this.ActualXValues = this.XValues = new List<double>();
                        }

                        IList<double> newDataXValues = this.XValues as IList<double>;

                        var innerXValueDate = GetArrayPropertyValue(value, this.XComplexPaths);
                        var innerYValueDate = GetArrayPropertyValue(value, combinedPath);

                        // The date is converted and stored as an OLE Automation double.
                        var newdate = Convert.ToDateTime(innerXValueDate);
                        this.XData = newdate.ToOADate();

                        double yValueDate = innerYValueDate != null ? Convert.ToDouble(innerYValueDate) : double.NaN;

                        if (this.IsLinearData && newDataXValues.Count > 0 && this.XData <= newDataXValues[newDataXValues.Count - 1])
                        {
                            this.IsLinearData = false;
                        }

                        if (replace && newDataXValues.Count > index)
                        {
                            newDataXValues[index] = this.XData;
                        }
                        else
                        {
                            newDataXValues.Insert(index, this.XData);
                        }

                        if (replace && newYValues.Count > index)
                        {
                            newYValues[index] = yValueDate;
                        }
                        else
                        {
                            newYValues.Insert(index, yValueDate);
                        }

                        this.DataCount = newDataXValues.Count;

                        break;

                    case ChartValueType.String:
                        if (!(this.XValues is List<string>))
                        {
                            this.ActualXValues = this.XValues = new List<string>();
                        }

                        IList<string> newXDataValues = this.XValues as List<string>;

                        var innerXValueString = GetArrayPropertyValue(value, this.XComplexPaths);
                        var innerYValueString = GetArrayPropertyValue(value, combinedPath);

                        double ymodelValue = innerYValueString != null ? Convert.ToDouble(innerYValueString) : double.NaN;

                        if (replace && newXDataValues.Count > index)
                        {
                            // Convert.ToString turns a null value into an empty string.
                            newXDataValues[index] = Convert.ToString(innerXValueString);
                        }
                        else
                        {
                            newXDataValues.Insert(index, Convert.ToString(innerXValueString));
                        }

                        if (replace && newYValues.Count > index)
                        {
                            newYValues[index] = ymodelValue;
                        }
                        else
                        {
                            newYValues.Insert(index, ymodelValue);
                        }

                        this.DataCount = newXDataValues.Count;
                        break;

                    case ChartValueType.TimeSpan:
                        if (!(this.XValues is List<double>))
                        {
                            this.ActualXValues = this.XValues = new List<double>();
                        }

                        IList<double> newDataXValue = this.XValues as IList<double>;

                        var innerXValueTimeSpan = GetArrayPropertyValue(value, this.XComplexPaths);
                        var innerYValueTimeSpan = GetArrayPropertyValue(value, combinedPath);

                        // The x value must be a TimeSpan, or the cast throws.
                        var timeyValue = (TimeSpan)innerXValueTimeSpan;
                        // Stored in milliseconds, so 2 seconds becomes 2000.
                        this.XData = timeyValue.TotalMilliseconds;

                        double yvalueTimeSpan = innerYValueTimeSpan != null ? Convert.ToDouble(innerYValueTimeSpan) : double.NaN;

                        if (this.IsLinearData && newDataXValue.Count > 0 && this.XData <= newDataXValue[newDataXValue.Count - 1])
                        {
                            this.IsLinearData = false;
                        }

                        if (replace && newDataXValue.Count > index)
                        {
                            newDataXValue[index] = this.XData;
                        }
                        else
                        {
                            newDataXValue.Insert(index, this.XData);
                        }

                        if (replace && newYValues.Count > index)
                        {
                            newYValues[index] = yvalueTimeSpan;
                        }
                        else
                        {
                            newYValues.Insert(index, yvalueTimeSpan);
                        }

                        this.DataCount = newDataXValue.Count;
                        break;
                }
            }

            // The source item follows the same rule, keeping ActualData aligned with the x list.
            if (replace && this.ActualData.Count > index)
            {
                this.ActualData[index] = value;
            }
            else
            {
                if (this.ActualData.Count == index)
                {
                    this.ActualData.Add(value);
                }
                else
                {
                    this.ActualData.Insert(index, value);
                }
            }

            var circleseries = this as FTCircularSeries;

            if (circleseries != null)
            {
                // Circular series recompute their grouped values after every single-point change.
                circleseries.CalculateGroupToYValues();
            }

            // Subscribes the item when ListenPropertyChange is on. The subscription is kept
            // single, even for a replaced item.
            this.HookPropertyChangedEvent(value);
        }

        /// <summary>
        /// Removes the data.
        /// </summary>
        /// <param name="index">Index.</param>
        internal virtual void RemoveData(int index)
        {
            // The index must be within range for every list, and SeriesYValues must already exist;
            // otherwise RemoveAt or Count throws.
            if (this.XValues is IList<double>)
            {
                (this.XValues as IList<double>).RemoveAt(index);
                // DataCount drops only when the x list is one of the two known list types.
                this.DataCount -= 1;
            }
            else if (this.XValues is IList<string>)
            {
                (this.XValues as IList<string>).RemoveAt(index);
                this.DataCount -= 1;
            }

            for (int i = 0; i < this.SeriesYValues.Count(); i++)
            {
                // Every y list loses the same index so the lists stay aligned.
                this.SeriesYValues[i].RemoveAt(index);
            }

            // The removed item is unsubscribed before it leaves ActualData.
            this.UnHookPropertyChangedEvent(this.ActualData[index]);
            this.ActualData.RemoveAt(index);

            var circleseries = this as FTCircularSeries;

            if (circleseries == null)
            {
                return;
            }

            // Only circular series regroup after a removal.
            circleseries.CalculateGroupToYValues();
        }

        /// <summary>
        /// Resets the data.
        /// </summary>
        internal void ResetData()
        {
            // Lists are cleared in place, not replaced, so the lists a subclass passed to
            // GeneratePoints remain in use. XValues and ActualXValues are the same list, so the
            // second Clear finds it already empty.
            if (this.ActualXValues is IList<double>)
            {
                (this.XValues as ICollection<double>).Clear();
                (this.ActualXValues as ICollection<double>).Clear();
            }
            else if (this.ActualXValues is IList<string>)
            {
                (this.XValues as ICollection<string>).Clear();
                (this.ActualXValues as ICollection<string>).Clear();
            }

            // Both arrays usually hold the same lists; null entries are skipped.
            if (this.ActualSeriesYValues != null && this.ActualSeriesYValues.Any())
            {
                foreach (IList<double> list in this.ActualSeriesYValues)
                {
                    list?.Clear();
                }

                foreach (IList<double> list in this.SeriesYValues)
                {
                    list?.Clear();
                }
            }

            // DataCount is reset even when no lists existed.
            this.DataCount = 0;

            var chart = this.Chart as BriteZo;

            if (chart != null && chart.Legend != null && chart.LegendItems != null)
            {
                var legend = chart.Legend;

                // Per-point and accumulation legends lose every item, since the items came from
                // the data.
                if (this is FTAccumulationSeries || legend.HasDataPointBasedLegend(this))
                {
                    chart.LegendItems.Clear();
                }
            }

            var fcircleseries = this as FTCircularSeries;
            if (fcircleseries != null)
            {
                // Circular series also clear their own y list.
                var yValues = fcircleseries.ActualYValues;
                if (yValues != null)
                {
                    yValues.Clear();
                }
            }

            // Segments and labels are kept when no binding has been set up yet.
            if (this.XBindingPath == null || this.YPaths == null || !this.YPaths.Any())
            {
                return;
            }

            // Clearing raises a Reset event without OldItems, so Segments_CollectionChanged does
            // not dispose these segments.
            this.Segments.Clear();

            if (DataMarkerLabels != null)
            {
                this.DataMarkerLabels.Clear();
            }
        }

        /// <summary>
        /// Reset Stacking values when series property changs.
        /// </summary>
        internal void ResetStackingValues()
        {
            // Without a chart or a series list, there is no stack to reset.
            if (this.Chart == null || this.Chart.Series == null)
            {
                return;
            }

            foreach (var series in this.Chart.Series)
            {
                // Every stacking series drops its cached top and bottom totals and rebuilds its
                // segments, because one series' values shift all the others.
                var stackingSeries = series as FTStackingSeries;

                if (stackingSeries != null)
                {
                    stackingSeries.TopValues = null;
                    stackingSeries.BottomValues = null;
                    stackingSeries.SegmentsCreated = false;
                }
            }
        }

        /// <summary>
        /// Updates the area.
        /// </summary>
        private void UpdateArea()
        {
            // Same effect as the base ScheduleUpdateArea, but private and not overridable.
            if (this.Chart == null)
            {
                return;
            }

            this.Chart.ScheduleUpdateArea();
        }

        /// <summary>
        /// Inserts the waterfall series legend.
        /// </summary>
        /// <param name="waterfallSeries">Waterfall series.</param>
        /// <param name="addedindex">Added index.</param>
        private void InsertWaterfallSeriesLegend(WaterfallSeries waterfallSeries, int addedindex)
        {
            // Waterfall legends hold at most the Increase, Decrease and Total entries.
            if (waterfallSeries.WaterfallLegends == null)
            {
                return;
            }

            // legendIndex is the last existing entry's index, so with 1 entry it is 0.
            var legendIndex = waterfallSeries.WaterfallLegends.Count - 1;

            // Once three entries exist (index 2 or more), nothing further is added.
            if (legendIndex >= 2)
            {
                return;
            }

            // The y value of the new point decides which entry it may add.
            var yvalue = waterfallSeries.YValues[addedindex];
            // Summary flags are recomputed first so the new point's flag is current.
            waterfallSeries.GetSummaryValues();
            var summaryValue = waterfallSeries.SummaryValues[addedindex];

            // A summary point adds "Total" only when auto-sum is on.
            if (summaryValue && waterfallSeries.AllowAutoSum)
            {
                waterfallSeries.WaterfallLegends.Add("Total");
                legendIndex += 1;
            }

            // A positive non-summary value adds "Increase". Starting from 1 entry, legendIndex
            // becomes 1.
            if (yvalue > 0 && !summaryValue)
            {
                waterfallSeries.WaterfallLegends.Add("Increase");
                legendIndex += 1;
            }

            // A negative non-summary value adds "Decrease". A zero value adds no entry, and the
            // item is then inserted at the last existing index.
            if (yvalue < 0 && !summaryValue)
            {
                waterfallSeries.WaterfallLegends.Add("Decrease");
                legendIndex += 1;
            }

            (this.chart as BriteZo).InsertLegendItemAt(legendIndex, this);
        }

        #endregion

        #region Data Marker Label Positioning

        /// <summary>
        /// Calculates the x and y.
        /// </summary>
        /// <param name="index">Index.</param>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        internal virtual void CalculateDataPointPosition(int index, ref double x, ref double y)
        {
            // The raw x is saved because x is overwritten before y is converted in the transposed
            // case.
            double xvalue = x;

            if (this.ActualXAxis != null && !double.IsNaN(x))
            {
                // In the transposed case, the x pixel comes from the y axis using the y value. A
                // NaN x is left as NaN.
                x = this.IsActualTransposed ? this.ActualYAxis.ValueToPoint(y) : this.ActualXAxis.ValueToPoint(xvalue);
            }

            // Without a y axis, or with a NaN y, the y coordinate stays in data units.
            if (this.ActualYAxis == null || double.IsNaN(y))
            {
                return;
            }

            // In the transposed case, the y pixel comes from the x axis using the saved original
            // x.
            y = this.IsActualTransposed ? this.ActualXAxis.ValueToPoint(xvalue) : this.ActualYAxis.ValueToPoint(y);
        }

        /// <summary>
        /// Gets the UIView Frame.
        /// </summary>
        /// <param name="view">The UIView.</param>
        /// <returns>The size.</returns>
        internal static SizeF GetCustomViewSize(UIView view)
        {
            // Size of a custom label view, converted to SizeF for the label placement code.
            return ChartUtils.ConvertSizeF(view.Frame.Size);
        }

        #endregion

        /// <summary>
        /// Invalidates the render.
        /// </summary>
        protected internal virtual void InvalidateRender()
        {
            // Area-style series run OnLayout on every segment before repainting.
            if (this is FTAreaSeries || this is FTRangeAreaSeries || this is FTStackingAreaSeries)
            {
                this.Invalidate();
            }

            if (this.SeriesRenderer != null)
            {
                // Repaints the series layer.
                this.SeriesRenderer.SetNeedsDisplay();
            }

            // The marker layer is repainted only when markers or labels are shown.
            if (this.DataMarker != null && (this.DataMarker.ShowLabel || this.DataMarker.ShowMarker))
            {
                if (this.SeriesDataMarkerRenderer != null)
                {
                    this.SeriesDataMarkerRenderer.SetNeedsDisplay();
                }
            }
        }
        #region Data marker
        /// <summary>
        /// Gets the data marker label content.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="sumOfValues">Sum of values.</param>
        /// <param name="dataMarkerLabel">Data marker label.</param>
        internal string GetDataMarkerLabelContent(double value, double sumOfValues, DataMarkerLabel dataMarkerLabel)
        {
            string yvalue = string.Empty;
            // A NaN value shows no label text.
            if (double.IsNaN(value))
            {
                return yvalue;
            }

            if (this.DataMarker.LabelContent == BriteZoLabelContent.Percentage)
            {
                // Percent of the total, floored to two decimals: a value of 1 out of 3 gives
                // floor(3333.33)/100 = 33.33.
                value = Math.Floor((value / sumOfValues) * 100 * 100) / 100;
            }

            // Default text when no formatter is set.
            yvalue = value.ToString();

            // The label keeps the total so later code can use it.
            dataMarkerLabel.GrandTotal = sumOfValues;
            var labelStyle = dataMarkerLabel.ActualLabelStyle;

            if (labelStyle != null)
            {
                // LabelFormatter must be an NSNumberFormatter or null; another type makes the cast
                // throw.
                var numberFormatter = (NSNumberFormatter)labelStyle.LabelFormatter;
                if (numberFormatter != null)
                {
                    yvalue = numberFormatter.StringFromNumber(value);
                }
            }

            // The percent sign is added after formatting, so "33.33" becomes "33.33%".
            if (this.DataMarker.LabelContent == BriteZoLabelContent.Percentage)
            {
                return yvalue + "%";
            }

            return yvalue;
        }
        #endregion

        #region Collection changed method
        /// <summary>
        /// Segments the collection changed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arg.</param>
        private void Segments_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only NewItems[0] is set up, so segments are expected to be added one at a time.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                BriteZoSegment segment = e.NewItems[0] as BriteZoSegment;
                if (segment == null)
                {
                    return;
                }

                // Each new segment gets its paint object and takes the current fill, stroke color,
                // stroke width and alpha at once.
                segment.Paint = new ChartSegmentPaint(segment);
                this.SetFillColor(segment);
                this.SetStrokeColor(segment);
                this.SetStrokeWidth(segment);
                segment.Alpha = this.Alpha;
            }
            else if ((e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Reset)
                && e.OldItems != null)
            {
                // Removed segments are disposed here. A Clear raises Reset without OldItems, so
                // those segments are not disposed by this handler.
                foreach (var item in e.OldItems)
                {
                    (item as BriteZoSegment).Dispose();
                }
            }
        }
        #endregion

        #region Virtual Methods
        internal virtual UIColor GetFillColor(int index)
        {
            // Transparent is the fallback when no rule below applies.
            var color = ChartColor.CreateTransparent();
            if (this.isSelected)
            {
                // A selected series is painted entirely in the selection color.
                color = this.GetSelectionColor();
            }
            else if (this.Chart != null && this.ActualSelectedDataPointIndex >= 0 && this.Segments.Count > 0 && this.ActualSelectedDataPointIndex == index && this.IsIndividualSegment() && this.EnableDataPointSelection && !this.Chart.EnableSeriesSelection)
            {
                // The selected point takes the selected color only when selection is per point,
                // segments exist, and chart-wide series selection is off.
                color = this.SelectedDataPointColor;
            }
            else if (this.Color != null)
            {
                // Any non-null series color is used next, ahead of both palettes.
                color = this.Color;
            }
            else if (this.ColorModel.ChartColorPalette != BriteZoColorPalette.None)
            {
                // The series palette colors each point by its index.
                color = this.ColorModel.GetColor(index);
            }
            else if (this.Chart.ColorModel.ChartColorPalette != BriteZoColorPalette.None)
            {
                // The chart palette colors the series by its position in Chart.Series; a series
                // not found keeps transparent.
                var seriesIndex = this.Chart.Series.IndexOf(this);
                if (seriesIndex >= 0)
                {
                    color = this.Chart.ColorModel.GetColor(seriesIndex);
                }
            }

            return color;
        }

        internal void UpdateStrokeColor()
        {
            // Re-applies the stroke color to every existing segment; the base SetStrokeColor does
            // nothing.
            foreach (BriteZoSegment segment in this.Segments)
            {
                this.SetStrokeColor(segment);
            }
        }

        internal virtual void SetStrokeColor(BriteZoSegment segment)
        {
        }

        internal void UpdateStrokeWidth()
        {
            // Copies the series stroke width to every segment.
            foreach (BriteZoSegment segment in this.Segments)
            {
                this.SetStrokeWidth(segment);
            }
        }

        internal void UpdateAlpha()
        {
            // Copies the series alpha to every segment.
            foreach (BriteZoSegment segment in this.Segments)
            {
                segment.Alpha = this.Alpha;
            }
        }

        internal void UpdateColor()
        {
            // Re-applies fill colors and gradients to every segment, then updates the connector
            // line color.
            foreach (BriteZoSegment segment in this.Segments)
            {
                this.SetFillColor(segment);
            }

            this.DataMarker?.UpdateConnectorLineColor();

            // The legend is only touched when the chart is a BriteZo. For a per-point legend
            // every item is refreshed; otherwise only this series' item is.
            if (!(this.Chart is BriteZo chart))
            {
                return;
            }

            // Per-point legends update every item; per-series legends update only this series'
            // item and stop there.
            if (chart.LegendItems != null && chart.LegendItems.Count() > 0)
            {
                var legend = chart.Legend;
                foreach (var item in chart.LegendItems)
                {
                    if (this is FTAccumulationSeries || legend.HasDataPointBasedLegend(this))
                    {
                        chart.UpdateLegendItem(item);
                    }
                    else if (this == item.Series)
                    {
                        chart.UpdateLegendItem(item);
                        break;
                    }
                }
            }

            // The legend is refreshed even when it has no items, so a BriteZo chart must have a
            // Legend.
            chart.Legend.RefreshLegendItems();
            // Repaints both renderers so the new colors appear.
            this.NeedsDisplay();
        }

        protected internal virtual void OnAttachedToChart()
        {
        }

        protected internal virtual void OnDetachedFromChart()
        {
            // Only observable collections were subscribed for collection changes, so only they are
            // detached here.
            if (this.ItemsSource == null || !(this.ItemsSource is INotifyCollectionChanged))
            {
                return;
            }

            (this.ItemsSource as INotifyCollectionChanged).CollectionChanged -= this.OnDataSource_CollectionChanged;
        }

        internal void SetGradient(BriteZoSegment segment, int index)
        {
            // The same selected-point test as in GetFillColor and GetGradientColor.
            var isSelected = this.Chart != null && this.ActualSelectedDataPointIndex >= 0 && this.Segments.Count > 0 && this.ActualSelectedDataPointIndex == index && this.IsIndividualSegment() && this.EnableDataPointSelection && !this.Chart.EnableSeriesSelection;

            // An explicit series color, a selected point, or a selected series all draw solid, so
            // any gradient is removed.
            if (!ChartColor.IsEmpty(this.Color) | isSelected || this.IsSelected)
            {
                segment.EnableRangeGradient = false;
                segment.GradientColor = null;
                segment.Gradient = null;
            }
            else
            {
                // A custom series palette with gradient colors and no plain colors gives each
                // point its own gradient by index.
                if (this.ColorModel.ChartColorPalette == BriteZoColorPalette.Custom && this.colorModel.CustomGradientColors != null
                    && (this.colorModel.CustomColors == null || this.colorModel.CustomColors.Count == 0))
                {
                    segment.GradientColor = this.ColorModel.GetGradientColor(index);
                    segment.Gradient = BriteZoColorModel.GetGradient(segment.GradientColor);
                    segment.EnableRangeGradient = false;
                }
                else if (this.ColorModel.ChartColorPalette == BriteZoColorPalette.None
                    && this.chart.ColorModel.ChartColorPalette == BriteZoColorPalette.Custom
                    && this.chart.ColorModel.CustomGradientColors != null
                    && (this.chart.ColorModel.CustomColors == null || this.chart.ColorModel.CustomColors.Count == 0))
                {
                    var seriesIndex = this.Chart.Series.IndexOf(this);
                    segment.GradientColor = this.chart.ColorModel.GetGradientColor(seriesIndex);
                    segment.Gradient = BriteZoColorModel.GetGradient(segment.GradientColor);
                    segment.EnableRangeGradient = true;
                }
                else
                {
                    // Every other case draws solid.
                    segment.EnableRangeGradient = false;
                    segment.GradientColor = null;
                    segment.Gradient = null;
                }
            }
        }

        protected internal virtual void SetFillColor(BriteZoSegment segment)
        {
            if (segment == null)
            {
                return;
            }

            // A segment not in the collection gets index -1.
            int index = this.Segments.IndexOf(segment);

            this.SetGradient(segment, index);
            // A gradient takes the place of the solid fill, so Color is set only when there is
            // none.
            if (segment.GradientColor != null)
            {
                return;
            }

            segment.Color = this.GetFillColor(index);
        }

        protected internal virtual void SetStrokeWidth(BriteZoSegment segment)
        {
            if (segment == null)
            {
                return;
            }

            // Width is copied as is; no scaling is applied.
            segment.StrokeWidth = this.StrokeWidth;
        }
        #endregion
        #region Internal Methods

        internal virtual void Invalidate()
        {
            // Runs OnLayout on each segment. InvalidateRender calls it for area-style series.
            foreach (var segment in this.Segments)
            {
                segment.OnLayout();
            }
        }

        /// <summary>
        /// Internals the create segments.
        /// </summary>
        internal void InternalCreateSegments()
        {
            // Existing segments are removed first.
            if (this.Segments.Count != 0)
            {
                this.Segments.Clear();
            }

            // New segments are created only when the data or settings have invalidated the
            // previous ones.
            if (!this.SegmentsCreated)
            {
                this.CreateSegments();
            }

            // Label views from the previous layout are taken off the marker renderer;
            // SeriesDataMarkerRenderer must exist.
            foreach (var view in this.SeriesDataMarkerRenderer.Subviews)
            {
                ChartUtils.RemoveSuperView(view);
            }
        }

        internal virtual void Layout()
        {
            // The same per-segment layout pass as Invalidate, kept separate so overrides can
            // differ.
            foreach (var segment in this.Segments)
            {
                segment.OnLayout();
            }
        }

        /// <summary>
        /// Transforms to visible x.
        /// </summary>
        /// <returns>0.</returns>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        internal virtual float TransformToVisibleX(double x, double y)
        {
            // The base series has no visible transform and returns 0.
            return 0;
        }

        /// <summary>
        /// Transforms to visible y.
        /// </summary>
        /// <returns>0.</returns>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        internal virtual float TransformToVisibleY(double x, double y)
        {
            // The base returns 0 for y as well.
            return 0;
        }

        /// <summary>
        /// Invalidates the side by side series.
        /// </summary>
        internal void InvalidateSideBySideSeries()
        {
            if (this.Chart == null)
            {
                return;
            }

            // Recomputes the chart's minimum side-by-side width first.
            this.Chart.InvalidateMinWidth();

            // The series slots are recalculated only when the minimum width changed.
            if (this.Chart.PreviousSBSMinWidth == this.Chart.SideBySideMinWidth)
            {
                return;
            }

            this.Chart.UpdateSBS();
        }

        /// <summary>
        /// Updates the range.
        /// </summary>
        internal virtual void UpdateRange()
        {
        }

        /// <summary>
        /// Add or remove series to DisplaySeries collection from self.Series property in ChartBase class.
        /// </summary>
        internal void AddOrRemoveSeries()
        {
            // A series that should be shown rebuilds the visible list.
            if (ChartUtils.IsSeriesVisible(this))
            {
                this.Chart.InvalidateVisibleSeries();
            }
            else if (this.Chart.VisibleSeries.Contains(this))
            {
                this.Chart.InvalidateVisibleSeries();
                this.Chart.NeedToUpdateTrackball = true;
            }

            // Side-by-side and stacking series share layout with the others, so positions, all
            // segments and stacked totals are reset.
            if (this.IsSideBySide || this is FTStackingSeries)
            {
                this.Chart.SideBySideSeriesPosition = null;
                this.ResetAllSegments();
                this.ResetStackingValues();
            }

            this.Chart.ScheduleUpdateArea();
        }

        #endregion 

        #region Public methods
        /// <summary>
        /// Suspends the notification.
        /// </summary>
        public void SuspendNotification()
        {
            // Adds, replacements and resets are deferred until ResumeNotification; removals still
            // apply immediately.
            this.isNotificationSuspended = true;
        }

        /// <summary>
        /// Resumes the notification.
        /// </summary>
        public void ResumeNotification()
        {
            // A property change during suspension forces every item to be re-read.
            if (this.isNotificationSuspended && this.isPropertyNotificationSuspended)
            {
                this.isPropertyNotificationSuspended = false;
                var collection = this.ItemsSource as IEnumerable;

                int index = -1;

                // Each item replaces its stored values. Items beyond the stored count are
                // inserted, so adds made during suspension are picked up too.
                foreach (var item in collection)
                {
                    index++;
                    this.SetIndividualPoint(index, item, true);
                }

                this.SegmentsCreated = false;

                this.UpdateArea();
                // Clears the pending-append state so the next suspension starts fresh.
                this.isUpdateStarted = false;
                this.UpdateStartedIndex = -1;
            }
            else if (this.isNotificationSuspended)
            {
                // Without a recorded add, resuming only redraws.
                if (!this.isUpdateStarted || this.UpdateStartedIndex < 0)
                {
                    this.UpdateArea();
                    this.isNotificationSuspended = false;
                    return;
                }

                if (this.YPaths != null && this.ActualSeriesYValues != null && this.ItemsSource != null)
                {
                    // Regenerates from UpdateStartedIndex while still suspended, so ActualData is
                    // kept and new values are appended. For example, 10 stored items plus 3 added
                    // at index 10 read only the last 3, giving DataCount 13.
                    this.GeneratePoints(this.YPaths, this.ActualSeriesYValues);
                    this.UpdateArea();
                }

                this.isUpdateStarted = false;
                this.UpdateStartedIndex = -1;
            }

            // Cleared last, because the regeneration above depends on the suspended state.
            this.isNotificationSuspended = false;
        }

        /// <summary>
        /// Creates the segments of the series.
        /// </summary>
        public virtual void CreateSegments()
        {
        }

        /// <summary>
        /// Plays the series animation.
        /// </summary>
        public void Animate()
        {
            // Each segment takes the current duration and is set to animate.
            foreach (BriteZoSegment segment in this.Segments)
            {
                segment.EnableAnimation = true;
                segment.AnimationDuration = this.animationDuration;
            }

            var isTriangularSeries = this is FTTriangularSeries;
            // Sets the animation flag regardless of EnableAnimation; the marker flag follows
            // EnableAnimation.
            this.NeedToAnimateSeries = true;
            this.NeedToStopMarkerAnimation = this.EnableAnimation && !isTriangularSeries;
            // Both renderers must exist here.
            this.SeriesRenderer.SetNeedsDisplay();
            this.SeriesDataMarkerRenderer.SetNeedsDisplay();

            if (isTriangularSeries)
            {
                return;
            }

            // Non-triangular series fade their markers in after the segment animation delay.
            this.AddMarkerAnimation();
        }

        /// <summary>
        /// Gets the renderer of the series.
        /// </summary>
        /// <returns>The series renderer.</returns>
        protected internal virtual SeriesRenderer CreateRenderer()
        {
            // The base returns the renderer created in Initialize.
            return this.SeriesRenderer;
        }

        /// <summary>
        /// Inserts the data point of the chart data source at the given index.
        /// </summary>
        /// <param name="index">Index.</param>
        public void InsertDataPointAtIndex(nint index)
        {
            // The chart must be a BriteZo with a DataSource that supplies the point for this
            // series' index.
            var dataSource = (this.Chart as BriteZo).DataSource;
            if (dataSource == null)
            {
                return;
            }

            int seriesIndex = this.chart.Series.IndexOf(this);
            var chart = this.Chart as BriteZo;
            var dataPoint = dataSource.GetDataPoint(chart, index, seriesIndex);
            // Inserts the new point's values at index, shifting later points.
            this.SetIndividualPoint((int)index, dataPoint, false);

            if (chart == null)
            {
                return;
            }

            // Accumulation series show one legend item per point, so the legend must be rebuilt.
            if (this is FTAccumulationSeries && chart.Legend != null && chart.Legend.Visible)
            {
                chart.RequiredLegendRefresh = true;
            }

            if (this.ActualXAxis != null)
            {
                this.ActualXAxis.CanAutoScroll = true;
            }

            // Stops running animations, then forces segment recreation and a redraw.
            this.StopAnimation();
            this.RequiredAutoScrollingDeltaRefresh = true;
            this.SegmentsCreated = false;
            this.UpdateArea();
        }

        /// <summary>
        /// Removes the data point at the given index.
        /// </summary>
        /// <param name="index">Index.</param>
        public void RemoveDataPointAtIndex(nint index)
        {
            // Without a source there is nothing to remove.
            if (this.ItemsSource == null)
            {
                return;
            }

            // Removes the values and the source item at index, which must be in range.
            this.RemoveData((int)index);

            var chart = this.Chart as BriteZo;
            if (chart == null)
            {
                return;
            }

            if (this is FTAccumulationSeries && chart.Legend != null && chart.Legend.Visible)
            {
                chart.RequiredLegendRefresh = true;
            }

            if (this.ActualXAxis != null)
            {
                this.ActualXAxis.CanAutoScroll = true;
            }

            // Stops running animations, then rebuilds segments and redraws.
            this.StopAnimation();
            this.SegmentsCreated = false;
            this.RequiredAutoScrollingDeltaRefresh = true;
            this.UpdateArea();
        }

        /// <summary>
        /// Reloads the data points from the chart data source.
        /// </summary>
        public virtual void ReloadData()
        {
            var chart = this.Chart as BriteZo;

            if (chart != null && chart.DataSource != null)
            {
                // The stored lists are cleared before the data source is asked again.
                this.ResetData();
                nint seriesIndex = chart.Series.IndexOf(this);
                var dataPoints = chart.DataSource.GetDataPoints(chart, seriesIndex);
                // A data source may return a ready NSMutableArray, which is used directly.
                var mutableArray = dataPoints as NSMutableArray;

                if (mutableArray != null)
                {
                    this.ItemsSource = NSArray.FromArray<BriteZoDataPoint>(mutableArray).ToList();
                }
                else
                {
                    mutableArray = new NSMutableArray();
                    // Otherwise each point is requested one by one; null points are skipped.
                    nint count = chart.DataSource.GetNumberOfDataPoints(chart, seriesIndex);

                    for (int i = 0; i < count; i++)
                    {
                        var dataPoint = chart.DataSource.GetDataPoint(chart, i, seriesIndex);
                        if (dataPoint != null)
                        {
                            mutableArray.Add(dataPoint);
                        }
                    }

                    // A new List instance is assigned each time, so the ItemsSource setter does
                    // not treat it as unchanged.
                    this.ItemsSource = NSArray.FromArray<BriteZoDataPoint>(mutableArray).ToList();
                }
            }

            // Per-point legends are flagged for refresh after a reload.
            if (chart != null && (this is FTAccumulationSeries || chart.Legend.HasDataPointBasedLegend(this)))
            {
                chart.RequiredLegendRefresh = true;
            }

            this.InvalidateSideBySideSeries();
            chart?.SetNeedsLayout();
            // Both renderers must exist here.
            this.SeriesRenderer.SetNeedsDisplay();
            this.SeriesDataMarkerRenderer.SetNeedsDisplay();
        }
        #endregion
        #region Private Methods

        #region Internal Methods
        internal int GetSegmentIndex(int dataPointIndex)
        {
            // A negative index has no segment.
            if (dataPointIndex < 0)
            {
                return -1;
            }

            // One segment per point means the indices map one-to-one.
            if (this.IsIndividualSegment())
            {
                return dataPointIndex;
            }

            // With zero or one segment, every point maps to segment 0.
            if (this.Segments.Count == 0 || this.Segments.Count == 1)
            {
                return 0;
            }
            else if (dataPointIndex != this.Segments.Count && dataPointIndex <= this.Segments.Count)
            {
                return dataPointIndex;
            }
            else
            {
                // Larger indices clamp to the last segment: with 5 segments, 5 and 9 both give 4.
                return this.Segments.Count - 1;
            }
        }
        #endregion
        #endregion

        #region Public members

        /// <summary>
        /// Called when data marker label created.
        /// </summary>
        /// <param name="dataMarkerLabel">Data marker label.</param>
        internal virtual void OnDataMarkerLabelCreated(DataMarkerLabel dataMarkerLabel)
        {
            // The text and background are saved so that changes made by event handlers can be
            // detected afterwards.
            var labelText = dataMarkerLabel.Label;
            var color = dataMarkerLabel.BackgroundColor;
            // Marker size, border and type are copied from the shared data marker into the label.
            dataMarkerLabel.MarkerWidth = this.DataMarker.MarkerWidth;
            dataMarkerLabel.MarkerHeight = this.DataMarker.MarkerHeight;
            dataMarkerLabel.MarkerBorderWidth = this.DataMarker.MarkerStrokeWidth;
            dataMarkerLabel.MarkerBorderColor = this.DataMarker.MarkerStrokeColor;
            dataMarkerLabel.MarkerType = this.DataMarker.MarkerType;

            // Without subscribers, the label keeps the copied values and ActualLabelStyle is not
            // assigned.
            if (this.DataMarkerLabelCreated == null)
            {
                return;
            }

            this.DataMarkerLabelCreated.Invoke(this, new DataMarkerLabelCreatedEventArgs(dataMarkerLabel));

            // Text changed by a handler is kept as the custom label.
            if (!dataMarkerLabel.Label.Equals(labelText))
            {
                dataMarkerLabel.CustomLabel = dataMarkerLabel.Label;
            }

            // A changed background is kept as the custom background; a label style background that
            // differs takes precedence.
            if (dataMarkerLabel.BackgroundColor != color)
            {
                dataMarkerLabel.CustomBackColor = dataMarkerLabel.BackgroundColor;
            }

            if (dataMarkerLabel.LabelStyle != null && dataMarkerLabel.LabelStyle.BackgroundColor != color)
            {
                dataMarkerLabel.CustomBackColor = dataMarkerLabel.LabelStyle.BackgroundColor;
            }

            // Any marker color present after the handlers is treated as custom and used by
            // UpdateDataMarkerColor.
            if (dataMarkerLabel.MarkerColor != null)
            {
                dataMarkerLabel.CustomMarkerColor = dataMarkerLabel.MarkerColor;
            }

            // The label's own style wins; otherwise the shared data marker style applies.
            dataMarkerLabel.ActualLabelStyle = dataMarkerLabel.LabelStyle != null ? dataMarkerLabel.LabelStyle : this.dataMarker.LabelStyle;
        }
        #endregion

        #region PointsContained
        /// <summary>
        /// Determines whether the series contains the given point.
        /// </summary>
        /// <returns><c>true</c>, if the series contains the point, <c>false</c> otherwise.</returns>
        /// <param name="point">Point.</param>
        public virtual bool SeriesContainsPoint(CGPoint point)
        {
            // A series with no points contains no point.
            if (this.DataCount == 0)
            {
                return false;
            }

            this.TooltipDataPointIndex = this.DataPointIndexAtPoint(point);
            // DataPointIndexAtPoint returns DataCount + 1 on a miss, so with DataCount 10 a miss
            // gives 11 and the result is false.
            return this.TooltipDataPointIndex < this.DataCount && this.TooltipDataPointIndex > -1;
        }
        #endregion PointsContained

        #region dataMarker and LabelMethods

        #region Properties for DataMarker

        /// <summary>
        /// The view that holds the marker and label drawing and the custom label views.
        /// </summary>
        internal SeriesDataMarkerRenderer SeriesDataMarkerRenderer { get; set; }

        /// <summary>
        /// Set to 1 in Initialize.
        /// </summary>
        internal int PixelCount { get; set; }

        /// <summary>
        /// Fade-in duration for markers in seconds, set to 0.75 in Initialize.
        /// </summary>
        internal float MarkerAnimationDuration { get; set; }

        #endregion

        /// <summary>
        /// Initialize the this instance.
        /// </summary>
        internal void Initialize()
        {
            this.RequiredAutoScrollingDeltaRefresh = false;
            this.PreviousSelectedDataPointIndex = -1;
            // The renderers are built with the chart field as it is now, which is null when called
            // from the constructor.
            this.SeriesRenderer = new SeriesRenderer(chart, this);
            this.SeriesRenderer.ContentsScale = ChartUtils.GetContentsScale();
            // A clear background lets underlying series show through.
            this.SeriesRenderer.BackgroundColor = UIColor.Clear.CGColor;
            this.SeriesDataMarkerRenderer = new SeriesDataMarkerRenderer(chart, this);
            this.PixelCount = 1;
            this.MarkerAnimationDuration = 0.75f;
        }

        #region DataMarker methods
        /// <summary>
        /// Draws the markers and labels.
        /// </summary>
        /// <param name="drawingCtx">Drawing context.</param>
        internal virtual void DrawMarkerAndLabel(DrawingContext drawingCtx)
        {
            // Labels are processed in list order; j is passed to OnDraw as the point index.
            for (int j = 0; j < this.DataMarkerLabels.Count; j++)
            {
                var dataMarkerLabel = this.DataMarkerLabels[j];

                // Labels outside the visible axis range have their views hidden and are not drawn.
                if (!dataMarkerLabel.InVisibleRange)
                {
                    // Hides the DataMarkerLabel view if the marker is not in the visible axis range.
                    if (dataMarkerLabel.View != null)
                    {
                        ChartExtensionUtils.SetVisibility(dataMarkerLabel.View, false);
                    }

                    continue;
                }

                // Assign the visbility for the DataMarkerLabel work view.                    
                if (dataMarkerLabel.View != null)
                {
                    // In range, a custom view's visibility follows ShowLabel.
                    ChartExtensionUtils.SetVisibility(dataMarkerLabel.View, this.DataMarker.ShowLabel);
                }

                if (this.DataMarker.ShowMarker)
                {
                    // Markers are colored only when they are shown.
                    this.UpdateDataMarkerColor(dataMarkerLabel);
                }

                // Connector lines are colored only when they have a height and labels are shown.
                if (this.DataMarker.ConnectorLineStyle != null && this.DataMarker.ConnectorLineStyle.ConnectorHeight > 0 && this.DataMarker.ShowLabel)
                {
                    this.UpdateDataMarkerConnectorLineColor(dataMarkerLabel);
                }

                if (!dataMarkerLabel.IsEmpty && dataMarkerLabel.InVisibleRange)
                {
                    // The label background is chosen before the label is drawn.
                    this.UpdateDataMarkerLabelBackground(dataMarkerLabel);
                    dataMarkerLabel.OnDraw(drawingCtx, j);
                }
            }
        }

        internal void UpdateDataMarkerConnectorLineColor(DataMarkerLabel dataMarkerLabel)
        {
            // A selected series draws every connector in the selection color without a gradient.
            if (this.IsSelected)
            {
                dataMarkerLabel.ConnectorLineColor = this.GetSelectionColor();
                dataMarkerLabel.GradientColor = null;
                dataMarkerLabel.Gradient = null;
            }
            else if (dataMarkerLabel.Index == this.SelectedDataPointIndex && this.EnableDataPointSelection && !this.Chart.EnableSeriesSelection)
            {
                // The selected point's connector takes the selected color, under the same rules as
                // the fill.
                dataMarkerLabel.ConnectorLineColor = this.SelectedDataPointColor;
                dataMarkerLabel.GradientColor = null;
                dataMarkerLabel.Gradient = null;
            }
            else if (this.DataMarker != null)
            {
                // An explicit connector stroke color overrides palettes and gradients.
                if (!ChartColor.IsEmpty(this.DataMarker.ConnectorLineStyle.StrokeColor))
                {
                    dataMarkerLabel.GradientColor = null;
                    dataMarkerLabel.Gradient = null;
                    dataMarkerLabel.ConnectorLineColor = this.DataMarker.ConnectorLineStyle.StrokeColor;
                }
                else
                {
                    // The same custom-gradient choice as SetGradient: a series custom gradient
                    // palette by point index, or a chart custom gradient palette by series index.
                    if (this.ColorModel.ChartColorPalette == BriteZoColorPalette.Custom && this.colorModel.CustomGradientColors != null
                        && (this.colorModel.CustomColors == null || this.colorModel.CustomColors.Count == 0))
                    {
                        dataMarkerLabel.GradientColor = this.ColorModel.GetGradientColor(dataMarkerLabel.Index);
                        dataMarkerLabel.Gradient = BriteZoColorModel.GetGradient(dataMarkerLabel.GradientColor);
                    }
                    else if (this.Chart.ColorModel.ChartColorPalette == BriteZoColorPalette.Custom && this.chart.ColorModel.CustomGradientColors != null
                        && (this.chart.ColorModel.CustomColors == null || this.chart.ColorModel.CustomColors.Count == 0))
                    {
                        dataMarkerLabel.GradientColor = this.Chart.ColorModel.GetGradientColor(this.Chart.Series.IndexOf(this));
                        dataMarkerLabel.Gradient = BriteZoColorModel.GetGradient(dataMarkerLabel.GradientColor);
                    }
                    else
                    {
                        dataMarkerLabel.GradientColor = null;
                        dataMarkerLabel.Gradient = null;
                    }

                    // With the series palette and a gradient, the stored color is left to
                    // DrawConnectorLine, which samples the gradient; otherwise the point's fill
                    // color is used.
                    if (this.DataMarker.UseSeriesPalette)
                    {
                        if (dataMarkerLabel.GradientColor != null)
                        {
                            dataMarkerLabel.ConnectorLineColor = ChartUtils.OnPlatform<UIColor>(ChartColor.CreateTransparent(), ChartColor.CreateEmtpy(), ChartColor.CreateTransparent());
                        }
                        else
                        {
                            dataMarkerLabel.ConnectorLineColor = this.GetFillColor(dataMarkerLabel.Index);
                        }
                    }
                    else
                    {
                        // Without the series palette, the connector uses the value
                        // ChartUtils.OnPlatform picks.
                        dataMarkerLabel.ConnectorLineColor = ChartUtils.OnPlatform<UIColor>(ChartColor.CreateTransparent(), ChartColor.CreateEmtpy(), ChartColor.CreateTransparent());
                    }
                }
            }
        }

        /// <summary>
        /// Updates the color of the data marker label.
        /// </summary>
        /// <returns>The data marker color.</returns>
        /// <param name="dataMarkerLabel">Data marker label.</param>
        internal void UpdateDataMarkerColor(DataMarkerLabel dataMarkerLabel)
        {
            // A selected series draws every marker in the selection color.
            if (this.IsSelected)
            {
                dataMarkerLabel.MarkerColor = this.GetSelectionColor();
                dataMarkerLabel.GradientColor = null;
                dataMarkerLabel.Gradient = null;
            }
            else if (dataMarkerLabel.CustomMarkerColor != ChartColor.CreateEmtpy())
            {
                dataMarkerLabel.MarkerColor = dataMarkerLabel.CustomMarkerColor;
            }
            else if (dataMarkerLabel.Index == this.SelectedDataPointIndex && this.EnableDataPointSelection && !this.Chart.EnableSeriesSelection)
            {
                dataMarkerLabel.MarkerColor = this.SelectedDataPointColor;
                dataMarkerLabel.GradientColor = null;
                dataMarkerLabel.Gradient = null;
            }
            else if (this.DataMarker != null)
            {
                // An explicit data marker color removes any gradient.
                if (!ChartColor.IsEmpty(this.DataMarker.MarkerColor))
                {
                    dataMarkerLabel.GradientColor = null;
                    dataMarkerLabel.Gradient = null;
                }
                else
                {
                    // Otherwise the gradient choice mirrors SetGradient, per point or per series.
                    if (this.ColorModel.ChartColorPalette == BriteZoColorPalette.Custom && this.colorModel.CustomGradientColors != null
                        && (this.colorModel.CustomColors == null || this.colorModel.CustomColors.Count == 0))
                    {
                        dataMarkerLabel.GradientColor = this.ColorModel.GetGradientColor(dataMarkerLabel.Index);
                        dataMarkerLabel.Gradient = BriteZoColorModel.GetGradient(dataMarkerLabel.GradientColor);
                    }
                    else if (this.Chart.ColorModel.ChartColorPalette == BriteZoColorPalette.Custom && this.chart.ColorModel.CustomGradientColors != null
                        && (this.chart.ColorModel.CustomColors == null || this.chart.ColorModel.CustomColors.Count == 0))
                    {
                        dataMarkerLabel.GradientColor = this.Chart.ColorModel.GetGradientColor(this.Chart.Series.IndexOf(this));
                        dataMarkerLabel.Gradient = BriteZoColorModel.GetGradient(dataMarkerLabel.GradientColor);
                    }
                    else
                    {
                        dataMarkerLabel.GradientColor = null;
                        dataMarkerLabel.Gradient = null;
                    }
                }

                // The solid color is chosen after the gradient: the explicit marker color first.
                if (!ChartColor.IsEmpty(this.DataMarker.MarkerColor))
                {
                    dataMarkerLabel.MarkerColor = this.DataMarker.MarkerColor;
                }
                else if (this.DataMarker.UseSeriesPalette)
                {
                    // With the series palette, a gradient leaves the marker color empty, since
                    // DrawMarker passes the label's gradient to the shared marker; without a
                    // gradient the point's fill is used.
                    if (dataMarkerLabel.GradientColor != null)
                    {
                        dataMarkerLabel.MarkerColor = ChartColor.CreateEmtpy();
                    }
                    else
                    {
                        dataMarkerLabel.MarkerColor = this.GetFillColor(dataMarkerLabel.Index);
                    }
                }
                else
                {
                    // Without the series palette, markers get the empty color.
                    dataMarkerLabel.MarkerColor = ChartColor.CreateEmtpy();
                }
            }
        }

        /// <summary>
        /// Updates the color of the data marker label background.
        /// </summary>
        /// <returns>The data marker label background.</returns>
        /// <param name="dataMarkerLabel">Data marker label.</param>
        internal void UpdateDataMarkerLabelBackground(DataMarkerLabel dataMarkerLabel)
        {
            // A selected series draws every label background in the selection color.
            if (this.IsSelected)
            {
                dataMarkerLabel.BackgroundColor = this.GetSelectionColor();
                dataMarkerLabel.GradientColor = null;
                dataMarkerLabel.Gradient = null;
            }
            else if (dataMarkerLabel.CustomBackColor != ChartColor.CreateEmtpy())
            {
                // A background set by a DataMarkerLabelCreated handler wins next.
                dataMarkerLabel.BackgroundColor = dataMarkerLabel.CustomBackColor;
            }
            else if (dataMarkerLabel.Index == this.SelectedDataPointIndex && this.EnableDataPointSelection && !this.Chart.EnableSeriesSelection)
            {
                // The selected point's label takes the selected color.
                dataMarkerLabel.BackgroundColor = this.SelectedDataPointColor;
                dataMarkerLabel.GradientColor = null;
                dataMarkerLabel.Gradient = null;
            }
            else if (this.DataMarker?.LabelStyle != null)
            {
                // An explicit series color suppresses gradients; otherwise the same custom
                // gradient rules as the fill apply.
                if (!ChartColor.IsEmpty(this.Color))
                {
                    dataMarkerLabel.GradientColor = null;
                    dataMarkerLabel.Gradient = null;
                }
                else
                {
                    if (this.ColorModel.ChartColorPalette == BriteZoColorPalette.Custom && this.colorModel.CustomGradientColors != null
                        && (this.colorModel.CustomColors == null || this.colorModel.CustomColors.Count == 0))
                    {
                        dataMarkerLabel.GradientColor = this.ColorModel.GetGradientColor(dataMarkerLabel.Index);
                        dataMarkerLabel.Gradient = BriteZoColorModel.GetGradient(dataMarkerLabel.GradientColor);
                    }
                    else if (this.Chart.ColorModel.ChartColorPalette == BriteZoColorPalette.Custom && this.chart.ColorModel.CustomGradientColors != null
                        && (this.chart.ColorModel.CustomColors == null || this.chart.ColorModel.CustomColors.Count == 0))
                    {
                        dataMarkerLabel.GradientColor = this.Chart.ColorModel.GetGradientColor(this.Chart.Series.IndexOf(this));
                        dataMarkerLabel.Gradient = BriteZoColorModel.GetGradient(dataMarkerLabel.GradientColor);
                    }
                    else
                    {
                        dataMarkerLabel.GradientColor = null;
                        dataMarkerLabel.Gradient = null;
                    }
                }

                // An empty style background uses the point's fill color under the series palette,
                // or the empty color when there is a gradient or a style color; without the
                // palette it uses the ChartUtils.OnPlatform value. A set style background is used
                // as is.
                dataMarkerLabel.BackgroundColor = ChartColor.IsEmpty(this.DataMarker.LabelStyle.BackgroundColor)
                    ? (this.DataMarker.UseSeriesPalette)
                        ? dataMarkerLabel.GradientColor != null || this.DataMarker.LabelStyle.BackgroundColor != null ? ChartColor.CreateEmtpy() : this.GetFillColor(dataMarkerLabel.Index)
                        : ChartUtils.OnPlatform<UIColor>(ChartColor.CreateTransparent(), ChartColor.CreateEmtpy(), ChartColor.CreateTransparent())
                    : this.DataMarker.LabelStyle.BackgroundColor;
            }

            if (this.DataMarker?.LabelStyle == null)
            {
                return;
            }

            // The shared style stores the last computed background, so it reflects the label
            // processed most recently.
            this.DataMarker.LabelStyle.ActualBackgroundColor = dataMarkerLabel.BackgroundColor;
        }

        /// <summary>
        /// Determines whether this instance is individual segment.
        /// </summary>
        /// <returns><c>true</c> if this instance is individual segment; otherwise, <c>false</c>.</returns>
        internal virtual bool IsIndividualSegment()
        {
            // The base answer true means one segment per data point. GetSegmentIndex then maps
            // indices directly, and selection recolors single segments.
            return true;
        }
        #endregion

        #region Create DataMarkerLabel

        /// <summary>
        /// Creates the data marker labels.
        /// </summary>
        internal virtual void CreateDataMarkerLabels()
        {
        }

        /// <summary>
        /// Creates the data marker label instance.
        /// </summary>
        /// <returns>The data marker label instance.</returns>
        /// <param name="index">Index.</param>
        internal virtual DataMarkerLabel CreateDataMarkerInstance(int index)
        {
            // The base creates a plain label; subclasses may return specialized ones.
            return new DataMarkerLabel();
        }
        #endregion
        #endregion

        #region Methods
        private void HandleAction()
        {
            // Animation block target: markers return to full opacity.
            this.SeriesDataMarkerRenderer.Alpha = 1f;
        }

        private void OnVisibilityChanged(bool isVisible)
        {
            // Stored before the chart check, so Visible reports the new value even on a series
            // without a chart.
            this.visible = isVisible;

            if (this.Chart == null)
            {
                return;
            }

            var chart = this.Chart as BriteZo;
            // A visibility change stops animations and removes any tooltip.
            this.StopAnimation();
            chart.RemoveTooltipView();

            // Side-by-side and stacked series affect each other, so every series' segments are
            // rebuilt.
            if (this.IsSideBySide || this.IsStacked)
            {
                this.Chart.SideBySideSeriesPosition = null;

                foreach (var series in this.Chart.Series)
                {
                    series.SegmentsCreated = false;
                }
            }

            // Ranges are emptied so they are recomputed from the visible data.
            this.XRange = DoubleRange.Empty;
            this.YRange = DoubleRange.Empty;
            this.Chart.DataMarkerRenderer.NeedsLayoutAndDisplay();
            // Adds the series to the visible list or removes it, then schedules a redraw.
            this.AddOrRemoveSeries();
            chart.Legend.RefreshLegendItems();
        }

        internal void AddMarkerAnimation()
        {
            if (this.SeriesDataMarkerRenderer == null)
            {
                return;
            }

            // Markers are hidden first, then fade in over MarkerAnimationDuration after a delay of
            // AnimationDuration. With the defaults, they become fully visible at 1.75 seconds.
            this.SeriesDataMarkerRenderer.Alpha = 0f;
            UIView.Animate(this.MarkerAnimationDuration, this.AnimationDuration, UIViewAnimationOptions.CurveEaseIn, this.HandleAction, null);
        }

        internal void StopAnimation()
        {
            if (this.Segments == null)
            {
                return;
            }

            // Segments lose their animation layers, the marker flag is cleared, and marker layer
            // animations are removed.
            this.StopSegmentAnimation();
            this.NeedToStopMarkerAnimation = false;
            this.RemoveMarkerAnimation();
        }

        internal void StopSegmentAnimation()
        {
            if (this.Segments == null)
            {
                return;
            }

            foreach (BriteZoSegment segment in this.Segments)
            {
                // Removing, disposing and nulling each layer also makes CanAnimate false unless
                // NeedToAnimateSeries is raised again.
                if (segment.ActualAnimationLayer != null)
                {
                    segment.ActualAnimationLayer.RemoveFromSuperLayer();
                    segment.ActualAnimationLayer.Dispose();
                    segment.ActualAnimationLayer = null;
                }
            }
        }

        private void RemoveMarkerAnimation()
        {
            if (this.SeriesDataMarkerRenderer == null)
            {
                return;
            }

            // Removing the fade leaves the layer at its model opacity, which the animation block
            // already set to 1.
            this.SeriesDataMarkerRenderer.Layer.RemoveAllAnimations();
        }

        /// <summary>
        /// Removes from superview.
        /// </summary>
        internal void RemoveLayers()
        {
            if (this.SeriesRenderer != null)
            {
                // Detaches the series layer without disposing it.
                this.SeriesRenderer.RemoveFromSuperLayer();
            }

            if (this.SeriesDataMarkerRenderer == null)
            {
                return;
            }

            // Label views go first, then the marker view itself.
            this.RemoveDataMarkerViewsFromSuperView();
            this.SeriesDataMarkerRenderer.RemoveFromSuperview();
        }
        internal void RemoveDataMarkerViewsFromSuperView()
        {
            if (this.DataMarkerLabels == null)
            {
                return;
            }

            // Each label's view is removed and dropped.
            foreach (var item in this.DataMarkerLabels)
            {
                if (item.View != null)
                {
                    ChartUtils.RemoveSuperView(item.View);
                    item.View = null;
                }
            }

            // The label list is emptied too, so labels are created again on the next layout.
            this.DataMarkerLabels.Clear();
        }
        #endregion

        #region PointsRendering

        protected internal virtual CAAnimation AnimationForSegment(BriteZoSegment segment)
        {
            // The base supplies no per-segment animation.
            return null;
        }

        #region OnDraw
        /// <summary>
        /// Draws the series in context.
        /// </summary>
        /// <param name="layer">Layer.</param>
        /// <param name="context">Context.</param>
        public virtual void DrawLayer(CALayer layer, CGContext context)
        {
            // Charts with an area type need both axes before anything is drawn.
            if (this.Chart.AreaType != ChartAreaType.None)
            {
                if (this.ActualXAxis == null || this.ActualYAxis == null)
                {
                    return;
                }
            }

            // Only this series' own renderer is drawn by this series.
            if (layer != this.SeriesRenderer)
            {
                return;
            }

            this.DrawInContext(context);
        }

        /// <summary>
        /// Draws the in context.
        /// </summary>
        /// <param name="context">Context.</param>
        public virtual void DrawInContext(CGContext context)
        {
            // A null context draws nothing.
            if ((object)context == null)
            {
                return;
            }

            // Segment drawing is wrapped in save and restore so its state changes do not leak to
            // the caller.
            context.SaveState();

            foreach (BriteZoSegment segment in this.Segments)
            {
                segment.DrawSegmentInContext(context);
            }

            context.RestoreState();

            // Without labels, the markers need no redraw.
            if (this.DataMarkerLabels.Count <= 0)
            {
                return;
            }

            // The marker layer is repainted only when a custom gradient palette applies, either on
            // the series or on the chart with no series palette, since marker and label colors
            // then come from the segment gradients.
            if ((this.ColorModel.ChartColorPalette != BriteZoColorPalette.Custom || this.colorModel.CustomGradientColors == null
                || (this.ColorModel.CustomColors != null && this.ColorModel.CustomColors.Count != 0))
                && (this.ColorModel.ChartColorPalette != BriteZoColorPalette.None || this.chart.ColorModel.ChartColorPalette != BriteZoColorPalette.Custom
                || this.chart.ColorModel.CustomGradientColors == null
                || (this.chart.ColorModel.CustomColors != null && this.chart.ColorModel.CustomColors.Count != 0)))
            {
                return;
            }

            this.SeriesDataMarkerRenderer.SetNeedsDisplay();
        }
        #endregion

        #endregion

        #endregion
        #region Legend icon color.        
        /// <summary>
        /// Update Color for Legend icon.
        /// </summary>
        /// <param name="index">index.</param>
        internal UIColor ColorForLegendIcon(int index)
        {
            // The chart palette color at index is computed first, then used only if the earlier
            // rules do not apply.
            var color = this.Chart.ColorModel.GetColor(index);

            if (this.IsSelected)
            {
                // A selected series shows the selection color in the legend.
                return this.GetSelectionColor();
            }

            if (!ChartColor.IsEmpty(this.Color))
            {
                // An explicit series color comes next, then the series palette at index.
                return this.Color;
            }
            else if (this.ColorModel.ChartColorPalette != BriteZoColorPalette.None)
            {
                return this.ColorModel.GetColor(index);
            }
            else if (color != null)
            {
                // Any non-null chart palette color at the given index is used.
                return color;
            }

            // The final fallback uses the chart palette at this series' position.
            index = this.Chart.Series.IndexOf(this);

            return this.Chart.ColorModel.GetColor(index);
        }
        #endregion

        #region PointsContained

        /// <summary>
        /// Used to get the index of tapped point on series segment.
        /// </summary>
        /// <param name="hitPoint">Touch co-ordinates.</param>
        public virtual int DataPointIndexAtPoint(CGPoint hitPoint)
        {
            // Touch coordinates become layer-local: with a LayerFrame origin of (40, 10), a touch
            // at (100, 60) tests (60, 50).
            var clipOrigin = this.LayerFrame.Location;
            hitPoint.X -= clipOrigin.X;
            hitPoint.Y -= clipOrigin.Y;
            foreach (BriteZoSegment segment in this.Segments)
            {
                // Empty segments are skipped. The first segment whose hit test returns an index of
                // 0 or more wins.
                int index = segment.Empty ? -1 : segment.HitTest(hitPoint);
                if (index >= 0)
                {
                    return index;
                }
            }

            // A miss returns DataCount + 1, one past any valid index.
            return this.DataCount + 1;
        }

        #endregion
        #region color Generation

        /// <summary>
        /// Getting color of segment.
        /// </summary>
        /// <returns>Required Color.</returns>
        /// <param name="index">Index.</param>
        internal virtual UIColor GetGradientColor(int index, CGRect rect)
        {
            // Maps the point index onto a segment, clamped as GetSegmentIndex does.
            var segmentIndex = this.GetSegmentIndex(index);
            if (this.Segments.Count > segmentIndex)
            {
                var segment = this.Segments[segmentIndex];
                if (segment != null && segment.GradientColor != null)
                {
                    // A gradient over empty bounds cannot be sampled, so there is no color.
                    if (segment.SegmentBounds.IsEmpty)
                    {
                        return null;
                    }

                    // A selected point reports the selected color instead of its gradient.
                    if (this.Chart != null && this.ActualSelectedDataPointIndex >= 0 && this.Segments.Count > 0 && this.ActualSelectedDataPointIndex == index && this.IsIndividualSegment() && this.EnableDataPointSelection && !this.Chart.EnableSeriesSelection)
                    {
                        return this.SelectedDataPointColor;
                    }

                    var pieSegment = segment as FTPieSegment;
                    if (pieSegment != null)
                    {
                        // Pie segments are told that the gradient is being sampled for a marker or
                        // tooltip.
                        pieSegment.IsApplyGradientForDataMarkerOrTooltip = true;
                    }

                    // The gradient spans the renderer bounds plus 2 points in each dimension.
                    var gradientRect = new CGRect((nfloat)0, (nfloat)0, this.SeriesRenderer.Bounds.Width + (nfloat)2, this.SeriesRenderer.Bounds.Height + (nfloat)2);

                    // Samples the segment's gradient over rect within that area.
                    return ChartColor.CreateGradientLayerColor(segment, gradientRect, rect);
                }
            }

            // Without a gradient, callers fall back to their solid colors.
            return null;
        }
        #endregion

        #region Virtual Methods
        internal virtual NSString TooltipLabel(NSNumberFormatter formatter)
        {
            // The base series has no tooltip text.
            return NSString.Empty;
        }
        #endregion

        #region Methods

        /// <summary>
        /// This Method used to set needs to display for series renderer and series data marker renderer
        /// </summary>
        internal void NeedsDisplay()
        {
            // Either renderer may be missing; each is repainted only if it exists.
            this.SeriesRenderer?.SetNeedsDisplay();
            this.SeriesDataMarkerRenderer?.SetNeedsDisplay();
        }
        /// <summary>
        /// Update when series index has been selected.
        /// </summary>
        private void UpdateOnSelection()
        {
            // Without a chart, there is nothing to recolor.
            if (this.Chart == null)
            {
                return;
            }

            var chart = this.Chart as BriteZo;

            // Without a selection behavior, nothing is recolored and no event is raised.
            if (chart.SelectionBehavior() == null)
            {
                return;
            }

            // The previous segment returns to its normal color before the new one is painted
            // selected.
            this.ResetColor(this.PreviousSelectedDataPointIndex);
            this.UpdateSegmentColor(this.SelectedDataPointIndex);

            this.NeedsDisplay();
            chart.NeedsLayoutAndDisplay();

            if (chart.Legend != null && chart.Legend.Visible && chart.LegendItems != null && chart.LegendItems.Count > 0)
            {
                var legend = chart.Legend;

                if (this is FTAccumulationSeries || legend.HasDataPointBasedLegend(this))
                {
                    // The legend item of the newly selected point is refreshed when it exists.
                    if (this.ActualSelectedDataPointIndex > -1 && this.ActualSelectedDataPointIndex < chart.LegendItems.Count)
                    {
                        chart.UpdateLegendItem(chart.LegendItems[this.ActualSelectedDataPointIndex]);
                    }

                    var collectionView = chart.LegendView?.CollectionView;
                    if (collectionView != null && collectionView.VisibleCells != null && collectionView.VisibleCells.Count() > 0)
                    {
                        var paths = new List<NSIndexPath>();

                        // Only visible cells whose item matches the new or the previous selection
                        // are reloaded.
                        foreach (var cell in collectionView.VisibleCells)
                        {
                            var indexPath = collectionView.IndexPathForCell(cell);
                            var item = chart.LegendItems[(int)indexPath.Item];

                            if (item.Index == this.ActualSelectedDataPointIndex || item.Index == this.PreviousSelectedDataPointIndex)
                            {
                                paths.Add(indexPath);
                            }
                        }

                        if (paths.Count > 0)
                        {
                            collectionView.ReloadItems(paths.ToArray());
                        }
                    }
                }
            }

            // The selection event is raised unless SelectedDataPointColor armed the one-shot skip,
            // which is cleared here.
            if (!this.willRaiseSelectionEvent)
            {
                chart.SelectionBehavior().DidRaiseSeries(this, this.SelectedDataPointIndex, this.PreviousSelectedDataPointIndex);
            }
            else
            {
                this.willRaiseSelectionEvent = false;
            }
        }

        /// <summary>
        /// Reset Color for the index of series.Set the color to series based on picturePath or BriteZoColorPalette.Path.        
        /// </summary>
        /// <param name="index">index of segment to be reset.</param>
        internal void ResetColor(int index)
        {
            // Only one-segment-per-point series are recolored.
            if (this.IsIndividualSegment())
            {
                // An index out of range, including -1 for no previous selection, is ignored.
                if (this.Segments.Count <= index || index < 0)
                {
                    return;
                }

                var segment = this.Segments[index];

                segment.IsSelected = false;

                // The fill is recomputed through the segment's series, restoring the palette or
                // gradient.
                segment.Series.SetFillColor(segment);

                var financialSeries = this as FTFinancialSeries;

                if (financialSeries != null)
                {
                    var financialSegment = segment as FTFinancialSegment;

                    // Financial segments return to their bull or bear fill unless an explicit
                    // series color is set.
                    segment.Color = ChartColor.IsEmpty(this.Color)
                                        ? financialSegment.IsBull ? financialSeries.GetInteriorColor(financialSeries.BullFillColor, index) : financialSeries.GetInteriorColor(financialSeries.BearFillColor, index)
                                        : this.Color;
                }
            }
        }

        /// <summary>
        /// Update Color for the index of series.Set the color to series based on picturePath or BriteZoColorPalette.Path.        
        /// </summary>
        /// <param name="index">index of segment.</param>
        internal void UpdateSegmentColor(int index)
        {
            if (this.IsIndividualSegment())
            {
                // No selected color, no segments, or an index out of range leaves everything
                // unchanged.
                if (this.SelectedDataPointColor == null || this.Segments.Count <= 0 || index < 0 || index >= this.Segments.Count)
                {
                    return;
                }

                var segment = this.Segments[index];
                // The segment is linked to the chart and marked as selected.
                segment.Chart = this.Chart;
                segment.IsSelected = true;
                // Gradients are dropped so the solid selected color shows.
                segment.EnableRangeGradient = false;
                segment.GradientColor = null;
                segment.Gradient = null;
                segment.Color = this.SelectedDataPointColor;

                // OHLC bars, other than candles, are drawn by stroke, so the stroke also takes the
                // selected color.
                if (this is FTOHLCSeries && !(this is FTCandleSeries))
                {
                    segment.StrokeColor = this.SelectedDataPointColor;
                }
            }
        }
        #endregion

        #region Dimming
        /// <summary>
        /// Draws the marker.
        /// </summary>
        /// <param name="context">The Graphics context.</param>
        /// <param name="centerX">The centerX.</param>
        /// <param name="centerY">The centerY.</param>
        /// <param name="index">The index.</param>
        public virtual void DrawMarker(CGContext context, double centerX, double centerY, int index)
        {
            // The shared data marker takes this label's gradient before drawing; index must be a
            // valid label index.
            this.DataMarker.GradientColor = this.DataMarkerLabels[index].GradientColor;
            this.DataMarker.DrawMarker(context, centerX, centerY);
        }

        /// <summary>
        /// Draws the label.
        /// </summary>
        /// <param name="label">The label.</param>
        /// <param name="context">The context.</param>
        /// <param name="pointX">The pointX.</param>
        /// <param name="pointY">The pointY.</param>
        /// <param name="index">The index.</param>
        public virtual void DrawLabel(NSString label, CGContext context, double pointX, double pointY, int index)
        {
            // Draws with the label's resolved style, set in OnDataMarkerLabelCreated.
            this.DataMarker.DrawLabel(this.DataMarkerLabels[index].ActualLabelStyle, label, context, pointX, pointY);
        }

        /// <summary>
        /// Draws the connector line.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="startX">The startX.</param>
        /// <param name="startY">The startY.</param>
        /// <param name="endX">The endX.</param>
        /// <param name="endY">The endY.</param>
        /// <param name="lineColor">The lineColor.</param>
        /// <param name="index">The index.</param>
        public virtual void DrawConnectorLine(CGContext context, double startX, double startY, double endX, double endY, UIColor lineColor, int index)
        {
            var dataMarkerLabel = this.DataMarkerLabels[index];

            // Apply the range series gradient colors to the connector line.
            if (ChartColor.IsEmpty(this.DataMarker.ConnectorLineStyle.StrokeColor) && dataMarkerLabel.GradientColor != null)
            {
                // Range series look up only indices 0 and 1: index 5 uses 1.
                int gradientIndex = index;
                if (this is FTRangeSeries)
                {
                    gradientIndex = index % 2;
                }

                // A 0.1 by 0.1 rectangle at the line's start samples the gradient color at that
                // point.
                lineColor = this.GetGradientColor(gradientIndex, new CGRect((CGPoint)dataMarkerLabel.LineStartPoint, new CGSize(0.1, 0.1)));
                // A failed sample draws transparent.
                lineColor = lineColor != null ? lineColor : ChartColor.CreateTransparent();
            }

            this.DataMarker.DrawConnectorLine(context, startX, startY, endX, endY, lineColor);
        }
        #endregion
        #region Dispose

        /// <summary>
        /// Set null values and dispose for Series.
        /// </summary>        
        internal void DisposeSeries()
        {
            // Passing null as the new source only unsubscribes the current source's events.
            this.HookAndUnhookCollectionChangedEvent(this.ItemsSource, null);

            this.RemoveDataMarkerViewsFromSuperView();

            if (this.Segments != null)
            {
                // Segments are disposed explicitly because clearing the collection does not
                // dispose them.
                foreach (var segment in this.Segments)
                {
                    segment.Dispose();
                }

                this.Segments.Clear();
            }

            if (this.SeriesRenderer != null)
            {
                // The renderer is detached, disposed and dropped.
                this.SeriesRenderer.RemoveFromSuperLayer();
                this.SeriesRenderer.Dispose();
                this.SeriesRenderer = null;
            }

            if (this.SeriesDataMarkerRenderer == null)
            {
                return;
            }

            // The marker view is removed, disposed and dropped; the label views were removed
            // above.
            this.SeriesDataMarkerRenderer.RemoveFromSuperview();
            this.SeriesDataMarkerRenderer.Dispose();
            this.SeriesDataMarkerRenderer = null;
        }
        #endregion

        #region InternalProperties
        /// <summary>
        /// Set after data changes so that the auto-scrolling delta is recomputed.
        /// </summary>
        internal bool RequiredAutoScrollingDeltaRefresh { get; set; }

        /// <summary>
        /// The selection before the latest change; -1 when there was none.
        /// </summary>
        internal int PreviousSelectedDataPointIndex { get; set; }

        /// <summary>
        /// Set when entry animation includes the marker fade-in; cleared by StopAnimation.
        /// </summary>
        internal bool NeedToStopMarkerAnimation { get; set; }

        /// <summary>
        /// Number of stored points, set from the x list length after generation and single-point
        /// changes.
        /// </summary>
        protected internal int DataCount { get; set; }

        /// <summary>
        /// Data range of the series. It is emptied on a visibility change so it is recalculated.
        /// </summary>
        public DoubleRange XRange { get; internal set; } = DoubleRange.Empty;

        public DoubleRange YRange { get; internal set; } = DoubleRange.Empty;
        #endregion

        /// <summary>
        /// Passed to DataMarkerLabelCreated handlers. They edit the label in place, and
        /// OnDataMarkerLabelCreated detects their changes by comparison.
        /// </summary>
        public class DataMarkerLabelCreatedEventArgs : EventArgs
        {
            public DataMarkerLabel DataMarkerLabel { get; internal set; }

            public DataMarkerLabelCreatedEventArgs(DataMarkerLabel dataMarkerLabel)
            {
                DataMarkerLabel = dataMarkerLabel;
            }
        }
        internal ChartBase Chart
        {
            get
            {
                return this.chart;
            }

            // Setting null only stores it. A BriteZo chart gets the selection and tooltip
            // behaviors it needs on attach.
            set
            {
                this.chart = value;

                if (this.chart == null)
                {
                    return;
                }

                // A selection behavior is added once, when per-point or series selection is
                // enabled.
                if (this.EnableDataPointSelection || this.chart.EnableSeriesSelection)
                {
                    var chart = this.Chart as BriteZo;
                    if (chart.SelectionBehavior() == null)
                    {
                        chart.AddSelectionBehavior(new BriteZoSelectionBehavior());
                    }
                }

                // A tooltip behavior is added once, when tooltips are enabled.
                if (this.EnableTooltip)
                {
                    var chart = this.Chart as BriteZo;
                    if (chart.TooltipBehavior() == null)
                    {
                        chart.AddTooltipBehavior(new BriteZoTooltipBehavior());
                    }
                }

                var accumulationSeries = this as FTAccumulationSeries;
                if (accumulationSeries == null)
                {
                    return;
                }

                // Circular series compute their grouped values once a chart is attached.
                if (accumulationSeries is FTCircularSeries)
                {
                    (this as FTCircularSeries).CalculateGroupToYValues();
                }

                // Explode-on-touch needs a tap gesture on the chart.
                if (!accumulationSeries.ExplodeOnTouch)
                {
                    return;
                }

                (this.Chart as BriteZo).AddTapGesture();
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="FTSeries" /> is visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if visible; otherwise, <c>false</c>.
        /// </value>        
        public bool Visible
        {
            get
            {
                // Reads the field that OnVisibilityChanged writes.
                return this.visible;
            }

            set
            {
                // An unchanged value skips the layout reset.
                if (value == this.visible)
                {
                    return;
                }

                // Stores the value and updates the series layout, the visible list and the legend.
                this.OnVisibilityChanged(value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [visible on legend].
        /// </summary>
        /// <value><c>true</c> if [visible on legend]; otherwise, <c>false</c>.</value>
        public bool VisibleOnLegend
        {
            get
            {
                // Whether this series appears in the legend.
                return this.visibleOnLegend;
            }
            set
            {
                // An unchanged value leaves the legend alone.
                if (this.visibleOnLegend == value)
                {
                    return;
                }

                this.visibleOnLegend = value;

                // Without a chart, the value is only stored.
                if (this.Chart == null)
                {
                    return;
                }

                var chart = this.chart as BriteZo;
                var legend = chart.Legend;

                if (this.VisibleOnLegend)
                {
                    // Per-point and accumulation legends are rebuilt as a whole.
                    if ((this is FTAccumulationSeries) || legend.HasDataPointBasedLegend(this))
                    {
                        chart.RequiredLegendRefresh = true;
                        legend.RefreshLegendItems();
                    }
                    else
                    {
                        // When the legend is tied to a visible series, no item is inserted and no
                        // redraw is scheduled.
                        if (legend.Series != null && chart.VisibleSeries.Contains(legend.Series))
                        {
                            return;
                        }

                        (this.Chart as BriteZo).InsertLegendItemAt(this.Chart.Series.IndexOf(this), this);
                    }
                }
                else
                {
                    (this.Chart as BriteZo).RemoveLegendItem(this);
                }

                this.Chart.ScheduleUpdateArea();
            }
        }

        public CGRect LayerFrame
        {
            get
            {
                // Origin of the series layer in chart coordinates, used by DataPointIndexAtPoint.
                return this.layerFrame;
            }

            internal set
            {
                // The frame is always stored, even before a renderer exists.
                this.layerFrame = value;
                var render = this.SeriesRenderer;
                if (render == null)
                {
                    return;
                }

                // Applies the frame to the renderer through
                // ChartUtils.StopAnimationAndSetFrameForLayer.
                ChartUtils.StopAnimationAndSetFrameForLayer(render, this.layerFrame);
            }
        }

        /// <summary>
        /// Gets or sets the legend icon type of this series.
        /// </summary>
        /// <value>The legend icon type.</value>
        public BriteZoLegendIcon LegendIcon
        {
            get
            {
                // Icon shape for this series' legend item; it defaults to a circle.
                return this.legendIcon;
            }

            set
            {
                // An unchanged icon skips the legend refresh.
                if (this.legendIcon == value)
                {
                    return;
                }

                this.legendIcon = value;
                // A chart gets a redraw and a legend refresh for the new icon.
                this.Chart?.ScheduleUpdateArea();
                if (this.Chart == null)
                {
                    return;
                }

                (this.Chart as BriteZo).Legend.RefreshLegendItems();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="FTSeries" /> is able to select a segment corresponding to the specific tapped position.
        /// </summary>
        /// <value><c>true</c> if enables segment selection; otherwise, <c>false</c>.</value>
        public bool EnableDataPointSelection
        {
            get
            {
                // Per-point selection switch read by the fill and marker color rules.
                return this.enableDataPointSelection;
            }

            set
            {
                // The value is stored without an equality check, so every assignment runs the
                // steps below.
                this.enableDataPointSelection = value;

                // Enabling it on an attached chart adds a selection behavior if none exists.
                if (this.enableDataPointSelection && this.Chart != null)
                {
                    var chart = this.Chart as BriteZo;
                    if (chart.SelectionBehavior() == null)
                    {
                        chart.AddSelectionBehavior(new BriteZoSelectionBehavior());
                    }
                }

                // Each assignment re-applies the selection colors and, when a behavior exists,
                // raises the selection event.
                this.UpdateOnSelection();
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="FTSeries"/> enable tooltip.
        /// </summary>
        /// <value><c>true</c> if enable tooltip; otherwise, <c>false</c>.</value>
        public bool EnableTooltip
        {
            get
            {
                // Whether this series shows tooltips.
                return this._enableTooltip;
            }
            set
            {
                this._enableTooltip = value;
                // Turning tooltips off does not remove an existing tooltip behavior.
                if (!value || this.Chart == null)
                {
                    return;
                }

                var chart = this.Chart as BriteZo;
                // Only one tooltip behavior is added per chart.
                if (chart.TooltipBehavior() != null)
                {
                    return;
                }

                chart.AddTooltipBehavior(new BriteZoTooltipBehavior());
            }
        }
    }
}
