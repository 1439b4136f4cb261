/*
 * Models one chart axis: it works out the data range, tick interval and zoomed window, lays itself
 * out, maps between data values and pixels, and draws its line, labels, grid lines and strip
 * lines. The chart drives it in order: ComputeDesiredSize gathers the range from series and
 * indicators, patches empty or zero-width ranges, picks an interval, applies auto scrolling and
 * the delegate's range override, then regenerates labels through the subclass hook
 * GenerateVisibleLabels. Assigning ArrangeRect then shrinks it by the plot offsets into
 * RenderedRect, which ValueToPoint and PointToValue rely on. Nearly every public setter ends in
 * OnPropertyChanged, which only schedules a chart area update, so settings made before the axis
 * joins a chart take effect at the next layout.
 */
using System;
using System.Collections.Generic;
using Foundation;
using CoreGraphics;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using UIKit;
using System.Drawing;

namespace BriteZo.iOS
{
	/// <summary>
	/// Base class for concrete axis types, which supply the label generation and interval hooks;
	/// the range, zoom and coordinate mapping logic shared by all of them lives here.
	/// </summary>
	public abstract class FTAxis
	{
		#region Fields

		private const int CRoundDecimals = 12;

		/// <summary>
		/// Multipliers tried from largest to smallest against a power of ten in
		/// CalculateNiceInterval, so nice intervals come out as 1, 2, 5 or 10 times a power of ten.
		/// </summary>
		internal static readonly int [] IntervalDivs = new [] { 10, 5, 2, 1 };

		private DoubleRange visibleRange;
		private bool isVertical;
		private ChartAxisRangeStyleCollection rangeStyles;
		private ChartBase chart;
		private BriteZoAxisEdgeLabelsDrawingMode edgeLabelsDrawingMode = BriteZoAxisEdgeLabelsDrawingMode.Center;
		BriteZoAxisElementPosition tickPosition = BriteZoAxisElementPosition.Outside;
		private string crossingAxisName;
		private NSString name;

		/// <summary>
		/// NaN turns auto scrolling off; CalculateRangeAndInterval applies the delta only when it
		/// is a number and not negative.
		/// </summary>
		double autoScrollingDelta = double.NaN;
		BriteZoAxisLabelsIntersectAction axisLabelsIntersectAction = BriteZoAxisLabelsIntersectAction.Hide;
		ChartAutoScrollingMode autoScrollingMode = ChartAutoScrollingMode.End;
		ChartPolarAngle polarAngle = ChartPolarAngle.Rotate270;
		/// <summary>
		/// Read as labels per 100 points of axis length in GetActualDesiredIntervalsCount; a value
		/// of zero or less makes UpdateLabels skip label generation.
		/// </summary>
		int maximumLabels = 3;
		bool showMajorGridLines = true;
		/// <summary>
		/// Together with zoomPosition 0 this shows the whole actual range; CalculateVisibleRange
		/// narrows the window only when the factor is below 1 or the position is above 0.
		/// </summary>
		double zoomFactor = 1;
		int polarStartAngle = 270;
		bool renderNextToCrossingValue = true;
		bool visible = true;
		#endregion

		#region Internal Properties

		/// <summary>
		/// Distance from the ArrangeRect origin to the RenderedRect origin, set by the ArrangeRect
		/// setter; ValueToPoint adds it and PointToValue subtracts it.
		/// </summary>
		internal float LeftOffset { get; set; }
		internal float TopOffset { get; set; }

		// Contains Cartesian axis labels layout info
		internal CartesianAxisLabelsRenderer AxisLabelsRenderer { get; set; }

		// Contains cartesian axis line and tickLines layout
		internal CartesianAxisElementRenderer AxisElementRenderer { get; set; }

		internal List<double> TickPositions { get; set; }

		// Hold cartesian axis line, title and labels.
		internal ChartCartesianAxisRenderer AxisRenderer { get; set; }

		/// <summary>
		/// When true and AutoScrollingDelta is a number, CalculateRangeAndInterval treats the
		/// layout as a pan and only recomputes the visible window.
		/// </summary>
		internal bool IsScrolling { get; set; }

		/// <summary>
		/// One-shot flag: the AutoScrollingDelta setter raises it and CalculateRangeAndInterval
		/// clears it after applying the delta once, so later layouts keep any zoom the user applied
		/// afterwards.
		/// </summary>
		internal bool CanAutoScroll { get; set; } = true;

		/// <summary>
		/// NaN means the axis has no crossing point; CrossesAt fills it and IsCrossedAxis tests it.
		/// </summary>
		internal double ActualCrossingValue { get; set; } = double.NaN;

		/// <summary>
		/// PlotOffset with NaN replaced by 0; a nonzero value overrides both ActualPlotOffsetStart
		/// and ActualPlotOffsetEnd in the GetActualPlotOffset helpers.
		/// </summary>
		internal float ActualPlotOffset { get; set; }

		internal float ActualPlotOffsetStart { get; set; }

		internal float ActualPlotOffsetEnd { get; set; }

		/// <summary>
		/// GetCrossingAxis reads the first entry to learn whether the series are transposed.
		/// </summary>
		internal List<FTSeries> RegisteredSeries { get; set; }

		// Associated axes are additional axes which is added into chart.axes but not set as Series XAxis or YAxis,
		// Reason to track the list of Associated axes is
		// While remove any series we cannot find axis from axes collection to remove series as chart axes is nullified when remove the series
		internal List<FTAxis> AssociatedAxes { get; }

		internal int SideBySideSeriesCount { get; set; }

		/// <summary>
		/// Mirror of the user strip line collection, kept in step by StripLines_CollectionChanged
		/// and by AddStripLine and RemoveStripLine; drawing walks this list.
		/// </summary>
		internal ObservableCollection<BriteZoStripLine> ChartStripLines { get; set; }

		internal bool IsLogarithmicAxis { get; set; }

		/// <summary>
		/// If a LabelClicked handler was attached before the axis joined a chart, the tap gesture
		/// is installed here, because the event's add accessor had no chart to install it on.
		/// </summary>
		internal ChartBase Chart
		{
			get
			{
				return this.chart;
			}
			set
			{
				if (this.chart == value)
					return;

				this.chart = value;
				if (this.chart != null && IsLabelClickedEventHooked())
				{
					((BriteZo)this.chart).AddTapGesture();
				}
			}
		}

		/// <summary>
		/// ComputeDesiredSize sets this equal to DesiredSize at its end.
		/// </summary>
		internal SizeF ComputedDesiredSize { get; set; }

		internal SizeF DesiredSize { get; set; }

		internal float InsidePadding { get; set; }

		RectangleF arrangeRect;
		/// <summary>
		/// Setting the arranged rect also derives RenderedRect, the offsets and the renderer
		/// layout, so it must be assigned after ComputeDesiredSize has settled the plot offsets.
		/// </summary>
		internal RectangleF ArrangeRect
		{
			get
			{ return this.arrangeRect; }
			set
			{
				this.arrangeRect = value;
				// Horizontal example: Left 10, Width 300, PlotOffset 0, start 20, end 30 gives a
				// rendered left of 30 and width 250, so LeftOffset is 20.
				if (!IsVertical)
				{
					var left = this.arrangeRect.Left + GetActualPlotOffsetStart();
					// Clamped so offsets larger than the rect give a zero width rather than a
					// negative one.
					var width = Math.Max(0, this.arrangeRect.Width - GetActualPlotOffset());
					var top = this.arrangeRect.Top;
					this.RenderedRect = new RectangleF(left, top, width, this.arrangeRect.Height);
				}
				else
				{
					// The vertical rect starts below the end offset, because the end of the range
					// is drawn at the top: ValueToPoint puts coefficient 1 at TopOffset.
					this.RenderedRect = new RectangleF(
							this.arrangeRect.Left,
							this.arrangeRect.Top + GetActualPlotOffsetEnd(),
							this.arrangeRect.Width,
							Math.Max(0, this.arrangeRect.Height - GetActualPlotOffset()));
				}

				LeftOffset = (float)(this.RenderedRect.Left - this.arrangeRect.Left);
				TopOffset = (float)(this.RenderedRect.Top - this.arrangeRect.Top);

				if (this.AxisRenderer != null)
				{
					// The renderer is laid out against the full arranged size, not the
					// offset-reduced RenderedRect.
					this.AxisRenderer.Layout(new SizeF(this.arrangeRect.Width, this.arrangeRect.Height));
				}

			}
		}

		internal void OnDetachedFromChart()
		{
			if (this.Chart == null)
				return;

			this.Chart = null;
		}

		internal SizeF AvailableSize { get; set; }

		internal double ActualInterval { get; set; }

		internal DoubleRange ActualRange { get; set; }

		internal double VisibleInterval { get; set; }

		internal bool SmallTickRequired { get; set; }

		internal RectangleF RenderedRect { get; set; }

		internal PolarAxisRenderer polarAxisRenderer { get; set; }

		internal PolarGridLinesRenderer polarGridLinesRenderer { get; set; }

		#endregion

		#region Public Properties

		/// <summary>
		/// Assigning a new delta raises CanAutoScroll again, so the next layout reapplies it even
		/// if the user has zoomed since.
		/// </summary>
		public double AutoScrollingDelta
		{
			get
			{
				return this.autoScrollingDelta;
			}

			set
			{
				if (this.autoScrollingDelta == value)
					return;

				this.autoScrollingDelta = value;
				CanAutoScroll = true;
				OnPropertyChanged();
			}
		}

		public bool IsVertical
		{
			get
			{
				return isVertical;
			}
			set
			{
				if (isVertical == value)
					return;

				isVertical = value;
				// Axes listed in the chart's DependentSeriesAxes change orientation without
				// scheduling a relayout from here; any other axis on a chart does.
				if (Chart != null && !Chart.DependentSeriesAxes.Contains(this))
				{
					OnPropertyChanged();
				}
			}
		}

		public ChartAutoScrollingMode AutoScrollingMode
		{
			get
			{
				return autoScrollingMode;
			}
			set
			{
				autoScrollingMode = value;
				this.Chart?.ScheduleUpdateArea();
			}
		}

		internal int PolarStartAngle
		{
			get
			{
				return polarStartAngle;
			}
			set
			{
				polarStartAngle = value;
				this.Chart?.ScheduleUpdateArea();
			}
		}

		public ChartPolarAngle PolarAngle
		{
			get
			{
				return polarAngle;
			}
			set
			{
				if (this.polarAngle == value)
					return;

				this.polarAngle = value;
				// Reads the value just stored and copies the matching degrees into
				// PolarStartAngle, whose setter schedules the area update.
				switch (PolarAngle)
				{
					case ChartPolarAngle.Rotate0:
						PolarStartAngle = 0;
						break;

					case ChartPolarAngle.Rotate90:
						PolarStartAngle = 90;
						break;

					case ChartPolarAngle.Rotate180:
						PolarStartAngle = 180;
						break;

					case ChartPolarAngle.Rotate270:
						PolarStartAngle = 270;
						break;

					default:
						break;
				}
			}
		}

		public BriteZoAxisEdgeLabelsDrawingMode EdgeLabelsDrawingMode
		{
			get
			{
				return edgeLabelsDrawingMode;
			}
			set
			{
				if (value == this.edgeLabelsDrawingMode)
					return;

				this.edgeLabelsDrawingMode = value;
				OnPropertyChanged();
			}
		}

		bool opposedPosition;
		public bool OpposedPosition
		{
			get { return opposedPosition; }
			set
			{
				if (opposedPosition == value)
					return;

				opposedPosition = value;
				OnPropertyChanged();
			}
		}

		float plotOffset;
		public float PlotOffset
		{
			get { return plotOffset; }
			set
			{
				if (this.plotOffset == value)
					return;

				this.plotOffset = value;
				// The NaN test still applies to a float; NaN becomes 0 so the offset arithmetic in
				// the ArrangeRect setter stays finite.
				ActualPlotOffset = double.IsNaN(this.plotOffset) ? 0 : this.plotOffset;
				OnPropertyChanged();
			}
		}

		double plotOffsetStart;
		public double PlotOffsetStart
		{
			get { return plotOffsetStart; }
			set
			{
				if (plotOffsetStart == value)
					return;

				plotOffsetStart = value;
				ActualPlotOffsetStart = double.IsNaN(plotOffsetStart) ? 0 : (float)plotOffsetStart;
				OnPropertyChanged();
			}
		}

		double plotOffsetEnd;
		public double PlotOffsetEnd
		{
			get { return plotOffsetEnd; }
			set
			{
				if (plotOffsetEnd == value)
					return;

				plotOffsetEnd = value;
				ActualPlotOffsetEnd = double.IsNaN(plotOffsetEnd) ? 0 : (float)plotOffsetEnd;
				OnPropertyChanged();
			}
		}

		public int MaximumLabels
		{
			get
			{
				return this.maximumLabels;
			}
			set
			{
				if (maximumLabels == value)
					return;

				maximumLabels = value;
				OnPropertyChanged();
			}
		}

		float labelRotationAngle;
		public float LabelRotationAngle
		{
			get
			{
				return this.labelRotationAngle;
			}

			set
			{
				if (this.labelRotationAngle == value)
					return;

				this.labelRotationAngle = value;
				OnPropertyChanged();
			}
		}

		float axisLineOffset;
		public float AxisLineOffset
		{
			get { return axisLineOffset; }
			set
			{
				if (this.axisLineOffset == value)
					return;

				this.axisLineOffset = value;
				OnPropertyChanged();
			}
		}

		float labelExtent;
		public float LabelExtent
		{
			get { return labelExtent; }
			set
			{
				if (this.labelExtent == value)
					return;

				this.labelExtent = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// The handler moves from the old collection to the new one, and any later add, remove or
		/// reset inside it schedules a relayout.
		/// </summary>
		public ChartAxisRangeStyleCollection RangeStyles
		{
			get { return this.rangeStyles; }
			set
			{
				if (value == this.rangeStyles)
					return;

				if (this.rangeStyles != null)
					this.rangeStyles.CollectionChanged -= RangeStyles_CollectionChanged;

				this.rangeStyles = value;
				if (this.rangeStyles != null)
					this.rangeStyles.CollectionChanged += RangeStyles_CollectionChanged;
				OnPropertyChanged();
			}
		}

		double zoomPosition;
		public double ZoomPosition
		{
			get { return this.zoomPosition; }
			set
			{
				if (this.zoomPosition == value)
					return;

				// Clamped to 0 through 1, so 1.4 is stored as 1 and -0.2 as 0; the chart view is
				// marked for layout and display directly as well as through OnPropertyChanged.
				zoomPosition = value >= 0 ? value <= 1 ? value : 1 : 0;

				var chart = this.Chart as BriteZo;
				if (chart != null)
				{
					chart.SetNeedsLayout();
					chart.SetNeedsDisplay();
				}

				OnPropertyChanged();
			}
		}

		ObservableCollection<ChartAxisLabel> visibleLabels;
		/// <summary>
		/// Moves the CollectionChanged handler onto the new collection; UpdateLabels swaps in a
		/// reversed copy for inversed axes, and the copying constructor raises no Add events, so
		/// the labels are not filtered or formatted again.
		/// </summary>
		public ObservableCollection<ChartAxisLabel> VisibleLabels
		{
			get { return visibleLabels; }
			internal set
			{
				if (this.visibleLabels != null && this.visibleLabels != value)
					this.visibleLabels.CollectionChanged -= VisibleLabels_CollectionChanged;

				if (this.visibleLabels == value)
					return;

				this.visibleLabels = value;
				if (this.visibleLabels == null)
					return;
				this.visibleLabels.CollectionChanged += VisibleLabels_CollectionChanged;
			}
		}

		public DoubleRange VisibleRange
		{
			get { return this.visibleRange; }
			internal set { this.visibleRange = value; }
		}

		public double ZoomFactor
		{
			get { return this.zoomFactor; }
			set
			{
				if (this.zoomFactor == value)
					return;

				// Clamped to 0 through 1 like ZoomPosition, so a ratio above 1 computed in
				// UpdateAutoScrollingDelta is stored as 1.
				this.zoomFactor = value >= 0 ? value <= 1 ? value : 1 : 0;
				var chart = this.Chart as BriteZo;
				if (chart != null)
				{
					chart.SetNeedsLayout();
					chart.SetNeedsDisplay();
				}

				OnPropertyChanged();
			}
		}

		public BriteZoAxisLabelsIntersectAction LabelsIntersectAction
		{
			get
			{
				return this.axisLabelsIntersectAction;
			}
			set
			{
				if (this.axisLabelsIntersectAction == value)
					return;

				this.axisLabelsIntersectAction = value;
				OnPropertyChanged();
			}
		}

		public BriteZoAxisElementPosition TickPosition
		{
			get { return this.tickPosition; }
			set
			{
				if (TickPosition == value)
					return;

				this.tickPosition = value;
				OnPropertyChanged();
			}
		}

		public bool ShowMajorGridLines
		{
			get { return this.showMajorGridLines; }
			set
			{
				if (showMajorGridLines == value)
					return;

				showMajorGridLines = value;
				OnPropertyChanged();
			}
		}

		public FTAxisLabelStyle LabelStyle { get; internal set; }

		FTAxisGridLineStyle majorGridLineStyle;
		public FTAxisGridLineStyle MajorGridLineStyle
		{
			get { return this.majorGridLineStyle; }

			internal set
			{
				if (majorGridLineStyle == value)
					return;

				this.majorGridLineStyle = value;
			}
		}

		FTAxisTickStyle majorTickStyle;
		public FTAxisTickStyle MajorTickStyle
		{
			get { return this.majorTickStyle; }

			internal set
			{
				if (this.majorTickStyle == value)
					return;

				this.majorTickStyle = value;
			}
		}

		FTAxisTitleStyle title;
		/// <summary>
		/// Gets the Title of the ChartAxis. By default, Title is not set to the axis
		/// </summary>
		/// <value>The title.</value>
		public FTAxisTitleStyle Title
		{
			// The title style is created on first read and subscribed then, so its changes reach
			// OnPropertyChanged.
			get
			{
				if (title == null)
					InitTiltle();

				return title;
			}
		}

		object crossesAt;
		public object CrossesAt
		{
			get
			{
				return this.crossesAt;
			}
			set
			{
				if (crossesAt == value)
					return;

				this.crossesAt = value;
				// The object is turned into a double here; IsCrossedAxis treats a NaN result as no
				// crossing value.
				this.ActualCrossingValue = ChartUtils.ConvertToDouble(this.crossesAt);
				OnPropertyChanged();
			}
		}

		public string CrossingAxisName
		{
			get
			{
				return this.crossingAxisName;
			}
			set
			{
				if (this.crossingAxisName == value)
					return;

				this.crossingAxisName = value;
				OnPropertyChanged();
			}
		}

		public bool RenderNextToCrossingValue
		{
			get { return renderNextToCrossingValue; }
			set
			{
				if (renderNextToCrossingValue == value)
					return;

				renderNextToCrossingValue = value;
				OnPropertyChanged();
			}
		}
		#endregion
		#region Constructor
		/// <summary>
		/// Every setter that runs here calls OnPropertyChanged while Chart is still null, so
		/// nothing is scheduled. VisibleLabels is assigned before any label exists so that its Add
		/// filter is attached from the start.
		/// </summary>
		public FTAxis()
		{
			CancelAxisZoom = false;
			IsTouchDown = false;
			AxisInterval = double.NaN;

			Inversed = false;
			AutoIntervalOnZoomingEnabled = true;
			NeedToUpdateCrossingLayout = false;
			LabelsIntersectAction = BriteZoAxisLabelsIntersectAction.Hide;
			EdgeLabelsDrawingMode = BriteZoAxisEdgeLabelsDrawingMode.Center;

			VisibleLabels = new ObservableCollection<ChartAxisLabel>();
			TickPositions = new List<double>();
			ActualVisibleLabels = new ObservableCollection<ChartAxisLabel>();

			// Each style object gets a PropertyChanged subscription that routes its change into
			// the chart's layout or redraw path.
			LineStyle = new FTAxisLineStyle();
			LineStyle.PropertyChanged += LineStyle_PropertyChanged;

			LabelStyle = new FTAxisLabelStyle();
			LabelStyle.PropertyChanged += LabelStyle_PropertyChanged;
			LabelStyle.Margin = new UIEdgeInsets(4, 4, 4, 4);

			this.trackballLabelStyle = new BriteZoTrackballAxisLabelStyle(this);
			this.trackballLabelStyle.Margin = new UIEdgeInsets(3, 3, 3, 3);
			// Trackball labels show at most two decimal places.
			this.trackballLabelStyle.LabelFormatter = new NSNumberFormatter { PositiveFormat = "#.##", NegativeFormat = "-#.##" };

			MajorGridLineStyle = new FTAxisGridLineStyle();
			MajorGridLineStyle.PropertyChanged += MajorGridLineStyle_PropertyChanged;

			MajorTickStyle = new FTAxisTickStyle(1, 5);
			MajorTickStyle.PropertyChanged += MajorTickStyle_PropertyChanged;

			RegisteredSeries = new List<FTSeries>();
			AssociatedAxes = new List<FTAxis>();
			ChartStripLines = new ObservableCollection<BriteZoStripLine>();

			this.polarAxisRenderer = new PolarAxisRenderer();
			this.polarAxisRenderer.Axis = this;
			this.polarGridLinesRenderer = new PolarGridLinesRenderer();
			this.polarAxisRenderer.Axis = this;
		}
		#endregion

		#region Event Handler

		/// <summary>
		/// Swaps which user collection is mirrored: the old one is detached and the mirror cleared,
		/// then each strip line of the new one is pointed at this axis and copied in before a
		/// relayout is scheduled.
		/// </summary>
		internal void OnStripLinesPropertyChanged(NumericalStripLinesCollection oldValue, NumericalStripLinesCollection newValue)
		{
			if (oldValue != null)
			{
				oldValue.CollectionChanged -= StripLines_CollectionChanged;
				ChartStripLines.Clear();
			}

			if (newValue != null)
			{
				newValue.CollectionChanged += StripLines_CollectionChanged;
				foreach (var item in newValue)
				{
					item.Axis = this;
					ChartStripLines.Add(item);
				}
			}

			LayoutAxis();
		}

		/// <summary>
		/// Grid line changes go to OnGridLinePropertyChanged, which redraws the whole chart instead
		/// of only the axis renderer; events that aren't ChartPropertyChangedEventArgs are ignored
		/// here and in the handlers below.
		/// </summary>
		void MajorGridLineStyle_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			ChartPropertyChangedEventArgs args = e as ChartPropertyChangedEventArgs;
			if (args == null)
				return;
			OnGridLinePropertyChanged(args);
		}

		void MajorTickStyle_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			ChartPropertyChangedEventArgs args = e as ChartPropertyChangedEventArgs;
			if (args == null)
				return;
			OnPropertyChanged(args);
		}

		void Title_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			ChartPropertyChangedEventArgs args = e as ChartPropertyChangedEventArgs;
			if (args == null)
				return;
			OnPropertyChanged(args);
		}

		void LabelStyle_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			ChartPropertyChangedEventArgs args = e as ChartPropertyChangedEventArgs;
			if (args == null)
				return;
			OnPropertyChanged(args);
		}

		void LineStyle_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			ChartPropertyChangedEventArgs args = e as ChartPropertyChangedEventArgs;
			if (args == null)
				return;
			OnPropertyChanged(args);
		}

		/// <summary>
		/// RequestLayout asks for a full area update; otherwise only the chart's axis renderer is
		/// invalidated and redrawn.
		/// </summary>
		internal void OnPropertyChanged(ChartPropertyChangedEventArgs eventArgs)
		{
			if (eventArgs.RequestLayout)
				this.Chart?.ScheduleUpdateArea();
			else
				this.Chart?.AxisRenderer?.Invalidate();
		}

		internal void OnGridLinePropertyChanged(ChartPropertyChangedEventArgs eventArgs)
		{
			if (eventArgs.RequestLayout)
				this.Chart?.ScheduleUpdateArea();
			else
				this.Chart?.SetNeedsDisplay();
		}
		#endregion

		#region Internal Methods

		/// <summary>
		/// Precedence: an axis in Chart.Axes whose Name equals CrossingAxisName, then the first
		/// associated axis, then a primary or secondary axis chosen by XOR. A vertical axis with
		/// non-transposed series gives true XOR false, so PrimaryAxis; transposed series flip that
		/// to SecondaryAxis.
		/// </summary>
		internal FTAxis GetCrossingAxis()
		{
			if (this.crossingAxisName != null && this.CrossingAxisName.Length != 0)
			{
				foreach (var axis in Chart.Axes)
				{
					if (axis.Name != null && axis.Name.Equals(crossingAxisName))
					{
						return axis;
					}
				}
			}

			if (this.Chart == null)
				return null;

			if (AssociatedAxes.Count > 0)
				return AssociatedAxes [0];

			var swapAxesPosition = this.isVertical ^ (this.RegisteredSeries.Count > 0 && this.RegisteredSeries [0].IsActualTransposed);
			if (swapAxesPosition)
				return Chart.PrimaryAxis;

			return Chart.SecondaryAxis;
		}

		internal bool NeedToUpdateCrossingLayout { get; set; }

		internal ObservableCollection<ChartAxisLabel> ActualVisibleLabels { get; set; }

		/// <summary>
		/// True only when crossing is wanted, a crossing value exists and no crossing layout update
		/// is pending.
		/// </summary>
		internal bool IsCrossedAxis()
		{
			return RenderNextToCrossingValue && !double.IsNaN(ActualCrossingValue) && !NeedToUpdateCrossingLayout;
		}

		/// <summary>
		/// Only the first new and old item of each event is mirrored, so single-item changes are
		/// expected. Move leaves the mirror as it is, Reset empties it entirely, including strip
		/// lines added through AddStripLine, and unknown actions throw.
		/// </summary>
		internal void StripLines_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					var addedStripLine = (BriteZoStripLine)e.NewItems [0];
					addedStripLine.Axis = this;
					ChartStripLines.Add(addedStripLine);
					break;

				case NotifyCollectionChangedAction.Remove:
					ChartStripLines.Remove((BriteZoStripLine)e.OldItems [0]);
					break;

				case NotifyCollectionChangedAction.Replace:
					ChartStripLines.Remove((BriteZoStripLine)e.OldItems [0]);
					var replacedStripLine = (BriteZoStripLine)e.NewItems [0];
					replacedStripLine.Axis = this;
					ChartStripLines.Add(replacedStripLine);
					break;

				case NotifyCollectionChangedAction.Move:
					break;

				case NotifyCollectionChangedAction.Reset:
					ChartStripLines.Clear();
					break;

				default:
					throw new ArgumentOutOfRangeException();
			}

			LayoutAxis();
		}

		/// <summary>
		/// Starts at -1, which a label inside the visible range (coefficient 0 to 1) can't match;
		/// UpdateLabels resets it before each regeneration.
		/// </summary>
		double previousLabelCoefficientValue = -1;
		/// <summary>
		/// Each added label is compared only with the previously added one: coefficients 0.2501 and
		/// 0.2504 both round to 0.250, so the second is removed again. The removal raises a Remove
		/// event, which returns early here.
		/// </summary>
		private void VisibleLabels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.Action != NotifyCollectionChangedAction.Add)
				return;

			var label = e.NewItems [0] as ChartAxisLabel;
			var pos = ValueToCoefficient(label.Position);
			if (Math.Round(previousLabelCoefficientValue, 3).Equals(Math.Round(pos, 3)))
			{
				VisibleLabels.Remove(label);
				return;
			}

			previousLabelCoefficientValue = pos;

			var chart = Chart as BriteZo;
			// A LabelCreated subscriber takes precedence over the chart delegate, and range label
			// styles are applied only on that path. A null string from the delegate becomes empty
			// content.
			if (LabelCreated != null)
			{
				RaiseLabelCreated(label);
			}
			else if (chart != null && chart.Delegate != null)
			{
				var formattedLabel = chart.Delegate.GetFormattedAxisLabel(chart, new NSString(label.LabelContent.ToString()), NSObject.FromObject(label.Position), this);
				label.LabelContent = formattedLabel == null ? string.Empty : formattedLabel.ToString();
			}
		}
		#endregion

		#region Private Methods

		private void RangeStyles_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			OnPropertyChanged();
		}

		/// <summary>
		/// Most public setters end here; with no chart attached this does nothing, and the new
		/// value is read at the next layout.
		/// </summary>
		protected virtual void OnPropertyChanged()
		{
			Chart?.ScheduleUpdateArea();
		}

		private event EventHandler<ChartAxisLabelClickedEventArgs> labelClicked;

		/// <summary>
		/// Each add or remove also adds or removes the chart's tap gesture; without a chart the
		/// Chart setter installs it later if a handler is present.
		/// </summary>
		public event EventHandler<ChartAxisLabelClickedEventArgs> LabelClicked
		{
			add
			{
				labelClicked += value;
				if (Chart == null)
					return;

				((BriteZo)Chart).AddTapGesture();
			}

			remove
			{
				labelClicked -= value;
				if (Chart == null)
					return;

				((BriteZo)Chart).RemoveTapGesture();
			}
		}

		public event EventHandler<LabelCreatedEventArgs> LabelCreated;

		/// <summary>
		/// The range style is applied before the event is raised, so handlers see it and can
		/// replace it; null content set by a handler is turned into an empty string.
		/// </summary>
		private void RaiseLabelCreated(ChartAxisLabel axisLabel)
		{
			SetChartAxisRangeLabelStyle(axisLabel);
			if (this.LabelCreated != null)
			{
				this.LabelCreated(this, new LabelCreatedEventArgs { AxisLabel = axisLabel });
				axisLabel.LabelContent = axisLabel.LabelContent ?? string.Empty;
			}
		}

		/// <summary>
		/// The first range style whose inclusive Range holds the label position and has a
		/// LabelStyle wins: with styles over 0..10 and 5..20, a label at 7 takes the first. Range
		/// comes from SetRangeForAxisStyle.
		/// </summary>
		private void SetChartAxisRangeLabelStyle(ChartAxisLabel axisLabel)
		{
			if (RangeStyles == null || RangeStyles.Count <= 0)
				return;

			foreach (ChartAxisRangeStyle rangeStyle in RangeStyles)
			{
				var range = rangeStyle.Range;
				if (range.Start <= axisLabel.Position && range.End >= axisLabel.Position && rangeStyle.LabelStyle != null)
				{
					axisLabel.LabelStyle = rangeStyle.LabelStyle;
					break;
				}
			}
		}

		private void InitTiltle()
		{
			this.title = new FTAxisTitleStyle();
			this.title.PropertyChanged += Title_PropertyChanged;
		}

		/// <summary>
		/// A missing bound falls back to the visible range: Start 5 with End null over a visible
		/// range of 0..100 gives 5..100; both missing gives an empty range, which matches no label.
		/// </summary>
		internal void SetRangeForAxisStyle()
		{
			if (RangeStyles == null || RangeStyles.Count <= 0)
				return;

			foreach (var rangeStyle in RangeStyles)
			{
				if (rangeStyle.Start == null && rangeStyle.End == null)
				{
					rangeStyle.Range = DoubleRange.Empty;
				}
				else
				{
					var range = rangeStyle.Start != null
						            ? ChartUtils.ObjectToDouble(rangeStyle.Start) 
									: VisibleRange.Start;
					var end = rangeStyle.End != null
									? ChartUtils.ObjectToDouble(rangeStyle.End) 
									: VisibleRange.End;
					rangeStyle.Range = new DoubleRange(range, end);
				}
			}
		}

		/// <summary>
		/// Widens a degenerate range to unit length, for example 5 becomes 5..6; subclasses may
		/// override it.
		/// </summary>
		internal virtual DoubleRange AddDefaultRange(double start)
		{
			return new DoubleRange(start, start + 1);
		}

		/// <summary>
		/// Renderers are created once and reused; the calculator list is cleared and refilled so it
		/// holds exactly the labels renderer followed by the element renderer.
		/// </summary>
		private void UpdateRenderers()
		{
			if (this.AxisLabelsRenderer == null)
				this.AxisLabelsRenderer = new CartesianAxisLabelsRenderer(this);

			if (this.AxisElementRenderer == null)
				this.AxisElementRenderer = new CartesianAxisElementRenderer(this);

			if (this.AxisRenderer != null)
				this.AxisRenderer.LayoutCalculators.Clear();
			else
				this.AxisRenderer = new ChartCartesianAxisRenderer(this);

			this.AxisRenderer.LayoutCalculators.Add((ILayoutCalculator)this.AxisLabelsRenderer);
			this.AxisRenderer.LayoutCalculators.Add((ILayoutCalculator)this.AxisElementRenderer);
		}

		/// <summary>
		/// Series are ignored if already registered. The series' x and y axes are linked to each
		/// other through AssociatedAxes even before any data exists; in the polar branch the first
		/// chart series decides whether linking happens.
		/// </summary>
		internal void AddRegisteredSeries(FTSeries series)
		{
			if (!RegisteredSeries.Contains(series))
				RegisteredSeries.Add(series);

			// Series has to be associated with axes in registration time so that strip lines can be work properly in case of range apply 
			// Is fixed strip lines would not work for empty series.
			if (Chart == null)
				return;

			if (Chart.AreaType == ChartAreaType.Cartesian)
			{
				var cartesianSeries = (FTCartesianSeries)series;
				var xAxis = cartesianSeries.XAxis;
				var yAxis = cartesianSeries.YAxis;
				if (xAxis == null || yAxis == null)
					return;

				if (!xAxis.AssociatedAxes.Contains(yAxis))
					xAxis.AssociatedAxes.Add(yAxis);
				if (!yAxis.AssociatedAxes.Contains(xAxis))
					yAxis.AssociatedAxes.Add(xAxis);
			}
			else if (Chart.AreaType == ChartAreaType.Polar && Chart.Series[0] is FTPolarRadarSeriesBase)
			{
				var polarSeries = (FTPolarRadarSeriesBase)series;
				var xAxis = polarSeries.ActualXAxis;
				var yAxis = polarSeries.ActualYAxis;
				if (xAxis == null || yAxis == null)
					return;

				if (!xAxis.AssociatedAxes.Contains(yAxis))
					xAxis.AssociatedAxes.Add(yAxis);
				if (!yAxis.AssociatedAxes.Contains(xAxis))
					yAxis.AssociatedAxes.Add(xAxis);
			}
		}

		/// <summary>
		/// A nonzero PlotOffset is used on both sides; otherwise the separate start value applies.
		/// </summary>
		internal float GetActualPlotOffsetStart()
		{
			if (this.ActualPlotOffset == 0)
				return this.ActualPlotOffsetStart;
			else
				return this.ActualPlotOffset;
		}

		internal float GetActualPlotOffsetEnd()
		{
			if (this.ActualPlotOffset == 0)
				return this.ActualPlotOffsetEnd;
			else
				return this.ActualPlotOffset;
		}

		/// <summary>
		/// Total offset along the axis: PlotOffset 10 gives 20; PlotOffset 0 with start 5 and end
		/// 15 also gives 20.
		/// </summary>
		internal float GetActualPlotOffset()
		{
			if (this.ActualPlotOffset == 0)
				return this.ActualPlotOffsetStart + this.ActualPlotOffsetEnd;
			else
				return this.ActualPlotOffset * 2;
		}

		/// <summary>
		/// A link between the two axes is dropped only when the other axis is not in Chart.Axes, so
		/// axes listed there stay associated.
		/// </summary>
		internal void RemoveRegisteredSeries(FTSeries series)
		{
			RegisteredSeries.Remove(series);
			var cartesianSeries = (FTCartesianSeries)series;
			var xAxis = cartesianSeries.XAxis;
			var yAxis = cartesianSeries.YAxis;
			if (Chart == null || xAxis == null || yAxis == null)
				return;

			if (!Chart.Axes.Contains(yAxis))
				xAxis.AssociatedAxes.Remove(yAxis);

			if (!Chart.Axes.Contains(xAxis))
				yAxis.AssociatedAxes.Remove(xAxis);
		}

		/// <summary>
		/// Picks the visible series on this x axis with the most data points; ties keep the earlier
		/// series, and null comes back when none has more than zero points.
		/// </summary>
		internal FTSeries GetActualSeries()
		{
			var count = 0;
			FTSeries actualSeries = null;
			foreach (var series in Chart.VisibleSeries)
			{
				if (series == null || series.ActualXAxis != this)
					continue;

				if (series.DataCount > count)
				{
					actualSeries = series;
					count = series.DataCount;
				}
			}

			return actualSeries;
		}

		internal FTTechnicalIndicator GetTechnicalIndicator()
		{
			int count = 0;
			FTTechnicalIndicator actualSeries = null;
			foreach (var series in Chart.TechnicalIndicators)
			{
				if (series == null || series.ActualXAxis != this)
					continue;

				if (series.DataCount > count)
				{
					actualSeries = series;
					count = series.DataCount;
				}
			}

			return actualSeries;
		}

		/// <summary>
		/// One formatter is shared and its format is overwritten on every call, so a formatter
		/// returned earlier changes along with it.
		/// </summary>
		private NSDateFormatter actualLabelFormatter = new NSDateFormatter();

		internal NSDateFormatter GetSpecificFormatedLabel(BriteZoDateTimeIntervalType actualIntervalType)
		{
			switch (actualIntervalType)
			{
				case BriteZoDateTimeIntervalType.Days:
					actualLabelFormatter.DateFormat = "MMM-dd";
					break;
				case BriteZoDateTimeIntervalType.Hours:
					actualLabelFormatter.DateFormat = "hh:mm:ss aa";
					break;
				case BriteZoDateTimeIntervalType.Minutes:
					actualLabelFormatter.DateFormat = "hh:mm:ss";
					break;
				case BriteZoDateTimeIntervalType.Months:
					actualLabelFormatter.DateFormat = "MMM-yyyy";
					break;
				case BriteZoDateTimeIntervalType.Seconds:
					actualLabelFormatter.DateFormat = "hh:mm:ss";
					break;
				case BriteZoDateTimeIntervalType.Milliseconds:
					actualLabelFormatter.DateFormat = "ss.SSS";
					break;
				case BriteZoDateTimeIntervalType.Years:
					actualLabelFormatter.DateFormat = "yyyy";
					break;
				default:
					actualLabelFormatter.DateFormat = "dd/MMM/yyyy";
					break;
			}

			return actualLabelFormatter;
		}

		internal static NSString GetFormattedAxisLabel(NSDateFormatter labelFormatter, DateTime currentDate)
		{
			var date = ChartUtils.DateTimeToNSDate(currentDate);

			return (NSString)labelFormatter.StringFor(date);
		}

		/// <summary>
		/// In the pan path, CalculateActualRange's result is not assigned, so ActualRange and
		/// ActualInterval keep their values and only the visible window is recomputed from the zoom
		/// settings.
		/// </summary>
		private void CalculateRangeAndInterval(SizeF availableSize)
		{
			if (IsScrolling && !double.IsNaN(AutoScrollingDelta))
			{
				// when (IsScrolling && AutoScrollingDelta != null) means axis is panned
				CalculateActualRange();
				CalculateVisibleRange(availableSize);
			}
			else
			{
				var range = CalculateActualRange();
				// An empty range becomes 0..1 and a zero-width range becomes start..start+1, for
				// example all values at 5 give 5..6, so the interval and coefficient maths never
				// divide by zero.
				if (range.IsEmpty)
					range = AddDefaultRange(0d);

				if (ChartUtils.EqualDoubleValues(range.Start, range.End))
					range = AddDefaultRange(range.Start);

				// The plot offsets are removed from the length along the axis before the interval
				// is chosen, so label density matches the drawable length.
				var actualSize = IsVertical
									 ? new SizeF(availableSize.Width, availableSize.Height - GetActualPlotOffset())
									 : new SizeF(availableSize.Width - GetActualPlotOffset(), availableSize.Height);

				ActualInterval = CalculateActualInterval(range, actualSize);
				ActualRange = ApplyRangePadding(range, ActualInterval);

				if (!double.IsNaN(AutoScrollingDelta) && AutoScrollingDelta >= 0 && CanAutoScroll)
				{
					UpdateAutoScrollingDelta(ActualRange, AutoScrollingDelta);
					CanAutoScroll = false;
				}

				// The visible range for this path is settled here, after the delegate has had a
				// chance to change the actual and visible ranges.
				ApplyCustomVisibleRange(actualSize);
			}
		}

		/// <summary>
		/// End mode example: actual 0..100 with delta 20 gives visible 80..100, ZoomFactor 0.2 and
		/// ZoomPosition 0.8; Start mode would give 0..20 and position 0. A delta wider than the
		/// range is clamped to factor 1 by the ZoomFactor setter.
		/// </summary>
		internal virtual void UpdateAutoScrollingDelta(DoubleRange actualRange, double scrollingDelta)
		{
			if (AutoScrollingMode == ChartAutoScrollingMode.Start)
			{
				VisibleRange = new DoubleRange(ActualRange.Start, actualRange.Start + scrollingDelta);
				this.ZoomFactor = this.VisibleRange.Delta / this.ActualRange.Delta;
				this.ZoomPosition = 0;
			}
			else if (AutoScrollingMode == ChartAutoScrollingMode.End)
			{
				VisibleRange = new DoubleRange(actualRange.End - scrollingDelta, ActualRange.End);
				this.ZoomFactor = this.VisibleRange.Delta / this.ActualRange.Delta;
				this.ZoomPosition = 1 - this.ZoomFactor;
			}
		}

		/// <summary>
		/// Range and interval are always recomputed. A hidden axis still regenerates labels, resets
		/// its offsets from the public values, drops its renderer, which makes DrawInContext a
		/// no-op, and reports zero thickness across its direction.
		/// </summary>
		internal void ComputeDesiredSize(SizeF size)
		{
			this.AvailableSize = size;
			CalculateRangeAndInterval(size);
			if (ChartUtils.IsAxisVisible(this))
			{
				UpdateRenderers();
				UpdateLabels();
				this.DesiredSize = this.AxisRenderer.ComputeSize(size);
			}
			else
			{
				UpdateLabels();

				ActualPlotOffset = double.IsNaN(PlotOffset) ? 0 : PlotOffset;
				ActualPlotOffsetStart = double.IsNaN(PlotOffsetStart) ? 0 : (float)PlotOffsetStart;
				ActualPlotOffsetEnd = double.IsNaN(PlotOffsetEnd) ? 0 : (float)PlotOffsetEnd;
				InsidePadding = 0;

				this.AxisRenderer = null;

				DesiredSize = !IsVertical
								  ? new SizeF(size.Width, 0)
								  : new SizeF(0, size.Height);
			}

			ComputedDesiredSize = DesiredSize;
		}

		private void LayoutAxis()
		{
			if (this.Chart == null)
				return;

			Chart.ScheduleUpdateArea();
		}

		private void UpdateLabels()
		{
			// Old labels, tick positions and actual labels are cleared only when the visible span
			// is positive.
			if (VisibleRange.Delta > 0)
			{
				this.previousLabelCoefficientValue = -1;
				this.VisibleLabels.Clear();
				this.TickPositions.Clear();
				this.ActualVisibleLabels.Clear();
			}

			//when MaximumLabels is <=0 no need to generate visible labels
			if (this.MaximumLabels <= 0)
				return;

			GenerateVisibleLabels();

			// The reversed copy replaces the collection, and its setter moves the Add handler onto
			// it.
			if (Inversed)
				VisibleLabels = new ObservableCollection<ChartAxisLabel>(VisibleLabels.Reverse());

			if (!this.IsPolarRadarSeries() || isVertical)
				return;

			// Horizontal axes on a polar chart get an angle per label: polar coefficient 0.25
			// becomes 90 degrees.
			for (int i = 0; i < VisibleLabels.Count; i++)
			{
				var plotareaHeight = Chart.SecondaryAxis.DesiredSize.Height;

				var angle = this.ValueToPolarCoefficient(this.VisibleLabels[i].Position) * 360;

				this.VisibleLabels[i].Angle = angle;
			}
		}

		protected virtual void GenerateVisibleLabels()
		{
		}

		/// <summary>
		/// Horizontal: width times 0.54 times MaximumLabels over 100, so 400 points and 3 labels
		/// give 6.48; vertical uses the full height, so 300 points give 9. The result is never
		/// below 1.
		/// </summary>
		protected internal double GetActualDesiredIntervalsCount(SizeF availableSize)
		{
			var maxLabel = MaximumLabels;
			var length = !IsVertical ? availableSize.Width : availableSize.Height;
			var multiplyingFactor = !IsVertical ? 0.54 : 1;
			var count = Math.Max((length * multiplyingFactor * maxLabel) / 100, 1);

			return count;
		}

		/// <summary>
		/// Span 100 and count 6.48 give a minimum of 15.43 and power 10; candidates 100, 50 and 20
		/// fit within 6.48 intervals, 10 would need 10, so 20 is returned. The first candidate, ten
		/// times the power, always fits because the power never exceeds span over count.
		/// </summary>
		protected virtual double CalculateNiceInterval(DoubleRange actualRange, SizeF availableSize)
		{
			double span = actualRange.Delta;
			var count = GetActualDesiredIntervalsCount(availableSize);
			var minInterval = span / count;
			var power = Math.Pow(10, Math.Floor(Math.Log10(minInterval)));
			foreach (var div in IntervalDivs)
			{
				var d = power * div;
				if (count >= span / d)
					minInterval = d;
				else
					break;
			}

			return minInterval;
		}

		/// <summary>
		/// Base default of 1; concrete axes override it.
		/// </summary>
		protected virtual double CalculateActualInterval(DoubleRange range, SizeF availableSize)
		{
			return 1;
		}

		/// <summary>
		/// When the first series is polar the range is snapped outward to interval multiples, so
		/// 3..47 with interval 10 becomes 0..50; otherwise the range is returned unchanged.
		/// </summary>
		protected virtual DoubleRange ApplyRangePadding(DoubleRange range, double interval)
		{
			if (Chart.Series != null && Chart.Series.Count > 0 && Chart.Series[0] is FTPolarSeries)
				return new DoubleRange(Math.Floor(range.Start / interval) * interval, Math.Ceiling(range.End / interval) * interval);
			else
				return range;
		}

		private static DoubleRange DefaultRangeWithStart(double start)
		{
			return new DoubleRange(start, start + 1);
		}

		/// <summary>
		/// Union of each visible series' x or y range, depending on which of them uses this axis,
		/// with the x check first; each technical indicator may then widen it, for example for
		/// forecasting.
		/// </summary>
		protected virtual DoubleRange CalculateActualRange()
		{
			var range = DoubleRange.Empty;
			foreach (var series in Chart.VisibleSeries)
			{
				if (series.ActualXAxis == this)
					range += series.VisibleXRange;
				else if (series.ActualYAxis == this)
					range += series.VisibleYRange;
			}

			// For Trendline's forward forecasting
			foreach (var technicalIndicator in Chart.TechnicalIndicators)
			{
				range = technicalIndicator.UpdateAxisRange(this, range);
			}

			return range;
		}

		/// <summary>
		/// Theta is in radians and measured from the polar center; inversion negates it, which
		/// mirrors the point across the horizontal line through the center.
		/// </summary>
		internal PointF PolarAngleToPoint(float radius, float theta)
		{
			PointF point = new PointF();

			theta = Inversed ? -theta : theta;
			var chart = this.Chart as BriteZo;
			var rotatedRect = chart.PolarAxisLayout;
			var origin = chart.PolarSeriesCenter;
			point.X = (float)(origin.X + radius * Math.Cos(theta));
			point.Y = (float)(origin.Y + radius * Math.Sin(theta));
			return point;
		}

		
		/// <summary>
		/// Visible range 0..200 and coefficient 0.25 give 50; on an inversed axis the coefficient
		/// becomes 0.75, giving 150.
		/// </summary>
		public virtual double CoefficientToValue(double coefficient)
		{
			coefficient = Inversed ? 1 - coefficient : coefficient;
			var minimum = VisibleRange.Start;
			var position = (VisibleRange.Delta) * coefficient;

			return minimum + position;
		}
		
		/// <summary>
		/// The inverse of CoefficientToValue: 50 in 0..200 gives 0.25. Values outside the visible
		/// range give results below 0 or above 1, and a zero span gives infinity or NaN.
		/// </summary>
		public virtual float ValueToCoefficient(double value)
		{
			var rangeMin = VisibleRange.Start;
			var rangeMax = VisibleRange.Delta;
			var position = (value - rangeMin) / rangeMax;

			if (Inversed)
				return (float)(1 - position);

			return (float)position;
		}

		/// <summary>
		/// The result is relative to ArrangeRect. Vertical axes flip so larger values sit higher:
		/// height 250, TopOffset 30 and coefficient 0.25 give 217.5; horizontally, width 250 and
		/// LeftOffset 20 give 82.5.
		/// </summary>
		public float ValueToPoint(double value)
		{
			var coefficient = ValueToCoefficient(value);

			if (IsVertical)
				return (float)(RenderedRect.Height * (1 - coefficient) + TopOffset);

			return (float)(RenderedRect.Width * coefficient + LeftOffset);
		}

		/// <summary>
		/// Undoes ValueToPoint for the coordinate along the axis and ignores the other one; without
		/// a chart it returns NaN.
		/// </summary>
		internal double PointToValue(double x, double y)
		{
			if (this.Chart == null)
				return double.NaN;

			return IsVertical
				? CoefficientToValue(1 - ((y - TopOffset) / RenderedRect.Height))
				: CoefficientToValue((x - LeftOffset) / RenderedRect.Width);
		}

		internal bool IsLabelClickedEventHooked()
		{
			return labelClicked != null;
		}

		/// <summary>
		/// Axes that don't derive from FTRangeAxisBase divide by span plus one, so value 2 over a
		/// span of 4 gives 0.4, keeping the last slot short of the full circle; range axes
		/// normalize from the start. Infinite or NaN results become 0.
		/// </summary>
		public virtual float ValueToPolarCoefficient(double value)
		{
			var range = VisibleRange;
			var coeff = !(this is FTRangeAxisBase)
							? value / (range.Delta + 1)
							: (value - range.Start) / range.Delta;

			var coefficient = Inversed ? 1 - coeff : coeff;

			if (double.IsInfinity(coefficient) || double.IsNaN(coefficient))
				return 0;

			return (float)coefficient;
		}

		/// <summary>
		/// Outside Cartesian charts, apart from polar charts at Rotate270, the chart clip rect
		/// decides. Otherwise the arranged rect is widened by half of the first and last label
		/// sizes along the axis, so edge labels that hang past the axis are still hit; with no
		/// laid-out labels it returns false.
		/// </summary>
		internal bool RenderRectContains(float x, float y)
		{
			RectangleF rect = ArrangeRect;

			var visibleLabels = AxisLabelsRenderer?.LabelLayout?.LabelsRect;

			if (visibleLabels == null || visibleLabels.Count == 0)
				return false;

			var count = visibleLabels.Count;

			if (Chart.AreaType != ChartAreaType.Cartesian && (Chart.AreaType != ChartAreaType.Polar || PolarAngle != ChartPolarAngle.Rotate270))
			{
				return (Chart as BriteZo).ChartClipRect.Contains(x, y);
			}

			if (IsVertical)
			{
				var newX = ArrangeRect.Left;
				var newY = ArrangeRect.Top - visibleLabels [count - 1].Height / 2;
				var width = ArrangeRect.Width;
				var height = ArrangeRect.Height +
							 visibleLabels [count - 1].Height / 2 +
							   visibleLabels [0].Height / 2;

				rect =
					new RectangleF(
						   (float)newX,
						   (float)newY,
						   (float)width,
						   (float)height);
			}
			else
			{
				var newX = ArrangeRect.Left - visibleLabels [0].Width / 2;
				var newY = ArrangeRect.Top;
				var width = ArrangeRect.Width + visibleLabels [0].Width / 2 + visibleLabels [count - 1].Width / 2;
				var height = ArrangeRect.Height;

				rect =
					new RectangleF(
						   (float)newX,
						   (float)newY,
						   (float)width,
						   (float)height);
			}

			// Outside labels also count the inside padding, to the right for a non-opposed
			// vertical axis and downward for an opposed horizontal one.
			if (LabelStyle.LabelsPosition == BriteZoAxisElementPosition.Outside)
			{
				if (IsVertical && !OpposedPosition)
					rect.Width += InsidePadding;
				else if (!IsVertical && OpposedPosition)
					rect.Height += InsidePadding;
			}

			return rect.Contains(x, y);
		}

		/// <summary>
		/// Takes coordinates relative to ArrangeRect. Label rects and VisibleLabels are read at the
		/// same index, so both lists must line up. Hidden labels are skipped, rotated labels are
		/// tested against their rotated corners, and the first hit raises LabelClicked and returns
		/// true.
		/// </summary>
		private bool AxisLabelClicked(float x, float y)
		{
			var visibleLabels = AxisLabelsRenderer?.LabelLayout?.LabelsRect;
			bool clicked = false;
			if (visibleLabels == null || Chart.AreaType == ChartAreaType.None)
				return false;

			for (int i = 0; i < visibleLabels.Count; i++)
			{
				var label = VisibleLabels [i];
				if (!label.IsVisible)
					continue;

				var r = visibleLabels [i];

				// If the labels is rotated, check if the touch is within the bounds of the rotated labels.
				if (AxisLabelsRenderer.LabelLayout.NeedToRotate)
				{
					var points = ChartUtils.GetRotatedPoints(LabelRotationAngle, (CGRect)r, label.RotateOriginX, label.RotateOriginY);
					if (ChartUtils.CheckPointsInRect(points, x, y))
						clicked = true;
				}
				else
				{
					if (r.Contains(x, y))
						clicked = true;
				}

				if (clicked)
				{
					var args = new ChartAxisLabelClickedEventArgs();
					args.Label = label;

					labelClicked?.Invoke(this, args);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Converts chart coordinates to axis-local ones before the label hit test.
		/// </summary>
		internal virtual bool OnTouchUp(float x, float y)
		{
			var left = ArrangeRect.Left;
			var top = ArrangeRect.Top;

			return AxisLabelClicked(x - left, y - top);
		}
		#endregion

		internal bool CancelAxisZoom { get; set; }

		internal bool IsTouchDown { get; set; }

		internal double AxisInterval { get; set; }

		internal bool Inversed { get; set; }

		internal FTAxisLineStyle LineStyle { get; set; }

		internal bool AutoIntervalOnZoomingEnabled { get; set; }

		#region Training

		/// <summary>
		/// Anything other than an NSNumber sets the interval to NaN, which stands for an automatic
		/// interval; null is ignored and leaves the current value.
		/// </summary>
		public NSObject Interval
		{
			get
			{
				return NSObject.FromObject(AxisInterval);
			}
			set
			{
				if (value == null)
					return;

				double interval;
				if (value is NSNumber)
				{
					var number = value as NSNumber;
					interval = number != null ? number.DoubleValue : double.NaN;
				}
				else
					interval = double.NaN;

				if (interval != AxisInterval)
				{
					this.AxisInterval = interval;
					OnPropertyChanged();
				}
			}
		}

		public bool IsInversed
		{
			get
			{
				return Inversed;
			}
			set
			{
				if (this.Inversed != value)
				{
					this.Inversed = value;
					OnPropertyChanged();
				}
			}
		}

		public FTAxisLineStyle AxisLineStyle
		{
			get
			{
				return LineStyle;
			}

			internal set
			{
				this.LineStyle = value;
			}
		}

		public bool EnableAutoIntervalOnZooming
		{
			get
			{
				return AutoIntervalOnZoomingEnabled;
			}
			set
			{
				if (this.AutoIntervalOnZoomingEnabled != value)
				{
					this.AutoIntervalOnZoomingEnabled = value;
					OnPropertyChanged();
				}
			}
		}

		public NSString Name
		{
			get
			{
				return this.name;
			}
			set
			{
				if (this.name == value)
					return;

				this.name = value;
				OnPropertyChanged();
			}
		}

		private BriteZoTrackballAxisLabelStyle trackballLabelStyle;
		/// <summary>
		/// Recreated on first read if it was set to null.
		/// </summary>
		public BriteZoTrackballAxisLabelStyle TrackballLabelStyle
		{
			get
			{
				if (this.trackballLabelStyle == null)
					this.trackballLabelStyle = new BriteZoTrackballAxisLabelStyle(this);

				return this.trackballLabelStyle;
			}

			internal set
			{
				this.trackballLabelStyle = value;
			}
		}

		public bool Visible
		{
			get
			{
				return this.visible;
			}

			set
			{
				if (value == this.visible)
					return;

				this.visible = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// The delegate receives the actual minimum and maximum and may change them or set a
		/// visible window. A changed actual range gets a fresh interval; a changed visible window
		/// has zoom position and factor derived back from it, so 20..50 over 0..100 gives position
		/// 0.2 and factor 0.3.
		/// </summary>
		internal void ApplyCustomVisibleRange(SizeF availableSize)
		{
			var se = new FTAxisRangeInfo(this);

			se.ActualMaximum = NSObject.FromObject(ActualRange.End);
			se.ActualMinimum = NSObject.FromObject(ActualRange.Start);

			var chart = this.Chart as BriteZo;
			if(chart != null && chart.Delegate != null)
				chart.Delegate.DidActualRangeChange(chart, this, se);
			
			var actualRange = se.GetActualRange();
			if (actualRange != this.ActualRange)
			{
				this.ActualRange = actualRange;
				this.ActualInterval = CalculateActualInterval(this.ActualRange, availableSize);
			}

			var visibleRange = se.GetVisibleRange();
			if (visibleRange != VisibleRange)
			{
				VisibleRange = visibleRange;
				// A zero-width window is widened to unit length, and an empty one falls back to
				// the zoom-based calculation.
				if (visibleRange.Start == visibleRange.End)
					VisibleRange = AddDefaultRange(visibleRange.Start);

				if (VisibleRange.IsEmpty)
					CalculateVisibleRange(availableSize);
				else
				{
					VisibleInterval = AutoIntervalOnZoomingEnabled ?
										  CalculateNiceInterval(VisibleRange, availableSize)
										  : ActualInterval;
					ZoomPosition = (VisibleRange.Start - ActualRange.Start) / ActualRange.Delta;
					ZoomFactor = (VisibleRange.End - VisibleRange.Start) / ActualRange.Delta;
				}
			}
		}

		/// <summary>
		/// Actual range 0..100 with factor 0.3 and position 0.5 gives 50..80; position 0.8 would
		/// end at 110, so the window slides back to 70..100 and keeps its width. Logarithmic axes
		/// do this on exponents, then raise the base to the results.
		/// </summary>
		protected virtual void CalculateVisibleRange(SizeF availableSize)
		{
			VisibleRange = ActualRange;
			VisibleInterval = ActualInterval;
			if (ZoomFactor < 1d || ZoomPosition > 0d)
			{
				var visibleRange = IsLogarithmicAxis ? (this as FTLogarithmicAxis).VisibleLogRange : this.VisibleRange;
				var newStart = visibleRange.Start + ZoomPosition * visibleRange.Delta;
				var newEnd = newStart + ZoomFactor * visibleRange.Delta;

				if (newStart < visibleRange.Start)
				{
					newStart = visibleRange.Start;
					newEnd += visibleRange.Start - newStart;
				}
				if (newEnd > visibleRange.End)
				{
					newStart -= newEnd - visibleRange.End;
					newEnd = visibleRange.End;
				}

				if (IsLogarithmicAxis)
				{
					var logAxis = (this as FTLogarithmicAxis);
					logAxis.VisibleLogRange = new DoubleRange(newStart, newEnd);
					VisibleRange = new DoubleRange(Math.Pow(logAxis.LogarithmicBase, newStart), Math.Pow(logAxis.LogarithmicBase, newEnd));
				}
				else
					VisibleRange = new DoubleRange(newStart, newEnd);

				// A window that collapsed to a point with a nonzero factor is widened to unit
				// length.
				if (newStart == newEnd && ZoomFactor != 0)
					VisibleRange = DefaultRangeWithStart(newStart);
			}
		}

		/// <summary>
		/// Resets to the full actual range and interval before applying the zoom.
		/// </summary>
		protected void CalculateVisibleRangeWithSize(CGSize availableSize)
		{
			this.VisibleInterval = ActualInterval;
			this.VisibleRange = ActualRange;
			this.CalculateVisibleRange((SizeF)availableSize);
		}

		/// <summary>
		/// Like PolarAngleToPoint but without the inversion; theta is in radians.
		/// </summary>
		internal CGPoint PointForRadius(float radius, float theta)
		{
			CGPoint point = CGPoint.Empty;
			point.X = (nfloat)((Chart as BriteZo).PolarSeriesCenter.X + radius * Math.Cos(theta));
			point.Y = (nfloat)((Chart as BriteZo).PolarSeriesCenter.Y + radius * Math.Sin(theta));
			return point;
		}

		/// <summary>
		/// Degrees to radians: 90 gives about 1.5708.
		/// </summary>
		internal static float AngleToRadians(float angle)
		{
			return (float)(angle * (Math.PI * 2.0) / 360.0d);
		}

		/// <summary>
		/// Horizontal axes on a polar chart draw through the polar renderer; other axes draw
		/// through AxisRenderer, which is null while the axis is hidden.
		/// </summary>
		public virtual void DrawInContext(CGContext context)
		{
			if (!this.visible || Chart.AreaType == ChartAreaType.None)
				return;

			if (!IsVertical && Chart.AreaType == ChartAreaType.Polar)
			{
				this.polarAxisRenderer.Axis = this;
				this.polarAxisRenderer.DrawInContext(new DrawingContext(context));
				return;
			}

			if (this.AxisRenderer == null)
				return;

			this.AxisRenderer.Draw(context);
		}

		public virtual void DrawStripLinesInContext(CGContext context)
		{
			if (Chart.AreaType == ChartAreaType.None)
				return;

			foreach (var stripLine in ChartStripLines)
			{
				stripLine.DrawInContext(context);
			}
		}

		/// <summary>
		/// Cartesian grid lines need the grid renderer's AxisLayout to exist; polar grid lines only
		/// need the grid renderer.
		/// </summary>
		public virtual void DrawGridLinesInContext(CGContext context)
		{
			if (this.Chart == null)
				return;

			if (Chart.AreaType == ChartAreaType.Cartesian && this.Chart.GridLinesRenderer != null &&
				this.Chart.GridLinesRenderer.AxisLayout != null)
			{
				CartesianGridLinesRenderer.DrawGridLines(this, new DrawingContext(context));
			}
			else if (Chart.AreaType == ChartAreaType.Polar && this.Chart.GridLinesRenderer != null)
			{
				this.polarGridLinesRenderer.Axis = this;
				this.polarGridLinesRenderer.DrawGridLinesInContext(new DrawingContext(context));
			}
		}

		/// <summary>
		/// Decided by the chart area type alone, not by the kind of series.
		/// </summary>
		internal bool IsPolarRadarSeries()
		{
			return Chart.AreaType == ChartAreaType.Polar;
		}

		/// <summary>
		/// The strip line is pointed at this axis, added to ChartStripLines and redrawn.
		/// </summary>
		public virtual void AddStripLine(BriteZoStripLine stripLine)
		{
			if (stripLine == null)
				return;

			stripLine.Axis = this;
			if (!ChartStripLines.Contains(stripLine))
				ChartStripLines.Add(stripLine);
			// Without a chart the strip line is only recorded; its update and the layer redraw
			// happen once a chart exists.
			if (Chart == null)
				return;

			stripLine.UpdateStripLine();
			((BriteZo)Chart).StripLinesLayer?.SetNeedsDisplay();
		}

		/// <summary>
		/// Only strip lines held in ChartStripLines are removed; the removed one is detached from
		/// this axis.
		/// </summary>
		public virtual void RemoveStripLine(BriteZoStripLine stripLine)
		{
			if (stripLine == null || !ChartStripLines.Contains(stripLine))
				return;

			ChartStripLines.Remove(stripLine);
			stripLine.Axis = null;

			var chart = Chart as BriteZo;
			if (chart == null)
				return;

			chart.StripLinesLayer?.SetNeedsDisplay();
		}

		/// <summary>
		/// Every strip line is detached before the mirror is emptied; the user collection and its
		/// subscription are left as they are.
		/// </summary>
		public virtual void ClearStripLines()
		{
			foreach (var stripLine in ChartStripLines)
			{
				stripLine.Axis = null;
			}

			ChartStripLines.Clear();

			var chart = Chart as BriteZo;
			if (chart == null)
				return;

			chart.StripLinesLayer?.SetNeedsDisplay();
		}

		/// <summary>
		/// Public wrappers around the coordinate conversions above, which widen their results to
		/// double.
		/// </summary>
		public double PointForValue(double value)
		{
			return ValueToPoint(value);
		}

		public double ValueForPoint(CGPoint point)
		{
			return PointToValue(point.X, point.Y);
		}

		public double CoefficientForValue(double value)
		{
			return ValueToCoefficient(value);
		}

		public double ValueForCoefficient(double value)
		{
			return CoefficientToValue(value);
		}

		/// <summary>
		/// Position is in axis value units; Angle is set only for horizontal axes on polar charts,
		/// and the rotate origins feed the rotated hit test in AxisLabelClicked.
		/// </summary>
		public class ChartAxisLabel
		{
			bool isVisible = true;

			public ChartAxisLabel()
			{
			}

			public ChartAxisLabel(double position, object labelContent)
			{
				Position = position;
				LabelContent = labelContent;
			}

			public object LabelContent { get; set; }
			public double Position { get; set; }

			public bool IsVisible
			{
				get
				{
					return this.isVisible;
				}
				set
				{
					this.isVisible = value;
				}
			}

			internal float Angle { get; set; }
			internal float RotateOriginX { get; set; }
			internal float RotateOriginY { get; set; }

			public FTAxisLabelStyle LabelStyle { get; set; }
		}

		public class ChartAxisLabelClickedEventArgs : EventArgs
		{
			public ChartAxisLabel Label { get; internal set; }
		}

   

    /// <summary>
    /// Handlers may change AxisLabel's content or style in place; null content is replaced with an
    /// empty string after the event.
    /// </summary>
    public class LabelCreatedEventArgs : EventArgs
    {
        public ChartAxisLabel AxisLabel { get; set; }
    }
		#endregion
	}
}
