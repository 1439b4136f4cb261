using System.Collections.Generic;

namespace BriteZo.iOS
{
    /// <summary>
    /// Accumulation/distribution: the running sum of each period's volume weighted by where the close lies
    /// between the low and the high, ((close - low) - (high - close)) / (high - low); a period whose high
    /// equals its low adds nothing.
    /// </summary>
    public class FTADIndicator : FTTechnicalIndicator
    {
        string volume;

        public FTADIndicator()
        {
            VolumeValues = new List<double>();
        }

        /// <summary>
        /// Gets or sets the name of the items' property that holds the volume.
        /// </summary>
        public string Volume
        {
            get
            {
                return volume;
            }
            set
            {
                if (volume == value)
                {
                    return;
                }

                volume = value;
                PointsGenerated = false;
                OnBindingPathChanged();
            }
        }

        internal IList<double> VolumeValues { get; set; }

        public override string ToString()
        {
            return "AD";
        }

        internal override string[] PricePaths()
        {
            return new[] { Open, High, Low, Close, Volume };
        }

        internal override IList<double>[] PriceLists()
        {
            return new[] { OpenValues, HighValues, LowValues, CloseValues, VolumeValues };
        }

        protected override void GeneratePoints()
        {
            VolumeValues.Clear();
            base.GeneratePoints();
            double sum = 0;
            for (int i = 0; i < DataCount && i < VolumeValues.Count; i++)
            {
                double high = HighValues[i], low = LowValues[i], close = CloseValues[i], volume = VolumeValues[i];
                double range = high - low;
                if (range != 0 && !double.IsNaN(range) && !double.IsNaN(close) && !double.IsNaN(volume))
                {
                    sum += ((close - low) - (high - close)) / range * volume;
                }

                UpdateMinMax(XAt(i), sum);
                XPoints.Add(XAt(i));
                YPoints.Add(sum);
            }

            SetRanges();
        }
    }
}
