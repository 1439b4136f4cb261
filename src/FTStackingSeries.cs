using System;
using System.Collections.Generic;
using System.Linq;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Base of the stacking series. The series of one stack (visible, on the same X and Y axes, of the same
    /// type and grouping label) are summed point by point in the chart's order: each point stands on the sum
    /// of the values below it, positive values on the positive sum and negative ones on the negative sum.
    /// The 100% forms first turn each value into its percentage of the stack's total at that point.
    /// </summary>
    public abstract class FTStackingSeries : FTXyDataSeries
    {
        private string groupingLabel;

        private UIColor strokeColor = ChartColor.CreateEmtpy();

        /// <summary>
        /// Gets or sets the label of the stack the series belongs to; series with other labels stack apart.
        /// </summary>
        public string GroupingLabel
        {
            get
            {
                return groupingLabel;
            }

            set
            {
                if (groupingLabel == value)
                {
                    return;
                }

                groupingLabel = value;
                ScheduleUpdateArea();
            }
        }

        /// <summary>
        /// Gets or sets the stroke color of the series.
        /// </summary>
        public UIColor StrokeColor
        {
            get
            {
                return strokeColor;
            }

            set
            {
                if (strokeColor == value)
                {
                    return;
                }

                strokeColor = value;
                UpdateStrokeColor();
                InvalidateRender();
            }
        }

        /// <summary>
        /// The top of each point's part of the stack, set by CalculateStackingValues.
        /// </summary>
        internal IList<double> TopValues { get; set; }

        /// <summary>
        /// The bottom of each point's part of the stack, set by CalculateStackingValues.
        /// </summary>
        internal IList<double> BottomValues { get; set; }

        internal bool IsStacked100 => this is FTStackingColumn100Series || this is FTStackingBar100Series || this is FTStackingArea100Series || this is FTStackingLine100Series;

        internal double StackedTopYValue(int index)
        {
            return TopValues != null && index >= 0 && index < TopValues.Count ? TopValues[index] : 0;
        }

        internal double StackedBottomYValue(int index)
        {
            return BottomValues != null && index >= 0 && index < BottomValues.Count ? BottomValues[index] : 0;
        }

        /// <summary>
        /// Sets TopValues and BottomValues of every series in this series' stack.
        /// </summary>
        internal void CalculateStackingValues()
        {
            List<FTStackingSeries> stack = (Chart == null ? new List<FTSeries> { this } : Chart.VisibleSeries.ToList())
                .OfType<FTStackingSeries>()
                .Where(series => series.ActualXAxis == ActualXAxis && series.ActualYAxis == ActualYAxis && series.GetType() == GetType() && (series.GroupingLabel ?? string.Empty) == (GroupingLabel ?? string.Empty))
                .ToList();
            if (!stack.Contains(this))
            {
                stack.Add(this);
            }

            int count = stack.Max(series => series.YValues?.Count ?? 0);
            var totals = new double[count];
            if (IsStacked100)
            {
                foreach (FTStackingSeries series in stack)
                {
                    for (int i = 0; i < (series.YValues?.Count ?? 0); i++)
                    {
                        totals[i] += double.IsNaN(series.YValues[i]) ? 0 : Math.Abs(series.YValues[i]);
                    }
                }
            }

            var positive = new double[count];
            var negative = new double[count];
            foreach (FTStackingSeries series in stack)
            {
                int points = series.YValues?.Count ?? 0;
                var bottoms = new List<double>(points);
                var tops = new List<double>(points);
                for (int i = 0; i < points; i++)
                {
                    double value = double.IsNaN(series.YValues[i]) ? 0 : series.YValues[i];
                    if (IsStacked100)
                    {
                        value = totals[i] == 0 ? 0 : value / totals[i] * 100;
                    }

                    if (value >= 0)
                    {
                        bottoms.Add(positive[i]);
                        positive[i] += value;
                        tops.Add(positive[i]);
                    }
                    else
                    {
                        bottoms.Add(negative[i]);
                        negative[i] += value;
                        tops.Add(negative[i]);
                    }
                }

                series.BottomValues = bottoms;
                series.TopValues = tops;
            }
        }
    }
}
