using System;
using System.Collections.Generic;
using System.Drawing;
using Foundation;

namespace BriteZo.iOS
{
    /// <summary>
    /// Date axis that places points by index, like the category axis, so gaps between dates take
    /// no space. Each whole index shows the date of that point.
    /// </summary>
    public class FTDateTimeCategoryAxis : FTAxis
    {
        #region Constructor

        public FTDateTimeCategoryAxis()
        {
            // An empty format means no user format; the default date format is used then.
            LabelStyle.LabelFormatter = new NSDateFormatter() { DateFormat = string.Empty };
            TrackballLabelStyle.LabelFormatter = new NSDateFormatter() { DateFormat = "MM/dd/yyyy" };
        }

        #endregion

        #region Properties

        /// <summary>
        /// The visible series with the most points on this axis; its x values give the labels.
        /// </summary>
        internal FTSeries ActualSeries { get; set; }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Text of the point at index: its date in the formatter's format, or in the default
        /// format when the formatter has none. Text x values are returned as they are.
        /// </summary>
        internal NSString GetLabelContent(int index, NSDateFormatter formatter)
        {
            var series = ActualSeries ?? GetActualSeries();
            if (series == null || index < 0)
            {
                return new NSString(index.ToString());
            }

            if (series.ActualXValues is IList<string> texts)
            {
                return index < texts.Count ? new NSString(texts[index] ?? string.Empty) : new NSString(string.Empty);
            }

            var values = series.ActualXValues as IList<double>;
            if (values == null || index >= values.Count || double.IsNaN(values[index]))
            {
                return new NSString(string.Empty);
            }

            var labelFormat = formatter != null && !string.IsNullOrEmpty(formatter.DateFormat)
                ? formatter
                : GetSpecificFormatedLabel(BriteZoDateTimeIntervalType.Auto);
            return GetFormattedAxisLabel(labelFormat, DateTime.FromOADate(values[index]));
        }

        #endregion

        #region Overrides

        /// <summary>
        /// A positive Interval wins; otherwise whole indexes per label, never below 1. Ten points
        /// over 4 desired intervals give 2.
        /// </summary>
        protected override double CalculateActualInterval(DoubleRange range, SizeF availableSize)
        {
            if (!double.IsNaN(AxisInterval) && AxisInterval > 0)
            {
                return AxisInterval;
            }

            return Math.Max(1d, Math.Floor(range.Delta / GetActualDesiredIntervalsCount(availableSize)));
        }

        /// <summary>
        /// Resolves the series that gives the labels; the range stays as the indexes give it.
        /// </summary>
        protected override DoubleRange ApplyRangePadding(DoubleRange range, double interval)
        {
            ActualSeries = GetActualSeries();
            ActualSeries = ActualSeries == null ? GetTechnicalIndicator() : ActualSeries;
            return range;
        }

        /// <summary>
        /// One label per whole index inside the visible range and inside the data, stepping by
        /// the interval.
        /// </summary>
        protected override void GenerateVisibleLabels()
        {
            if (ActualSeries == null || VisibleRange.IsEmpty)
            {
                return;
            }

            SetRangeForAxisStyle();

            var range = VisibleRange;
            var interval = ActualInterval <= 0 || double.IsNaN(ActualInterval) ? 1 : ActualInterval;
            var steps = Math.Max(1, Math.Ceiling(VisibleInterval > 0 ? VisibleInterval : interval));
            var start = Math.Ceiling(range.Start);
            start -= start % interval;
            var count = ActualSeries.DataCount;
            var formatter = LabelStyle.LabelFormatter as NSDateFormatter;

            for (; start <= range.End; start += steps)
            {
                var index = (int)start;
                if (!range.Inside(index) || index >= count || index < 0)
                {
                    continue;
                }

                var label = new FTAxis.ChartAxisLabel(index, GetLabelContent(index, formatter));
                VisibleLabels.Add(label);
                if (label.LabelStyle?.LabelFormatter is NSDateFormatter labelFormatter)
                {
                    label.LabelContent = GetLabelContent(index, labelFormatter);
                }

                TickPositions.Add(index);
            }
        }

        #endregion
    }
}
