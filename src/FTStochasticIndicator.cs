/*
 * Computes a stochastic oscillator from the low, high and close values that the base
 * GeneratePoints reads afresh. Each window of Period points gives a raw %K value. A KPeriod simple
 * average of these gives the period line, and a DPeriod average of that line gives the signal
 * line. Every point widens the min and max before SetRanges fixes the ranges. Each period setter
 * schedules an area update so the lines are computed again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Stochastic oscillator: %K = 100 * (close - lowest low) / (highest high - lowest low) over Period,
    /// smoothed by a simple average over KPeriod (the period line, XPoints against YPoints), and %D, the
    /// simple average of %K over DPeriod (the signal line, XPoints1 against SignalLineValues). Lines mark
    /// UpperLineValue and LowerLineValue.
    /// </summary>
    public class FTStochasticIndicator : FTTechnicalIndicator
    {
        int period = 14;

        int kPeriod = 3;

        int dPeriod = 3;

        public int Period
        {
            get { return period; }
            set { period = value; ScheduleUpdateArea(); }
        }

        public int KPeriod
        {
            get { return kPeriod; }
            set { kPeriod = value; ScheduleUpdateArea(); }
        }

        public int DPeriod
        {
            get { return dPeriod; }
            set { dPeriod = value; ScheduleUpdateArea(); }
        }

        public double UpperLineValue { get; set; } = 80;

        public double LowerLineValue { get; set; } = 20;

        public UIColor UpperLineColor { get; set; } = UIColor.Red;

        public UIColor LowerLineColor { get; set; } = UIColor.Green;

        public UIColor PeriodLineColor { get; set; } = UIColor.Black;

        internal List<double> XPoints1 { get; set; }

        internal List<double> SignalLineValues { get; set; }

        public override string ToString()
        {
            return "Stochastic";
        }

        protected override void GeneratePoints()
        {
            base.GeneratePoints();
            XPoints1 = new List<double>();
            SignalLineValues = new List<double>();
            // Periods below 1 are clamped to 1 so the window ranges stay valid. With Period 0, n
            // is 1, and each raw value compares a close only with its own bar's high and low.
            int n = Math.Max(1, Period), k = Math.Max(1, KPeriod), d = Math.Max(1, DPeriod);
            var raw = new List<double>();
            var rawX = new List<double>();
            // The first raw value sits at index n - 1, the first full window. With n = 14 and 20
            // points, 7 raw values come out.
            for (int i = n - 1; i < DataCount; i++)
            {
                double lowest = Enumerable.Range(i - n + 1, n).Min(j => LowValues[j]);
                double highest = Enumerable.Range(i - n + 1, n).Max(j => HighValues[j]);
                // A flat window, where the highest equals the lowest, gives 0 instead of a
                // division by zero.
                raw.Add(highest == lowest ? 0 : 100 * (CloseValues[i] - lowest) / (highest - lowest));
                rawX.Add(XAt(i));
            }

            // Each smoothing shortens the line by its period minus one. With k = 3, 7 raw values
            // give 5 points, and d = 3 then gives 3 signal values.
            for (int i = k - 1; i < raw.Count; i++)
            {
                double value = raw.Skip(i - k + 1).Take(k).Average();
                UpdateMinMax(rawX[i], value);
                XPoints.Add(rawX[i]);
                YPoints.Add(value);
            }

            for (int i = d - 1; i < YPoints.Count; i++)
            {
                double value = YPoints.Skip(i - d + 1).Take(d).Average();
                UpdateMinMax(XPoints[i], value);
                // Each signal value takes the x of the last point in its averaging window.
                XPoints1.Add(XPoints[i]);
                SignalLineValues.Add(value);
            }

            // This runs after both loops, so the ranges cover the period line and the signal line.
            SetRanges();
        }

        protected override BriteZoSegment CreateSegment()
        {
            return new StochasticIndicatorSegment();
        }
    }
}
