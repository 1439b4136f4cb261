/*
 * Computes an Average True Range series from the high, low and close values: GeneratePoints seeds
 * a running average over the first bars and then smooths each later true range into XPoints and
 * YPoints. GetDataPoint maps a chart index back into YPoints, and the period setter triggers a
 * redraw.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BriteZo.iOS
{
    /// <summary>
    /// Represents the BriteZo for Xamarin.iOS ATRIndicator.
    /// </summary>
    public class FTATRIndicator : FTTechnicalIndicator
    {
        private int period = 14;

        /// <summary>
        /// Gets or sets the number of data points used to calculate the indicator.
        /// </summary>
        /// <value>The period.</value>
        public int Period
        {
            get
            {
                return period;
            }
            set
            {
                if (period == value) return;
                period = value;
                // Only a changed value schedules an area update, so setting the same period twice
                // does no work.
                ScheduleUpdateArea();
            }
        }

        internal override double GetDataPoint(int index)
        {
            // YPoints starts at data index period (Period - 1), so the index is shifted back by
            // that offset; with Period 14, data index 13 reads YPoints[0] and any earlier index
            // gives NaN.
            var period = Period <= 0 ? 1 : Period - 1;
            if (index - period < 0 || YPoints.Count <= index - period) return double.NaN;
            return YPoints[index - period];
        }

        public override string ToString()
        {
            return "ATR";
        }

        internal override int GetPeriodValue()
        {
            return Period;
        }

        protected override void GeneratePoints()
        {
            base.GeneratePoints();
            if (CloseValues.Count == 0) return;
            var atrCalculation = new List<double>();

            double highLow = 0, highClose = 0, lowClose = 0;

            XPoints = new List<double>();
            YPoints = new List<double>();
            double sum = 0.0;

            // Period 14 gives period 13; Period 1 gives 0, which fails the check below and yields
            // no points; Period 0 or less gives 1, where each output equals that bar's true range.
            var period = Period <= 0 ? 1 : Period - 1;
            if (DataCount <= period) return;
            var xVal = GetXValues();
            var highValues = (HighValues as List<double>).ToArray();
            var lowValues = (LowValues as List<double>).ToArray();
            var closeValues = (CloseValues as List<double>).ToArray();
            // Seed pass: each entry is the running sum of true ranges divided by period. For the
            // first bar the close gaps are still 0, so its true range is high minus low. NaN
            // inputs count as 0.
            for (var i = 0; i < period; i++)
            {
                var curHigh = (double.IsNaN(highValues[i])) ? 0 : highValues[i];
                var curLow = (double.IsNaN(lowValues[i])) ? 0 : lowValues[i];
                highLow = curHigh - curLow;
                if (i > 0)
                {
                    var previousClosing = (double.IsNaN(closeValues[i - 1])) ? 0 : closeValues[i - 1];
                    highClose = Math.Abs(curHigh - previousClosing);
                    lowClose = Math.Abs(curLow - previousClosing);
                }

                var trueRange = Math.Max(Math.Max(highLow, highClose), lowClose);
                sum += trueRange;
                var df = sum / period;
                atrCalculation.Add(df);
            }
            if (period <= 0) return;
            for (var j = period; j < DataCount; j++)
            {
                var high = (double.IsNaN(highValues[j])) ? 0 : highValues[j];
                var low = (double.IsNaN(lowValues[j])) ? 0 : lowValues[j];
                var previousClose = (double.IsNaN(closeValues[j - 1])) ? 0 : closeValues[j - 1];
                var range = high - low;
                var highToClose = Math.Abs(high - previousClose);
                var lowToClose = Math.Abs(low - previousClose);
                var x = Math.Max(Math.Max(range, highToClose), lowToClose);
                // Wilder smoothing: with period 13, y = (previous ATR * 12 + true range) / 13,
                // where the previous ATR for the first output is the seed sum over 13 bars divided
                // by 13.
                var y = ((atrCalculation[j - 1] * (period - 1)) + x) / period;
                UpdateMinMax(xVal[j], y);
                XPoints.Add((IsIndexed) ? j : xVal[j]);
                YPoints.Add(y);
                atrCalculation.Add(y);
            }
            // Axis ranges are set only when there is more than one data point; otherwise they keep
            // their earlier values.
            if (DataCount <= 1) return;
            XRange = (IsIndexed) ? new DoubleRange(0, DataCount - 1) : new DoubleRange((double)XAxisMin, (double)XAxisMax);
            YRange = new DoubleRange((double)YAxisMin, (double)YAxisMax);
        }
    }
}
