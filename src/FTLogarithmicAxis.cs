using System;
using System.Drawing;
using Foundation;

namespace BriteZo.iOS
{
    /// <summary>
    /// Axis that places values by their logarithm. Ranges and intervals are worked out on the
    /// exponents, so 1..1000 in base 10 is 0..3 with interval 1 and labels 1, 10, 100, 1000.
    /// VisibleRange holds real values; VisibleLogRange holds the same window as exponents.
    /// </summary>
    public class FTLogarithmicAxis : FTRangeAxisBase
    {
        #region Fields

        private const int RoundDecimals = 12;

        private double logarithmicBase = 10;

        #endregion

        #region Constructor

        public FTLogarithmicAxis()
        {
            IsLogarithmicAxis = true;
            ActualMinimum = double.NaN;
            ActualMaximum = double.NaN;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Base of the logarithm; 10 by default. Values of 1 or less are ignored.
        /// </summary>
        public double LogarithmicBase
        {
            get
            {
                return this.logarithmicBase;
            }

            set
            {
                if (this.logarithmicBase == value || value <= 1 || double.IsNaN(value))
                {
                    return;
                }

                this.logarithmicBase = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// The visible window as exponents of LogarithmicBase.
        /// </summary>
        internal DoubleRange VisibleLogRange { get; set; }

        /// <summary>
        /// Fixed start of the range, or NaN when it comes from the data.
        /// </summary>
        internal double ActualMinimum { get; set; }

        /// <summary>
        /// Fixed end of the range, or NaN when it comes from the data.
        /// </summary>
        internal double ActualMaximum { get; set; }

        #endregion

        #region Internal Methods

        internal void OnMinMaxChanged()
        {
            if (!double.IsNaN(ActualMinimum) && !double.IsNaN(ActualMaximum))
            {
                ActualRange = new DoubleRange(ActualMinimum, ActualMaximum);
            }
        }

        /// <summary>
        /// LogarithmicBase raised to the exponent; 2 gives 100 in base 10.
        /// </summary>
        internal double GetPowValue(double exponent)
        {
            return Math.Pow(LogarithmicBase, exponent);
        }

        /// <summary>
        /// The exponent of a value; 1000 gives 3 in base 10.
        /// </summary>
        internal double GetLogValue(double value)
        {
            return Math.Log10(value) / Math.Log10(LogarithmicBase);
        }

        #endregion

        #region Overrides

        protected override DoubleRange CalculateActualRange()
        {
            var hasMin = !double.IsNaN(ActualMinimum) && ActualMinimum > 0;
            var hasMax = !double.IsNaN(ActualMaximum) && ActualMaximum > 0;
            if (hasMin && hasMax)
            {
                return new DoubleRange(ActualMinimum, ActualMaximum);
            }

            var range = base.CalculateActualRange();
            if (!range.IsEmpty && range.Start <= 0)
            {
                // Values of zero or less have no logarithm; the range then starts at 1.
                range = new DoubleRange(1, Math.Max(1, range.End));
            }

            if (hasMin)
            {
                var end = range.IsEmpty || double.IsNaN(range.End) ? ActualMinimum * LogarithmicBase : Math.Max(range.End, ActualMinimum);
                return new DoubleRange(ActualMinimum, end);
            }

            if (hasMax)
            {
                var start = range.IsEmpty || double.IsNaN(range.Start) ? ActualMaximum / LogarithmicBase : Math.Min(range.Start, ActualMaximum);
                return new DoubleRange(start, ActualMaximum);
            }

            return range;
        }

        /// <summary>
        /// An empty or single-value range spans one power of the base: 0 or less gives 1..base,
        /// 5 gives 5..50 in base 10.
        /// </summary>
        internal override DoubleRange AddDefaultRange(double start)
        {
            if (start <= 0 || double.IsNaN(start))
            {
                return new DoubleRange(1, LogarithmicBase);
            }

            return new DoubleRange(start, start * LogarithmicBase);
        }

        /// <summary>
        /// The interval counts powers of the base and is a whole number of at least 1.
        /// </summary>
        protected override double CalculateActualInterval(DoubleRange range, SizeF availableSize)
        {
            if (!double.IsNaN(AxisInterval) && AxisInterval > 0)
            {
                return AxisInterval;
            }

            return CalculateNiceInterval(ToLogRange(range), availableSize);
        }

        protected override double CalculateNiceInterval(DoubleRange actualRange, SizeF availableSize)
        {
            var interval = base.CalculateNiceInterval(actualRange, availableSize);
            if (double.IsNaN(interval) || double.IsInfinity(interval))
            {
                return 1;
            }

            return Math.Max(1, Math.Floor(interval));
        }

        /// <summary>
        /// The ends move out to whole interval powers: 3..700 becomes 1..1000 in base 10. A fixed
        /// Minimum/Maximum end is kept.
        /// </summary>
        protected override DoubleRange ApplyRangePadding(DoubleRange range, double interval)
        {
            var logRange = ToLogRange(range);
            var start = double.IsNaN(ActualMinimum) ? Math.Floor(Math.Round(logRange.Start / interval, RoundDecimals)) * interval : logRange.Start;
            var end = double.IsNaN(ActualMaximum) ? Math.Ceiling(Math.Round(logRange.End / interval, RoundDecimals)) * interval : logRange.End;
            if (start == end)
            {
                end = start + interval;
            }

            VisibleLogRange = new DoubleRange(start, end);
            return new DoubleRange(GetPowValue(start), GetPowValue(end));
        }

        /// <summary>
        /// The window is cut from the exponent range, so zooming keeps equal space per power.
        /// </summary>
        protected override void CalculateVisibleRange(SizeF availableSize)
        {
            VisibleLogRange = ToLogRange(ActualRange);
            base.CalculateVisibleRange(availableSize);

            if ((ZoomFactor < 1 || ZoomPosition > 0) && AutoIntervalOnZoomingEnabled)
            {
                VisibleInterval = CalculateNiceInterval(VisibleLogRange, availableSize);
            }
        }

        public override float ValueToCoefficient(double value)
        {
            var logRange = VisibleLogRange;
            var position = (GetLogValue(value) - logRange.Start) / logRange.Delta;
            return (float)(Inversed ? 1 - position : position);
        }

        public override double CoefficientToValue(double coefficient)
        {
            coefficient = Inversed ? 1 - coefficient : coefficient;
            var logRange = VisibleLogRange;
            return GetPowValue(logRange.Start + logRange.Delta * coefficient);
        }

        /// <summary>
        /// Polar charts spread the exponents around the circle.
        /// </summary>
        public override float ValueToPolarCoefficient(double value)
        {
            var coefficient = ValueToCoefficient(value);
            if (float.IsNaN(coefficient) || float.IsInfinity(coefficient))
            {
                return 0;
            }

            return coefficient;
        }

        /// <summary>
        /// One label on every interval power inside the visible range: 1, 10, 100, 1000 for
        /// 1..1000 with interval 1.
        /// </summary>
        protected override void GenerateVisibleLabels()
        {
            SmallTickPoints.Clear();
            var logRange = VisibleLogRange;
            var interval = VisibleInterval;
            if (VisibleRange.IsEmpty || logRange.IsEmpty || double.IsNaN(interval) || interval <= 0)
            {
                return;
            }

            SetRangeForAxisStyle();

            var exponent = Math.Ceiling(Math.Round(logRange.Start / interval, RoundDecimals)) * interval;
            if (exponent != logRange.Start && EdgeLabelsVisibilityMode == BriteZoAxisEdgeLabelsVisibilityMode.AlwaysVisible)
            {
                AddLabel(VisibleRange.Start);
            }

            double last = double.NaN;
            while (Math.Round(exponent, RoundDecimals) <= Math.Round(logRange.End, RoundDecimals))
            {
                var value = Math.Round(GetPowValue(exponent), RoundDecimals);
                AddLabel(value);
                last = exponent;
                if (SmallTickRequired)
                {
                    AddSmallTicksPoint(value, GetPowValue(exponent + interval) - value);
                }

                exponent += interval;
            }

            if (Math.Round(last, RoundDecimals) != Math.Round(logRange.End, RoundDecimals) && EdgeLabelsVisibilityMode == BriteZoAxisEdgeLabelsVisibilityMode.AlwaysVisible)
            {
                AddLabel(VisibleRange.End);
            }
        }

        #endregion

        #region Private Methods

        private DoubleRange ToLogRange(DoubleRange range)
        {
            if (range.IsEmpty)
            {
                return range;
            }

            var start = range.Start > 0 ? GetLogValue(range.Start) : 0;
            var end = range.End > 0 ? GetLogValue(range.End) : 0;
            return new DoubleRange(start, end);
        }

        private void AddLabel(double value)
        {
            var label = new FTAxis.ChartAxisLabel(value, GetLabelContent(value));
            VisibleLabels.Add(label);
            TickPositions.Add(value);
        }

        #endregion
    }
}
