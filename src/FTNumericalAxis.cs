using System;
using System.Drawing;
using Foundation;

namespace BriteZo.iOS
{
    /// <summary>
    /// Axis for plain numbers. The range comes from the data (or Minimum/Maximum), is padded out
    /// to whole nice intervals, and labels sit on every multiple of the interval.
    /// </summary>
    public class FTNumericalAxis : FTRangeAxisBase
    {
        #region Fields

        private const int RoundDecimals = 12;

        private BriteZoNumericalPadding rangePadding = BriteZoNumericalPadding.Auto;

        private NumericalStripLinesCollection stripLines;

        #endregion

        #region Constructor

        public FTNumericalAxis()
        {
            ActualMinimum = double.NaN;
            ActualMaximum = double.NaN;
            this.StripLines = new NumericalStripLinesCollection();
        }

        #endregion

        #region Properties

        /// <summary>
        /// How the data range is widened. Auto rounds the ends out to whole intervals; None keeps
        /// the data range as it is.
        /// </summary>
        public BriteZoNumericalPadding RangePadding
        {
            get
            {
                return this.rangePadding;
            }

            set
            {
                if (this.rangePadding == value)
                {
                    return;
                }

                this.rangePadding = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Strip lines drawn on this axis.
        /// </summary>
        public NumericalStripLinesCollection StripLines
        {
            get
            {
                return this.stripLines;
            }

            set
            {
                if (Equals(value, this.stripLines))
                {
                    return;
                }

                this.OnStripLinesPropertyChanged(this.stripLines, value);
                this.stripLines = value;
            }
        }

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

        /// <summary>
        /// With both bounds fixed, ActualRange takes them at once; otherwise the next range
        /// calculation combines the fixed bound with the data.
        /// </summary>
        internal void OnMinMaxChanged()
        {
            if (!double.IsNaN(ActualMinimum) && !double.IsNaN(ActualMaximum))
            {
                ActualRange = new DoubleRange(ActualMinimum, ActualMaximum);
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// A fixed bound replaces that end of the data range. With no data the free end is one
        /// unit from the fixed one.
        /// </summary>
        protected override DoubleRange CalculateActualRange()
        {
            var hasMin = !double.IsNaN(ActualMinimum);
            var hasMax = !double.IsNaN(ActualMaximum);
            if (hasMin && hasMax)
            {
                return new DoubleRange(ActualMinimum, ActualMaximum);
            }

            var range = base.CalculateActualRange();
            if (hasMin)
            {
                var end = range.IsEmpty || double.IsNaN(range.End) ? ActualMinimum + 1 : Math.Max(range.End, ActualMinimum);
                return new DoubleRange(ActualMinimum, end);
            }

            if (hasMax)
            {
                var start = range.IsEmpty || double.IsNaN(range.Start) ? ActualMaximum - 1 : Math.Min(range.Start, ActualMaximum);
                return new DoubleRange(start, ActualMaximum);
            }

            return range;
        }

        /// <summary>
        /// A positive Interval wins; otherwise the nice interval for the range and size.
        /// </summary>
        protected override double CalculateActualInterval(DoubleRange range, SizeF availableSize)
        {
            if (!double.IsNaN(AxisInterval) && AxisInterval > 0)
            {
                return AxisInterval;
            }

            return CalculateNiceInterval(range, availableSize);
        }

        /// <summary>
        /// Auto moves each free end out to a multiple of the interval, so 3..12 with interval 2
        /// becomes 2..12. Fixed Minimum/Maximum ends are kept.
        /// </summary>
        protected override DoubleRange ApplyRangePadding(DoubleRange range, double interval)
        {
            if (interval <= 0 || double.IsNaN(interval) || RangePadding == BriteZoNumericalPadding.None)
            {
                return base.ApplyRangePadding(range, interval);
            }

            var start = range.Start;
            var end = range.End;
            var roundStart = Math.Floor(Math.Round(start / interval, RoundDecimals)) * interval;
            var roundEnd = Math.Ceiling(Math.Round(end / interval, RoundDecimals)) * interval;
            if (!double.IsNaN(ActualMinimum))
            {
                roundStart = start;
            }

            if (!double.IsNaN(ActualMaximum))
            {
                roundEnd = end;
            }

            return new DoubleRange(roundStart, roundEnd);
        }

        /// <summary>
        /// When zoomed the interval follows the visible span, unless auto interval on zooming is
        /// off.
        /// </summary>
        protected override void CalculateVisibleRange(SizeF availableSize)
        {
            base.CalculateVisibleRange(availableSize);

            if ((ZoomFactor < 1 || ZoomPosition > 0) && AutoIntervalOnZoomingEnabled)
            {
                VisibleInterval = CalculateNiceInterval(VisibleRange, availableSize);
            }
        }

        /// <summary>
        /// One label on every multiple of the visible interval inside the visible range. The
        /// visibility mode adds labels at the range ends that fall between multiples.
        /// </summary>
        protected override void GenerateVisibleLabels()
        {
            SmallTickPoints.Clear();
            var range = VisibleRange;
            var interval = VisibleInterval;
            if (range.IsEmpty || double.IsNaN(interval) || interval <= 0)
            {
                return;
            }

            SetRangeForAxisStyle();

            var position = Math.Ceiling(Math.Round(range.Start / interval, RoundDecimals)) * interval;
            var addStart = position != range.Start && EdgeLabelsVisibilityMode == BriteZoAxisEdgeLabelsVisibilityMode.AlwaysVisible;
            if (addStart)
            {
                AddLabel(range.Start);
            }

            double last = double.NaN;
            while (position <= range.End)
            {
                var value = Math.Round(position, RoundDecimals);
                AddLabel(value);
                last = value;
                if (SmallTickRequired)
                {
                    AddSmallTicksPoint(value, interval);
                }

                position += interval;
            }

            if (last != range.End && EdgeLabelsVisibilityMode == BriteZoAxisEdgeLabelsVisibilityMode.AlwaysVisible)
            {
                AddLabel(range.End);
            }
        }

        public override void AddStripLine(BriteZoStripLine stripLine)
        {
            if (stripLine == null)
            {
                return;
            }

            var numericalStripLine = stripLine as BriteZoNumericalStripLine;
            if (this.StripLines.Contains(numericalStripLine))
            {
                return;
            }

            this.StripLines.Add(numericalStripLine);
            base.AddStripLine(stripLine);
        }

        #endregion

        #region Private Methods

        private void AddLabel(double value)
        {
            var label = new FTAxis.ChartAxisLabel(value, GetLabelContent(value));
            VisibleLabels.Add(label);

            // A label with its own number formatter shows the value in that format.
            if (label.LabelStyle?.LabelFormatter is NSNumberFormatter formatter)
            {
                label.LabelContent = new NSString(formatter.StringFromNumber(NSNumber.FromDouble(value)) ?? string.Empty);
            }

            TickPositions.Add(value);
        }

        #endregion
    }
}
