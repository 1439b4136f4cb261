using System.Collections.Generic;
using Foundation;

namespace BriteZo.iOS
{
    /// <summary>
    /// Base of the polar and radar series: each point is placed by its X as an angle around the chart's
    /// centre and its Y as a distance from it, and neighbouring points are joined by straight lines, the
    /// last back to the first when IsClosed is set.
    /// </summary>
    public abstract class FTPolarRadarSeriesBase : FTXyDataSeries
    {
        NSArray dashes;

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
