/*
 * Turns the series' Y values into equal-width bins and rebuilds one histogram segment per bin on
 * each CreateSegments call, skipping NaN values; the per-bin counts are kept in YDatas so data
 * marker positions read the same heights the columns draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoreAnimation;

namespace BriteZo.iOS
{
    /// <summary>
    /// Histogram series: sorts the Y values into bins of HistogramInterval, from the multiple of the interval
    /// at or below the smallest value, and draws a column per bin as high as the number of values in it.
    /// </summary>
    public class FTHistogramSeries : FTXyDataSeries
    {
        private double histogramInterval = 1;

        public double HistogramInterval
        {
            get
            {
                return histogramInterval;
            }
            set
            {
                // Zero or negative widths are ignored, so the binning divisions below never divide
                // by zero and the earlier width stays.
                if (histogramInterval == value || value <= 0)
                {
                    return;
                }

                histogramInterval = value;
                ScheduleUpdateArea();
            }
        }

        /// <summary>
        /// The count of each bin, in bin order.
        /// </summary>
        internal List<double> YDatas { get; private set; } = new List<double>();

        public override void CreateSegments()
        {
            Segments.Clear();
            YDatas = new List<double>();
            var values = YValues.Select((value, index) => new { value, index }).Where(v => !double.IsNaN(v.value)).ToList();
            if (values.Count == 0)
            {
                return;
            }

            // With values 3.2, 4.7 and 7.1 and an interval of 2, start is floor(3.2 / 2) * 2 = 2,
            // and the keys are floor(1.2 / 2) = 0, floor(2.7 / 2) = 1 and floor(5.1 / 2) = 2,
            // giving three bins.
            double start = Math.Floor(values.Min(v => v.value) / HistogramInterval) * HistogramInterval;
            var byBin = values.ToLookup(v => (int)Math.Floor((v.value - start) / HistogramInterval));
            int bins = byBin.Max(group => group.Key) + 1;
            for (int bin = 0; bin < bins; bin++)
            {
                double from = start + bin * HistogramInterval;
                // A bin between the lowest and highest key that holds no values still gets a
                // zero-height segment, as the lookup returns an empty group for a missing key.
                var inBin = byBin[bin].ToList();
                var segment = (FTHistogramSegment)CreateSegment();
                segment.Series = this;
                segment.XPosition = from + HistogramInterval / 2;
                segment.YData = inBin.Count;
                segment.Data = inBin.Select(v => ActualData != null && v.index < ActualData.Count ? ActualData[v.index] : null).ToList();
                // Passes the bin's two edges, its count, 0 and its middle.
                segment.SetData(new[] { from, from + HistogramInterval, inBin.Count, 0, segment.XPosition });
                Segments.Add(segment);
                YDatas.Add(inBin.Count);
            }
        }

        protected override BriteZoSegment CreateSegment()
        {
            return new FTHistogramSegment();
        }

        protected internal override CAAnimation AnimationForSegment(BriteZoSegment segment)
        {
            return FTRangeColumnSeries.GrowAnimation(this, segment, base.AnimationForSegment(segment));
        }

        internal override double GetDataMarkerPositionAtIndex(int index)
        {
            // An index past the last bin gives NaN.
            return index < YDatas.Count ? YDatas[index] : double.NaN;
        }
    }
}
