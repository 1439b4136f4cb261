/*
 * Turns the close values into one index point per close from index Period onward, records each
 * point's min and max, and then sets the ranges. The line values and colours are plain settable
 * properties.
 */
using System;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Relative strength index over Period: the average gain and the average loss of the closes over the
    /// first Period changes, then smoothed as (previous * (Period - 1) + current) / Period; the index is
    /// 100 - 100 / (1 + gain / loss), 100 when there is no loss. Lines mark UpperLineValue and LowerLineValue.
    /// </summary>
    public class FTRSIIndicator : FTTechnicalIndicator
    {
        int period = 14;

        public int Period
        {
            get
            {
                return period;
            }
            set
            {
                if (period == value)
                {
                    return;
                }

                period = value;
                // Only a real change of Period reschedules the area update.
                ScheduleUpdateArea();
            }
        }

        public double UpperLineValue { get; set; } = 70;

        public double LowerLineValue { get; set; } = 30;

        public UIColor UpperLineColor { get; set; } = UIColor.Red;

        public UIColor LowerLineColor { get; set; } = UIColor.Green;

        public override string ToString()
        {
            return "RSI";
        }

        protected override void GeneratePoints()
        {
            base.GeneratePoints();
            // A zero or negative Period is treated as 1, so the averages never divide by zero.
            int n = Period <= 0 ? 1 : Period;
            // The first index needs Period changes before it, so Period or fewer closes produce no
            // points.
            if (CloseValues.Count <= n)
            {
                return;
            }

            double gain = 0, loss = 0;
            for (int i = 1; i <= n; i++)
            {
                double change = Close(i) - Close(i - 1);
                gain += Math.Max(change, 0);
                loss += Math.Max(-change, 0);
            }

            gain /= n;
            loss /= n;
            // The point at index n uses the seed averages directly, and each later point smooths
            // them first. With n=2 and closes 10, 12, 11, the averages are 1 and 0.5, giving
            // 66.67; a next close of 13 moves them to 1.5 and 0.25, giving 85.71.
            for (int i = n; i < DataCount; i++)
            {
                if (i > n)
                {
                    double change = Close(i) - Close(i - 1);
                    gain = (gain * (n - 1) + Math.Max(change, 0)) / n;
                    loss = (loss * (n - 1) + Math.Max(-change, 0)) / n;
                }

                // A run of flat closes also has zero loss, so it reads 100.
                double rsi = loss == 0 ? 100 : 100 - 100 / (1 + gain / loss);
                UpdateMinMax(XAt(i), rsi);
                XPoints.Add(XAt(i));
                YPoints.Add(rsi);
            }

            SetRanges();
        }

        protected override BriteZoSegment CreateSegment()
        {
            return new RSIIndicatorSegment();
        }

        double Close(int index)
        {
            // A NaN close is counted as 0.
            return double.IsNaN(CloseValues[index]) ? 0 : CloseValues[index];
        }
    }
}
