/*
 * Rebuilds the MACD, signal and histogram point lists on every generation pass from the close
 * values. Setting any period schedules an area update. Every plotted value widens the min/max, and
 * SetRanges then closes the pass.
 */
using System;
using System.Collections.Generic;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Moving average convergence divergence: the MACD line is the exponential average of the closes over
    /// ShortPeriod less that over LongPeriod (XPoints against YPoints), the signal line its exponential
    /// average over Trigger (XPoints1 against SignalEMA), and the histogram the MACD line less the signal
    /// (HistogramPoints, from the first point that has a signal). MACDType chooses what is drawn.
    /// </summary>
    public class FTMACDIndicator : FTTechnicalIndicator
    {
        int shortPeriod = 12;

        int longPeriod = 26;

        int trigger = 9;

        public int ShortPeriod
        {
            get { return shortPeriod; }
            // Any value is accepted here; a period that is out of range only leads GeneratePoints
            // to produce no points.
            set { shortPeriod = value; ScheduleUpdateArea(); }
        }

        public int LongPeriod
        {
            get { return longPeriod; }
            set { longPeriod = value; ScheduleUpdateArea(); }
        }

        public int Trigger
        {
            get { return trigger; }
            set { trigger = value; ScheduleUpdateArea(); }
        }

        public BriteZoMACDType MACDType { get; set; } = BriteZoMACDType.Both;

        public UIColor MACDLineColor { get; set; } = UIColor.Red;

        public UIColor HistogramColor { get; set; } = UIColor.Gray;

        internal List<double> XPoints1 { get; set; }

        internal List<double> SignalEMA { get; set; }

        internal List<double> HistogramPoints { get; set; }

        public override string ToString()
        {
            return "MACD";
        }

        protected override void GeneratePoints()
        {
            base.GeneratePoints();
            // These lists are rebuilt on every pass, so a rejected setup leaves them empty rather
            // than holding stale points.
            XPoints1 = new List<double>();
            SignalEMA = new List<double>();
            HistogramPoints = new List<double>();
            // Requires 0 < ShortPeriod <= LongPeriod < DataCount; with the defaults 12 and 26, at
            // least 27 points are needed.
            if (ShortPeriod <= 0 || LongPeriod <= 0 || ShortPeriod > LongPeriod || LongPeriod >= DataCount)
            {
                return;
            }

            var closes = new List<double>();
            for (int i = 0; i < DataCount; i++)
            {
                // A missing close counts as 0 so both averages get a number at every index.
                closes.Add(double.IsNaN(CloseValues[i]) ? 0 : CloseValues[i]);
            }

            double[] fast = ExponentialAverage(closes, ShortPeriod);
            double[] slow = ExponentialAverage(closes, LongPeriod);
            var macd = new double[DataCount];
            for (int i = 0; i < DataCount; i++)
            {
                macd[i] = fast[i] - slow[i];
                // The MACD line is plotted from index LongPeriod - 1, which is index 25 (the 26th
                // point) for the default 26.
                if (i >= LongPeriod - 1)
                {
                    UpdateMinMax(XAt(i), macd[i]);
                    XPoints.Add(XAt(i));
                    YPoints.Add(macd[i]);
                }
            }

            // Trigger is raised to at least 1, and LongPeriod - 1, the index where the MACD line
            // begins, is passed along with the MACD values.
            double[] signal = ExponentialAverage(macd, Math.Max(1, Trigger), LongPeriod - 1);
            for (int i = 0; i < DataCount; i++)
            {
                // Points with no signal value are skipped, so XPoints1, SignalEMA and
                // HistogramPoints stay the same length and index-aligned.
                if (double.IsNaN(signal[i]))
                {
                    continue;
                }

                UpdateMinMax(XAt(i), signal[i]);
                // The histogram values also widen the min/max so its bars fit inside the axis
                // range.
                UpdateMinMax(XAt(i), macd[i] - signal[i]);
                XPoints1.Add(XAt(i));
                SignalEMA.Add(signal[i]);
                HistogramPoints.Add(macd[i] - signal[i]);
            }

            SetRanges();
        }

        protected override BriteZoSegment CreateSegment()
        {
            return new MACDIndicatorSegment();
        }
    }
}
