/*
 * Holds the y values of an x/y series and builds the value labels for its points. YValues is
 * refilled from YBindingPath through GeneratePoints whenever the data source or the binding path
 * changes. CreateDataMarkerLabels walks the points in order and keeps DataMarkerLabels aligned by
 * index. For each point it converts the value to screen coordinates, optionally extends a
 * connector line, measures the label and hands off to CalculateDataMarkerLabelPosition. The
 * per-shape helpers for columns, bars, areas, bubbles or scatter points, and lines offset the
 * label to one side of its point, and TooltipLabel formats the touched point's y value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Foundation;
using CoreGraphics;

namespace BriteZo.iOS
{
    /// <summary>
    /// Represents the base class for all xy series.
    /// </summary>
    public abstract class FTXyDataSeries : FTCartesianSeries
    {
        /// <summary>
        /// Backing field for YBindingPath property.
        /// </summary>
        string yBinding;

        //chart point properties

        /// <summary>
        /// Gets / Sets - YBindingPath - as Property       
        /// </summary>
        /// <returns returns="string">YBindingPath.</returns>                
        public string YBindingPath
        {
            get
            {
                return yBinding;
            }

            set
            {
                // Assigning the path already held returns early, so the loading state and the
                // generated values are not rebuilt for a no-op change.
                if (yBinding == value)
                {
                    return;
                }

                yBinding = value;
                // The loading state is refreshed first; OnBindingPathChanged then regenerates
                // YValues for the new path.
                UpdateIsLoadingProperties();
                this.OnBindingPathChanged();
            }
        }

        /// <summary>
        /// Gets cached y-values for plotting.
        /// </summary>
        /// <value>The y values.</value>
        internal IList<double> YValues { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BriteZo.iOS.FTXyDataSeries"/> class.
        /// </summary>
        protected FTXyDataSeries()
        {
            // The list is created here so GeneratePoints has a target to fill from the first data
            // source change; the null checks further down only matter if something later assigns
            // null through the internal setter.
            YValues = new List<double>();
        }

        internal override void OnDataSourceChanged(object oldValue, object newValue)
        {
            // YValues is cleared and refilled before the base call, so the base handler runs with
            // values that already belong to the new source.
            YValues.Clear();
            // GeneratePoints takes parallel arrays, pairing each binding path with the list that
            // receives its values; an x/y series passes one path and one list.
            GeneratePoints(new string[] { YBindingPath }, new IList<double>[] { YValues });
            base.OnDataSourceChanged(oldValue, newValue);
        }

        internal override void GenerateDataPoints()
        {
            // Uses the same single path and list pairing as the data source and binding path
            // handlers, but does not clear YValues first.
            GeneratePoints(new string[] { YBindingPath }, new IList<double>[] { YValues });
        }

        /// <summary>
        /// This method called when binding path property change.
        /// </summary>
        protected override void OnBindingPathChanged()
        {
            // ResetData runs before regeneration, so the values are generated for the new path
            // from the reset state rather than on top of the old path's data.
            ResetData();
            GeneratePoints(new string[] { YBindingPath }, new IList<double>[] { YValues });
            base.OnBindingPathChanged();
        }

        /// <summary>
        /// Creates the data marker labels for this series.
        /// </summary>
        internal override void CreateDataMarkerLabels()
        {
            // When segments have not been created, every existing label view is removed from its
            // superview and the list emptied, so all labels are rebuilt below; otherwise existing
            // labels are reused and only updated in place.
            if (!SegmentsCreated)
            {
                foreach (DataMarkerLabel marker in DataMarkerLabels)
                {
                    ChartUtils.RemoveSuperView(marker.View);
                    marker.View = null;
                }

                DataMarkerLabels.Clear();
            }

            // Nothing is placed when neither labels nor markers are shown or when either axis is
            // missing, because positions need both axes to be converted to screen coordinates.
            if (!(DataMarker.ShowLabel || DataMarker.ShowMarker) || DataMarkerLabels == null || ActualXAxis == null || ActualYAxis == null)
            {
                return;
            }

            var xValues = GetXValues();
            FTConnectorLineStyle connectorLineStyle = DataMarker.ConnectorLineStyle;
            // A connector is drawn only when its height scaled by density is positive and labels
            // are shown; for example, a height of 10 at density 2 gives 20, so a line is drawn,
            // while a height of 0 gives none.
            bool drawLine = (connectorLineStyle.ConnectorHeight * ChartBase.Density) > 0 && DataMarker.ShowLabel;

            // The special series types are resolved once before the loop; each cast is null unless
            // the series is of that type.
            FTHistogramSeries histogramSeries = this as FTHistogramSeries;
            WaterfallSeries waterfallSeries = this as WaterfallSeries;
            FTBubbleSeries bubbleSeries = this as FTBubbleSeries;
            // A histogram has one label per bin, so it iterates its segments rather than the raw
            // data points.
            var count = histogramSeries != null ? Segments.Count : this.DataCount;
            for (int index = 0; index < count; index++)
            {
                var x = xValues[index];
                // This virtual call lets derived series choose which value a label is anchored to
                // instead of the plain y value.
                var y = GetDataMarkerPositionAtIndex(index);
                if (histogramSeries != null)
                {
                    // Histogram labels are centred on the bin's position, not on the x value of a
                    // raw data point.
                    x = (Segments[index] as FTHistogramSegment).XPosition;
                }

                //this calculates the segment point position
                this.CalculateDataPointPosition(index, ref x, ref y);
                // x and y now hold screen coordinates, because CalculateDataPointPosition
                // overwrote them through ref.
                PointF labelPoint = new PointF((float)x, (float)y);
                // The raw data values are read again because x and y were overwritten in place;
                // the NaN test and the visible range test both need data values, not pixels.
                var unTransformedX = xValues[index];
                var unTransformedY = GetDataMarkerPositionAtIndex(index);
                // DataMarkerLabels is index-aligned with the data, so an existing entry at this
                // index is updated in place; otherwise a new label is created and appended.
                if (DataMarkerLabels.Count > index)
                {
                    DataMarkerLabel marker = DataMarkerLabels[index];
                    // A NaN y value marks the label as empty, so a gap in the data gets no label.
                    marker.IsEmpty = double.IsNaN(unTransformedY);
                    // A zero-size bubble is treated as empty when zero-size bubbles are hidden,
                    // and its visibility, text and position are left untouched.
                    if (bubbleSeries != null && !bubbleSeries.ShowZeroSizeBubbles && bubbleSeries.SizeValues[index] == 0d)
                    {
                        marker.IsEmpty = true;
                    }
                    else if (!this.IsDataInVisibleRange(unTransformedX, unTransformedY))
                    {
                        // An out-of-range label is hidden, but its text and position keep their
                        // previous values.
                        marker.InVisibleRange = false;
                        if (marker.View != null)
                        {
                            marker.View.Hidden = true;
                        }
                    }
                    else
                    {
                        marker.InVisibleRange = true;
                        if (marker.View != null)
                        {
                            marker.View.Hidden = false;
                        }

                        marker.SetData(x, y);
                        // Text is recomputed only when no custom label was set at creation, so a
                        // label returned by the delegate's formatter persists across updates.
                        if (marker.CustomLabel == null)
                        {
                            // Histogram labels show the bin's YDatas value; waterfall labels pass
                            // through GetYValue, so they can differ from the stored y value.
                            var yData = histogramSeries != null ? histogramSeries.YDatas[index] : YValues[index];
                            var value = waterfallSeries != null ? waterfallSeries.GetYValue(index, yData) : yData;
                            marker.Label = GetDataMarkerLabelContent(value, SumOfYValues(), marker);
                        }

                        if (drawLine)
                        {
                            // An explicitly set stroke color wins; otherwise the point's fill
                            // color is used when the series palette is enabled; otherwise the
                            // empty stroke color is kept.
                            marker.ConnectorLineColor = !ChartColor.IsEmpty(connectorLineStyle.StrokeColor) ? connectorLineStyle.StrokeColor : DataMarker.UseSeriesPalette ? GetFillColor(index) : connectorLineStyle.StrokeColor;
                            // The label is then anchored at the connector's far end instead of at
                            // the data point itself.
                            labelPoint = this.CalculateDataMarkerConnectorLinePoint(marker, labelPoint, connectorLineStyle);
                        }

                        // The label position is derived last, because it depends on the label's
                        // text or view size and on whether a connector was drawn.
                        marker.LabelPositionPoint = this.CalculateDataMarkerLabelPoint(marker, labelPoint, marker.ActualLabelStyle, drawLine); ;
                    }
                }
                else
                {
                    // A new label is built here, and this branch runs when the list is shorter
                    // than the index, such as after the list was cleared above.
                    DataMarkerLabel marker = CreateDataMarkerInstance(index);
                    marker.IsEmpty = double.IsNaN(unTransformedY);
                    if (bubbleSeries != null && !bubbleSeries.ShowZeroSizeBubbles && bubbleSeries.SizeValues[index] == 0d)
                    {
                        marker.IsEmpty = true;
                        // The empty label is still added so that every later index keeps pointing
                        // at its own data point.
                        DataMarkerLabels.Add(marker);
                        continue;
                    }
                    else
                    {
                        // Unlike the update branch, a new out-of-range label is still fully built;
                        // only InVisibleRange records that it is outside the range.
                        marker.InVisibleRange = this.IsDataInVisibleRange(unTransformedX, unTransformedY);
                        marker.Series = this;
                        marker.Index = index;
                        marker.SetData(x, y);
                        // The label keeps a reference to the source item from ActualData at its
                        // index.
                        marker.Data = ActualData[marker.Index];
                        // A style set on the individual label takes precedence over the
                        // series-wide DataMarker style.
                        marker.ActualLabelStyle = marker.LabelStyle != null ? marker.LabelStyle : DataMarker.LabelStyle;
                        var yData = histogramSeries != null ? histogramSeries.YDatas[index] : YValues[index];
                        var value = waterfallSeries != null ? waterfallSeries.GetYValue(index, yData) : yData;
                        // Default text is built before the delegate is asked, so the delegate
                        // receives that text to replace or format.
                        marker.Label = GetDataMarkerLabelContent(value, this.SumOfYValues(), marker);

                        if (drawLine)
                        {
                            marker.ConnectorLineColor = !ChartColor.IsEmpty(connectorLineStyle.StrokeColor) ? connectorLineStyle.StrokeColor : DataMarker.UseSeriesPalette ? GetFillColor(index) : connectorLineStyle.StrokeColor;
                            labelPoint = this.CalculateDataMarkerConnectorLinePoint(marker, labelPoint, connectorLineStyle);
                        }

                        // The label is added before the delegate and the creation hook run, so it
                        // already sits at its index while they run.
                        DataMarkerLabels.Add(marker);
                        BriteZo chart = Chart as BriteZo;
                        if (chart != null && chart.Delegate != null)
                        {
                            // When the delegate returns a custom view, the text formatter is not
                            // consulted, and the label is measured from that view later.
                            marker.View = chart.Delegate.ViewForDataMarkerLabel(chart, new NSString(marker.Label), index, this);
                            if (marker.View == null)
                            {
                                var customLabel = (string)chart.Delegate.GetFormattedDataMarkerLabel(chart, new NSString(marker.Label), (nint)(index), this);
                                // The delegate's result is stored as CustomLabel only when it
                                // differs from the default; an identical string leaves CustomLabel
                                // null, so later updates keep regenerating the text.
                                if (!customLabel.Equals(marker.Label))
                                {
                                    marker.CustomLabel = marker.Label = customLabel;
                                }
                            }
                        }

                        // The creation hook runs after the text and connector are set up but
                        // before the final position is calculated.
                        this.OnDataMarkerLabelCreated(marker);
                        if (marker.CustomLabel == null)
                        {
                            // The default text is built again after the hook, with the same value
                            // and sum, while a delegate-supplied custom label is left as it is.
                            marker.Label = GetDataMarkerLabelContent(value, this.SumOfYValues(), marker);
                        }

                        marker.LabelPositionPoint = this.CalculateDataMarkerLabelPoint(marker, labelPoint, marker.ActualLabelStyle, drawLine);
                    }
                }
            }
        }

        /// <summary>
        /// Extends a line of length ConnectorHeight × Density from the point at the rotation angle
        /// and returns its end; labelPoint is a struct passed by value, so the caller sees only the
        /// returned point and the line ends stored on the label.
        /// </summary>
        internal virtual PointF CalculateDataMarkerConnectorLinePoint(DataMarkerLabel dataMarkerLabel, PointF labelPoint, FTConnectorLineStyle connectorLineStyle)
        {
            dataMarkerLabel.LineStartPoint = labelPoint;
            float radians = ChartMath.DegreeToRadian(connectorLineStyle.ActualConnectorRotationAngle);
            FTDataMarkerLabelStyle labelStyle = DataMarker.LabelStyle;
            float value1 = connectorLineStyle.ConnectorHeight * ChartBase.Density;
            // Cosine drives the horizontal offset: at an angle of 0° with height 10 and density 2,
            // X moves 20 to the right and Y is unchanged.
            labelPoint.X = labelPoint.X + (((float)Math.Cos((double)radians)) * value1);
            // This test reads the series-wide DataMarker.LabelStyle, not the label's own
            // ActualLabelStyle.
            if (labelStyle.LabelPosition != BriteZoDataMarkerLabelPosition.Inner)
            {
                // Screen Y grows downward, so subtracting the sine sends a positive angle upward;
                // for example, at 90° with a length of 20, Y drops by 20.
                labelPoint.Y = labelPoint.Y - (((float)Math.Sin((double)radians)) * value1);
            }
            else
            {
                // For inner labels the vertical direction is flipped, so the same 90° line points
                // down by 20 instead.
                labelPoint.Y = labelPoint.Y + (((float)Math.Sin((double)radians)) * value1);
            }

            dataMarkerLabel.LineEndPoint = labelPoint;
            return labelPoint;
        }

        /// <summary>
        /// Measures the label, either its text through the label style or its custom view's size,
        /// and then defers to CalculateDataMarkerLabelPosition, which is also given the padding and
        /// whether a custom view is used.
        /// </summary>
        internal PointF CalculateDataMarkerLabelPoint(DataMarkerLabel dataMarkerLabel, PointF labelPoint, FTDataMarkerLabelStyle labelStyle, bool drawLine)
        {
            bool hasCustomView = false;
            SizeF labelSize;

            if (dataMarkerLabel.View == null)
            {
                //get the size of the text.
                labelSize = dataMarkerLabel.ActualLabelStyle.MeasureLabel(dataMarkerLabel.Label);
            }
            else
            {
                hasCustomView = true;

                //get the size of the custom view.
                labelSize = FTSeries.GetCustomViewSize(dataMarkerLabel.View);
                // A custom view is shifted by half its size; for example, a 40×20 view at (100,
                // 50) is passed on as (80, 40).
                labelPoint.X -= labelSize.Width / 2;
                labelPoint.Y -= labelSize.Height / 2;
            }

            // When a connector is drawn the label style's padding is dropped, and the label sits
            // directly at the line's end.
            float padding = drawLine ? 0 : labelStyle.GetLabelPadding();
            return this.CalculateDataMarkerLabelPosition(dataMarkerLabel, labelSize, labelPoint, padding, hasCustomView);
        }

        /// <summary>
        /// Returns the y value used to anchor the label at this index, or 0 when there is no list;
        /// there is no bounds check, so the caller must keep the index below YValues.Count.
        /// </summary>
        internal virtual double GetDataMarkerPositionAtIndex(int index)
        {
            if (YValues == null)
            {
                return 0;
            }

            return YValues[index];
        }

        /// <summary>
        /// Adds up all y values in float, skipping NaN gaps; for example, {2, NaN, 3} gives 5, and
        /// an empty or null list gives 0.
        /// </summary>
        internal float SumOfYValues()
        {
            float Sum = 0f;
            if (YValues != null)
            {
                foreach (var value in YValues)
                {
                    if (!double.IsNaN(value))
                    {
                        Sum += (float)value;
                    }
                }
            }

            return Sum;
        }

        internal PointF CalculateDataMarkerLabelPositionForColumnSeries(DataMarkerLabel dataMarkerLabel, SizeF labelSize, PointF labelPoint, float padding, bool isCustomView, BriteZoDataMarkerPosition position)
        {
            int index = dataMarkerLabel.Index;
            FTDataMarkerLabelStyle labelStyle = dataMarkerLabel.ActualLabelStyle;
            float x = labelPoint.X;
            float y = labelPoint.Y;
            float halfStrokeWidth = labelStyle.StrokeWidth / 2f;

            // A value counts as top when it lies at or above the x-axis crossing value, or at or
            // above 0 when no crossing value is set; this decides which end of the column is the
            // outside.
            bool isTopValue = double.IsNaN(ActualXAxis.ActualCrossingValue) ? YValues[index] >= 0f :
                YValues[index] >= ActualXAxis.ActualCrossingValue;

            // Offsets are given in points and scaled by the screen density before they are
            // applied.
            float labelPointX = (x + ((float)labelStyle.OffsetX * ChartBase.Density));
            float labelPointY = (y + ((float)labelStyle.OffsetY * ChartBase.Density));

            // Inner placement, and Auto placement for stacked series, keep the label inside the
            // column.
            if (labelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Inner || (labelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Auto && this is FTStackingSeries))
            {
                // Without an inversed axis, a top value's label moves down into the column; for
                // example, at y 100 with a label height of 20, padding 4 and stroke width 2, it
                // lands at 100 + 10 + 4 + 1 = 115.
                labelPointY = !ActualYAxis.Inversed ? (isTopValue ? labelPointY + labelSize.Height / 2 + padding + halfStrokeWidth : labelPointY - labelSize.Height / 2 - padding - halfStrokeWidth) :
                                  (isTopValue ? labelPointY - labelSize.Height / 2 - padding - halfStrokeWidth : labelPointY + labelSize.Height / 2 + padding + halfStrokeWidth);

                if (labelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Auto)
                {
                    // If the label would cross the top of the clip rectangle or run past its
                    // bottom, it is re-placed from the raw point, dropping the offset and stroke
                    // adjustment.
                    if (labelPointY - labelSize.Height / 2 < 0)
                    {
                        labelPointY = isTopValue ? labelPoint.Y + labelSize.Height / 2 + padding : labelPoint.Y - labelSize.Height / 2 - padding;
                    }
                    else if (labelPointY + labelSize.Height / 2 > Chart.ActualSeriesClipRect.Height)
                    {
                        labelPointY = isTopValue ? labelPoint.Y - labelSize.Height / 2 - padding : labelPoint.Y + labelSize.Height / 2 + padding;
                    }

                    // Auto placement then passes the candidate to the shared auto-position helper,
                    // which may move the label again.
                    var point = CalculateAutoPositionForDataMarkerLabels(labelPointX, labelPointY, labelSize, padding, isCustomView, halfStrokeWidth);
                    labelPointX = point.X;
                    labelPointY = point.Y;
                }
                else if (labelPoint.Y + labelSize.Height / 2 >= Chart.ActualSeriesClipRect.Height)
                {
                    labelPointY = labelPoint.Y - labelSize.Height / 2 - padding - halfStrokeWidth;
                }
                else if (position == BriteZoDataMarkerPosition.Bottom)
                {
                    // For the Bottom marker position the label is placed just inside the column's
                    // base, measured from the raw point, so the offset is not applied.
                    labelPointY = isTopValue ? labelPoint.Y - labelSize.Height / 2 - padding - halfStrokeWidth : labelPoint.Y + labelSize.Height / 2 + padding + halfStrokeWidth;
                }
            }
            else if (labelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Outer || labelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Auto)
            {
                // Outer placement puts the label beyond the column's end: above for a top value
                // and below for a negative one, mirrored when the axis is inversed.
                labelPointY = !ActualYAxis.Inversed ? (isTopValue ? labelPointY - labelSize.Height / 2 - padding - halfStrokeWidth : labelPointY + labelSize.Height / 2 + padding + halfStrokeWidth) :
                                    (isTopValue ? labelPointY + labelSize.Height / 2 + padding + halfStrokeWidth : labelPointY - labelSize.Height / 2 - padding - halfStrokeWidth);

                if (labelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Auto)
                {
                    // When the outside position would cross the top or the bottom edge, the label
                    // is moved back inside the column, next to the point.
                    if (labelPointY - labelSize.Height / 2 < 0)
                    {
                        labelPointY = !ActualYAxis.Inversed ? (isTopValue ? labelPoint.Y + labelSize.Height / 2 + padding : labelPoint.Y - labelSize.Height / 2 - padding) :
                          (isTopValue ? labelPoint.Y - labelSize.Height / 2 - padding : labelPoint.Y + labelSize.Height / 2 + padding);
                    }
                    else if (labelPointY + labelSize.Height / 2 > Chart.ActualSeriesClipRect.Height)
                    {
                        labelPointY = !ActualYAxis.Inversed ? (isTopValue ? labelPoint.Y + labelSize.Height / 2 + padding : labelPoint.Y - labelSize.Height / 2 - padding) :
                          (isTopValue ? labelPoint.Y - labelSize.Height / 2 - padding : labelPoint.Y + labelSize.Height / 2 + padding);
                    }

                    var point = CalculateAutoPositionForDataMarkerLabels(labelPointX, labelPointY, labelSize, padding, isCustomView, halfStrokeWidth);
                    labelPointX = point.X;
                    labelPointY = point.Y;
                }
                // The below line is needed for drawing labels at the bottom of the column.
                else if (position == BriteZoDataMarkerPosition.Bottom)
                {
                    // For the Bottom marker position an outer label sits outside the column's
                    // base, on the side opposite the column.
                    labelPointY = isTopValue ? labelPoint.Y + labelSize.Height / 2 + padding + halfStrokeWidth : labelPoint.Y - labelSize.Height / 2 - padding - halfStrokeWidth;
                }
            }

            return new PointF(labelPointX, labelPointY); ;
        }

        /// <summary>
        /// This mirrors the column logic on the X axis, because bars grow horizontally; the inside
        /// lies toward the left for a top value and the outside toward the right, with
        /// ActualYAxis.Inversed flipping both.
        /// </summary>
        internal PointF CalculateDataMarkerLabelPositionForBarSeries(DataMarkerLabel dataMarkerLabel, SizeF labelSize, PointF labelPoint, float padding, bool isCustomView, BriteZoDataMarkerPosition position)
        {
            int index = dataMarkerLabel.Index;
            FTDataMarkerLabelStyle labelStyle = dataMarkerLabel.ActualLabelStyle;
            float x = labelPoint.X;
            float y = labelPoint.Y;
            float halfStrokeWidth = labelStyle.StrokeWidth / 2f;

            bool isTopValue = double.IsNaN(ActualXAxis.ActualCrossingValue) ? YValues[index] >= 0f :
                YValues[index] >= ActualXAxis.ActualCrossingValue;

            float labelPointX = (x + ((float)labelStyle.OffsetX * ChartBase.Density));
            float labelPointY = (y + ((float)labelStyle.OffsetY * ChartBase.Density));

            if (labelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Inner || (labelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Auto && this is FTStackingSeries))
            {
                // Inner placement moves a top value's label left into the bar by half its width
                // plus padding and half the stroke width.
                labelPointX = !ActualYAxis.Inversed ? (isTopValue ? labelPointX - labelSize.Width / 2 - padding - halfStrokeWidth : labelPointX + labelSize.Width / 2 + padding + halfStrokeWidth) :
                                      (isTopValue ? labelPointX + labelSize.Width / 2 + padding + halfStrokeWidth : labelPointX - labelSize.Width / 2 - padding - halfStrokeWidth);

                if (labelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Auto)
                {
                    // Auto placement keeps the label on screen; when it touches the left edge or
                    // reaches the clip width, it is re-placed beside the raw point.
                    if (labelPointX - labelSize.Width / 2 <= 0)
                    {
                        labelPointX = isTopValue ? labelPoint.X - labelSize.Width / 2 - padding : labelPoint.X + labelSize.Width / 2 + padding;
                    }
                    else if (labelPointX + labelSize.Width / 2 >= Chart.ActualSeriesClipRect.Width)
                    {
                        labelPointX = isTopValue ? labelPoint.X - labelSize.Width / 2 - padding : labelPoint.X + labelSize.Width / 2 + padding;
                    }
                    var point = CalculateAutoPositionForDataMarkerLabels(labelPointX, labelPointY, labelSize, padding, isCustomView, halfStrokeWidth);
                    labelPointX = point.X;
                    labelPointY = point.Y;
                }
                else if (labelPoint.X - labelSize.Width / 2 <= 0)
                {
                    labelPointX = (labelPoint.X + labelSize.Width / 2) + padding + halfStrokeWidth;
                }
                // The below lines are needed for drawing labels at the bottom of the bar.
                else if (position == BriteZoDataMarkerPosition.Bottom)
                {
                    labelPointX = isTopValue ? labelPoint.X + labelSize.Width / 2 + padding + halfStrokeWidth : labelPoint.X - labelSize.Width / 2 - padding - halfStrokeWidth;
                }
            }
            else if (labelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Outer || labelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Auto)
            {
                labelPointX = !ActualYAxis.Inversed ? (isTopValue ? labelPointX + labelSize.Width / 2 + padding + halfStrokeWidth : labelPointX - labelSize.Width / 2 - padding - halfStrokeWidth) :
                                    (isTopValue ? labelPointX - labelSize.Width / 2 - padding - halfStrokeWidth : labelPointX + labelSize.Width / 2 + padding + halfStrokeWidth);

                if (labelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Auto)
                {
                    if (labelPointX - labelSize.Width / 2 <= 0)
                    {
                        labelPointX = !ActualYAxis.Inversed ? (isTopValue ? labelPoint.X - labelSize.Width / 2 - padding : labelPoint.X + labelSize.Width / 2 + padding) :
                            (isTopValue ? labelPoint.X + labelSize.Width / 2 + padding : labelPoint.X - labelSize.Width / 2 - padding);
                    }
                    else if (labelPointX + labelSize.Width / 2 >= Chart.ActualSeriesClipRect.Width)
                    {
                        labelPointX = !ActualYAxis.Inversed ? (isTopValue ? labelPoint.X - labelSize.Width / 2 - padding : labelPoint.X + labelSize.Width / 2 + padding) :
                           (isTopValue ? labelPoint.X + labelSize.Width / 2 + padding : labelPoint.X - labelSize.Width / 2 - padding);
                    }

                    var point = CalculateAutoPositionForDataMarkerLabels(labelPointX, labelPointY, labelSize, padding, isCustomView, halfStrokeWidth);
                    labelPointX = point.X;
                    labelPointY = point.Y;
                }
                else if (labelPoint.X + labelSize.Width / 2 >= Chart.ActualSeriesClipRect.Width)
                {
                    labelPointX = (labelPoint.X - labelSize.Width / 2) - padding - halfStrokeWidth;
                }
                // The below lines are needed for drawing labels at the bottom of the bar.
                else if (position == BriteZoDataMarkerPosition.Bottom)
                {
                    labelPointX = isTopValue ? labelPoint.X - labelSize.Width / 2 - padding - halfStrokeWidth : labelPoint.X + labelSize.Width / 2 + padding + halfStrokeWidth;
                }
            }

            return new PointF(labelPointX, labelPointY); ;
        }

        /// <summary>
        /// Area labels use Outer placement, or Auto for non-stacked areas, to sit outside the fill,
        /// and Inner placement, or Auto for stacked areas, to sit inside it; a transposed chart
        /// shifts horizontally instead of vertically, and no edge checks are made before the auto
        /// helper.
        /// </summary>
        internal PointF CalculateDataMarkerLabelPositionForAreaSeries(DataMarkerLabel dataMarkerLabel, SizeF labelSize, PointF labelPoint, float padding, bool isCustomView)
        {
            int index = dataMarkerLabel.Index;
            FTDataMarkerLabelStyle labelStyle = dataMarkerLabel.ActualLabelStyle;
            float x = labelPoint.X;
            float y = labelPoint.Y;
            float halfStrokeWidth = labelStyle.StrokeWidth / 2f;
            bool isTopValue = double.IsNaN(ActualXAxis.ActualCrossingValue) ? YValues[index] >= 0f : YValues[index] >= ActualXAxis.ActualCrossingValue;
            float labelPointX = (x + ((float)labelStyle.OffsetX * ChartBase.Density));
            float labelPointY = (y + ((float)labelStyle.OffsetY * ChartBase.Density));
            FTStackingAreaSeries stackingArea = this as FTStackingAreaSeries;
            if (labelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Outer || (labelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Auto && stackingArea == null))
            {
                if (IsActualTransposed)
                {
                    labelPointX = isTopValue ? labelPointX + labelSize.Width / 2 + padding + halfStrokeWidth : labelPointX - labelSize.Width / 2 - padding - halfStrokeWidth;
                }
                else
                {
                    labelPointY = isTopValue ? labelPointY - labelSize.Height / 2 - padding - halfStrokeWidth : labelPointY + labelSize.Height / 2 + padding + halfStrokeWidth;
                }

                if (labelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Auto)
                {
                    var point = CalculateAutoPositionForDataMarkerLabels(labelPointX, labelPointY, labelSize, padding, isCustomView, halfStrokeWidth);
                    labelPointX = point.X;
                    labelPointY = point.Y;
                }
            }
            else if (labelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Inner || (labelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Auto && stackingArea != null))
            {
                if (IsActualTransposed)
                {
                    labelPointX = isTopValue ? labelPointX - labelSize.Width / 2 - padding - halfStrokeWidth : labelPointX + labelSize.Width / 2 + padding + halfStrokeWidth;
                }
                else
                {
                    labelPointY = isTopValue ? labelPointY + labelSize.Height / 2 + padding + halfStrokeWidth : labelPointY - labelSize.Height / 2 - padding - halfStrokeWidth;
                }

                if (labelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Auto)
                {
                    var point = CalculateAutoPositionForDataMarkerLabels(labelPointX, labelPointY, labelSize, padding, isCustomView, halfStrokeWidth);
                    labelPointX = point.X;
                    labelPointY = point.Y;
                }
            }

            return new PointF(labelPointX, labelPointY);
        }

        internal PointF CalculateDataMarkerLabelPositionForFixedSeries(DataMarkerLabel dataMarkerLabel, SizeF labelSize, PointF labelPoint, float padding, bool isCustomView)
        {
            int index = dataMarkerLabel.Index;
            FTDataMarkerLabelStyle labelStyle = dataMarkerLabel.ActualLabelStyle;
            float halfStrokeWidth = labelStyle.StrokeWidth / 2f;
            float circleRadius = 0f;

            float x = labelPoint.X;
            float y = labelPoint.Y;

            float labelPointX = x + ((float)labelStyle.OffsetX * ChartBase.Density);
            float labelPointY = y + ((float)labelStyle.OffsetY * ChartBase.Density);

            // The label clears the marker's radius: for a bubble that is its segment's radius, and
            // for scatter it is half the scatter height scaled by density.
            if (this is FTBubbleSeries)
            {
                var segment = (this as FTBubbleSeries)?.Segments[index] as FTBubbleSegment;
                if (segment != null)
                {
                    circleRadius = segment.Radius;
                }
            }
            else if (this.IsScatterSeries)
            {
                // ScatterHeight is taken from whichever of FTScatterSeries or FTFastScatterSeries
                // this series is.
                circleRadius = (float)(((this as FTScatterSeries)?.ScatterHeight ?? (this as FTFastScatterSeries).ScatterHeight) / 2) * ChartBase.Density;
            }

            // When a connector is set the radius is ignored, since the label already sits at the
            // line's end; this test uses the unscaled ConnectorHeight.
            var heightCalculate = DataMarker.ConnectorLineStyle.ConnectorHeight > 0 ? 0 : circleRadius;
            if (labelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Outer)
            {
                // Outer places the label above the marker; for example, with a radius of 10, a
                // label height of 20, padding 4 and stroke width 2, y becomes y − 20 − 4 − 1 = y −
                // 25.
                labelPointY = labelPointY - ((float)heightCalculate + labelSize.Height / 2) - padding - halfStrokeWidth;
            }
            else if (labelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Inner)
            {
                labelPointY = labelPointY - (float)heightCalculate + labelSize.Height / 2 + padding + halfStrokeWidth;
            }
            else if (labelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Auto)
            {
                // With Auto placement, scatter labels first get the Outer offset, while bubble
                // labels go to the auto helper from the offset point.
                if (IsScatterSeries)
                {
                    labelPointY = labelPointY - ((float)heightCalculate + labelSize.Height / 2) - padding - halfStrokeWidth;
                }

                var point = CalculateAutoPositionForDataMarkerLabels(labelPointX, labelPointY, labelSize, padding, isCustomView, halfStrokeWidth);
                labelPointX = point.X;
                labelPointY = point.Y;
            }

            return new PointF(labelPointX, labelPointY);
        }

        internal PointF CalculateDataMarkerLabelPositionForContinuousSeries(DataMarkerLabel dataMarkerLabel, SizeF labelSize, PointF labelPoint, float padding, bool isCustomView)
        {
            // Line-like series have no baseline, so top is decided by whether the point stands
            // above the line joining its neighbours.
            bool isTopValue = this.IsTopWithLabelIndex(dataMarkerLabel.Index);
            FTDataMarkerLabelStyle labelStyle = dataMarkerLabel.ActualLabelStyle;
            float halfStrokeWidth = labelStyle.StrokeWidth / 2f;
            float x = labelPoint.X;
            float y = labelPoint.Y;

            float labelPointX = x + ((float)labelStyle.OffsetX * ChartBase.Density);
            float labelPointY = y + ((float)labelStyle.OffsetY * ChartBase.Density);

            var heightCalculate = labelSize.Height / 2;

            if (labelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Outer || labelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Auto)
            {
                // Without a connector a peak's label goes above and a valley's below; with a
                // connector it always goes above the connector's end.
                labelPointY = DataMarker.ConnectorLineStyle.ConnectorHeight <= 0 ? (isTopValue ? labelPointY - (float)heightCalculate - padding - halfStrokeWidth : labelPointY + (float)heightCalculate + padding + halfStrokeWidth) :
                    labelPointY - (float)heightCalculate - padding - halfStrokeWidth;

                if (labelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Auto)
                {
                    var point = CalculateAutoPositionForDataMarkerLabels(labelPointX, labelPointY, labelSize, padding, isCustomView, halfStrokeWidth);
                    labelPointX = point.X;
                    labelPointY = point.Y;
                }
            }
            else if (labelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Inner)
            {
                // Inner placement is the mirror image and has no auto adjustment.
                labelPointY = DataMarker.ConnectorLineStyle.ConnectorHeight <= 0 ? (isTopValue ? labelPointY + (float)heightCalculate + padding + halfStrokeWidth : labelPointY - (float)heightCalculate - padding - halfStrokeWidth) :
                    labelPointY + (float)heightCalculate + padding + halfStrokeWidth;
            }

            return new PointF(labelPointX, labelPointY);
        }

        /// <summary>
        /// Returns true when the value lies above the straight line between its neighbours, and
        /// false when the series has one point or none; the neighbours are read before the count
        /// check, but those reads are guarded by index tests, so they stay in range.
        /// </summary>
        internal bool IsTopWithLabelIndex(int index)
        {
            double yVal = YValues[index];
            int count = YValues.Count;
            double previousY = 0;
            double nextY = 0;

            if (count - 1 > index)
            {
                nextY = YValues[index + 1];
            }

            if (index > 0)
            {
                previousY = YValues[index - 1];
            }

            if (count <= 1)
            {
                return false;
            }

            if (index == 0)
            {
                // The first point has no previous value and is top only when it is strictly
                // greater than the next one, or when the next one is NaN; a tie counts as not top.
                return double.IsNaN(nextY) || yVal > nextY;
            }

            if (count - 1 == index)
            {
                return double.IsNaN(previousY) || yVal > previousY;
            }

            // An isolated point between two gaps is treated as top.
            if (double.IsNaN(previousY) && double.IsNaN(nextY))
            {
                return true;
            }

            // With only one valid neighbour, the value is compared to that neighbour alone, and a
            // tie counts as top.
            if (double.IsNaN(nextY))
            {
                return previousY <= yVal;
            }

            if (double.IsNaN(previousY))
            {
                return (nextY <= yVal);
            }

            var x1 = index - 1;
            var x2 = index + 1;
            var x = index;
            // The line through (i−1, previous) and (i+1, next) evaluated at i equals the
            // neighbours' mean; for example, previous 2 and next 4 give 3, so a value of 5 is top.
            var slope = (nextY - previousY) / (x2 - x1);
            var y1 = nextY - (slope * x2);

            return slope * x  + y1 < yVal;
        }

        /// <summary>
        /// To get a tooltip label.
        /// </summary>
        /// <returns>The label.</returns>
        /// <param name="formatter">Formatter.</param>
        internal override NSString TooltipLabel(NSNumberFormatter formatter)
        {
            // No values or a negative tooltip index gives an empty string.
            if (YValues == null || TooltipDataPointIndex < 0)
            {
                return NSString.Empty;
            }

            FTHistogramSeries fTHistogramSeries = this as FTHistogramSeries;
            if (fTHistogramSeries != null)
            {
                if (fTHistogramSeries.YDatas.Count > TooltipDataPointIndex)
                {
                    double yVal = fTHistogramSeries.YDatas[TooltipDataPointIndex];
                    // A histogram reports its bin's YDatas value; without a formatter,
                    // double.ToString uses the current culture.
                    return (NSString)(formatter != null ? formatter.StringFromNumber(new NSNumber(yVal)) : yVal.ToString());
                }
            }
            else
            {
                if (YValues.Count > TooltipDataPointIndex)
                {
                    double yVal = YValues[TooltipDataPointIndex];
                    var label = formatter != null ? formatter.StringFromNumber(new NSNumber(yVal)) : yVal.ToString();
                    WaterfallSeries waterfallSeries = this as WaterfallSeries;
                    if (waterfallSeries != null)
                    {
                        WaterfallSegment fTWaterfallSegment = waterfallSeries.Segments[TooltipDataPointIndex] as WaterfallSegment;
                        // A waterfall segment of type "Sum" shows its accumulated Sum instead of
                        // the point's own y value.
                        if (fTWaterfallSegment != null && fTWaterfallSegment.SegmentType.Equals("Sum"))
                        {
                            var sum = fTWaterfallSegment.Sum;
                            label = formatter != null ? formatter.StringFromNumber(new NSNumber(sum)) : sum.ToString();
                        }
                    }

                    return (NSString)label;
                }
            }

            // Reached when the index test fails, so the tooltip shows empty text.
            return NSString.Empty;
        }
    }
}
