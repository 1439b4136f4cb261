using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CoreGraphics;
using System.Drawing;
using System.Collections.Specialized;

namespace BriteZo.iOS
{
    /// <summary>
    /// Represents the base class for <see cref="FTCartesianSeries"/>.
    /// </summary>
    public abstract class FTCartesianSeries : FTSeries
    {
        private ChartTrendlineCollection trendlines;

        private FTAxis xAxis;

        private FTRangeAxisBase yAxis;

        private bool isNanYValueCheck;

        private bool showTrackballInfo = true;

        #region Axis Properties

        /// <summary>
		/// Gets or sets the X axis of the series.
		/// </summary>
		public FTAxis XAxis
        {
            get
            {
                return this.xAxis;
            }

            set
            {
                this.ValidateXAxis(this.xAxis, value);
                // Side-by-side minimum widths depend on the x axis, so they are recomputed.
                this.Chart?.InvalidateMinWidth();
            }
        }

        /// <summary>
        /// Gets or sets the Y axis of the series.
        /// </summary>
        public FTRangeAxisBase YAxis
        {
            get
            {
                return this.yAxis;
            }

            set
            {
                this.ValidateYAxis(this.yAxis, value);
            }
        }

        internal bool Transposed { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the series is transposed.
        /// </summary>
        public bool IsTransposed
        {
            get
            {
                return this.Transposed;
            }

            set
            {
                // Returning early on an unchanged value avoids resetting stacking and rebuilding
                // all segments.
                if (this.Transposed == value)
                {
                    return;
                }

                this.Transposed = value;
                this.OnActualTransposeChanged();
            }
        }

		internal override bool IsActualTransposed
		{
			get
			{
				return this.Transposed;
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the collection of trendlines. 
		/// </summary>
		public ChartTrendlineCollection Trendlines
		{
			get
			{
				return this.trendlines;
			}

			set
			{
				if (this.trendlines == value)
				{
					return;
				}

				// Runs before the field changes so the old collection can be released and the new
				// one wired to this series.
				this.OnTrendlinesPropertyChanged(this.trendlines, value);
				this.trendlines = value;

                if (this.Chart is BriteZo chart)
                    chart.RequiredLegendRefresh = true;

				this.SegmentsCreated = false;
				this.ScheduleUpdateArea();
				
			}
		}

		/// <summary>
		/// Called when the trendline property changed.
		/// </summary>
		/// <param name="oldValue">Old value of the property.</param>
		/// <param name="newValue">New value of the property.</param>
		private void OnTrendlinesPropertyChanged(ChartTrendlineCollection oldValue, ChartTrendlineCollection newValue)
		{
			if (oldValue != null)
			{
				foreach (BriteZoTrendline trendline in oldValue)
				{
					trendline.ClearSegments();
				}

				// Detaching stops edits to a replaced collection from redrawing this series.
				oldValue.CollectionChanged -= this.ChartTrendlinesCollectionChanged;
			}

			if (newValue == null)
			{
				return;
			}

			newValue.CollectionChanged += this.ChartTrendlinesCollectionChanged;

			foreach (BriteZoTrendline trendline in newValue)
			{
				trendline.Series = this;
			}
		}

		/// <summary>
		/// Occurs when contents of <see cref="Trendlines"/> Collection Changed.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">Information about changes in a collection.</param>
		private void ChartTrendlinesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.OldItems != null)
			{
				foreach (BriteZoTrendline trendline in e.OldItems)
				{
					trendline.ClearSegments();
				}
			}

			if (e.NewItems != null)
			{
				foreach (BriteZoTrendline trendline in e.NewItems)
				{
					trendline.Series = this;
				}
			}

            if (this.Chart is BriteZo chart)
                chart.RequiredLegendRefresh = true;

            this.SegmentsCreated = false;
			this.ScheduleUpdateArea();
		}

		/// <summary>
		/// 	Gets or sets a boolean value indicating whether the tooltip display text color and background color to be changed based on the data point are enabled.
						/// </summary>
		public bool ShowTrackballInfo { 
							get { 
								return showTrackballInfo;
							}  
							set {
								showTrackballInfo = value;
							}
						}

		/// <summary>
		/// Gets the x-axis of the chart. 
		/// </summary>
		public override FTAxis ActualXAxis
		{
			get
			{
				if (this.Chart == null)
				{
					return null;
				}

				if (this.XAxis == null)
				{
					return this.Chart.PrimaryAxis;
				}

				return this.XAxis;
			}
		}

		/// <summary>
		/// Gets the y-axis of the chart. 
		/// </summary>
		public override FTAxis ActualYAxis
		{
			get
			{
				if (this.Chart == null)
				{
					return null;
				}

				if (this.YAxis == null)
				{
					return this.Chart.SecondaryAxis;
				}

				return this.YAxis;
			}
		}

		/// <summary>
		/// Gets or sets the values to render SBS series.
		/// </summary>
		internal DoubleRange SbsInfo { get; set; }

		/// <summary>
		/// Gets or sets the position of the series in side by side.
		/// </summary>
		internal int SideBySideIndex { get; set; }

		/// <summary>
		/// Gets or sets the value to check whether the SBS values are calculated for rendering.
		/// </summary>
		internal bool IsSbsValueCalculated { get; set; }

		/// <summary>
		/// Gets or sets the minimum X axis value.
		/// </summary>
		internal double XAxisMin { get; set; } = double.MaxValue;

		/// <summary>
		///  Gets or sets the maximum X axis value.
		/// </summary>
		internal double XAxisMax { get; set; } = double.MinValue;

		/// <summary>
		/// Gets or sets the minimum Y axis value.
		/// </summary>
		internal double YAxisMin { get; set; } = double.MaxValue;

		/// <summary>
		///  Gets or sets the maximum Y axis value.
		/// </summary>
		internal double YAxisMax { get; set; } = double.MinValue;

		#endregion

		#region Internal methods
		private void ValidateXAxis(FTAxis oldAxis, FTAxis newAxis)
		{
			if (oldAxis != null && oldAxis.RegisteredSeries.Contains(this) && this.Chart != null)
			{
				oldAxis.RemoveRegisteredSeries(this);
                this.Chart.SideBySideSeriesPosition = null;

				// The old axis leaves the chart only when no series uses it any more and it is
				// neither the primary nor the secondary axis.
				if (oldAxis.RegisteredSeries.Count == 0 && this.Chart.Axes.Contains(oldAxis) && this.Chart.PrimaryAxis != oldAxis && this.Chart.SecondaryAxis != oldAxis)
				{
                    this.Chart.Axes.RemoveItem(oldAxis, this.Chart.DependentSeriesAxes.Contains(oldAxis));
                    this.Chart.DependentSeriesAxes.Remove(oldAxis);
				}
			}

			this.xAxis = newAxis;

			if (newAxis != null)
			{
				if (this.Chart != null)
				{
                    var primaryAxis = this.Chart.PrimaryAxis;
					// Axes added on behalf of a series are also recorded in DependentSeriesAxes.
					// That membership is what is passed to RemoveItem when the axis is dropped
					// again.
					if (!this.Chart.Axes.Contains(newAxis) && newAxis != primaryAxis && newAxis != this.Chart.SecondaryAxis)
					{
						this.Chart.Axes.Add(newAxis);
						this.Chart.DependentSeriesAxes.Add(newAxis);
					}

					// With an explicit axis, the series no longer falls back to the primary axis,
					// so it is unregistered there.
					if (primaryAxis != null && primaryAxis.RegisteredSeries.Contains(this))
					{
						primaryAxis.RemoveRegisteredSeries(this);
					}

					newAxis.Chart = this.Chart;
				}

				this.SegmentsCreated = false;
				newAxis.AddRegisteredSeries(this);
				// The x axis is vertical exactly when the series is transposed; ValidateYAxis sets
				// the y axis the opposite way.
				newAxis.IsVertical = this.IsActualTransposed;
			}

            Chart?.ResetSegments();
            this.ScheduleUpdateArea();
		}

		/// <summary>
		/// To be called when <see cref="IsActualTransposed"/> is changed.
		/// </summary>
		internal virtual void OnActualTransposeChanged()
		{
			// Without a chart both actual axes are null, so only the flag changes until the series
			// is attached.
			if (ActualXAxis == null || ActualYAxis == null)
			{
				return;
			}

			this.SegmentsCreated = false;
			this.ResetStackingValues();
			ActualXAxis.IsVertical = this.IsActualTransposed;
			ActualYAxis.IsVertical = !this.IsActualTransposed;

			if (this.Chart != null)
			{
                Chart.InvalidateVisibleSeries();
                this.Chart.SideBySideSeriesPosition = null;
			}

            this.ScheduleUpdateArea();

        }

		private void ValidateYAxis(FTRangeAxisBase oldAxis, FTRangeAxisBase newAxis)
		{
			if (oldAxis != null && oldAxis.RegisteredSeries.Contains(this) && this.Chart != null)
			{
				oldAxis.RemoveRegisteredSeries(this);

				if (oldAxis.RegisteredSeries.Count == 0 && this.Chart.Axes.Contains(oldAxis) && this.Chart.PrimaryAxis != oldAxis && this.Chart.SecondaryAxis != oldAxis)
				{
                    this.Chart.Axes.RemoveItem(oldAxis, Chart.DependentSeriesAxes.Contains(oldAxis));
                    this.Chart.DependentSeriesAxes.Remove(oldAxis);
				}
			}

            this.yAxis = newAxis;

			if (newAxis != null)
			{
				if (this.Chart != null)
				{
                    var secAxis = this.Chart.SecondaryAxis;
					if (!this.Chart.Axes.Contains(newAxis) && newAxis != this.Chart.PrimaryAxis && newAxis != secAxis)
					{
						this.Chart.Axes.Add(newAxis);
						this.Chart.DependentSeriesAxes.Add(newAxis);
					}

					if (secAxis != null && secAxis.RegisteredSeries.Contains(this))
					{
						secAxis.RemoveRegisteredSeries(this);
					}

					newAxis.Chart = this.Chart;
				}

				newAxis.AddRegisteredSeries(this);
				newAxis.IsVertical = !this.IsActualTransposed;
			}

            Chart?.ResetSegments();
            this.ScheduleUpdateArea();
		}

		/// <summary>
		/// To be called when the ItemsSource changed.
		/// </summary>
		/// <param name="oldValue">Old value of the ItemsSource.</param>
		/// <param name="newValue">New value of the ItemsSource.</param>
		internal override void OnDataSourceChanged(object oldValue, object newValue)
		{
			this.InvalidateSideBySideSeries();
			base.OnDataSourceChanged(oldValue, newValue);
		}

		/// <summary>
		/// Invalidate the Property of the Series.
		/// </summary>
		internal override void Invalidate()
		{
			if (this.ActualXAxis == null || this.ActualYAxis == null)
			{
				return;
			}

			if (this.Trendlines != null && this.Trendlines.Count > 0)
			{
				foreach (BriteZoTrendline trendline in this.trendlines)
				{
					trendline.Invalidate();
				}
			}

			base.Invalidate();
		}

		/// <summary>
		/// Gets the actual spacing for cylinder or cone.
		/// </summary>
		/// <returns>The actual spacing.</returns>
		internal virtual double GetActualSpacing()
		{
			return 0.0d;
		}

		/// <summary>
		/// Gets the actual width for cylinder or cone.
		/// </summary>
		/// <returns>The actual width.</returns>
		internal virtual double GetActualWidth()
		{
			return 0.0d;
		}

		/// <summary>
		/// Create Segment not implemented in the base.
		/// </summary>
		public override void CreateSegments()
		{
        }

        /// <summary>
        /// Creating the Trendline Segment.
        /// </summary>
        internal void CreateTrendlineSegments()
        {
            if (this.Trendlines != null && this.Trendlines.Count > 0)
            {
                foreach (BriteZoTrendline trendline in this.Trendlines)
                {
                    trendline.CreateSegments();
                }
            }
        }

        /// <summary>
        /// Draw the series in Get Context.
        /// </summary>
        /// <param name="context">CGcontext Instance.</param>
        public override void DrawInContext(CGContext context)
        {
            base.DrawInContext(context);

            if (context == null)
                return;

            if (this.Trendlines != null && this.Trendlines.Count > 0)
            {
                foreach (BriteZoTrendline trendline in this.Trendlines)
                {
                    if (trendline.Visible)
                    {
                        // Each trendline's drawing is wrapped in save and restore so its state
                        // changes do not reach the next trendline. Base drawing comes first, so
                        // trendlines appear on top.
                        context.SaveState();
                        foreach (var segment in trendline.Segments)
                        {
                            segment.DrawSegmentInContext(context);
                        }

                        context.RestoreState();
                    }
                }
            }
        }

        /// <summary>
        /// Create Segment not implemented in the base.
        /// </summary>
        /// <returns>return null.</returns>
        protected override BriteZoSegment CreateSegment()
        {
            return null;
        }

        internal override float TransformToVisibleX(double x, double y)
        {
            // When transposed, screen x comes from the y axis and screen y from the x axis.
            if (IsActualTransposed)
            {
                return (float)this.ActualYAxis.ValueToPoint(y);
            }

            return (float)this.ActualXAxis.ValueToPoint(x);
        }

        internal override float TransformToVisibleY(double x, double y)
        {
            if (IsActualTransposed)
            {
                return (float)this.ActualXAxis.ValueToPoint(x);
            }

            return (float)this.ActualYAxis.ValueToPoint(y);
        }

        /// <summary>
        /// Determines whether the x and y is in the visible range.
        /// </summary>
        /// <param name="xValue">The x value.</param>
        /// <param name="yValue">The y value.</param>
        /// <returns><c>true</c> if data points are in visible range.</returns>
        internal bool IsDataInVisibleRange(double xValue, double yValue)
        {
            // Bounds are inclusive. A NaN value always fails.
            return xValue >= this.ActualXAxis.VisibleRange.Start && xValue <= this.ActualXAxis.VisibleRange.End &&  yValue >= this.ActualYAxis.VisibleRange.Start && yValue <= this.ActualYAxis.VisibleRange.End;
        }

        /// <summary>
        /// Updates rendering logic when side by side series get changed.
        /// </summary>
        internal void UpdateSbsSeries()
        {
            if (this.Chart == null)
            {
                return;
            }

            // Side-by-side slots are shared by all visible series, so every one of them must
            // rebuild its segments.
            foreach (FTSeries series in this.Chart.VisibleSeries)
            {
                series.SegmentsCreated = false;
            }

            this.UpdateSbsValues();
            ScheduleUpdateArea();
        }

        /// <summary>
        /// Updates the side by side values.
        /// </summary>
        private void UpdateSbsValues()
        {
            if (this.Chart == null || this.Chart.SideBySideSeriesPosition == null)
            {
                return;
            }

            this.Chart.UpdateSBS();
        }

        /// <summary>
        /// Updates the range of the chart.
        /// </summary>
        internal override void UpdateRange()
        {
            VisibleXRange = XRange;
            VisibleYRange = YRange;

            if (this.DataCount <= 0)
            {
                XRange = DoubleRange.Empty;
                YRange = DoubleRange.Empty;
                VisibleXRange = XRange;
                VisibleYRange = YRange;
                return;
            }
			// The Min and Max values start as MaxValue and MinValue to mean unset. Unset values
			// become 0 once there is data.
			if(XAxisMin == double.MaxValue)
			{
				XAxisMin = 0d;
			}
			if(XAxisMax == double.MinValue)
			{
				XAxisMax = 0d;
			}
			if(YAxisMin == double.MaxValue)
			{
				YAxisMin = 0d;
			}
			if(YAxisMax == double.MinValue)
			{
				YAxisMax = 0d;
			}

            // double.MaxValue means no side-by-side width has been computed, so a width of 1 is
            // assumed.
            double sbsMinWidth = Chart.SideBySideMinWidth == double.MaxValue ? 1 : Chart.SideBySideMinWidth;
            double sbsMin = sbsMinWidth / 2;
            // Side-by-side data is widened by half the narrowest slot on each side so the outer
            // bars fit. Example: XRange 0..4 with width 1 gives -0.5..4.5.
            if (this.IsSideBySide && ItemsSource != null)
            {
                var start = this.XRange.Start - sbsMin;
                var end = this.XRange.End + sbsMin;
                VisibleXRange = new DoubleRange(start, end);
                // With no range padding, the widening is undone and the visible range matches the
                // data again, for example back to 0..4.
                if (ActualXAxis is FTNumericalAxis na && na.RangePadding == BriteZoNumericalPadding.None ||
                        ActualXAxis is FTDateTimeAxis da && da.RangePadding == BriteZoDateTimePadding.None)
                {
                    var sbswidth = sbsMinWidth / 2;
                    var actualStart = VisibleXRange.Start + sbswidth;
                    var actualEnd = VisibleXRange.End - sbswidth;
                    VisibleXRange = new DoubleRange(actualStart, actualEnd);
                }
            }
            else if (this.DataCount == 1 && this.ItemsSource != null && this.Segments.Count == 0 )
            {
                // A single point gives a zero-width range at that point's x and y values.
                var Xvalues = GetXValues();
                var Yvalues = (this is FTFinancialSeries) ? Xvalues : ((FTXyDataSeries)this).YValues;
                if (Xvalues != null && Xvalues.Count > 0)
                {
                    VisibleXRange = new DoubleRange(Xvalues[0], Xvalues[0]);
                }

                if (Yvalues != null && Yvalues.Count > 0)
                {
                    VisibleYRange = new DoubleRange(Yvalues[0], Yvalues[0]);
                }                
            }
            return;
        }
        #endregion

        /// <summary>
        /// Attach the series to the chart.
        /// </summary>
        internal protected override void OnAttachedToChart()
        {
            base.OnAttachedToChart();
            this.Chart?.InvalidateMinWidth();
		}

		#region Methods

		/// <summary>
		/// Returns the nearest chart point when tap on the series.
		/// </summary>
		/// <param name="pointX">Point on x-axis</param>
		/// <param name="pointY">Point on y-axis.</param>
		/// <returns>Nearest chart point.</returns>
		public object FindNearestChartPoint(float pointX, float pointY)
		{
			var xAxis = this.ActualXAxis;
			double min = xAxis.VisibleRange.Start, max = xAxis.VisibleRange.End;
            double touchValue = this.Chart.PointToValue(xAxis, new PointF(pointX, pointY));

			if (this.IsIndexed)
			{
				// For indexed series the touch is rounded to an index. It is rejected when it
				// falls outside the visible range or past the data or grouped count.
				double index = Math.Round(touchValue);
				int end = this.ActualXAxis is FTCategoryAxis && !IsGrouping ? this.GroupedActualDatas.Count : this.DataCount;

				if (index > max || index < min || index >= end || index < 0)
				{
					return null;
				}

				if (this.ActualXAxis is FTCategoryAxis && !IsGrouping)
				{
					return this.GroupedActualDatas[(int)index];
				}
				return this.ActualData[(int)index];
			}

			// Starting from the visible start means a point is taken only if it is no farther from
			// the touch than that start. Because of <=, the later point wins a tie.
			double nearXValue = min;
			object nearObject = null;

            List<double> xValues = this.GetXValues();
			for (int i = 0; i < this.DataCount; i++)
			{
				double x = xValues[i];
				if (Math.Abs(touchValue - x) <= Math.Abs(touchValue - nearXValue))
				{
					nearXValue = x;
					nearObject = this.ActualData[i];
				}
			}

            return nearObject;
        }

        /// <summary>
        /// Returns the nearest chart points when tap on the series.
        /// </summary>
        /// <param name="pointX">Point on x-axis</param>
        /// <param name="pointY">Point on y-axis.</param>
        /// <returns>Nearest chart points.</returns>
        internal List<object> FindNearestChartPoints(float pointX, float pointY, bool isYNanValueCheck)
        {
            // The flag is instance state that changes how the public overload searches. It is
            // cleared right after, so later calls use the plain binary search.
            isNanYValueCheck = isYNanValueCheck;
            var nearestChartPoints = FindNearestChartPoints(pointX, pointY);
            isNanYValueCheck = false;
            return nearestChartPoints;
        }

        /// <summary>
        /// Returns the nearest chart points when tap on the series.
        /// </summary>
        /// <param name="pointX">Point on x-axis</param>
        /// <param name="pointY">Point on y-axis.</param>
        /// <returns>Nearest chart points.</returns>
        public List<object> FindNearestChartPoints(float pointX, float pointY)
        {
            var xAxis = this.ActualXAxis;
            List<object> nearestChartPoints = new List<object>();
            
            List<double> xValues = this.GetXValues();

            // Without x values, or for indexed data, the touch is rounded to the nearest data
            // index instead of searching by x.
            if (xValues == null || this.IsIndexed)
            {

                if (this.Chart != null)
                {
                    pointX = (float)this.Chart.PointToValue(xAxis, pointX, pointY);
					int index = (int)Math.Round(pointX);
					// Without grouping, a category axis counts positions over grouped x values.
					// The grouped value is mapped back to the first raw point with the same x,
					// compared as text for string x values or as double otherwise.
					if ((this.ActualXAxis is FTCategoryAxis) && !IsGrouping && index >= 0 && GroupedXValues.Count > index)
					{
						object group = GroupedXValues[index];
						// IndexOf gives -1 when no raw x matches. The range check below then
						// rejects it and the result stays empty.
						index = this.ActualXValues is List<string> ? (this.ActualXValues as List<string>).IndexOf(group.ToString()) : (this.ActualXValues as List<double>).IndexOf(Convert.ToDouble(group));
					}
                    if (index < this.DataCount && index >= 0)
                    {
                        object nearestObject = ActualData[index];
                        nearestChartPoints.Add(nearestObject);
                    }
                }
            }
            else
            {
                double min = xAxis.VisibleRange.Start;
                double touchValue = this.Chart.PointToValue(xAxis, new PointF(pointX, pointY));
                if (this.IsLinearData)
                {
                    int index = isNanYValueCheck ? RevereseCheck(xValues, touchValue, 0, this.DataCount - 1) : ChartUtils.BinarySearch(xValues, touchValue, 0, this.DataCount - 1);
                    nearestChartPoints.Add(this.ActualData[index]);
                }
                else
                {
                    double finalXValue = 0;
                    for (int i = 0; i < this.DataCount; i++)
                    {
                        var x = xValues[i];
                        // A point at the same signed distance as the current best is added
                        // alongside it, so several points sharing one x are all returned. A point
                        // at least as close by absolute distance clears the list and becomes the
                        // new best. The first candidate must lie no farther from the touch than
                        // the axis visible start.
                        if (finalXValue == (touchValue - x))
                        {
                            var nearestObject = this.ActualData[i];
                            nearestChartPoints.Add(nearestObject);
                            continue;
                        }
                        else if (Math.Abs(touchValue - x) <= Math.Abs(touchValue - min))
                        {
                            min = x;
                            finalXValue = touchValue - x;
                            var nearestObject = this.ActualData[i];
                            nearestChartPoints.Clear();
                            nearestChartPoints.Add(nearestObject);
                        }
                    }
                }
            }
            return nearestChartPoints;
        }

        /// <summary>
        /// When the search lands on a point whose y is NaN, the search is repeated over the points
        /// before it. It stops at the first non-NaN point found. Recursion depth grows with the
        /// number of consecutive NaN points.
        /// </summary>
        private int RevereseCheck(List<double> xValues, double touchValue, int min, int max)
        {
            var index = ChartUtils.BinarySearch(xValues, touchValue, min, max);
            if (!IsNanPoints(index))
            {
                return index;
            }
            return RevereseCheck(xValues, touchValue, min, index - 1);
        }
        private bool IsNanPoints(int dataPointIndex)
        {
            // Index 0 and below count as not NaN, so the backward search always ends at index 0 at
            // the latest, even if that point's y is NaN. Series other than FTXyDataSeries are
            // never treated as NaN.
            if (dataPointIndex <= 0)
            {
                return false;
            }

            double yValue = 0;
            if (this is FTXyDataSeries)
            {
                yValue = (this as FTXyDataSeries).YValues[dataPointIndex];
            }

            return double.IsNaN(yValue);
        }

		/// <summary>
		/// Calculate natural spline
		/// </summary>
		/// <param name="values">The Values.</param>
		internal double[] NaturalSpline(IList<double> values)
		{
			// Solves the tridiagonal system for the spline's second derivatives: a forward sweep
			// fills ctrlPoints and r, then back substitution combines them. DataCount must be at
			// least 1 because index itemsCount - 1 is always written, and values needs at least
			// DataCount entries. Example: x = 0,1,2 and y = 0,1,0 with natural ends give [0, -3,
			// 0].
			double sixConstant = 6.0;
			int itemsCount = this.DataCount;
			List<double> xValues = GetXValues();
			double[] ctrlPoints = new double[itemsCount];
			double[] r = new double[itemsCount];

            if ((this as FTSplineSeries is FTSplineSeries series && series.SplineType == SplineType.Clamped)
                || (this as FTSplineAreaSeries is FTSplineAreaSeries areaSeries && areaSeries.SplineType == SplineType.Clamped)
                || (this as FTSplineRangeAreaSeries is FTSplineRangeAreaSeries rangeAreaSeries && rangeAreaSeries.SplineType == SplineType.Clamped))
            {
                if (xValues.Count > 1)
                {

                    r[0] = 1 / 2.0;
                    var first = (xValues[1] - xValues[0]) / (values[1] - values[0]);
                    var last = (xValues[itemsCount - 1] - xValues[itemsCount - 2]) / (values[itemsCount - 1] - values[itemsCount - 2]);

                    ctrlPoints[0] = 3 * (values[1] - values[0]) / (xValues[1] - xValues[0]) - 3 * first;
                    ctrlPoints[itemsCount - 1] = 3 * last - 3 * (values[itemsCount - 1] - values[itemsCount - 2]) / (xValues[itemsCount - 1] - xValues[itemsCount - 2]);
                    // An end slope comes out infinite or NaN when two neighbouring values or x
                    // values are equal. It is reset to 0 so the whole system is not poisoned.
                    if (double.IsInfinity(ctrlPoints[0]) || double.IsNaN(ctrlPoints[0]))
                    {
                        ctrlPoints[0] = 0.0;
                    }
                    if (double.IsInfinity(ctrlPoints[itemsCount - 1]) || double.IsNaN(ctrlPoints[itemsCount - 1]))
                    {
                        ctrlPoints[itemsCount - 1] = 0.0;
                    }

                }
                else
                {
                    ctrlPoints[0] = 0.0;
                    r[0] = 0.0;
                    ctrlPoints[itemsCount - 1] = 0.0;
                }
            }
            else
            {
                ctrlPoints[0] = r[0] = 0.0;
                ctrlPoints[itemsCount - 1] = 0.0;
            }

            // A row whose point or either neighbour is NaN is skipped. It keeps the zeros from
            // array creation, so back substitution yields 0 there and the curve is not bent across
            // the gap.
            for (int i = 1; i < itemsCount - 1; i++)
			{
				if (!double.IsNaN(values[i + 1]) && !double.IsNaN(values[i - 1]) && !double.IsNaN(values[i]))
				{
					double xDifVal = xValues[i] - xValues[i - 1];
					double xDifVal2 = xValues[i + 1] - xValues[i - 1];
					double xDifVal3 = xValues[i + 1] - xValues[i];
					double yDifVal = values[i + 1] - values[i];
					double yDifVal2 = values[i] - values[i - 1];

                    // A repeated x value would make xDifVal or xDifVal3 zero and divide by zero.
                    // The row is zeroed instead.
                    if (xValues[i] == xValues[i - 1] || xValues[i] == xValues[i + 1])
                    {
                        ctrlPoints[i] = 0;
                        r[i] = 0;
                    }
                    else
                    {
                        double val = 1 / (xDifVal * ctrlPoints[i - 1] + 2 * xDifVal2);
                        ctrlPoints[i] = -val * xDifVal3;
                        r[i] = val * (sixConstant * (yDifVal / xDifVal3 - yDifVal2 / xDifVal) - xDifVal * r[i - 1]);
                    }
                }
			}

			// Back substitution runs from the second-last point down to the first. The last entry
			// keeps the end condition set above.
			for (int i = itemsCount - 2; i >= 0; i--)
			{
				ctrlPoints[i] = ctrlPoints[i] * ctrlPoints[i + 1] + r[i];
			}

			return ctrlPoints;
		}

		/// <summary>
		/// Calculates the control points.
		/// </summary>
		/// <param name="values">The values.</param>
		/// <param name="yCoef">The y coefficient.</param>
		/// <param name="nextyCoef">The next y coefficient.</param>
		/// <param name="i">The value.</param>
		/// <returns>The calculated control points.</returns>
		internal List<double> CalculateControlPoints(IList<double> values, double yCoef, double nextyCoef, int i)
		{
			// Turns the spline piece from point i to i + 1, with second derivatives yCoef and
			// nextyCoef, into the two inner Bézier control points. The x values sit at the thirds
			// of the span. i + 1 must be a valid index. Example: (0,0) to (1,1) with zero
			// coefficients gives (1/3, 1/3) and (2/3, 2/3), a straight line.
			List<double> coeffs = new List<double>();
			List<double> xValues = this.GetXValues();
			double coeffy = yCoef, coeffnexty = nextyCoef;
			double x1 = xValues[i], y1 = values[i], x2 = xValues[i + 1], y2 = values[i + 1];
			double third = 1.0 / 3.0;
			// This is the square of the x width, because the second-derivative term scales with
			// width squared.
			double dx = (x2 - x1) * (x2 - x1);

			double yn2 = 2 * y1 + y2, y1n = y1 + 2 * y2;
			double coef1 = third * (yn2 - third * dx * (coeffy + 1.0 / 2 * coeffnexty));
			double coef2 = third * (y1n - third * dx * (1.0 / 2 * coeffy + coeffnexty));
			double p1xx = third * (2 * x1 + x2);
			double p1yy = coef1;

			double p2xx = third * (x1 + 2 * x2);
			double p2yy = coef2;
			coeffs.Add(p1xx);
			coeffs.Add(p1yy);
			coeffs.Add(p2xx);
			coeffs.Add(p2yy);
			return coeffs;
		}

		/// <summary>
		/// Gets the cardinal spline.
		/// </summary>
		/// <param name="xValues">The x values.</param>
		/// <param name="yValues">The y values.</param>
		/// <returns>The cardinal spline.</returns>
		[Obsolete("GetCardinalSpline is obsolete method. Used for internal purpose")]
		protected double[] GetCardinalSpline(List<double> xValues, IList<double> yValues)
		{
			int count = DataCount;
			double[] rhs = new double[count];

			// Each entry is half the x span between a point's neighbours. The first and last
			// points use the span to the point two steps away. With fewer than three points every
			// entry stays 0. Example: x = 0,2,5 gives 2.5, 2.5, 2.5.
			for (int i = 0; i < count; i++)
			{
				if (i == 0 && xValues.Count > 2)
				{
					rhs[i] = 0.5 * (xValues[i + 2] - xValues[i]);
				}
				else if (i == count - 1 && count - 3 >= 0)
				{
					rhs[i] = 0.5 * (xValues[count - 1] - xValues[count - 3]);
				}
				else if ((i - 1 >= 0) && xValues.Count > i + 1)
				{
					rhs[i] = 0.5 * (xValues[i + 1] - xValues[i - 1]);
                }

                if (double.IsNaN(rhs[i]))
                    rhs[i] = 0d;

            }

			return rhs;
		}

		/// <summary>
		/// Calculates the control points.
		/// </summary>
		/// <param name="pointX">The point x.</param>
		/// <param name="pointY">The point y.</param>
		/// <param name="pointX1">The point1 x.</param>
		/// <param name="pointY1">The point1 y.</param>
		/// <param name="coefficientY">The coefficient y.</param>
		/// <param name="coefficientY1">The coefficient y1.</param>
		/// <returns>Returns the calculated control points.</returns>
		protected List<double> CalculateControlPoints(double pointX, double pointY, double pointX1, double pointY1, double coefficientY, double coefficientY1)
		{
			// Offsets both coordinates of each end by a third of its coefficient, moving forward
			// from the first point and backward from the second.
			return new List<double>(4) { pointX + (coefficientY / 3), pointY + (coefficientY / 3), pointX1 - (coefficientY1 / 3), pointY1 - (coefficientY1 / 3) };
		}

		/// <summary>
		/// Calculates the control points.
		/// </summary>
		/// <param name="pointX">The point x.</param>
		/// <param name="pointY">The point y.</param>
		/// <param name="pointX1"> The point1 x.</param>
		/// <param name="pointY1">The point1 y.</param>
		/// <param name="coefficientY">The coefficient y.</param>
		/// <param name="coefficientY1">The coefficient y1.</param>
		/// <param name="dx">The dx vlaue.</param>
		/// <returns>Returns the calculated control points.</returns>
		protected List<double> CalculateControlPoints(double pointX, double pointY, double pointX1, double pointY1, double coefficientY, double coefficientY1, double dx)
		{
			// Hermite-to-Bézier form: x moves a third of the width and y moves slope times that
			// third. Example: dx = 3 and slope 2 put the first control point at (x + 1, y + 2).
			double third = dx / 3;
			return new List<double>(4) { pointX + third, pointY + coefficientY * third, pointX1 - third, pointY1 - coefficientY1 * third };
		}

		/// <summary>
		/// Gets the monotonic spline.
		/// </summary>
		/// <param name="xValues">The x values.</param>
		/// <param name="yValues">The y values.</param>
		/// <param name="dx">The dx vlaue.</param>
		/// <returns>Return the monotonic spline.</returns>
		protected double[] GetMonotonicSpline(List<double> xValues, IList<double> yValues, out double[] dx)
		{
			int count = DataCount;
			int length = -1;
			dx = new double[count - 1];
			double[] slope = new double[count - 1];
			double[] res = new double[count];
			for (int index = 0; index < count - 1; index++)

			{
				// A segment with a NaN end keeps dx and slope at 0 from array creation. Its
				// neighbouring tangents therefore fall into the zero branch.
				if (!double.IsNaN(yValues[index + 1]) && !double.IsNaN(yValues[index]) && !double.IsNaN(xValues[index + 1]) && !double.IsNaN(xValues[index]))
				{
					dx[index] = (xValues[index + 1] - xValues[index]);
					slope[index] = (yValues[index + 1] - yValues[index]) / dx[index];
					if (double.IsInfinity(slope[index]))
					{
						slope[index] = 0.0;
					}
				}
			}

			// With a single data point there are no segments, so null is returned. DataCount of 0
			// cannot reach this point, because the arrays above would be created with a negative
			// length.
			if (slope.Length == 0)
			{
				return null;
			}

			// length starts at -1 and is pre-incremented, so the writes fill res from index 0. One
			// end tangent plus dx.Length - 1 interior tangents plus the other end tangent add up
			// to exactly count entries.
			res[++length] = double.IsNaN(slope[0]) ? 0d : slope[0];

			for (int index = 0; index < dx.Length - 1; index++)
			{
				if (slope.Length > index + 1)
				{
					double slope1 = slope[index], slope2 = slope[index + 1];
					// Where the slope changes sign or is flat on either side, the tangent is 0.
					// This keeps the curve from overshooting past a local peak or valley.
					if (slope1 * slope2 <= 0.0)
					{
						res[++length] = 0.0;
					}
					else if (dx[index] == 0.0)
					{
						res[++length] = 0.0;
					}
					else
					{
						double dx1 = dx[index], dx2 = dx[index + 1], dx12 = dx1 + dx2;

						// Interior tangent is a weighted harmonic mean of the two neighbouring
						// slopes. Example: x = 0,1,3 and y = 0,1,3 give slopes 1,1 and dx 1,2, so
						// 3·3 / ((3+2)/1 + (3+1)/1) = 1.
						res[++length] = 3.0 * dx12 / ((dx12 + dx2) / slope1 + (dx12 + dx1) / slope2);
					}
				}
			}

			res[++length] = double.IsNaN(slope[slope.Length - 1]) ? 0d : slope[slope.Length - 1];

			return res;
		}

		/// <summary>
		/// Gets the list of points within the given range
		/// </summary>
		/// <param name="rectangle">Range.</param>
		/// <returns>The list of points.</returns>
		public List<object> GetDataPoints(RectangleF rectangle)
		{
            if (this.Chart != null)
            {
                var SeriesClipRect = Chart.ActualSeriesClipRect;
                if (this.ActualXAxis != null && this.ActualYAxis != null)
                {
                    RectangleF rect = RectangleF.Intersect(Chart.ActualSeriesClipRect, rectangle);
                    List<double> xValues = this.GetXValues();
                    if (xValues == null || (rect.Height <= 0 && rect.Width <= 0))
                    {
                        return null;
                    }

                    double startX = double.NaN, endX = double.NaN, startY = double.NaN, endY = double.NaN;
                    ConvertRectToValue(ref startX, ref endX, ref startY, ref endY, rect);

                    // A rectangle with area filters by both x and y. A zero-width or zero-height
                    // strip filters by one axis only.
                    if (rect.Width > 0 && rect.Height > 0)
                    {
                        return GetDataPoints(startX, endX, startY, endY);
                    }
                    else if ((!this.ActualXAxis.IsVertical && rect.Height > 0) || (this.ActualXAxis.IsVertical && rect.Width > 0))
                    {
                        // A strip across the x direction filters by y only; passing true here
                        // makes the overload skip the x test.
                        return GetDataPoints(startX, endX, startY, endY, 0, xValues.Count - 1, xValues, true);
                    }
                    else if (IsLinearData)
                    {
                        // A strip along x on sorted data is resolved by binary search, so only the
                        // matching slice of ActualData is copied.
                        int min = 0;
                        int max = xValues.Count - 1;
                        // Computing start and end index point from visible range
                        CalculateNearestIndex(ref min, ref max, xValues, startX, endX);
                        return this.ActualData.GetRange(min, max - min + 1);
                    }

                    // Unsorted x values need a full scan.
                    List<object> drawingPoints = new List<object>();
                    for (int i = 0; i < xValues.Count; i++)
                    {
                        double x = xValues[i];
                        if (x >= startX && x <= endX)
                        {
                            drawingPoints.Add(this.ActualData[i]);
                        }
                    }

                    return drawingPoints;
                }
            }

            return null;

        }

		/// <summary>
		/// Gets the list of points within the given range
		/// </summary>
		/// <param name="startX">Minimum horizontal range.</param>
		/// <param name="endX">Maximum horizontal range.</param>
		/// <param name="startY">Minimum vertical range.</param>
		/// <param name="endY">Maximum vertical range.</param>
		/// <returns>The list of points.</returns>
		public List<object> GetDataPoints(double startX, double endX, double startY, double endY)
		{
			List<double> xValues = this.GetXValues();
			int minimum = 0, maximum = xValues.Count - 1;
			if (IsLinearData)
			{
				CalculateNearestIndex(ref minimum, ref maximum, xValues, startX, endX);
			}

			return GetDataPoints(startX, endX, startY, endY, minimum, maximum, xValues, IsLinearData);
		}

		/// <summary>
		/// Calculates the nearest index.
		/// </summary>
		/// <param name="minimum">The minimum path.</param>
		/// <param name="maximum">The maximum value.</param>
		/// <param name="xValues">The x values.</param>
		/// <param name="startX">The starting x-axis value.</param>
		/// <param name="endX">The end x-axis value.</param>
		private static void CalculateNearestIndex(ref int minimum, ref int maximum, List<double> xValues, double startX, double endX)
		{
            // After searching, minimum is pushed up to the first x at or after startX and maximum
            // down to the last x at or before endX. When no point falls inside, minimum ends one
            // past maximum and the caller's range is empty. Example: x = 0,2,4,6 and startX = 1:
            // if the search lands on x = 0, minimum becomes index 1.
            minimum = ChartUtils.BinarySearch(xValues, startX, 0, maximum);
			maximum = ChartUtils.BinarySearch(xValues, endX, 0, maximum);
			minimum = startX <= xValues[minimum] ? minimum : minimum + 1;
			maximum = endX >= xValues[maximum] ? maximum : maximum - 1;
		}

        /// <summary>
        /// Converting rect values to axis
        /// </summary>
        /// <param name="startX"></param>
        /// <param name="endX"></param>
        /// <param name="startY"></param>
        /// <param name="endY"></param>
        /// <param name="rect"></param>
        private void ConvertRectToValue(ref double startX, ref double endX, ref double startY, ref double endY, RectangleF rect)
        {
            var isVertical = ActualXAxis.IsVertical;

            if (ActualXAxis is FTLogarithmicAxis)
            {
                startX = PointToValue(ActualXAxis, new PointF(rect.X, rect.Y));
                endX = isVertical ? PointToValue(ActualXAxis, new PointF(rect.X, rect.Y + rect.Height)) : PointToValue(ActualXAxis, new PointF(rect.X + rect.Width, rect.Y));
            }
            else
            {
                startX = Chart.PointToValue(ActualXAxis, new PointF(rect.X, rect.Y));
                endX = isVertical ? Chart.PointToValue(ActualXAxis, new PointF(rect.X, rect.Y + rect.Height)) : Chart.PointToValue(ActualXAxis, new PointF(rect.X + rect.Width, rect.Y));
            }

            if (ActualYAxis is FTLogarithmicAxis)
            {
                startY = PointToValue(ActualYAxis, new PointF(rect.X, rect.Y));
                endY = isVertical ? PointToValue(ActualYAxis, new PointF(rect.X + rect.Width, rect.Y)) : PointToValue(ActualYAxis, new PointF(rect.X, rect.Y + rect.Height));

            }
            else
            {
                startY = Chart.PointToValue(ActualYAxis, new PointF(rect.X, rect.Y));
                endY = isVertical ? Chart.PointToValue(ActualYAxis, new PointF(rect.X + rect.Width, rect.Y)) : Chart.PointToValue(ActualYAxis, new PointF(rect.X, rect.Y + rect.Height));
            }

            // Inverted or vertical axes can map the rectangle's edges to descending values.
            // Swapping keeps start at or below end for the range tests.
            if (startX > endX)
            {
                double temp = endX;
                endX = startX;
                startX = temp;
            }

			if (startY > endY)
			{
				double temp = endY;
				endY = startY;
				startY = temp;
			}
        }

        /// <summary>
		/// Converting point values to axis
		/// </summary>
		/// <param name="axis"></param>
		/// <param name="pnt"></param>
		/// <returns></returns>
		private double PointToValue(FTAxis axis, PointF pnt)
        {
            // axis must be an FTLogarithmicAxis; the cast result is used without a null check.
            FTLogarithmicAxis logAxis = axis as FTLogarithmicAxis;
            DoubleRange visibleRange = logAxis.VisibleLogRange;
            double result1;
            if (!axis.IsVertical)
            {                
                double arg1 = pnt.X - axis.LeftOffset;
                var actualSeriesClipRect = this.Chart.ActualSeriesClipRect;
                double arg2 = axis.RenderedRect.Width;
                result1 = (arg1 - actualSeriesClipRect.Left) / arg2;
            }
            else
            {
                double arg1 = pnt.Y - axis.TopOffset;
                var actualSeriesClipRect = this.Chart.ActualSeriesClipRect;
                double arg2 = axis.RenderedRect.Height;
                // Screen y grows downward, so a vertical axis measures its fraction from the
                // bottom edge.
                result1 = 1 - (arg1 - actualSeriesClipRect.Top) / arg2;
            }
            double num1 = result1;
            // The fraction is flipped for inversed axes, interpolated across the visible log
            // range, and only then converted back with GetPowValue.
            var d = axis.Inversed ? 1 - num1 : num1;
            return logAxis.GetPowValue(visibleRange.Start + visibleRange.Delta * d);
        }

		/// <summary>
		/// Gets the list of points.
		/// </summary>
		/// <param name="startX">Start x position.</param>
		/// <param name="endX">End x position.</param>
		/// <param name="startY">Start y position.</param>
		/// <param name="endY">End y position.</param>
		/// <param name="minimum">Minimum value.</param>
		/// <param name="maximum">Maximum value.</param>
		/// <param name="xValues">XValue collection.</param>
		/// <param name="validateYValues">Validate Y Values or Not.</param>
		/// <returns>Return the Range.</returns>
		internal virtual List<object> GetDataPoints(double startX, double endX, double startY, double endY, int minimum, int maximum, List<double> xValues, bool validateYValues)
		{
			List<object> drawingPoints = new List<object>();
			// Returns null when the x and first y lists differ in length, so every index below is
			// valid in both lists.
			if (xValues.Count != ActualSeriesYValues[0].Count)
			{
				return null;
			}

            var yValues = this.ActualSeriesYValues[0];
			for (int i = minimum; i <= maximum; i++)
			{
                double x = xValues[i];
                // When validateYValues is false, points outside the x range are skipped here. When
                // it is true, the caller has already limited the index range or asked for a y-only
                // filter. A NaN y never satisfies the y test.
                if (validateYValues == false && !(x >= startX && x <= endX))
                    continue;

				double y = yValues[i];
				if (y >= startY && y <= endY)
				{
					drawingPoints.Add(this.ActualData[i]);
				}
			}

			return drawingPoints;
		}
		#endregion
	}
}
