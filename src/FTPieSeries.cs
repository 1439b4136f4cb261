using System;
using System.Collections.Generic;
using System.Linq;

namespace BriteZo.iOS
{
    /// <summary>
    /// Pie series: each point takes a slice whose sweep is its share of the sum of the values.
    /// </summary>
    public class FTPieSeries : FTCircularSeries
    {
        /// <summary>
        /// The angle that the slices share, from StartAngle to EndAngle.
        /// </summary>
        internal double AngleDifference => EndAngle - StartAngle;

        /// <summary>
        /// Gives each value (after grouping) a slice: the slices follow each other from StartAngle, each
        /// sweeping its share of the values' sum of the angle from StartAngle to EndAngle.
        /// </summary>
        public override void CreateSegments()
        {
            IList<double> values = ActualYValues ?? YValues;
            double sum = values.Where(value => !double.IsNaN(value)).Sum(value => Math.Abs(value));
            double total = EndAngle - StartAngle;
            double start = StartAngle;
            for (int i = 0; i < values.Count; i++)
            {
                double value = values[i];
                double sweep = double.IsNaN(value) || sum == 0 ? 0 : Math.Abs(value) / sum * total;
                BriteZoSegment segment = i < Segments.Count ? Segments[i] : CreateSegment();
                segment.Series = this;
                segment.Chart = Chart;
                segment.SetData((float)start, (float)sweep, (float)value);
                if (segment is FTPieSegment pieSegment)
                {
                    pieSegment.DataPoint = GroupToDataPoints != null && i < GroupToDataPoints.Count ? GroupToDataPoints[i] : (i < ActualData?.Count ? ActualData[i] : null);
                }

                if (i >= Segments.Count)
                {
                    Segments.Add(segment);
                }

                start += sweep;
            }
        }

        protected override BriteZoSegment CreateSegment()
        {
            return new FTPieSegment();
        }
    }
}
