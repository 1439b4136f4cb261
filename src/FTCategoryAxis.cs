/*
 * Lays out chart categories at whole-number positions along an axis and builds the shared category
 * list that series are plotted against. ApplyRangePadding resolves ActualSeries, and can widen the
 * range by half a unit on each side so categories sit between ticks. CalculateActualInterval picks
 * a whole-number step, and GenerateVisibleLabels walks the visible range to add labels and tick
 * positions. GenerateVisibleLabels relies on ActualSeries from ApplyRangePadding and produces
 * nothing while it is null. The static GroupData merges the x values of all visible series into
 * one distinct list and records, per series, where each category occurs in its data.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Text;

namespace BriteZo.iOS
{
    public class FTCategoryAxis : FTAxis
    {



        #region Constructor

        /// <summary>
        ///     Initializes a new instance of the <see cref="FTCategoryAxis" />
        /// </summary>
        public FTCategoryAxis()
        {
            // Assigning through the property instead of the field lets OnStripLinesPropertyChanged
            // see the change from null to the new collection.
            this.StripLines = new NumericalStripLinesCollection();
        }

        #endregion

        #region Fields

        /// <summary>
        /// True places points by data index, so labels are bounded by DataCount. False bounds them
        /// by the count of grouped distinct x values.
        /// </summary>
        private bool arrangeByIndex = true;

        private BriteZoLabelPlacement labelPlacement;

        private NumericalStripLinesCollection stripLines;

        #endregion

        #region Properties
        /// <summary>
        /// The series whose data supplies label text and the category count. It falls back to a
        /// technical indicator when no series is found.
        /// </summary>
        internal FTSeries ActualSeries { get; set; }
        /// <summary>
        ///     Gets or sets the value that determines the position of axis label in the category axis
        /// </summary>
        public BriteZoLabelPlacement LabelPlacement
        {
            get
            {
                return this.labelPlacement;
            }

            set
            {
                if (this.LabelPlacement == value)
                {
                    return;
                }

                this.labelPlacement = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        ///     When this property is true,the inner data are plotted by their indexes in the x-axis
        /// </summary>
        public bool ArrangeByIndex
        {
            get
            {
                return this.arrangeByIndex;
            }

            set
            {
                if (this.arrangeByIndex == value)
                {
                    return;
                }

                this.arrangeByIndex = value;
                // Without a chart the new value is stored, but no series is reset and no change
                // notification is raised.
                if (this.Chart == null)
                {
                    return;
                }

                foreach (var series in this.Chart.VisibleSeries)
                {
                    // Switching between index and grouped placement moves every point, so each
                    // visible series must rebuild its segments.
                    series.SegmentsCreated = false;
                }

                this.OnPropertyChanged();
            }
        }

        /// <summary>
        ///     Gets or sets value that represents collection of  strip lines to be drawn in category axis.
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

                // Runs while the field still holds the old collection, so the handler receives
                // both the old and the new one.
                this.OnStripLinesPropertyChanged(this.stripLines, value);

                this.stripLines = value;
            }
        }

        #endregion

        #region Implementation

        /// <summary>
        ///     Calculates a actual interval of the category chart axis
        /// </summary>
        /// <param name="range">Represents value indicating the total range of category axis</param>
        /// <param name="availableSize">Represents available size of the axis to place labels</param>
        /// <returns>Indicates the actual interval of category chart axis</returns>
        protected override double CalculateActualInterval(DoubleRange range, SizeF availableSize)
        {
            // An explicit positive interval wins. NaN or a value of zero or less falls back to the
            // computed one.
            if (!double.IsNaN(this.AxisInterval) && this.AxisInterval > 0)
            {
                return this.AxisInterval;
            }

            // Categories are whole positions, so the step is floored and kept at least 1. With a
            // delta of 20 and 6 desired intervals, 20/6 = 3.33 gives 3. With a delta of 3 and 5
            // desired intervals, 0.6 floors to 0 and is raised to 1.
            return Math.Max(1d, Math.Floor(range.Delta / this.GetActualDesiredIntervalsCount(availableSize)));
        }

        /// <summary>
        ///     Generates the visible labels for category axis - to be drawn based on the visiable range and interval computed.
        /// </summary>
        protected override void GenerateVisibleLabels()
        {
            if (this.ActualSeries == null || this.VisibleRange.IsEmpty)
            {
                return;
            }

            this.SetRangeForAxisStyle();

            var isCustom = false;
            // isCustom is false here, so labels go to VisibleLabels.
            var visibleLabels = isCustom ? this.ActualVisibleLabels : this.VisibleLabels;

            var range = this.VisibleRange;
            var labelInterval = this.ActualInterval;
            var visibleInterval = this.VisibleInterval;

            // Aligns the start down to a multiple of the label interval. With start 3.5 and
            // interval 2 this gives 3.5 - 1.5 = 2. With start -0.5 and interval 1, C#'s
            // sign-keeping remainder gives -0.5 - (-0.5) = 0.
            var start = range.Start - range.Start % labelInterval;
            var showall = this.ArrangeByIndex;
            var count = showall ? this.ActualSeries.DataCount : this.ActualSeries.GroupedXValues.Count;

            // Rounding up keeps each step whole, so every visited position lands on a category
            // index. A visible interval of 1.2 steps by 2.
            var steps = Math.Ceiling(visibleInterval);

            for (; start <= range.End; start += steps)
            {
                // Truncation turns the loop position into a category index.
                var val = (int)start;
                // Only indexes inside the visible range and within 0 to count - 1 get a label.
                if (range.Inside(val) && val < count && val > -1)
                {
                    if (val >= count)
                    {
                        return;
                    }

                    var originalresult = ChartUtils.GetString(val, this.Chart, this.LabelStyle.LabelFormatter, this.ActualSeries);
                    var chartLabel = new FTAxis.ChartAxisLabel(val, originalresult);
                    visibleLabels.Add(chartLabel);
                    var labelContent = originalresult?.ToString() ?? string.Empty;

                    // When the label's own style carries a formatter, its text replaces the text
                    // from the axis-level formatter.
                    if (labelContent.ToString() == chartLabel.LabelContent.ToString())
                    {
                        var chartLabelStyle = chartLabel.LabelStyle;
                        if (chartLabelStyle != null)
                        {
                            if (chartLabelStyle.LabelFormatter != null)
                            {
                                var result = ChartUtils.GetString(val, this.Chart, chartLabelStyle.LabelFormatter, this.ActualSeries);
                                chartLabel.LabelContent = result;
                            }
                        }
                    }

                    if (!isCustom && this.LabelPlacement != BriteZoLabelPlacement.BetweenTicks)
                    {
                        // With placement other than BetweenTicks, the tick sits at the category
                        // centre.
                        this.TickPositions.Add(val);
                    }
                }
            }
            if (this.LabelPlacement != BriteZoLabelPlacement.BetweenTicks)
            {
                return;
            }


            double tickvalue = 0;
            // Steps by one rather than by the label interval, so a boundary tick is placed between
            // every pair of categories.
            for (double i = range.Start - range.Start % labelInterval; i <= range.End; i++)
            {
                // Category 2 gives 1.5, the boundary between categories 1 and 2.
                tickvalue = (int)Math.Round(i) - 0.5;
                if (range.Inside(tickvalue) && tickvalue < count && tickvalue > -1)
                {
                    this.TickPositions.Add(tickvalue);
                }
            }



            // The tick after the loop's last boundary is the right edge of the final category. For
            // a range of -0.5 to 4.5 with five categories, the loop ends at 3.5 and 4.5 is added
            // if the range contains it.
            double nextTickValue = tickvalue + 1;
            if (range.Inside(nextTickValue) && nextTickValue < count && nextTickValue > -1)
            {
                this.TickPositions.Add(nextTickValue);
            }
        }

        /// <summary>
        ///     Applys the range padding to the value range.
        /// </summary>
        /// <param name="range">Range to be padded</param>
        /// <param name="interval">Interval used to pad</param>
        /// <returns>Returns the padded range</returns>
        protected override DoubleRange ApplyRangePadding(DoubleRange range, double interval)
        {
            this.ActualSeries = this.GetActualSeries();
            // Uses a technical indicator when no regular series is available.
            this.ActualSeries = this.ActualSeries == null ? this.GetTechnicalIndicator() : this.ActualSeries;

            if (this.LabelPlacement == BriteZoLabelPlacement.BetweenTicks)
            {
                // The start becomes -0.5 whatever it was, and the end is truncated before adding
                // 0.5. An end of 4 gives -0.5 to 4.5, so each index is centred in a unit-wide
                // slot.
                return new DoubleRange(-0.5, (int)range.End + 0.5);
            }

            return range;
        }

        /// <summary>
        ///     Groups the x values of the visible series into a shared list of distinct categories.
        /// </summary>
        /// <param name="visibleSeries">Collection of <see cref="ChartSeries" />objects that have Visibility as 
        /// "VISIBLE"</param>
        internal static void GroupData(ObservableCollection<FTSeries> visibleSeries)
        {
            var distinctXValues = new List<string>();
            var listYValues = new List<object>();
            foreach (var t in visibleSeries)
            {
                // Any waterfall, histogram or polar/radar series stops grouping before any series
                // is changed.
                if (t is WaterfallSeries || t is FTHistogramSeries || t is FTPolarRadarSeriesBase)
                {
                    return;
                }

                if (t.ActualXValues is List<string>)
                {
                    distinctXValues.AddRange(t.ActualXValues as List<string>);
                }
                else if (t.ActualXValues != null)
                {
                    // Numeric x values become strings, so numeric and text categories share one
                    // key space.
                    distinctXValues.AddRange((t.ActualXValues as List<double>).Select(val => val.ToString()));
                }

                // The y data of every series is concatenated into one list that all series share.
                listYValues.AddRange(t.ActualData);
            }

            // Distinct keeps first-occurrence order. Series A with x {"a","b"} and B with
            // {"b","c"} give {"a","b","c"}, and B's indexes become {1,2}.
            var label = (distinctXValues).Distinct().ToList();
            foreach (var series in visibleSeries)
            {
                List<double> valueIndexes;
                if (series.ActualXValues is List<string>)
                {
                    valueIndexes = ((List<string>)series.ActualXValues).Select(val => (double)label.IndexOf(val)).ToList();
                    series.GroupedXValuesIndexes = valueIndexes;
                }
                else if (series.ActualXValues != null)
                {
                    valueIndexes = (series.ActualXValues as List<double>).Select(val => (double)label.IndexOf(val.ToString())).ToList();
                    series.GroupedXValuesIndexes = valueIndexes;
                }
                // The same list instance is assigned to every series.
                series.GroupedXValues = label;
                series.GroupedActualDatas = listYValues;
            }

            foreach (var t in visibleSeries)
            {
                // Cleared so a repeated grouping does not keep entries from an earlier run.
                t.DistinctValuesIndexes.Clear();
                var allYValues = new Dictionary<int, List<double>>[t.ActualSeriesYValues.Length];
                var yValues = new List<double>[t.ActualSeriesYValues.Length];
                t.GroupedSeriesYValues = new IList<double>[t.ActualSeriesYValues.Length];
                // A range column series without multiple y paths handles only its first y array;
                // each loop below stops after index 0.
                var isRangeColumnSingleValue = t is FTRangeColumnSeries && !t.IsMultipleYPathRequired;
                for (var v = 0; v < t.ActualSeriesYValues.Length; v++)
                {
                    // The grouped y values start as a copy of the series' own y arrays.
                    t.GroupedSeriesYValues[v] = new List<double>();
                    allYValues[v] = new Dictionary<int, List<double>>();
                    ((List<double>)t.GroupedSeriesYValues[v]).AddRange(t.ActualSeriesYValues[v]);

                    // Bug 82366:Range column isn't rendered in the chart by default
                    if (isRangeColumnSingleValue)
                    {
                        break;
                    }
                }
                if (t.ActualXValues != null)
                {
                    // X values are turned into strings the same way as the category list, so they
                    // can be compared with it.
                    var list = (t.ActualXValues as List<string> == null) ? (t.ActualXValues as List<double>).Select(val => val.ToString()).ToList() : t.ActualXValues as List<string>;
                    for (var i = 0; i < label.Count; i++)
                    {
                        var count = 0;
                        var indexes = new List<int>();
                        for (var v = 0; v < t.ActualSeriesYValues.Length; v++)
                        {
                            yValues[v] = new List<double>();

                            // Bug 82366:Range column isn't rendered in the chart by default
                            if (isRangeColumnSingleValue)
                            {
                                break;
                            }
                        }

                        // count advances as each element is projected, so count - 1 is the
                        // position of the matching element. For x {"a","b","a"} and category "a",
                        // positions 0 and 2 are collected.
                        list.Select(xValues => new { xValues, index = count++ }).Where(pair => label[i] == pair.xValues).Select(t1 =>
                        {
                            for (var v = 0; v < t.ActualSeriesYValues.Length; v++)
                            {
                                yValues[v].Add(t.ActualSeriesYValues[v][count - 1]);
                                if (v == 0)
                                {
                                    // Positions are recorded once per match, on the first y array
                                    // only.
                                    indexes.Add(count - 1);
                                }

                                // Bug 82366:Range column isn't rendered in the chart by default
                                if (isRangeColumnSingleValue)
                                {
                                    break;
                                }
                            }

                            return 0;
                        }).ToList(); // Enumerating the Linq expresssion or else the values will not be added to yValue list.

                        for (var v = 0; v < t.ActualSeriesYValues.Length; v++)
                        {
                            allYValues[v].Add(i, yValues[v]);

                            // Bug 82366:Range column isn't rendered in the chart by default
                            if (isRangeColumnSingleValue)
                            {
                                break;
                            }
                        }

                        // Maps each category index to the positions in this series' data that hold
                        // that category; it is empty when the series lacks it.
                        t.DistinctValuesIndexes.Add(i, indexes);
                    }
                }              
            }
        }
        /// <summary>
        /// Ignores null, adds the line to StripLines only if it is not already there, then passes
        /// it on to the base axis.
        /// </summary>
        public override void AddStripLine(BriteZoStripLine stripLine)
        {
            if (stripLine == null)
            {
                return;
            }

            // Only numerical strip lines are kept in this axis' collection.
            var str = stripLine as BriteZoNumericalStripLine;
            if (this.StripLines.Contains(str))
            {
                return;
            }

            this.StripLines.Add(str);
            base.AddStripLine(stripLine);
        }
        #endregion
    }
}
