using System;
using System.Collections.Generic;

namespace BriteZo.iOS
{
    /// <summary>
    /// Base of the series that plot a high and a low value per point. High and Low name the
    /// properties of the items, and HighValues and LowValues are refilled from them through
    /// GeneratePoints whenever the data source or a binding path changes.
    /// </summary>
    public abstract class FTRangeSeries : FTCartesianSeries
    {
        #region Fields

        string high;

        string low;

        #endregion

        #region Constructor

        protected FTRangeSeries()
        {
            // The lists are created here so GeneratePoints has a target to fill from the first
            // data source change.
            HighValues = new List<double>();
            LowValues = new List<double>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the name of the property that holds the high value.
        /// </summary>
        public string High
        {
            get
            {
                return high;
            }
            set
            {
                if (high == value)
                    return;

                high = value;
                UpdateIsLoadingProperties();
                OnBindingPathChanged();
            }
        }

        /// <summary>
        /// Gets or sets the name of the property that holds the low value.
        /// </summary>
        public string Low
        {
            get
            {
                return low;
            }
            set
            {
                if (low == value)
                    return;

                low = value;
                UpdateIsLoadingProperties();
                OnBindingPathChanged();
            }
        }

        /// <summary>
        /// Gets the high values of the points.
        /// </summary>
        internal IList<double> HighValues { get; set; }

        /// <summary>
        /// Gets the low values of the points.
        /// </summary>
        internal IList<double> LowValues { get; set; }

        /// <summary>
        /// A range series reads two values per point.
        /// </summary>
        internal override bool IsMultipleYPathRequired
        {
            get
            {
                return true;
            }
        }

        #endregion

        #region Methods

        internal override void OnDataSourceChanged(object oldValue, object newValue)
        {
            // The lists are cleared and refilled before the base call, so the base handler runs
            // with values that already belong to the new source.
            HighValues.Clear();
            LowValues.Clear();
            GenerateRangePoints();
            base.OnDataSourceChanged(oldValue, newValue);
        }

        internal override void GenerateDataPoints()
        {
            GenerateRangePoints();
        }

        /// <summary>
        /// This method called when binding path property change.
        /// </summary>
        protected override void OnBindingPathChanged()
        {
            ResetData();
            GenerateRangePoints();
            base.OnBindingPathChanged();
        }

        /// <summary>
        /// Pairs each path with the list that receives its values. When only Low is set, Low comes
        /// first, so a series that reads a single path fills LowValues from it.
        /// </summary>
        void GenerateRangePoints()
        {
            if (string.IsNullOrEmpty(High) && !string.IsNullOrEmpty(Low))
                GeneratePoints(new string[] { Low, High }, new IList<double>[] { LowValues, HighValues });
            else
                GeneratePoints(new string[] { High, Low }, new IList<double>[] { HighValues, LowValues });
        }

        #endregion
    }
}
