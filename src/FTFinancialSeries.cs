using System;
using System.Collections.Generic;
using CoreAnimation;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Base of the series that plot open, high, low and close values per point. Open, High, Low and Close
    /// name the properties of the items; the value lists are refilled from them whenever the data source or
    /// a binding path changes. A point whose close is above its open is a bull point, else a bear point.
    /// </summary>
    public abstract class FTFinancialSeries : FTCartesianSeries
    {
        string open;

        string high;

        string low;

        string close;

        UIColor bullFillColor = ChartColor.CreateEmtpy();

        UIColor bearFillColor = ChartColor.CreateEmtpy();

        protected FTFinancialSeries()
        {
            OpenValues = new List<double>();
            HighValues = new List<double>();
            LowValues = new List<double>();
            CloseValues = new List<double>();
        }

        public string Open
        {
            get { return open; }
            set { SetPath(ref open, value); }
        }

        public string High
        {
            get { return high; }
            set { SetPath(ref high, value); }
        }

        public string Low
        {
            get { return low; }
            set { SetPath(ref low, value); }
        }

        public string Close
        {
            get { return close; }
            set { SetPath(ref close, value); }
        }

        /// <summary>
        /// Gets or sets the fill of the bull points; when it is not set they take the palette colour.
        /// </summary>
        public UIColor BullFillColor
        {
            get
            {
                return bullFillColor;
            }
            set
            {
                bullFillColor = value;
                InvalidateRender();
            }
        }

        /// <summary>
        /// Gets or sets the fill of the bear points; when it is not set they take the palette colour.
        /// </summary>
        public UIColor BearFillColor
        {
            get
            {
                return bearFillColor;
            }
            set
            {
                bearFillColor = value;
                InvalidateRender();
            }
        }

        internal IList<double> OpenValues { get; set; }

        internal IList<double> HighValues { get; set; }

        internal IList<double> LowValues { get; set; }

        internal IList<double> CloseValues { get; set; }

        internal override bool IsMultipleYPathRequired => true;

        /// <summary>
        /// The indicators that draw over this series' items.
        /// </summary>
        internal List<FTTechnicalIndicator> RegisteredTechnicalIndicator { get; } = new List<FTTechnicalIndicator>();

        /// <summary>
        /// The colour set for bull or bear points, or the palette colour of the point when none is set.
        /// </summary>
        internal UIColor GetInteriorColor(UIColor color, int index)
        {
            return ChartColor.IsEmpty(color) ? GetFillColor(index) : color;
        }

        protected internal override void SetFillColor(BriteZoSegment segment)
        {
            base.SetFillColor(segment);
            int index = Segments.IndexOf(segment);
            if (segment is FTFinancialSegment financialSegment && segment.GradientColor == null && ChartColor.IsEmpty(Color) && index >= 0)
            {
                segment.Color = GetInteriorColor(financialSegment.IsBull ? BullFillColor : BearFillColor, index);
            }
        }

        internal override void OnDataSourceChanged(object oldValue, object newValue)
        {
            OpenValues.Clear();
            HighValues.Clear();
            LowValues.Clear();
            CloseValues.Clear();
            GenerateFinancialPoints();
            base.OnDataSourceChanged(oldValue, newValue);
        }

        internal override void GenerateDataPoints()
        {
            GenerateFinancialPoints();
        }

        protected internal override CAAnimation AnimationForSegment(BriteZoSegment segment)
        {
            return FTRangeColumnSeries.GrowAnimation(this, segment, base.AnimationForSegment(segment));
        }

        protected override void OnBindingPathChanged()
        {
            ResetData();
            GenerateFinancialPoints();
            base.OnBindingPathChanged();
        }

        void SetPath(ref string path, string value)
        {
            if (path == value)
            {
                return;
            }

            path = value;
            UpdateIsLoadingProperties();
            OnBindingPathChanged();
        }

        void GenerateFinancialPoints()
        {
            GeneratePoints(new[] { Open, High, Low, Close }, new IList<double>[] { OpenValues, HighValues, LowValues, CloseValues });
        }
    }
}
