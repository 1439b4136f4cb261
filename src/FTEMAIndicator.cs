/*
 * Computes an exponential moving average of the close values. The first point is the simple mean
 * of the first Period closes, and each later point is (close − previous) × 2 / (Period + 1) +
 * previous. GeneratePoints fills XPoints and YPoints from data index Period − 1 onward, updating
 * the min and max as it goes, and GetDataPoint maps a data index back into that shorter list.
 */
using System.Collections.Generic;
using System.Linq;
namespace BriteZo.iOS
{
    public class FTEMAIndicator : FTTechnicalIndicator
	{
		private int period = 50;

		/// <summary>
		/// Gets or sets the value that defines the period used in the exponential moving average calculation. 
		/// The range is from 2 to the number of data points.
		/// </summary>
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
				ScheduleUpdateArea();
			}
		}

        internal override double GetDataPoint(int index)
        {
            // Period values of zero or less are treated as 1, as in GeneratePoints.
            var currentPeriod = Period <= 0 ? 1 : Period;

            // YPoints[0] belongs to data index Period − 1, so with Period 3 index 2 maps to
            // YPoints[0] and index 1 returns NaN.
            if (index - currentPeriod + 1 < 0 || YPoints.Count <= (index - currentPeriod) + 1)
            {
                return double.NaN;
            }
            return YPoints[index - currentPeriod + 1];
        }

        public override string ToString()
		{
			return "EMA";
		}

		internal override int GetPeriodValue()
		{
			return Period;
		}

		protected override void GeneratePoints ()
		{
			base.GeneratePoints ();

			if(CloseValues.Count == 0)
			{
				return;
			}
            
			var xVal = (XValues as List<double>).ToArray();
           List<double> closingValues = new List<double>();
            List<double> resultValues = new List<double>();
			XPoints = new List<double>();
			YPoints =  new List<double>();

			double sum = 0;
			var currentPeriod = Period <= 0 ? 1 : Period;
			// With fewer data points than one period, XPoints and YPoints stay empty.
			if (DataCount < currentPeriod)
			{
				return;
			}

			float weightMultiplier;
			for (int i = 0; i < DataCount; i++)
			{
              // NaN closes count as 0 in both the seed mean and the recurrence.
              closingValues.Add (double.IsNaN (CloseValues [i]) ? 0 : CloseValues [i]);
			}

			weightMultiplier = 2 / (currentPeriod + 1f);

			for (int i = 0; i < currentPeriod; i++)
			{
				sum += closingValues[i];
			}
            resultValues.Add(sum / currentPeriod);
            UpdateMinMax(xVal[currentPeriod - 1], resultValues[resultValues.Count - 1]);

            XPoints.Add(IsIndexed ? currentPeriod - 1 : xVal[currentPeriod - 1]);
            YPoints.Add(resultValues[resultValues.Count - 1]);

			for (int i = currentPeriod; i < DataCount; i++)
			{
                // resultValues[i − Period] is the previous average because resultValues starts at
                // data index Period − 1; Period 3 (weight 0.5) with closes 1, 2, 3, 6 gives seed
                // 2, then (6 − 2) × 0.5 + 2 = 4.
                resultValues.Add ((closingValues [i] - resultValues [i - currentPeriod]) * weightMultiplier + resultValues [i - currentPeriod]);
                UpdateMinMax(xVal[i], resultValues[resultValues.Count - 1]);

                XPoints.Add(IsIndexed ? i : xVal[i]);
                YPoints.Add(resultValues[resultValues.Count - 1]);
			}

			if (DataCount <= 1)
			{
				return;
			}
			// Ranges are replaced only when there are at least two data points.
			XRange = IsIndexed ? new DoubleRange(0, DataCount - 1) : new DoubleRange(XAxisMin, XAxisMax);
			YRange = new DoubleRange(YAxisMin, YAxisMax);
		}
	}
}
