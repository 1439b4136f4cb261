using System;
using System.Collections.Generic;
using System.Linq;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Base of the technical indicators: a financial series that reads the open, high, low and close values
    /// of its items through the Open, High, Low and Close binding paths, computes its points from them in
    /// GeneratePoints (XPoints against YPoints, and more lines in the derived indicators), and draws them
    /// on its own axes, or on those of the financial series it is registered to, or on the chart's.
    /// </summary>
    public abstract class FTTechnicalIndicator : FTFinancialSeries
    {
        /// <summary>
        /// Gets or sets the colour of the indicator's line.
        /// </summary>
        public UIColor SignalLineColor { get; set; } = UIColor.FromRGB(0, 0, 255);

        internal List<double> XPoints { get; set; }

        internal List<double> YPoints { get; set; }

        /// <summary>
        /// Whether the points have been computed since the data last changed.
        /// </summary>
        internal bool PointsGenerated { get; set; }

        /// <summary>
        /// The financial series of the same items, on whose axes the indicator draws.
        /// </summary>
        internal FTFinancialSeries RegisteredSeries { get; set; }

        internal new bool IsTransposed()
        {
            return IsActualTransposed;
        }

        internal virtual double GetDataPoint(int index)
        {
            return double.NaN;
        }

        internal virtual int GetPeriodValue()
        {
            return 0;
        }

        internal FTAxis GetActualXAxis()
        {
            return XAxis ?? RegisteredSeries?.ActualXAxis ?? ActualXAxis ?? Chart?.PrimaryAxis;
        }

        internal FTAxis GetActualYAxis()
        {
            return YAxis ?? RegisteredSeries?.ActualYAxis ?? ActualYAxis ?? Chart?.SecondaryAxis;
        }

        /// <summary>
        /// Registers the indicator to the chart's first financial series with the same items.
        /// </summary>
        internal void ValidateRegisterSeries()
        {
            RegisteredSeries?.RegisteredTechnicalIndicator.Remove(this);
            RegisteredSeries = Chart?.Series.OfType<FTFinancialSeries>().FirstOrDefault(series => series.ItemsSource != null && series.ItemsSource == ItemsSource);
            if (RegisteredSeries != null && !RegisteredSeries.RegisteredTechnicalIndicator.Contains(this))
            {
                RegisteredSeries.RegisteredTechnicalIndicator.Add(this);
            }
        }

        /// <summary>
        /// Widens an axis range by the indicator's own range when the indicator draws on that axis.
        /// </summary>
        internal DoubleRange UpdateAxisRange(FTAxis axis, DoubleRange range)
        {
            if (!Visible || !PointsGenerated)
            {
                return range;
            }

            if (axis == GetActualXAxis())
            {
                return range + XRange;
            }

            return axis == GetActualYAxis() ? range + YRange : range;
        }

        internal void InternalGeneratePoints()
        {
            GeneratePoints();
            PointsGenerated = true;
        }

        /// <summary>
        /// Reads the values of the items afresh and clears the indicator's points and ranges.
        /// </summary>
        protected virtual void GeneratePoints()
        {
            ResetData();
            OpenValues.Clear();
            HighValues.Clear();
            LowValues.Clear();
            CloseValues.Clear();
            XAxisMin = YAxisMin = double.MaxValue;
            XAxisMax = YAxisMax = double.MinValue;
            XPoints = new List<double>();
            YPoints = new List<double>();
            GeneratePoints(PricePaths(), PriceLists());
        }

        internal virtual string[] PricePaths()
        {
            return new[] { Open, High, Low, Close };
        }

        internal virtual IList<double>[] PriceLists()
        {
            return new[] { OpenValues, HighValues, LowValues, CloseValues };
        }

        /// <summary>
        /// Widens the indicator's X and Y minimum and maximum by a point.
        /// </summary>
        internal void UpdateMinMax(double x, double y)
        {
            if (double.IsNaN(x) || double.IsNaN(y))
            {
                return;
            }

            XAxisMin = Math.Min(XAxisMin, x);
            XAxisMax = Math.Max(XAxisMax, x);
            YAxisMin = Math.Min(YAxisMin, y);
            YAxisMax = Math.Max(YAxisMax, y);
        }

        /// <summary>
        /// Sets the X and Y ranges from the minimum and maximum, or the index range for indexed data.
        /// </summary>
        internal void SetRanges()
        {
            if (DataCount <= 1 || XAxisMin == double.MaxValue)
            {
                return;
            }

            XRange = IsIndexed ? new DoubleRange(0, DataCount - 1) : new DoubleRange(XAxisMin, XAxisMax);
            YRange = new DoubleRange(YAxisMin, YAxisMax);
        }

        /// <summary>
        /// The exponential moving average of the values with the period, seeded with the simple average of
        /// the first period values: one entry per value from index period - 1, NaN before.
        /// </summary>
        internal static double[] ExponentialAverage(IList<double> values, int period, int from = 0)
        {
            var result = Enumerable.Repeat(double.NaN, values.Count).ToArray();
            int seed = from + period - 1;
            if (period <= 0 || seed >= values.Count)
            {
                return result;
            }

            double weight = 2.0 / (period + 1);
            result[seed] = Enumerable.Range(from, period).Average(i => values[i]);
            for (int i = seed + 1; i < values.Count; i++)
            {
                result[i] = (values[i] - result[i - 1]) * weight + result[i - 1];
            }

            return result;
        }

        internal double XAt(int index)
        {
            var xValues = GetXValues();
            return IsIndexed || xValues == null ? index : xValues[index];
        }

        public override void CreateSegments()
        {
            Segments.Clear();
            if (XPoints == null || XPoints.Count == 0)
            {
                return;
            }

            BriteZoSegment segment = CreateSegment();
            segment.Series = this;
            Segments.Add(segment);
        }

        protected override BriteZoSegment CreateSegment()
        {
            return new TechnicalIndicatorSegment();
        }

        internal override void OnDataSourceChanged(object oldValue, object newValue)
        {
            PointsGenerated = false;
            base.OnDataSourceChanged(oldValue, newValue);
        }

        protected override void OnBindingPathChanged()
        {
            PointsGenerated = false;
            base.OnBindingPathChanged();
        }

        internal override void GenerateDataPoints()
        {
            GeneratePoints(PricePaths(), PriceLists());
        }
    }
}
