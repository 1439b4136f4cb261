using System;
using System.Collections.Generic;

namespace BriteZo.iOS
{
    /// <summary>
    /// Open-high-low-close series: per point a line from low to high in the middle of its side-by-side slot,
    /// with the open at the slot's start and the close at its end.
    /// </summary>
    public class FTOHLCSeries : FTFinancialSeries
    {
        internal override bool IsSideBySide => true;

        internal override double GetActualWidth()
        {
            return 0.8;
        }

        /// <summary>
        /// Gives each point a segment from { slot start, middle, slot end, open, high, low, close, 0, x }; a
        /// point whose close is above its open is bull. Bear candles are filled, and bull ones too when the
        /// candle series asks for solid candles.
        /// </summary>
        public override void CreateSegments()
        {
            List<double> xValues = GetXValues();
            if (xValues == null)
            {
                return;
            }

            Segments.Clear();
            for (int i = 0; i < DataCount && i < xValues.Count; i++)
            {
                double x = xValues[i];
                double start = x + SbsInfo.Start;
                double end = x + SbsInfo.End;
                double open = OpenValues[i];
                double close = CloseValues[i];
                bool isBull = close > open;
                bool isFill = !isBull || ((this as FTCandleSeries)?.EnableSolidCandles ?? false);
                CreateSegment(new[] { start, start + (end - start) / 2, end, open, HighValues[i], LowValues[i], close, 0, x }, isBull, isFill);
            }

            CreateTrendlineSegments();
        }

        protected override BriteZoSegment CreateSegment()
        {
            return new FTFinancialSegment();
        }

        protected virtual void CreateSegment(double[] values, bool isBull, bool isFill)
        {
            BriteZoSegment segment = CreateSegment();
            segment.Series = this;
            segment.SetData(values, isBull, isFill);
            Segments.Add(segment);
        }
    }
}
