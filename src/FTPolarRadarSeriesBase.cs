using System.Collections.Generic;
using Foundation;

namespace BriteZo.iOS
{
    /// <summary>
    /// Base of the polar and radar series: each point is placed by its X (through the chart's primary axis)
    /// as an angle around the chart's centre and its Y (through the secondary axis) as a distance from it,
    /// and neighbouring points are joined by straight lines, the last back to the first when IsClosed is set.
    /// </summary>
    public abstract class FTPolarRadarSeriesBase : FTSeries
    {
        NSArray dashes;

        string yBindingPath;

        bool isClosed = true;

        /// <summary>
        /// Gets or sets the dash and gap lengths of the lines; null draws them solid.
        /// </summary>
        public NSArray Dashes
        {
            get
            {
                return dashes;
            }
            set
            {
                dashes = value;
                InvalidateRender();
            }
        }

        public string YBindingPath
        {
            get
            {
                return yBindingPath;
            }
            set
            {
                if (yBindingPath == value)
                {
                    return;
                }

                yBindingPath = value;
                UpdateIsLoadingProperties();
                OnBindingPathChanged();
            }
        }

        public override FTAxis ActualXAxis => Chart?.PrimaryAxis;

        public override FTAxis ActualYAxis => Chart?.SecondaryAxis;

        internal IList<double> YValues { get; } = new List<double>();

        public bool IsClosed
        {
            get
            {
                return isClosed;
            }
            set
            {
                isClosed = value;
                ScheduleUpdateArea();
            }
        }

        public override void CreateSegments()
        {
            List<double> xValues = GetXValues();
            if (xValues == null)
            {
                return;
            }

            Segments.Clear();
            int count = DataCount;
            int lines = IsClosed && count > 2 ? count : count - 1;
            for (int i = 0; i < lines; i++)
            {
                int next = (i + 1) % count;
                var segment = (FTLineSegment)CreateSegment();
                segment.Series = this;
                segment.SetData(new[] { xValues[i], YValues[i], xValues[next], YValues[next] });
                Segments.Add(segment);
            }
        }

        internal override void UpdateRange()
        {
            VisibleXRange = XRange;
            VisibleYRange = YRange;
        }

        internal override void OnDataSourceChanged(object oldValue, object newValue)
        {
            YValues.Clear();
            GeneratePoints(new[] { YBindingPath }, YValues);
            base.OnDataSourceChanged(oldValue, newValue);
        }

        internal override void GenerateDataPoints()
        {
            GeneratePoints(new[] { YBindingPath }, YValues);
        }

        protected override void OnBindingPathChanged()
        {
            ResetData();
            GeneratePoints(new[] { YBindingPath }, YValues);
            base.OnBindingPathChanged();
        }

        protected override BriteZoSegment CreateSegment()
        {
            return new FTLineSegment();
        }

        internal override float TransformToVisibleX(double x, double y)
        {
            return (float)(Chart as BriteZo).PolarPoint(x, y).X;
        }

        internal override float TransformToVisibleY(double x, double y)
        {
            return (float)(Chart as BriteZo).PolarPoint(x, y).Y;
        }
    }
}
