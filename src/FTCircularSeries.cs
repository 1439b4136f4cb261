/*
 * Lays out and draws pie and doughnut series: it computes the radius and a shifted centre for
 * partial sweeps, can fold small values into one trailing grouped value, and creates one data
 * marker label per segment before drawing markers, labels and connector lines.
 * CreateDataMarkerLabels must run before DrawMarkerAndLabel, because drawing reads each label's
 * XPosition, YPosition, Label and View. The plain path positions each label on its own. The smart
 * path places labels one by one and checks each against the Bounds list of rectangles already
 * placed, using the shared currentRect and previousRect fields. LabelExtendLeft and
 * LabelExtendRight hold NaN until a pass measures the widest label on each side.
 */
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using UIKit;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Linq;
using System.Runtime.CompilerServices;

namespace BriteZo.iOS
{
    /// <summary>
    /// An abstract class to represent the circular type of series in the circular chart.
    /// </summary>
    public abstract class FTCircularSeries : FTAccumulationSeries
    {
        /// <summary>
        /// Fraction of the radius that outside-extended label columns may reach beyond the circle;
        /// with width 400 and radius 100 the left column starts no closer to the edge than 200 -
        /// 100 - 50 = 50.
        /// </summary>
        const double COEFFICIENT = 0.5;

        /// <summary>
        /// Fraction of half the smaller clip-rect side used as the radius; the setter clamps it
        /// into the range 0 to 1.
        /// </summary>
        double circularCoefficient = 0.8f;
        double endAngle = 360.0;
        /// <summary>
        /// NaN turns grouping off, so CalculateGroupToYValues reuses YValues unchanged.
        /// </summary>
        double groupTo = double.NaN;
        /// <summary>
        /// Only the Auto value has its own code path here, and only for straight connector lines in
        /// the outside-extended layout.
        /// </summary>
        ConnectorLinePosition connectorLinePosition = ConnectorLinePosition.Center;

        /// <summary>
        /// Y-values after grouping: each kept value in source order, plus one trailing sum when any
        /// point was grouped.
        /// </summary>
        internal IList<double> ActualYValues { get; set; }

        /// <summary>
        /// Kept parallel to ActualYValues: each kept data item, with the last entry being the list
        /// of grouped items when a group exists.
        /// </summary>
        internal List<object> GroupToDataPoints { get; set; }
        /// <summary>
        /// Rectangle of the label being placed in a smart layout; its X and Y are moved while
        /// searching for a free spot and are then added to Bounds.
        /// </summary>
        RectangleF currentRect;
        /// <summary>
        /// Last rectangle placed by the smart outside-extended path; a colliding label is stacked 2
        /// points below its bottom edge.
        /// </summary>
        RectangleF previousRect;
        /// <summary>
        /// Set for each label in DrawMarkerAndLabel and read by CalculateDataMarkerLabelPosition,
        /// so those two calls must happen in that order for the same label.
        /// </summary>
        bool isDrawConnectorLine;

        /// <summary>
        /// Gets or sets a value of type <see cref="PointF"/> that gets the center of type FTCircularSeries.
        /// </summary>
        internal PointF Center { get; set; }

        private double startAngle;

        PieGroupMode groupMode;
        private List<object> groupedData;

        /// <summary>
        /// Gets or sets the radius of the FTCircularSeries.
        /// </summary>
        internal float Radius { get; set; }

        /// <summary>
        /// NaN until measured. After CalculateMaximumLabelWidth(false) it is the x of the left
        /// label column; after CalculateMaximumLabelWidth(true) it is an extra connector length.
        /// </summary>
        internal float LabelExtendLeft { get; set; }

        internal float LabelExtendRight { get; set; }


        string? groupingLabel;

        /// <summary>
        /// Rectangles of labels already placed in the current smart pass; an empty list means
        /// nothing can collide.
        /// </summary>
        internal List<RectangleF> Bounds { get; set; }

        bool showMarkerAtLineEnd;

        bool smartLabelsEnabled;
        BriteZoConnectorLineType connectorLineType;

        BriteZoCircularSeriesLabelPosition dataMarkerPosition;
        /// <summary>
        /// Platform-dependent default offset for exploded segments; CreateDataMarkerLabels adds it
        /// unscaled to the marker radius, while ExplodeBounds multiplies it by ChartBase.Density.
        /// </summary>
        double explodeRadius = ChartUtils.OnPlatform(15, 10, 15);

        #region Constructor

        protected FTCircularSeries()
        {
            // NaN extends force the first outside-extended layout to measure label widths.
            LabelExtendLeft =  float.NaN;
            LabelExtendRight =  float.NaN;
            Bounds = new List<RectangleF> ();
            previousRect = RectangleF.Empty;
            GroupingLabel = BriteZoResources.Others;
        }

        #endregion

        #region Properties

        #region Public

        /// <summary>
        /// Gets or sets the radius of the circular series.Values ranges from 0 to 1.
        /// If the value is 0.0, the radius is zero.
        /// 
        /// If the value is 1.0, the radius is half of the smaller side of the series area.
        /// 
        /// By setting CircularCoefficient from 0.0 to 1.0, available space is splitted proportionally.
        /// 
        /// </summary>
        public double CircularCoefficient {
            get { return circularCoefficient; }
            set
            {
                // The comparison is made before clamping, so setting 1.5 a second time still runs
                // the clamp and the update again, because the stored value is 1.
                if (value.Equals(circularCoefficient))
                    return;

                circularCoefficient = (value > 1) ? 1 : (value < 0) ? 0 : value;
                ScheduleUpdateArea();
            }
        }

        /// <summary>
        /// Gets or sets the starting point of the series.The default value is 0.0.
        /// </summary>
        public double StartAngle {
            get { return startAngle; }
            set
            {
                if (value.Equals(startAngle))
                    return;

                startAngle = value;

                // In Angle mode the sweep decides which points fall under GroupTo, so an angle
                // change must rebuild the grouping rather than only the segments.
                if (!double.IsNaN(GroupTo) && GroupMode == PieGroupMode.Angle)
                {
                    OnGroupToPropertiesChanged();
                    return;
                }

                // Clearing SegmentsCreated makes the next label pass discard and rebuild its
                // labels.
                SegmentsCreated = false;
                ScheduleUpdateArea();
            }
        }

        /// <summary>
        /// Gets or sets the ending point of the series.The default value is 360.0.
        /// </summary>
        public double EndAngle {
            get { return endAngle; }
            set
            {
                if (value.Equals(endAngle))
                    return;

                endAngle = value;

                if (!double.IsNaN(GroupTo) && GroupMode == PieGroupMode.Angle)
                {
                    OnGroupToPropertiesChanged();
                    return;
                }

                SegmentsCreated = false;
                ScheduleUpdateArea();
            }
        }

        /// <summary>
        /// Gets or sets a value that determines how to calculate the data points between the given range to be grouped.
        /// </summary>
        public PieGroupMode GroupMode {
            get { return groupMode; }
            // No equality check, so every assignment rebuilds grouping and, when the legend is
            // visible, refreshes the legend.
            set { groupMode = value; OnGroupToPropertiesChanged(); }
        }

        /// <summary>
        /// Gets or sets a value of the data points which needs to be grouped as a single segment in accumulation or doughnut chart.
        /// </summary>
        public double GroupTo {
            get { return groupTo; }
            // Same as GroupMode: every assignment rebuilds grouping, even if the value is
            // unchanged.
            set { groupTo = value; OnGroupToPropertiesChanged(); }
        }

        internal List<object>? GroupedData {
            get { return groupedData; }
            set { groupedData = value; }
        }

        internal string GroupingLabel {
            get { return groupingLabel; }
            set { groupingLabel = value; }
        }

        /// <summary>
        /// Gets or sets a value that determines whether the data markers should be shown at the end or not.
        /// </summary>
        public bool ShowMarkerAtLineEnd {
            get { return showMarkerAtLineEnd; }
            set
            {
                if (value == showMarkerAtLineEnd)
                    return;

                showMarkerAtLineEnd = value;
                ScheduleUpdateArea();
            }
        }

        internal bool SmartLabelsEnabled {
            get { return smartLabelsEnabled; }
            set
            {
                if (value == smartLabelsEnabled)
                    return;

                smartLabelsEnabled = value;
                ScheduleUpdateArea();
            }
        }

        /// <summary>
        /// Gets or sets a value that determines the connector line position of the accumulation series data markers.
        /// </summary>
        public ConnectorLinePosition ConnectorLinePosition {
            get { return connectorLinePosition; }
            set
            {
                if (connectorLinePosition == value)
                    return;

                connectorLinePosition = value;

                ScheduleUpdateArea();
            }
        }

        public BriteZoCircularSeriesLabelPosition DataMarkerPosition {
            get { return dataMarkerPosition; }
            set
            {
                if (value == dataMarkerPosition)
                    return;
                dataMarkerPosition = value;
                ScheduleUpdateArea();
            }
        }

        /// <summary>
		/// Gets or sets the explode radius of the exploded data point.
		/// </summary>
		public double ExplodeRadius { 
            get { return explodeRadius; }
            set
            {
                if (value.Equals(explodeRadius))
                    return;
                explodeRadius = value;

                ScheduleUpdateArea();
            }
        }

        /// <summary>
        /// Gets or sets the type of the connector line drawn for the data marker labels.
        /// </summary>
        public BriteZoConnectorLineType ConnectorLineType {
            get { return connectorLineType; }
            set
            {
                if (value == connectorLineType)
                    return;
                connectorLineType = value;
                ScheduleUpdateArea();
            }
        }

        /// <summary>
        /// Gets or sets the border color of the segments.
        /// </summary>
        public UIColor BorderColor {
            // Alias for StrokeColor, so setting either one changes the segment border.
            get { return StrokeColor; }
            set { StrokeColor = value; }
        }

        /// <summary>
        /// Gets or sets the border width of the segments.
        /// </summary>
        public NFloat BorderWidth {
            // Narrows to float when stored, so precision beyond float is lost.
            get { return (NFloat)StrokeWidth; }
            set { StrokeWidth = (float)value; }
        }

        /// <summary>
        /// Gets or sets a value that determines whether the data marker labels avoid overlapping each other.
        /// </summary>
        public bool EnableSmartLabels {
            get { return SmartLabelsEnabled; }
            set { SmartLabelsEnabled = value; }
        }

        #endregion

        #endregion

        #region Methods

        #region internal & protected

        /// <summary>
        /// Grouping depends on YValues, so it is rebuilt after the base class has taken in the new
        /// source.
        /// </summary>
        internal override void OnDataSourceChanged(object oldValue, object newValue)
        {
            base.OnDataSourceChanged(oldValue, newValue);
            CalculateGroupToYValues();
        }

        /// <summary>
        /// Rebuilt for the same reason as a data source change, since a new binding path yields new
        /// y-values.
        /// </summary>
        protected override void OnBindingPathChanged()
        {
            base.OnBindingPathChanged();

            CalculateGroupToYValues();
        }

        /// <summary>
        /// Splits points into kept and grouped. A point is kept only if its group-mode measure is
        /// strictly greater than GroupTo. For values 50, 30, 5, 3 with GroupTo 10 in Value mode,
        /// ActualYValues becomes [50, 30, 8] and GroupToDataPoints becomes [d0, d1, [d2, d3]].
        /// </summary>
        internal void CalculateGroupToYValues()
        {
            ActualYValues = new List<double>();
            // Here ActualYValues is the YValues list itself, and GroupedData and GroupToDataPoints
            // keep whatever the last grouping left in them.
            if (double.IsNaN(GroupTo))
            {
                ActualYValues = YValues;
                return;
            }

            GroupedData = new List<object>();
            GroupToDataPoints = new List<object>();

            double grouptoValue = 0d;
            double sumOfYValues = SumOfYValues();
            for (int i = 0; i < DataCount; i++)
            {
                double yValue = YValues[i];
                // A NaN y-value compares false here in Value and Percentage modes and so falls
                // through to the grouped branch.
                if (GetGroupModeValue(yValue, sumOfYValues) > GroupTo)
                {
                    ActualYValues.Add(yValue);
                    GroupToDataPoints.Add(ActualData[i]);
                }
                else
                {
                    // NaN values are skipped, so they end up in neither list; in Angle mode a NaN
                    // measures 0 and is skipped the same way.
                    if (!double.IsNaN(yValue))
                    {
                        grouptoValue += yValue;
                        GroupedData.Add(ActualData[i]);
                    }
                }

                // The group is appended only once, on the last index, so it is always the final
                // entry; with DataCount 0 both lists stay empty.
                if (i == DataCount - 1)
                {
                    // Grouping will be added only if there are any points available to be grouped
                    if (GroupedData.Count > 0)
                    {
                        ActualYValues.Add(grouptoValue);
                        GroupToDataPoints.Add(GroupedData);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds grouping, refreshes a visible legend, and clears the segments so they are
        /// rebuilt; it returns early while the series has no chart.
        /// </summary>
        void OnGroupToPropertiesChanged()
        {
            // Skip the remaining steps While Series is getting Initialized
            if (Chart == null) 
                return;

            CalculateGroupToYValues();

            var chart = (BriteZo)Chart;

            if (chart.Legend != null && chart.Legend.Visible)
            {
                chart.RequiredLegendRefresh = true;
                chart.Legend.RefreshLegendItems();
            }

            // If segments were never created, the coming first build picks up the new
            // ActualYValues anyway, so no update is scheduled.
            if (SegmentsCreated)
            {
                SegmentsCreated = false;
                Chart.ScheduleUpdateArea();
            }
        }

        /// <summary>
        /// Returns the quantity that is compared against GroupTo for one point; any mode not listed
        /// yields 0.
        /// </summary>
        internal double GetGroupModeValue(double yValue, double sumOfYValues)
        {
            double groupModeValue = 0;
            switch (GroupMode)
            {
                case PieGroupMode.Value:
                    groupModeValue = yValue;
                    break;
                case PieGroupMode.Percentage:
                    // Percentage is floored to two decimals: a value that is one third of the
                    // total gives 33.33.
                    groupModeValue = (Math.Floor(yValue / sumOfYValues  * 100 * 100) / 100);
                    break;
                case PieGroupMode.Angle:                    
                    double totalAngle = EndAngle - StartAngle;
                    // Sweeps that still exceed 360 after rounding to two decimals are reduced
                    // modulo 360; a 450-degree sweep counts as 90.
                    if (Math.Abs(Math.Round(totalAngle * 100) / 100) > 360) totalAngle = totalAngle % 360;
                    // Each point's share of the sweep in degrees: with a sweep of 180, a total of
                    // 200 and y = 20, this gives 18.
                    groupModeValue = Math.Abs(double.IsNaN(yValue) ? 0 : yValue) * (totalAngle / sumOfYValues);                    
                    break;
            }

            return groupModeValue;
        }

        /// <summary>
        /// Creates the label for the data markers that are displayed in the chart.
        /// </summary>
        internal override void CreateDataMarkerLabels()
        {
            // With neither labels nor markers shown, the existing labels are left untouched.
            if (!DataMarker.ShowLabel && !DataMarker.ShowMarker)
                return;

            // Reset so the next smart or outside-extended layout starts with no placed rectangles
            // and measures column widths again.
            Bounds.Clear();
            LabelExtendRight= LabelExtendLeft =  float.NaN;

            // Stale segments mean stale labels, so labels and their custom views are dropped and
            // rebuilt below; otherwise the existing labels are updated in place.
            if (!SegmentsCreated)
            {
                DataMarkerLabels.Clear();

                foreach (var view in SeriesDataMarkerRenderer.Subviews)
                    ChartUtils.RemoveSuperView(view);
            }
            // For the Inside position this is the middle of the pie or ring; otherwise it is the
            // outer radius.
            float radius = GetDataMarkerRadius();

            var center = GetCenter();
            FTConnectorLineStyle? connectorLineStyle = DataMarker.ConnectorLineStyle!;

            for (int i = 0; i < Segments.Count; i++)
            {
                double yValue = this is FTPieSeries ? ((FTPieSegment)Segments[i]).YValue : (double)((FTPieSegment)Segments[i]).YValue;
                double angle = GetAngle(i);
                // Exploded segments move their anchor outward by ExplodeRadius, not scaled by
                // density, matching the segment's outward shift.
                float dataMarkerRadius = (ExplodeAll || i == ExplodeIndex) ? radius + (float)ExplodeRadius : radius;
                // Stacked doughnut rings anchor at the middle of their own ring, overriding both
                // the explode and the Inside handling.
                if (this is FTDoughnutSeries doughnutSeries && doughnutSeries.IsStackedDoughnut)
                {
                    FTDoughnutSegment doughnutSegment = Segments[i] as FTDoughnutSegment;
                    dataMarkerRadius = (float)((doughnutSegment.InnerRingRadius + doughnutSegment.OuterRingRadius) / 2);
                }
                // Straight connector lines pull the anchor inward by the scaled stroke width.
                bool straightLine = this.connectorLineType == BriteZoConnectorLineType.StraightLine;
                float availableRadius = dataMarkerRadius - (straightLine ? connectorLineStyle.StrokeWidth * ChartBase.Density : 0);

                double labelX = center.X + Math.Cos(angle) * availableRadius;
                double labelY = center.Y + Math.Sin(angle) * availableRadius;

                // Labels are reused by index: position, emptiness and text are refreshed, but text
                // set through CustomLabel is kept.
                if ((DataMarkerLabels.Count > i))
                {
                    DataMarkerLabel dataMarkerLabel = DataMarkerLabels[i];
                    // Zero and NaN values are marked empty, and both draw paths skip them.
                    dataMarkerLabel.IsEmpty = double.IsNaN(yValue) || yValue == 0;
                    dataMarkerLabel.SetData(labelX, labelY);
                    if (dataMarkerLabel.CustomLabel == null) dataMarkerLabel.Label = GetDataMarkerLabelContent(yValue, SumOfYValues(), dataMarkerLabel);
                    continue;
                }
                
                var label = CreateDataMarkerInstance(i);
                
                label.IsEmpty = double.IsNaN(yValue) || yValue == 0;
                label.Series = this;
                label.SetData(labelX, labelY);
                // A label's own style wins over the series DataMarker style.
                label.ActualLabelStyle = (label.LabelStyle == null) ? DataMarker.LabelStyle : label.LabelStyle;
                label.Label = GetDataMarkerLabelContent(yValue, SumOfYValues(), label);
                label.Index = i;
                label.Data = (!double.IsNaN(GroupTo) && GroupToDataPoints != null) ? GroupToDataPoints[label.Index] : ActualData[label.Index];
                // An explicit connector stroke colour wins; otherwise the segment fill colour is
                // used when UseSeriesPalette is set, else the same empty stroke colour.
                label.ConnectorLineColor = !ChartColor.IsEmpty(connectorLineStyle.StrokeColor) ? connectorLineStyle.StrokeColor : DataMarker.UseSeriesPalette ? GetFillColor(i) : connectorLineStyle.StrokeColor;
                DataMarkerLabels.Add(label);

                // The chart delegate can supply a custom view; without one, it can rewrite the
                // text, and any changed text is stored as CustomLabel so later refreshes keep it.
                if (Chart is BriteZo chart && chart.Delegate != null)
                {
                    label.View = chart.Delegate.ViewForDataMarkerLabel(chart, new NSString(label.Label), (nint)i, this);
                    if (label.View == null)
                    {
                        string? labelContent = (string)chart.Delegate.GetFormattedDataMarkerLabel(chart, new NSString(label.Label), (nint)i, this);
                        if (!labelContent.Equals(label.Label))
                            label.CustomLabel = label.Label = labelContent;
                    }
                }

                OnDataMarkerLabelCreated(label);

                // The content is recomputed after the creation hook, so changes the hook makes
                // take effect, unless a custom label was set.
                if (label.CustomLabel == null) label.Label = GetDataMarkerLabelContent(yValue, SumOfYValues(), label);
            }
        }

        /// <summary>
        /// Simple layout: each label is placed relative to its own anchor with no overlap checks;
        /// EnableSmartLabels routes to the collision-avoiding path instead.
        /// </summary>
        internal override void DrawMarkerAndLabel(DrawingContext drawingCtx)
        {
            if (SmartLabelsEnabled)
            {
                DrawSmartMarkerAndLabels(drawingCtx);
                return;
            }

            foreach (var dataMarkerLabel in DataMarkerLabels)
            {
                if (DataMarker != null && !dataMarkerLabel.IsEmpty)
                {
                    float x = (float)dataMarkerLabel.XPosition;
                    float y = (float)dataMarkerLabel.YPosition;
                    float x1 = x;
                    float y1 = y;
                    int index = dataMarkerLabel.Index;
                    bool isCustomView = dataMarkerLabel.View != null;
                    double angle = GetAngle(index);
                    // The connector length comes from ConnectorHeight and is not scaled by
                    // density.
                    float labelPositionFactor = DataMarker.ConnectorLineStyle.ConnectorHeight;
                    float markerDimension = DataMarker.MarkerWidth * ChartBase.Density;
                    bool straightLine = connectorLineType == BriteZoConnectorLineType.StraightLine;
                    // A marker drawn at the line end takes its width out of the connector: with
                    // ConnectorHeight 20 and a marker width of 6 at density 2, the line is 8 long.
                    float availableRadius = labelPositionFactor - (ShowMarkerAtLineEnd && DataMarker.ShowMarker && labelPositionFactor > markerDimension ? markerDimension : 0);
                    // No line is drawn when the marker uses up the whole length or labels are
                    // hidden; a later padding choice depends on this.
                    isDrawConnectorLine = availableRadius > 0 && DataMarker.ShowLabel;
                    PointF labelPointFactor = new PointF(x1, y1);
                    SizeF labelSize;
                    // Custom views are offset to their top-left corner here, but the connector
                    // branch below replaces this point.
                    if (isCustomView)
                    {
                        labelSize = FTSeries.GetCustomViewSize(dataMarkerLabel.View);
                        labelPointFactor.X -= labelSize.Width / 2;
                        labelPointFactor.Y -= labelSize.Height / 2;
                    }
                    else
                    {
                        labelSize = dataMarkerLabel.ActualLabelStyle.MeasureLabel(dataMarkerLabel.Label);
                    }

                    // Outside-extended labels always get a connector; other positions get one only
                    // when isDrawConnectorLine is true.
                    if ((this.DataMarkerPosition == BriteZoCircularSeriesLabelPosition.OutsideExtended) || ((DataMarkerPosition != BriteZoCircularSeriesLabelPosition.OutsideExtended) && isDrawConnectorLine))
                    {
                        if (DataMarker.ConnectorLineStyle != null && DataMarker.ConnectorLineStyle.ConnectorHeight > 0 && DataMarker.ShowLabel)
                        {
                            UpdateDataMarkerConnectorLineColor(dataMarkerLabel);
                        }

                        var connectorColor = dataMarkerLabel.ConnectorLineColor;
                        if (DataMarkerPosition != BriteZoCircularSeriesLabelPosition.OutsideExtended)
                        {
                            // Straight lines run horizontally, left when the anchor is left of the
                            // cached Center, otherwise right; curved lines follow the segment's
                            // mid-angle.
                            double lineAngle = !straightLine ? angle : (x < Center.X) ? Math.PI : 0;
                            labelPointFactor.X = x1 + (float)Math.Cos(lineAngle) * availableRadius;
                            labelPointFactor.Y = y1 + (float)Math.Sin(lineAngle) * availableRadius;
                            DataMarker.DrawConnectorLine(drawingCtx.Context, x1, y1, labelPointFactor.X, labelPointFactor.Y, connectorColor);
                        }
                        else
                        {
                            isDrawConnectorLine = true;
                            // Forced true so the label gets no extra padding and is placed from
                            // the connector end.
                            labelPointFactor = DrawOutsideExtendedLabel(drawingCtx, straightLine, angle, labelSize, dataMarkerLabel);
                        }
                    }

                    if (DataMarker.ShowMarker)
                    {
                        DataMarker.Index = dataMarkerLabel.Index;
                        UpdateDataMarkerColor(dataMarkerLabel);
                        // The marker sits at the connector end or at the anchor; labelPointFactor
                        // equals the anchor when no connector was drawn.
                        var markerPoint = ShowMarkerAtLineEnd ? labelPointFactor : new PointF(x, y);
                        DataMarker.DrawMarker(drawingCtx.Context, markerPoint.X, markerPoint.Y);
                    }

                    if (DataMarker.ShowLabel)
                    {
                        // Padding is added only when no connector separates the label from the
                        // anchor.
                        float padding = isDrawConnectorLine ? 0 : DataMarker.LabelStyle.GetLabelPadding();
                        labelPointFactor = CalculateDataMarkerLabelPosition(dataMarkerLabel, labelSize, labelPointFactor, padding, isCustomView);

                        if (isCustomView)
                        {
                            dataMarkerLabel.View.Frame = new CGRect((NFloat)labelPointFactor.X, (NFloat)labelPointFactor.Y, dataMarkerLabel.View.Frame.Size.Width, dataMarkerLabel.View.Frame.Size.Height);
                            SeriesDataMarkerRenderer.AddSubview (dataMarkerLabel.View);
                        }
                        else
                        {
                            UpdateDataMarkerLabelBackground(dataMarkerLabel);
                            dataMarkerLabel.DrawLabel(drawingCtx, index, labelPointFactor.X, labelPointFactor.Y);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works in two passes. The first places every label against Bounds and draws all connector
        /// lines. The second draws markers and labels, so lines are drawn before any marker or
        /// label.
        /// </summary>
        internal void DrawSmartMarkerAndLabels(DrawingContext drawingCtx)
        {
            if (DataMarker == null)
                return;

            float availableRadius = GetDataMarkerRadius();

            // Outside-extended placement runs left side top to bottom, then right side, so
            // previousRect always holds the label just above.
            var dataMarkerLabelCollection =  DataMarkerPosition == BriteZoCircularSeriesLabelPosition.OutsideExtended ?  CalculateOrderedDataMarker() : DataMarkerLabels;
            bool straightLine = connectorLineType == BriteZoConnectorLineType.StraightLine;

            foreach (var dataMarkerLabel in dataMarkerLabelCollection)
            {
                if (!dataMarkerLabel.IsEmpty)
                {
                    float actualX = (float)dataMarkerLabel.XPosition;
                    float actualY = (float)dataMarkerLabel.YPosition;
                    float angle = GetAngle(dataMarkerLabel.Index);
                    PointF labelPoint = new PointF(actualX, actualY);
                    SizeF labelSize = dataMarkerLabel.View == null ? dataMarkerLabel.ActualLabelStyle.MeasureLabel(dataMarkerLabel.Label) : FTSeries.GetCustomViewSize(dataMarkerLabel.View);

                    currentRect = new RectangleF(labelPoint.X, labelPoint.Y, labelSize.Width, labelSize.Height);

                    // Inside uses one straight segment from the anchor to the placed label.
                    if (DataMarkerPosition == BriteZoCircularSeriesLabelPosition.Inside)
                    {
                        labelPoint = DrawInsideSmartLabel(dataMarkerLabel, availableRadius, angle, actualX, actualY);
                        var startPoint = dataMarkerLabel.LineStartPoint;
                        var endPoint = dataMarkerLabel.LineEndPoint;
                        if (DataMarker.ShowLabel)
                            DataMarker.DrawConnectorLine(drawingCtx.Context, startPoint.X, startPoint.Y, endPoint.X, endPoint.Y, dataMarkerLabel.ConnectorLineColor);
                    }
                    else if (DataMarkerPosition == BriteZoCircularSeriesLabelPosition.Outside)
                    {
                        labelPoint = DrawOutsideSmartLabel(dataMarkerLabel, availableRadius, angle, actualX, actualY);
                        if (DataMarker.ShowLabel)
                        {
                            var strokeWidth = DataMarker.ConnectorLineStyle?.StrokeWidth ?? 1;
                            drawingCtx.DrawLines(dataMarkerLabel.XPoints, dataMarkerLabel.YPoints, dataMarkerLabel.ConnectorLineColor, strokeWidth, ChartUtils.NSArrayTonfloat(DataMarker.ConnectorLineStyle!.Dashes), ConnectorLineType);
                        }
                        // The polyline points are cleared after drawing, so the next pass starts
                        // from an empty path.
                        dataMarkerLabel.XPoints.Clear();
                        dataMarkerLabel.YPoints.Clear();
                    }
                    else if (this.DataMarker.ShowLabel)
                        labelPoint = DrawOutsideExtendedLabel(drawingCtx, straightLine, angle, labelSize, dataMarkerLabel);

                    // Stored for the second pass, which iterates DataMarkerLabels in index order
                    // rather than the placement order.
                    dataMarkerLabel.LabelPositionPoint = labelPoint;
                }
            }

            // Bounds has served the collision checks; it is emptied once placement is done.
            if (Bounds != null)
                Bounds.Clear();

            foreach (var dataMarkerLabel in DataMarkerLabels)
            {
                if (!dataMarkerLabel.IsEmpty)
                {
                    int index = dataMarkerLabel.Index;
                    var labelPoint = dataMarkerLabel.LabelPositionPoint;
                    if (DataMarker.ShowMarker)
                    {
                        float x = (float)dataMarkerLabel.XPosition;
                        float y = (float)dataMarkerLabel.YPosition;
                        DataMarker.Index = dataMarkerLabel.Index;
                        UpdateDataMarkerColor(dataMarkerLabel);
                        // MarkerPositionPoint was filled in during placement; the anchor is used
                        // when the marker is not at the line end.
                        var markerPoint = ShowMarkerAtLineEnd ? dataMarkerLabel.MarkerPositionPoint : new PointF(x, y);
                        DataMarker.DrawMarker(drawingCtx.Context, markerPoint.X, markerPoint.Y);
                    }
                    if (DataMarker.ShowLabel)
                    {
                        // Custom views are centred on the placement point by moving their frame
                        // origin up and left by half their size.
                        if (dataMarkerLabel.View != null)
                        {
                            var newLabelSize = FTSeries.GetCustomViewSize(dataMarkerLabel.View);
                            labelPoint.X -= newLabelSize.Width / 2;
                            labelPoint.Y -= newLabelSize.Height / 2;
                            dataMarkerLabel.View.Frame = new CGRect((NFloat)labelPoint.X, (NFloat)labelPoint.Y, dataMarkerLabel.View.Frame.Size.Width, dataMarkerLabel.View.Frame.Size.Height);
                            SeriesDataMarkerRenderer.AddSubview (dataMarkerLabel.View);
                        }
                        else
                        {
                            // With a marker at the line end, text moves a further half marker
                            // width away from the centre so it does not cover the marker.
                            var defaultLabelX = (!DataMarker.ShowMarker || !ShowMarkerAtLineEnd) ? labelPoint.X : (labelPoint.X < Center.X) ? (labelPoint.X - DataMarker.MarkerWidth / 2 * ChartBase.Density) : (labelPoint.X + DataMarker.MarkerWidth / 2 * ChartBase.Density);
                            UpdateDataMarkerLabelBackground(dataMarkerLabel);
                            dataMarkerLabel.DrawLabel(drawingCtx, index, defaultLabelX, labelPoint.Y);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Calculates the position of the data marker labels.
        /// </summary>
        /// <returns>The <see cref="PointF"/> value of the position of data marker label .</returns>
        internal override PointF CalculateDataMarkerLabelPosition(DataMarkerLabel dataMarkerLabel, SizeF labelSize, PointF labelPoint, float padding,bool isCustomView)
        {
            // Offsets a label from its anchor or connector end by its position mode: Outer moves
            // away from the pie, Inner moves toward it, Auto is delegated, and Center applies only
            // the style offset.
            var index = dataMarkerLabel.Index;
            var dataMarkerLabelStyle = dataMarkerLabel.ActualLabelStyle;
            var strokeWidth = dataMarkerLabelStyle.StrokeWidth / 2;
            float x = labelPoint.X;
            float y = labelPoint.Y;
            PointF centerPoint = GetCenter();
            // The side is judged against a freshly computed centre, not the cached Center.
            bool isLeftSide = x < centerPoint.X;
            // True for points below the centre on screen, since UIKit y grows downward.
            bool isUpperSide = y > centerPoint.Y;
            // A marker at the line end takes up space at the connector tip, so its own rules
            // apply.
            if (showMarkerAtLineEnd && DataMarker.ShowMarker && isDrawConnectorLine)
            {
                return CalculateLabelPosition(x, y, index, isCustomView, padding, dataMarkerLabelStyle, labelSize);
            }

            // Exploded segments shift by half their size less twice the padding, so the label
            // stays closer to the moved slice.
            if (this.DataMarkerPosition != BriteZoCircularSeriesLabelPosition.OutsideExtended)
            {
                x += (float)dataMarkerLabelStyle.OffsetX * ChartBase.Density;
                var offsetY = y + (float)dataMarkerLabelStyle.OffsetY * ChartBase.Density;
                y = (float)offsetY;

                if (ExplodeAll || (index == ExplodeIndex))
                {
                    labelSize.Width = (float)(labelSize.Width / 2 - (2 * padding));
                    labelSize.Height = (float)(labelSize.Height / 2 - (2 * padding));
                }

                // Example for a left-side label 40x20 with padding 0 and a stroke of 2: x moves
                // left by 21, and y moves down by 11 below the centre or up by 11 above it.
                if (dataMarkerLabelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Outer)
                {
                    if (isLeftSide)
                    {
                        x = x - (labelSize.Width / 2 + padding + strokeWidth);
                        y = (isUpperSide) ? y + labelSize.Height/ 2 + padding + strokeWidth : y - labelSize.Height / 2 - padding - strokeWidth;
                    }
                    else
                    {
                        x = x + labelSize.Width / 2 + padding + strokeWidth;
                        y = (isUpperSide) ? y + labelSize.Height / 2 + padding + strokeWidth : y - labelSize.Height / 2 - padding - strokeWidth;
                    }
                }
                else if (dataMarkerLabelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Inner)
                {
                    if (isLeftSide)
                    {
                        x = x + labelSize.Width / 2 + padding + strokeWidth;
                        y = isUpperSide ? y - labelSize.Height / 2 - padding - strokeWidth : y + labelSize.Height / 2 + padding + strokeWidth;
                    }
                    else
                    {
                        x = x - labelSize.Width / 2 - padding - strokeWidth;
                        y = isUpperSide ? y - labelSize.Height / 2 - padding - strokeWidth : y + labelSize.Height / 2 + padding + strokeWidth;
                    }
                }
                else if (dataMarkerLabelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Auto)
                {
                    PointF newLabelPoint = CalculateAutoPositionForDataMarkerLabels(x, y, labelSize, padding, isCustomView, strokeWidth);
                    x = newLabelPoint.X;
                    y = newLabelPoint.Y;
                }
            }
            else
            {
                // Outside-extended custom views are positioned by their top-left corner: they are
                // lifted half their height, and on the left moved a full width so they end at the
                // connector tip. Text labels move half their width.
                y = isCustomView ? y - labelSize.Height / 2 : y;
                if (dataMarkerLabelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Outer)
                {
                    x = isLeftSide ? x - (isCustomView ? labelSize.Width : (labelSize.Width / 2)) : x + (isCustomView ? 0 : (labelSize.Width / 2));
                }
                else if (dataMarkerLabelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Inner)
                { 
                    x = isLeftSide ? x + (isCustomView ? 0 : (labelSize.Width / 2)) : x - (isCustomView ? labelSize.Width : (labelSize.Width / 2));
                }
                else if (dataMarkerLabelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Auto || dataMarkerLabelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Center)
                {
                    PointF newLabelPoint = CalculateAutoPositionForDataMarkerLabels(isCustomView ? x - (labelSize.Width / 2) : x, y, labelSize, padding, isCustomView, strokeWidth);
                    x = newLabelPoint.X;
                    y = newLabelPoint.Y;
                }
            }
            return (new PointF(x, y));
        }

        /// <summary>
        /// Like CalculateDataMarkerLabelPosition, but the margins include half the marker size and
        /// the connector stroke. The result always passes through
        /// CalculateAutoPositionForDataMarkerLabels.
        /// </summary>
        private PointF CalculateLabelPosition(float x, float y,int index, bool isCustomView, float padding, FTDataMarkerLabelStyle labelstyle,SizeF labelSize)
        {
            var strokeWidth = labelstyle.StrokeWidth;
            PointF centerPoint = GetCenter();
            bool isLeftSide = x < centerPoint.X;
            // Half the scaled marker width, or 0 when no marker sits at the line end.
            float markerWidth = !DataMarker.ShowMarker || !ShowMarkerAtLineEnd ? 0 : (float)DataMarker.MarkerWidth / 2 * ChartBase.Density;
            float markerHeight = !DataMarker.ShowMarker || !ShowMarkerAtLineEnd ? 0 : (float)DataMarker.MarkerHeight / 2 * ChartBase.Density;
            // The stroke width scaled by density, used as an extra vertical gap when a connector
            // exists.
            float connectorHeight = DataMarker.ConnectorLineStyle.ConnectorHeight > 0 ? DataMarker.ConnectorLineStyle.StrokeWidth * ChartBase.Density : 0;
            if (this.DataMarkerPosition != BriteZoCircularSeriesLabelPosition.OutsideExtended)
            {
                x += (float)labelstyle.OffsetX * ChartBase.Density;
                y += (float)labelstyle.OffsetY * ChartBase.Density;
                if (ExplodeAll || (index == ExplodeIndex))
                {
                    labelSize.Width = (float)(labelSize.Width / 2 - (2 * padding));
                    labelSize.Height = (float)(labelSize.Height / 2 - (2 * padding));
                }

                // The Center mode uses the series StrokeWidth property rather than the label style
                // stroke.
                float minMargin = (float)(padding + strokeWidth+ ((labelstyle.LabelPosition == BriteZoDataMarkerLabelPosition.Center)?StrokeWidth: markerWidth));

                if (labelstyle.LabelPosition == BriteZoDataMarkerLabelPosition.Outer)
                {
                    x += isLeftSide ? (float)-(labelSize.Width / 2 + minMargin) : (labelSize.Width / 2 + minMargin);
                }
                else if (labelstyle.LabelPosition == BriteZoDataMarkerLabelPosition.Inner || labelstyle.LabelPosition == BriteZoDataMarkerLabelPosition.Auto)
                {
                    // Example with label height 20, padding 2, stroke 1, half marker width 8 and a
                    // connector stroke of 2: minMargin = 11, so y moves up 10 + 11 - 8 + 2 = 15.
                    y = y - ((labelSize.Height / 2) + minMargin -markerWidth +connectorHeight);
                    x += (!isLeftSide) ? (float)-(labelSize.Width / 2 + minMargin) : (labelSize.Width / 2 + minMargin);
                }
                else
                {
                    // Any remaining mode puts the label centred above the marker.
                    y = y - ((labelSize.Height / 2) + minMargin + markerHeight);
                }
            }
            else
            {
                if (labelstyle.LabelPosition == BriteZoDataMarkerLabelPosition.Outer)
                {
                    x = isLeftSide ? x - (isCustomView ? labelSize.Width : (labelSize.Width / 2)+ markerWidth) : x + (isCustomView ? 0 :(labelSize.Width / 2) + markerWidth);
                }
                else if (labelstyle.LabelPosition == BriteZoDataMarkerLabelPosition.Inner || labelstyle.LabelPosition == BriteZoDataMarkerLabelPosition.Auto)
                {
                    y = isCustomView ? y - labelSize.Height / 2 : y - ((labelSize.Height / 2) + connectorHeight);
                    x = isLeftSide ? x + (isCustomView ? 0 : ((labelSize.Width / 2) + markerWidth)) : x - (isCustomView ? labelSize.Width : ((labelSize.Width / 2) + markerWidth));
                }
                else if (labelstyle.LabelPosition == BriteZoDataMarkerLabelPosition.Center)
                {
                    y = isCustomView ? y - labelSize.Height / 2 : y - ((labelSize.Height / 2) + connectorHeight + markerHeight);
                }
            }

            // Final adjustment for every branch, with the full label style stroke width, not half
            // of it.
            var pointFactor = new PointF(x, y);
            var newLabelPoint = CalculateAutoPositionForDataMarkerLabels(pointFactor.X, pointFactor.Y, labelSize, padding, isCustomView,strokeWidth);
            x = newLabelPoint.X;
            y = newLabelPoint.Y;
            return new PointF(x, y);
        }

        /// <summary>
        /// Pushes the label outward by ConnectorHeight along the segment angle. If that spot
        /// overlaps a placed label, the angle steps by 0.01 rad and the label moves onto a circle
        /// of radius newRadius until the spot is free. The connector runs from the anchor to the
        /// result, and the rectangle is added to Bounds.
        /// </summary>
        internal PointF DrawInsideSmartLabel(DataMarkerLabel dataMarkerLabel, float radius, float angle, float actualX, float actualY)
        {
            bool interSected = false;
            var center = GetCenter();
            float labelPositionFactor = DataMarker.ConnectorLineStyle.ConnectorHeight;

            // The radius here is the Inside marker radius, half the pie radius for a pie, so twice
            // it restores the full pie radius.
            double maximumRadius = radius * 2 + labelPositionFactor;
            double width = currentRect.Size.Width;
            double height = currentRect.Size.Height;
            var diameter = (width + height) / 2;
            // Example: a pie radius of 100, ConnectorHeight 10 and a 40x20 label give 100 + 10 +
            // 30 = 140.
            double newRadius = maximumRadius + diameter; //For base line radius need to add align label token yValue

            var sourcePoint = new PointF(actualX, actualY);
            // currentRect still holds the label size from the caller; only its origin is replaced
            // here.
            var endPoint = new PointF(actualX + (float)Math.Cos(angle) * (labelPositionFactor), actualY + (float)Math.Sin(angle) * (labelPositionFactor));
            currentRect = new RectangleF((float)endPoint.X, (float)endPoint.Y, (float)currentRect.Size.Width, (float)currentRect.Size.Height);
            // The loop ends only when currentRect overlaps nothing in Bounds.
            do
            {
                if (IsIntersectWithCurrentRect())
                {
                    interSected = true;
                    angle = angle + 0.01f;
                    currentRect.X = center.X + (float)(Math.Cos(angle) * newRadius);
                    currentRect.Y = center.Y + (float)(Math.Sin(angle) * newRadius);
                    continue;
                }
                break;
            } while (true);

            // Without a collision the label keeps the short connector end; after one it takes the
            // free spot on the outer circle.
            if (interSected)
                endPoint = new PointF(currentRect.X, currentRect.Y);

            // Clamped into the series area size, so the label and line end stay within 0..width
            // and 0..height.
            var point = SetConnectorLineForAutoPosition(endPoint);
            currentRect.X = point.X;
            currentRect.Y = point.Y;
            dataMarkerLabel.LineStartPoint = sourcePoint;
            dataMarkerLabel.LineEndPoint = point;
            Bounds.Add(currentRect);
            dataMarkerLabel.MarkerPositionPoint = point;
            float x = currentRect.X;

            // With a marker at the end, the text moves past it: marker width times density, plus
            // padding and stroke, on the side away from the centre.
            if (DataMarker.ShowMarker && ShowMarkerAtLineEnd)
            {
                float labelPadding = DataMarker.LabelStyle.GetLabelPadding();
                var dimension = dataMarkerLabel.MarkerWidth * ChartBase.Density + labelPadding + DataMarker.LabelStyle.StrokeWidth;
                x = (x < center.X) ? (x - (float)dimension) : (x + (float)dimension);
            }
            return new PointF(x, currentRect.Y);
        }

        /// <summary>
        /// Places a label outside the pie and builds a polyline with four points: the anchor, an
        /// elbow along the original angle, the free label spot clamped to the area, and a short
        /// horizontal tail. The tail is ConnectorHeight / 5 long and points to the label's side.
        /// </summary>
        internal PointF DrawOutsideSmartLabel(DataMarkerLabel dataMarkerLabel, float radius, float deprecatedAngle, float actualX, float actualY)
        {
            bool interSected = false;
            PointF center = GetCenter();
            float labelPositionFactor = this.DataMarker.ConnectorLineStyle.ConnectorHeight;

            // Same search circle as the inside variant, but starting from the outer radius.
            double maximumRadius = radius + labelPositionFactor;
            double width = currentRect.Size.Width;
            double height = currentRect.Size.Height;
            var diameter = (width + height) / 2;
            double newRadius = maximumRadius + diameter; //For base line radius need to add align label token yValue
            float angle = deprecatedAngle;
            float x = actualX;
            float y = actualY;

            // Anchor is the first polyline point.
            dataMarkerLabel.XPoints.Add(x);
            dataMarkerLabel.YPoints.Add(y);

            var endPoint = new PointF(x + (float)Math.Cos(angle) * (labelPositionFactor), y + (float)Math.Sin(angle) * (labelPositionFactor));
            currentRect = new RectangleF((float)endPoint.X, (float)endPoint.Y, (float)currentRect.Size.Width, (float)currentRect.Size.Height);

            // Collision search: the angle moves 0.01 rad at a time around the outer circle until
            // the rectangle is free.
            do
            {
                if (IsIntersectWithCurrentRect())
                {
                    interSected = true;
                    angle = angle + 0.01f;
                    float newXPoint = center.X + (float)Math.Cos(angle) * (float)newRadius;
                    float newYPoint = center.Y + (float)Math.Sin(angle) * (float)newRadius;
                   
                    currentRect.X = newXPoint;
                    currentRect.Y = newYPoint;
                    continue;
                }
                break;
            } while (true);

            var newX = currentRect.X;
            var newY = currentRect.Y;

            // After a collision, the elbow is lengthened to ConnectorHeight + ExplodeRadius -
            // ConnectorHeight / 1.5: with both at 15 that is 20.
            if (interSected)
            {
                endPoint.X = actualX + (float)(Math.Cos(deprecatedAngle) * (labelPositionFactor + (ExplodeRadius - labelPositionFactor / 1.5)));
                endPoint.Y = actualY + (float)(Math.Sin(deprecatedAngle) * (labelPositionFactor + (ExplodeRadius - labelPositionFactor / 1.5)));
            }

            dataMarkerLabel.XPoints.Add((float)endPoint.X);
            dataMarkerLabel.YPoints.Add((float)endPoint.Y);
            // The placed spot is clamped before it is stored, so Bounds and the line use the same
            // point.
            var newEndpoint = SetConnectorLineForAutoPosition(new PointF(newX,newY));
            currentRect.X = newEndpoint.X;
            currentRect.Y = newEndpoint.Y;
            dataMarkerLabel.XPoints.Add(newEndpoint.X);
            dataMarkerLabel.YPoints.Add(newEndpoint.Y);
            Bounds.Add(currentRect);
            // The tail takes its length and direction from ConnectorHeight / 5 and the final
            // search angle.
            var padding = labelPositionFactor / 5;

            double labelAngle = angle % (Math.PI * 2);
            // About 90 to 270 degrees in radians counts as the left side; this uses the angle
            // after any collision search.
            bool isLeftSide =  labelAngle > 1.57 && labelAngle < 4.71;
            x = newX + (isLeftSide ? -padding : padding);
            newEndpoint = new PointF(x, newY);
            dataMarkerLabel.XPoints.Add(newEndpoint.X);
            dataMarkerLabel.YPoints.Add(newEndpoint.Y);
            dataMarkerLabel.MarkerPositionPoint = newEndpoint;

            if (DataMarker.ShowMarker && ShowMarkerAtLineEnd)
            {
                float labelPadding = DataMarker.LabelStyle.GetLabelPadding();
                var dimension = dataMarkerLabel.MarkerWidth * ChartBase.Density + labelPadding + DataMarker.LabelStyle.StrokeWidth;
                x = isLeftSide ? x - (float)dimension : x + (float)dimension;
            }

            return new PointF(x, newY);
        }

        /// <summary>
        /// Builds the outside-extended connector into the label's point lists, draws it and clears
        /// the lists, returning where the label should be anchored.
        /// </summary>
        internal PointF DrawOutsideExtendedLabel(DrawingContext drawingCtx, bool isStraightConnectorLine, double angle, SizeF labelSize, DataMarkerLabel dataMarkerLabel)
        {
            // The auto path is used only for straight lines with ConnectorLinePosition.Auto;
            // everything else uses fixed label columns.
            var endPoint = (ConnectorLinePosition == ConnectorLinePosition.Auto & isStraightConnectorLine) ? CalculateAutoPositionLinePoints(isStraightConnectorLine, angle, labelSize, dataMarkerLabel) : CalculateOutsideExtendedConnectorDrawPoints(isStraightConnectorLine, angle, labelSize, dataMarkerLabel);
            var strokeWidth = DataMarker.ConnectorLineStyle?.StrokeWidth ?? 1;
            drawingCtx.DrawLines(dataMarkerLabel.XPoints, dataMarkerLabel.YPoints, dataMarkerLabel.ConnectorLineColor, strokeWidth, ChartUtils.NSArrayTonfloat(DataMarker.ConnectorLineStyle!.Dashes), ConnectorLineType);
            dataMarkerLabel.XPoints.Clear();
            dataMarkerLabel.YPoints.Clear();

            return endPoint;
        }

        /// <summary>
        /// Draws a horizontal line from the anchor that ends past the circle by the scaled widest
        /// label on that side. If that end falls outside the series area, a nearby anchor angle is
        /// searched.
        /// </summary>
        PointF CalculateAutoPositionLinePoints(bool isStraightConnectorLine, double angle, SizeF labelSize, DataMarkerLabel dataMarkerLabel)
        {
            float x = (float)dataMarkerLabel.XPosition;
            float y = (float)dataMarkerLabel.YPosition;

            // Reset and measured in auto mode on each call, so both extends become connector
            // lengths.
            LabelExtendLeft = 0;
            LabelExtendRight = 0;
            CalculateMaximumLabelWidth(true);

            var radius = GetRadius();
            PointF center = GetCenter();

            double angleValue = Math.Abs(angle) % (Math.PI * 2);

            bool isLeftSide = angleValue > 1.57 && angleValue < 4.71;
            float markerDimension = !DataMarker.ShowMarker || !ShowMarkerAtLineEnd ? 0 :(float)dataMarkerLabel.MarkerWidth * ChartBase.Density;
            // The line ends at radius + extend from the centre: with radius 100, an anchor 60
            // right of the centre and an extend of 45, it is 85 long.
            float connectorLength = isLeftSide ? (radius - (center.X - x) +LabelExtendLeft) : (radius - (x - center.X)+ LabelExtendRight);
            var endPoint = new PointF(isLeftSide ? (x - connectorLength) : (x + connectorLength), y);
            var rect = Chart.ActualSeriesClipRect;
            // The end point is only tested against the clip rectangle; the start point is not.
            if (!ChartUtils.RectContain(rect, endPoint))
                endPoint = DrawAutoConnectorLine(dataMarkerLabel, isStraightConnectorLine, angle, labelSize, connectorLength);
            else
            {
                dataMarkerLabel.XPoints.Add(x);
                dataMarkerLabel.YPoints.Add(y);
                // The end is pulled back toward the centre by the marker width, so a marker at the
                // line end stays within reach.
                endPoint.X = endPoint.X + ((endPoint.X < center.X) ? markerDimension : -markerDimension);
                dataMarkerLabel.XPoints.Add(endPoint.X);
                dataMarkerLabel.YPoints.Add(endPoint.Y);
            }

            return endPoint;
        }

        /// <summary>
        /// Searches along the circle for an anchor whose horizontal line of fixed length ends
        /// inside the series area. It first steps forward by 0.01 rad to the segment end, then
        /// backward to the segment start, then falls back to column layout.
        /// </summary>
        private PointF DrawAutoConnectorLine(DataMarkerLabel dataMarkerLabel, bool isStraightConnectorLine, double angle, SizeF labelSize, float connectorLength)
        {
            var pieSegment = (FTPieSegment)Segments[dataMarkerLabel.Index];
            var segment = this is FTDoughnutSeries ? (FTDoughnutSegment)pieSegment : pieSegment;
            var centerPoint = GetCenter();
            var radius = GetRadius();
            var rect = Chart.ActualSeriesClipRect;
            PointF sourcePoint = new PointF();
            var endPoint = new PointF();
            // The search starts one step either side of the mid-angle; the mid-angle itself
            // already failed.
            var leftAngle = angle + 0.01f;
            var rightAngle = angle - 0.01f;
            bool isContained;
            bool notFound;
            do
            {
                sourcePoint.X = centerPoint.X + (float)Math.Cos(leftAngle) * radius;
                sourcePoint.Y = centerPoint.Y + (float)Math.Sin(leftAngle) * radius;
                var labelAngle = Math.Abs(leftAngle) % (Math.PI * 2);
                var isLeftSide = labelAngle > 1.57 && labelAngle < 4.71;
                endPoint.X = isLeftSide ? sourcePoint.X - connectorLength : sourcePoint.X + connectorLength;
                endPoint.Y = sourcePoint.Y;
                isContained = ChartUtils.RectContain(rect, endPoint);
                if (!isContained)
                    leftAngle += 0.01f;

                // The segment end in radians is StartAngle + EndAngle, the same sweep reading
                // GetAngle uses.
                notFound = leftAngle > ((segment.StartAngle + segment.EndAngle) * (Math.PI / 180));
            }
            while (!isContained && !notFound);

            // Only searched backward when the forward search hit the segment end without a fit.
            if (notFound && !isContained)
            {
                bool isRightEnd;
                do
                {
                    sourcePoint.X = centerPoint.X + (float)Math.Cos(rightAngle) * radius;
                    sourcePoint.Y = centerPoint.Y + (float)Math.Sin(rightAngle) * radius;
                    var labelAngle = Math.Abs(rightAngle) % (Math.PI * 2);
                    var isLeftSide = labelAngle > 1.57 && labelAngle < 4.71;
                    // Stops once the angle passes below the segment start.
                    isRightEnd = rightAngle < segment.StartAngle * (Math.PI / 180);
                    endPoint.X = isLeftSide ? sourcePoint.X - connectorLength : sourcePoint.X + connectorLength;
                    endPoint.Y = sourcePoint.Y;
                    isContained = ChartUtils.RectContain(rect, endPoint);
                    if (!isContained)
                        rightAngle -= 0.01f;
                }
                while (!isContained && (!isRightEnd));
            }

            // On success, the path is replaced by a fresh two-point line starting on the outer
            // circumference.
            if (isContained)
            {
                dataMarkerLabel.XPoints.Clear();
                dataMarkerLabel.YPoints.Clear();
                dataMarkerLabel.XPoints.Add(sourcePoint.X);
                dataMarkerLabel.YPoints.Add(sourcePoint.Y);

                float markerDimension = !DataMarker.ShowMarker || !ShowMarkerAtLineEnd ? 0 : (float)DataMarker.MarkerWidth * ChartBase.Density;
                endPoint.X = endPoint.X + ((endPoint.X < centerPoint.X) ? markerDimension : -markerDimension);
                dataMarkerLabel.XPoints.Add(endPoint.X);
                dataMarkerLabel.YPoints.Add(endPoint.Y);
                return endPoint;
            }

            // NaN extends make the fallback measure fixed label columns instead of reusing the
            // auto lengths.
            LabelExtendLeft = LabelExtendRight = float.NaN;
            return CalculateOutsideExtendedConnectorDrawPoints(isStraightConnectorLine, angle, labelSize, dataMarkerLabel);
        }

        /// <summary>
        /// Builds the connector toward fixed left and right label columns. The path is the anchor,
        /// an optional bend along the angle, and a point short of the column. With smart labels, a
        /// colliding label is rerouted to sit just below the previous one.
        /// </summary>
        private PointF CalculateOutsideExtendedConnectorDrawPoints(bool isStraightConnectorLine, double angle, SizeF labelSize, DataMarkerLabel dataMarkerLabel)
        {
            float x = (float)dataMarkerLabel.XPosition;
            float y = (float)dataMarkerLabel.YPosition;
            float newY = y;
            bool drawBottomLine = false;
            double sourcePointX = x;
            float sourcePointY = y;
            dataMarkerLabel.XPoints.Add(x);
            dataMarkerLabel.YPoints.Add(y);

            // The bend is 5% of the radius, or 15% with smart labels: with radius 100 that is 5 or
            // 15.
            float quarterRadius = 0.05f;
            if (SmartLabelsEnabled)
                quarterRadius = 0.15f;

            float lineParameter = GetRadius() * quarterRadius;

            // Curved lines get a bend outward along the angle; the rest of the path starts from
            // it.
            if (!isStraightConnectorLine)
            {
                x += (float)Math.Cos(angle) * lineParameter;
                y += (float)Math.Sin(angle) * lineParameter;
                newY = y;
                dataMarkerLabel.XPoints.Add(x);
                dataMarkerLabel.YPoints.Add(y);
            }

            var source = new PointF(x, y);

            double labelAngle = Math.Abs(angle) % (Math.PI * 2);
            bool isLeftSide = labelAngle > 1.57 && labelAngle < 4.71;

            // Measured once per pass; CreateDataMarkerLabels resets both to NaN.
            if (float.IsNaN(LabelExtendLeft))
            {
                LabelExtendLeft = 0;
                LabelExtendRight = 0;
                CalculateMaximumLabelWidth(false);
            }
            // The column x lies half a label width inside the left column or outside the right
            // one.
            float connectorEndPoint = isLeftSide ? LabelExtendLeft - (labelSize.Width / 2) : LabelExtendRight + (labelSize.Width / 2);
            double connectorLength = connectorEndPoint;

            // One fifth of the distance from the anchor to the column point at the bend height.
            float nextPoint = (float)Math.Sqrt(Math.Pow((double)sourcePointX - connectorLength, 2) + Math.Pow((double)sourcePointY - newY, 2)) / 5;

            // The line stops that fifth short of the column, on the pie side.
            float x1 = isLeftSide ? (float)connectorLength + (float)nextPoint : (float)connectorLength - (float)nextPoint;
            // Pulled back a further half marker width toward the pie when a marker sits at the
            // line end.
            float x2 = !ShowMarkerAtLineEnd || !DataMarker.ShowMarker ? x1 : (isLeftSide ? x1 + DataMarker.MarkerWidth / 2 * ChartBase.Density : x1 - DataMarker.MarkerWidth / 2 * ChartBase.Density);

            PointF edge = new PointF(x2, y);
            // Smart mode checks this label's rectangle at the line end against earlier labels.
            if (SmartLabelsEnabled)
            {
                currentRect = new RectangleF(x2, y, labelSize.Width, labelSize.Height);
                float lastDataMarkerPadding = !isLeftSide ? (float)(-labelSize.Width / 2) : labelSize.Width / 2;
                // On collision the line runs horizontally to the column edge, no further back
                // toward the pie than the bend, and then drops to 2 points below previousRect.
                if (IsIntersectWithCurrentRect())
                {
                    drawBottomLine = true;
                    edge.X = isLeftSide ? x2 + lineParameter + lastDataMarkerPadding : x2 - lineParameter + lastDataMarkerPadding;
                    // Keeps the horizontal leg from reversing: it is at least the bend x on the
                    // right side and at most the bend x on the left.
                    edge.X = !isLeftSide ? edge.X > source.X ? edge.X : source.X : edge.X < source.X ? edge.X : source.X;
                    edge.Y = y;
                    dataMarkerLabel.XPoints.Add(edge.X);
                    dataMarkerLabel.YPoints.Add(edge.Y);
                    // Relies on labels being processed top to bottom per side, which
                    // CalculateOrderedDataMarker provides.
                    newY =(float)( previousRect.Y + previousRect.Size.Height+2);
                }
                if (drawBottomLine)
                {
                    // The last point, which is also the marker position, is half a label width
                    // toward the pie from x2.
                    source.X = x2 + lastDataMarkerPadding;
                    source.Y = newY;
                    dataMarkerLabel.XPoints.Add(source.X);
                    dataMarkerLabel.YPoints.Add(source.Y);
                    dataMarkerLabel.MarkerPositionPoint = source;
                }
                else
                {
                    edge.X = x2 + lastDataMarkerPadding;
                    edge.Y = newY;
                    dataMarkerLabel.XPoints.Add(edge.X);
                    dataMarkerLabel.YPoints.Add(edge.Y);
                    dataMarkerLabel.MarkerPositionPoint = edge;
                }
                currentRect.Y = newY;
                // Later labels stack below this one.
                previousRect = currentRect;
                Bounds.Add(currentRect);
            }
            else
            {
                // Without smart labels the line simply ends at the column point.
                dataMarkerLabel.XPoints.Add(edge.X);
                dataMarkerLabel.YPoints.Add(edge.Y);
            }

            return new PointF(x2, newY);
        }

        /// <summary>
        /// Linear scan of Bounds; returns false when Bounds is empty.
        /// </summary>
        private bool IsIntersectWithCurrentRect()
        {
            foreach (var bound in Bounds)
            {
                if (currentRect.IntersectsWith(bound))
                    return true ;
            }
            return false;
        }

        /// <summary>
        /// Clamps a point into the series area size: x = -5 becomes 0, and y = 500 with a height of
        /// 400 becomes 400.
        /// </summary>
        PointF SetConnectorLineForAutoPosition(PointF connectorPoint)
        {
            float x = connectorPoint.X;
            float y = connectorPoint.Y;

            RectangleF seriesBounds = Chart.ActualSeriesClipRect;

            float leftRightMargin =  0;
            float topBottomMargin =  0;
            // Only the clip-rect size is used, so the point is treated as relative to the area's
            // origin.
            return new PointF(x < leftRightMargin ? leftRightMargin : (double)x > seriesBounds.Size.Width ? seriesBounds.Size.Width : x,
                y < topBottomMargin ? topBottomMargin : (double)y > seriesBounds.Size.Height ? seriesBounds.Size.Height : y);
        }


        /// <summary>
        /// Gets the angle.
        /// </summary>
        /// <returns>Angle in radians.</returns>
        /// <param name="index">Index.</param>
        protected float GetAngle(int index)
        {
            // Mid-angle in radians, treating the segment's EndAngle as a sweep: StartAngle 90 and
            // EndAngle 60 give 120 degrees, about 2.094. A segment that is not of the expected
            // type gives 0.
            var pieSegment = (Segments[index] as FTPieSegment);
            var segment = this is FTDoughnutSeries ? pieSegment as FTDoughnutSegment : pieSegment;

            double angle = 0;
            if (segment != null)
                angle = (((segment.StartAngle) + ((segment.EndAngle) / 2)) * (Math.PI / 180.0f));
            return (float)angle;
        }

        /// <summary>
        /// Gets the data marker radius.
        /// </summary>
        /// <returns>Datamarker radius in float value.</returns>
        private float GetDataMarkerRadius()
        {
            // The Inside position uses half the radius for a pie.
            float radius = (DataMarkerPosition == BriteZoCircularSeriesLabelPosition.Inside) ? GetRadius() / 2 : GetRadius();

            if (this is FTDoughnutSeries)
            {
                float innerRadius = ((FTDoughnutSeries)this).GetInnerRadius();
                // For a doughnut, Inside is the middle of the ring: outer radius 100 and inner 40
                // give 70.
                radius = (DataMarkerPosition == BriteZoCircularSeriesLabelPosition.Inside) ? (float)((GetRadius() - innerRadius) / 2) + innerRadius : radius;
            }
            return radius;
        }

        /// <summary>
        /// Takes the widest label on each side, added on top of the current extend values, which
        /// callers reset to 0. In column mode it turns the widths into column x positions; in auto
        /// mode it turns them into connector lengths.
        /// </summary>
        private void CalculateMaximumLabelWidth(bool isAutoConnectorline)
        {
            for (int i = 0; i < DataMarkerLabels.Count(); i++)
            {
                var dataMarkerLabel = DataMarkerLabels[i];
                string label = dataMarkerLabel.Label;
                double angle = GetAngle(dataMarkerLabel.Index) % (2 * Math.PI);
                bool isLeftSide = angle > 1.57 && angle < 4.71;
                SizeF labelSize = dataMarkerLabel.View == null ? dataMarkerLabel.ActualLabelStyle.MeasureLabel(label) : FTSeries.GetCustomViewSize(dataMarkerLabel.View);

                if (isLeftSide)
                    LabelExtendLeft = Math.Max(LabelExtendLeft, labelSize.Width);
                else
                    LabelExtendRight = Math.Max(LabelExtendRight, labelSize.Width);
            }

            // Column example: width 400, radius 100, widest left label 60 and widest right label
            // 70 give a left column of max(50, 60) = 60 and a right column of min(350, 330) = 330.
            if (!isAutoConnectorline)
            {
                var seriesClipRect = Chart.AvailableSize;
                var radius = GetRadius();
                LabelExtendRight = seriesClipRect.Width - LabelExtendRight;
                var previousLabelExtendLeft = LabelExtendLeft;
                var previousLabelExtendRight = LabelExtendRight;
                // Columns lie half a radius beyond the circle but never so close to the edge that
                // the widest label would not fit.
                LabelExtendLeft = (float)(seriesClipRect.Width / 2 - radius - (radius * COEFFICIENT));
                LabelExtendRight = (float)(seriesClipRect.Width / 2 + radius + (radius * COEFFICIENT));
                LabelExtendRight = LabelExtendRight > previousLabelExtendRight ? previousLabelExtendRight : LabelExtendRight;
                LabelExtendLeft = LabelExtendLeft < previousLabelExtendLeft ? previousLabelExtendLeft : LabelExtendLeft;
            }
            else
            {
                // Auto lengths are 1.5 times the widest label plus the marker width: a 40-wide
                // label gives 60 plus the marker.
                float markerDimension = !DataMarker.ShowMarker || !ShowMarkerAtLineEnd ? 0 : DataMarker.MarkerWidth * ChartBase.Density;
                LabelExtendLeft = LabelExtendLeft + ((float)LabelExtendLeft / 2) + markerDimension;
                LabelExtendRight = LabelExtendRight + ((float)LabelExtendRight / 2) + markerDimension;
            }
        }

        /// <summary>
        /// Left labels sorted by ascending y, then right labels sorted the same way, so each side
        /// is placed top to bottom on screen.
        /// </summary>
        private List<DataMarkerLabel> CalculateOrderedDataMarker()
        {
            var listrightSide = new List<DataMarkerLabel>();
            var listLeftSide = new List<DataMarkerLabel>();

            foreach (var dataMarkerLabel in DataMarkerLabels)
            {
                var labelAngle = this.GetAngle(dataMarkerLabel.Index) % (2 * Math.PI);
                if (labelAngle > 1.57 && labelAngle < 4.71)
                    listLeftSide.Add(dataMarkerLabel);
                if (labelAngle <= 1.57 || labelAngle >= 4.71)
                    listrightSide.Add(dataMarkerLabel);
            }
            return (listLeftSide.OrderBy(item => item.YPosition).ToList().Union(listrightSide.OrderBy(item => item.YPosition).ToList())).ToList();
        }

        /// <summary>
        /// Moves a rectangle outward along the angle by the scaled explode radius: ExplodeRadius 10
        /// at density 2 and angle 0 shift x by 20.
        /// </summary>
        internal RectangleF ExplodeBounds(RectangleF bounds, double angle)
        {
            bounds.Offset((float)(ExplodeRadius * Math.Cos(angle)) * ChartBase.Density, (float)(ExplodeRadius * Math.Sin(angle)) * ChartBase.Density);
            return bounds;
        }

        /// <summary>
        /// Radius must be cached before Center, because GetCenter reads the Radius property.
        /// </summary>
        internal override void Invalidate()
        {
            Radius = GetRadius();
            Center = GetCenter();
            base.Invalidate();
        }

        /// <summary>
        /// The coefficient times half the smaller side: a 300x400 area at 0.8 gives 120.
        /// </summary>
        internal float GetRadius()
        {
            double coefficient = CircularCoefficient;
            var rect = Chart.ActualSeriesClipRect;
            var width = rect.Width;
            var height = rect.Height;
            var minWH = Math.Min((float)width, (float)height) / 2;
            return (float)(coefficient * minWH);
        }

        /// <summary>
        /// Starts from the middle of the area size, ignoring its origin, and shifts it for partial
        /// sweeps using the cached Radius, which Invalidate updates first.
        /// </summary>
        internal PointF GetCenter()
        {
            var rect = Chart.ActualSeriesClipRect;
            double x = rect.Width * 0.5f;
            rect = Chart.ActualSeriesClipRect;
            double y = rect.Height * 0.5f;
            var radius = Radius;
            return GetActualCenter((float)x, (float)y, (float)radius);
        }

        /// <summary>
        /// Same mid-angle as GetAngle, kept in degrees.
        /// </summary>
        internal double LabelAngleInSegment(int index)
        {
            var segment = (FTPieSegment)Segments[index];
            return segment.StartAngle + segment.EndAngle / 2;
        }

        /// <summary>
        /// Wraps into [min, max): 700 becomes -560 and -700 becomes 560 for the range -630 to 630;
        /// an empty range returns min.
        /// </summary>
        private static double GetWrapAngle(double angle, int min, int max)
        {
            if (max - min == 0)
                return min;

            // The remainder can be negative for inputs below min, so the loop lifts it back into
            // range.
            angle = (angle - min) % (max - min) + min;
            while (angle < min)
                angle += (max - min);
            return angle;
        }

        /// <summary>
        /// Returns the extreme coordinate of two arc ends for an axis angle: 0 or 360 gives the
        /// smaller x, 90 the smaller y, 180 the larger x and 270 the larger y; any other angle
        /// gives 0.
        /// </summary>
        private static float GetMinMaxValue(PointF point1, PointF point2, int degree)
        {
            var minX = Math.Min(point1.X, point2.X);
            var minY = Math.Min(point1.Y, point2.Y);
            var maxX = Math.Max(point1.X, point2.X);
            var maxY = Math.Max(point1.Y, point2.Y);
            switch (degree)
            {
                case 0:
                case 360:
                    return minX;
                case 90:
                    return minY;
                case 180:
                    return maxX;
                case 270:
                    return maxY;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Shifts the centre so a partial sweep fills the area better. It counts the axis
        /// directions (multiples of 90 degrees) that the sweep strictly crosses. Three or more
        /// crossings, such as a full 0 to 360 sweep crossing 90, 180 and 270, leave the centre
        /// unchanged.
        /// </summary>
        private PointF GetActualCenter(float x, float y, float radius)
        {
            PointF center = new PointF(x, y);
            // Both angles are wrapped into -630..630 so a sweep given in any range is compared
            // against the same axis list.
            double startAngle = GetWrapAngle((double)StartAngle, -630, 630);
            double endAngle = GetWrapAngle((double)EndAngle, -630, 630);
            float[] list = new float[] { -630, -540, -450, -360, -270, -180, -90, 0, 90, 180, 270, 360, 450, 540, 630 };
            var specialIntervalAngles = new List<int>();
            // The two loops handle sweeps in either direction, so a start above the end is also
            // supported.
            if (startAngle < endAngle)
            {
                for (int i = 0; i < list.Length; i++)
                {
                    if (list[i] > startAngle && list[i] < endAngle)
                        specialIntervalAngles.Add((list[i] % 360) < 0 ? (int)((list[i] % 360) + 360) : (int)(list[i] % 360));
                }
            }
            else
            {
                for (int i = 0; i < list.Length; i++)
                {
                    if (list[i] < startAngle && list[i] > endAngle)
                        specialIntervalAngles.Add((list[i] % 360) < 0 ? (int)((list[i] % 360) + 360) : (int)(list[i] % 360));
                }
            }
            var theta1 = ((2 * Math.PI) * (startAngle / 360));
            var theta2 = ((2 * Math.PI) * (endAngle / 360));
            PointF point1 = new PointF(x + radius * (float)Math.Cos(theta1), y + radius * (float)Math.Sin(theta1));
            PointF point2 = new PointF(x + radius * (float)Math.Cos(theta2), y + radius * (float)Math.Sin(theta2));

            switch (specialIntervalAngles.Count)
            {
                // No crossing: the centre moves away from the farther arc end by half its offset.
                // For x 200, radius 100 and a 10 to 80 degree sweep, the farther x is 298.5, so
                // the centre x becomes 200 + (200 - 298.5) / 2, about 150.8.
                case 0:
                    var xValue = Math.Abs(x - point1.X) > Math.Abs(x - point2.X) ? point1.X : point2.X;
                    var yValue = Math.Abs(y - point1.Y) > Math.Abs(y - point2.Y) ? point1.Y : point2.Y;
                    center = new PointF(Math.Abs(x + xValue) / 2, Math.Abs(y + yValue) / 2);
                    center.X = x + (x - center.X);
                    center.Y = y + (y - center.Y);
                    break;
                // One crossing: it builds two corner points from the arc ends and the crossed axis
                // point, then moves the centre by the offset of their midpoint unless that offset
                // reaches the radius.
                case 1:
                    PointF newPointXY = new PointF();
                    PointF newPointYX = new PointF();
                    float specialInterval = (float)(2 * Math.PI * specialIntervalAngles[0] / 360);
                    PointF thirdPoint = new PointF(x + radius * (float)Math.Cos(specialInterval), y + radius * (float)Math.Sin(specialInterval));
                    switch (specialIntervalAngles[0])
                    {
                        case 0:
                        case 360:
                            newPointXY = new PointF(x, point2.Y);
                            newPointYX = new PointF(thirdPoint.X, point1.Y);
                            break;
                        case 90:
                            newPointXY = new PointF(point2.X, y);
                            newPointYX = new PointF(point1.X, thirdPoint.Y);
                            break;
                        case 180:
                            newPointXY = new PointF(thirdPoint.X, point1.Y);
                            newPointYX = new PointF(x, point2.Y);
                            break;
                        case 270:
                            newPointXY = new PointF(point1.X, thirdPoint.Y);
                            newPointYX = new PointF(point2.X, y);
                            break;
                    }
                    // Each offset component is applied only while it is below the radius.
                    PointF newPoint = new PointF((float)((newPointXY.X + newPointYX.X) / 2), (float)((newPointXY.Y + newPointYX.Y) / 2));
                    center.X = x + ((x - newPoint.X) >= radius ? 0 : x - newPoint.X);
                    center.Y = y + ((y - newPoint.Y) >= radius ? 0 : y - newPoint.Y);
                    break;
                // Two crossings: it pairs an axis corner with the arc-end extremes and shifts by
                // their midpoint; a component of exactly 0 means no shift on that axis.
                case 2:
                    float anglePoint1 = (float)(2 * Math.PI * specialIntervalAngles[0] / 360);
                    float anglePoint2 = (float)(2 * Math.PI * specialIntervalAngles[1] / 360);

                    var pointX = new PointF(x + radius * (float)Math.Cos(anglePoint2), y + radius * (float)Math.Sin(anglePoint2));
                    var pointY = new PointF(x + radius * (float)Math.Cos(anglePoint1), y + radius * (float)Math.Sin(anglePoint1));

                    PointF minPoint = ((specialIntervalAngles[0] == 0 && specialIntervalAngles[1] == 90) || (specialIntervalAngles[0] == 180 && specialIntervalAngles[1] == 270)) ? new PointF(pointY.X, pointX.Y) : new PointF(pointX.X, pointY.Y);
                    var minMaxPoint = (specialIntervalAngles[0] == 0 || specialIntervalAngles[0] == 180) ? new PointF(GetMinMaxValue(point1, point2, specialIntervalAngles[0]), GetMinMaxValue(point1, point2, specialIntervalAngles[1])) : new PointF(GetMinMaxValue(point1, point2, specialIntervalAngles[1]), GetMinMaxValue(point1, point2, specialIntervalAngles[0]));
                    // A half-distance that reaches the radius forces that component to 0, which
                    // the next two lines treat as no shift.
                    var resultPoint = new PointF((Math.Abs(minPoint.X - minMaxPoint.X) / 2) >= radius ? 0 : (float)(((double)minPoint.X + (double)minMaxPoint.X) / 2), ((Math.Abs(minPoint.Y - minMaxPoint.Y) / 2)) >= radius ? 0 : (float)(((double)minPoint.Y + (double)minMaxPoint.Y) / 2));
                    center.X = x + (resultPoint.X == 0 ? 0 : ((x - resultPoint.X) >= radius ? 0 : x - resultPoint.X));
                    center.Y = y + (resultPoint.Y == 0 ? 0 : ((y - resultPoint.Y) >= radius ? 0 : y - resultPoint.Y));
                    break;
            }
            return center;
        }

        #endregion

        #endregion
    }
}
