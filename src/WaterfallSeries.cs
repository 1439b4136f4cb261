using System;
using System.Collections.Generic;
using CoreAnimation;
using CoreGraphics;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Waterfall series: each column starts where the running sum of the points before it ends and rises
    /// (or falls) by its value. A point whose item has true at SummaryBindingPath is a summary: with
    /// AllowAutoSum its column shows the running sum from zero, without it its own value from zero. A
    /// connector line joins each column to the one before it, and the legend shows one entry per kind of
    /// column present (Increase, Decrease, Total).
    /// </summary>
    public class WaterfallSeries : FTXyDataSeries
    {
        private string summaryBindingPath;

        private bool allowAutoSum = true;

        private bool showConnectorLine = true;

        private UIColor negativeSegmentColor = UIColor.Red;

        private UIColor summarySegmentColor = UIColor.Gray;

        public WaterfallSeries()
        {
            ConnectorLineStyle = new FTLineStyle { LineColor = UIColor.Black };
        }

        /// <summary>
        /// Gets or sets the name of the items' bool property that marks summary points.
        /// </summary>
        public string SummaryBindingPath
        {
            get
            {
                return summaryBindingPath;
            }
            set
            {
                summaryBindingPath = value;
                ScheduleUpdateArea();
            }
        }

        public bool AllowAutoSum
        {
            get
            {
                return allowAutoSum;
            }
            set
            {
                allowAutoSum = value;
                ScheduleUpdateArea();
            }
        }

        public bool ShowConnectorLine
        {
            get
            {
                return showConnectorLine;
            }
            set
            {
                showConnectorLine = value;
                InvalidateRender();
            }
        }

        public FTLineStyle ConnectorLineStyle { get; set; }

        public UIColor NegativeSegmentColor
        {
            get
            {
                return negativeSegmentColor;
            }
            set
            {
                negativeSegmentColor = value;
                UpdateColor();
            }
        }

        public UIColor SummarySegmentColor
        {
            get
            {
                return summarySegmentColor;
            }
            set
            {
                summarySegmentColor = value;
                UpdateColor();
            }
        }

        /// <summary>
        /// Whether each point is a summary point, read by GetSummaryValues.
        /// </summary>
        internal List<bool> SummaryValues { get; private set; } = new List<bool>();

        /// <summary>
        /// The legend entries of the series: "Increase", "Decrease" and "Total", each when present.
        /// </summary>
        internal List<string> WaterfallLegends { get; private set; }

        internal override bool IsSideBySide => true;

        internal override double GetActualWidth()
        {
            return 0.8;
        }

        internal static string GetLocalizedWaterfallLegendLabel(string label)
        {
            return label;
        }

        /// <summary>
        /// The value a tooltip shows: the running sum for an auto-summed summary, else the point's value.
        /// </summary>
        internal static double GetTooltipYValue(WaterfallSegment segment)
        {
            var series = segment.Series as WaterfallSeries;
            return segment.SegmentType == "Sum" && series != null && series.AllowAutoSum ? segment.WaterfallSum : segment.YData;
        }

        /// <summary>
        /// The value a data marker label shows for a point, by the same rule as the tooltip.
        /// </summary>
        internal double GetYValue(int index, double yData)
        {
            return index < Segments.Count && Segments[index] is WaterfallSegment segment ? GetTooltipYValue(segment) : yData;
        }

        internal void GetSummaryValues()
        {
            SummaryValues = new List<bool>();
            var reflection = new FastReflection();
            foreach (object item in ActualData ?? new List<object>())
            {
                object value = !string.IsNullOrEmpty(SummaryBindingPath) && reflection.SetPropertyName(SummaryBindingPath, item) ? reflection.GetValue(item) : null;
                SummaryValues.Add(value is bool isSummary && isSummary);
            }

            while (SummaryValues.Count < DataCount)
            {
                SummaryValues.Add(false);
            }
        }

        internal void CreateWaterfallSeriesLegend()
        {
            GetSummaryValues();
            WaterfallLegends = new List<string>();
            bool increase = false, decrease = false, total = false;
            for (int i = 0; i < YValues.Count; i++)
            {
                increase |= !SummaryValues[i] && YValues[i] > 0;
                decrease |= !SummaryValues[i] && YValues[i] < 0;
                total |= SummaryValues[i] && AllowAutoSum;
            }

            if (increase)
            {
                WaterfallLegends.Add("Increase");
            }

            if (decrease)
            {
                WaterfallLegends.Add("Decrease");
            }

            if (total)
            {
                WaterfallLegends.Add("Total");
            }
        }

        internal UIColor UpdateWaterfallSeriesLegendColor(int index, string label)
        {
            switch (label)
            {
                case "Decrease":
                    return NegativeSegmentColor;
                case "Total":
                    return SummarySegmentColor;
                default:
                    return GetFillColor(0);
            }
        }

        /// <summary>
        /// Gives each point a column from the running sum before it to the sum after it, or a summary column
        /// from zero.
        /// </summary>
        public override void CreateSegments()
        {
            List<double> xValues = GetXValues();
            if (xValues == null)
            {
                return;
            }

            GetSummaryValues();
            Segments.Clear();
            double sum = 0;
            WaterfallSegment previous = null;
            for (int i = 0; i < DataCount && i < xValues.Count; i++)
            {
                double x = xValues[i];
                double y = double.IsNaN(YValues[i]) ? 0 : YValues[i];
                double bottom;
                double top;
                string type;
                if (SummaryValues[i])
                {
                    type = "Sum";
                    if (!AllowAutoSum)
                    {
                        sum = y;
                    }

                    bottom = 0;
                    top = sum;
                }
                else
                {
                    type = y >= 0 ? "Positive" : "Negative";
                    bottom = sum;
                    sum += y;
                    top = sum;
                }

                var segment = (WaterfallSegment)CreateSegment();
                segment.Series = this;
                segment.SegmentType = type;
                segment.YData = YValues[i];
                segment.WaterfallSum = sum;
                segment.Sum = sum;
                segment.PreviousWaterfallSegment = previous;
                segment.SetData(new[] { x + SbsInfo.Start, x + SbsInfo.End, top, bottom, x });
                Segments.Add(segment);
                previous = segment;
            }

            CreateTrendlineSegments();
        }

        protected override BriteZoSegment CreateSegment()
        {
            return new WaterfallSegment();
        }

        protected internal override CAAnimation AnimationForSegment(BriteZoSegment segment)
        {
            return FTRangeColumnSeries.GrowAnimation(this, segment, base.AnimationForSegment(segment));
        }

        protected internal override void SetFillColor(BriteZoSegment segment)
        {
            base.SetFillColor(segment);
            if (segment is WaterfallSegment waterfallSegment && segment.GradientColor == null)
            {
                if (waterfallSegment.SegmentType == "Negative")
                {
                    segment.Color = NegativeSegmentColor;
                }
                else if (waterfallSegment.SegmentType == "Sum")
                {
                    segment.Color = SummarySegmentColor;
                }
            }
        }

        public override void DrawInContext(CGContext context)
        {
            base.DrawInContext(context);
            if (context == null)
            {
                return;
            }

            var drawing = new DrawingContext(context);
            foreach (BriteZoSegment segment in Segments)
            {
                (segment as WaterfallSegment)?.DrawConnectorLine(drawing);
            }
        }
    }
}
