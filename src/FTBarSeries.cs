using System;
using System.Drawing;

namespace BriteZo.iOS
{
    /// <summary>
    /// Bar series: a horizontal rectangle per point from the origin (0) to its value (a column series on
    /// transposed axes), in the point's share of the
    /// category width (Width) beside the other side-by-side series.
    /// </summary>
    public class FTBarSeries : FTXyDataSeries
    {
        ChartCornerRadius cornerRadius = ChartCornerRadius.Empty();

        double width = 0.8;

        double spacing;

        BriteZoDataMarkerPosition dataMarkerPosition;

        public double Spacing
        {
            get
            {
                return this.spacing;
            }
            set
            {
                if (this.spacing == value)
                {
                    return;
                }

                this.spacing = value;
                this.UpdateSbsSeries();
            }
        }

        public double Width
        {
            get
            {
                return this.width;
            }
            set
            {
                if (this.width == value)
                {
                    return;
                }

                this.width = value;
                this.UpdateSbsSeries();
            }
        }

        public ChartCornerRadius CornerRadius
        {
            get
            {
                return this.cornerRadius;
            }
            set
            {
                this.cornerRadius = value;
                this.InvalidateRender();
            }
        }

        public BriteZoDataMarkerPosition DataMarkerPosition
        {
            get
            {
                return this.dataMarkerPosition;
            }
            set
            {
                if (this.dataMarkerPosition == value)
                {
                    return;
                }

                this.dataMarkerPosition = value;
                this.ScheduleUpdateArea();
            }
        }

        internal override bool IsActualTransposed => !this.Transposed;

        internal override bool IsSideBySide => true;

        internal override double GetActualSpacing()
        {
            return this.Spacing;
        }

        internal override double GetActualWidth()
        {
            return this.Width;
        }

        public override void CreateSegments()
        {
            FTColumnSeries.CreateColumnSegments(this, this.CreateSegment);
        }

        protected override BriteZoSegment CreateSegment()
        {
            return new FTBarSegment();
        }

        internal override double GetDataMarkerPositionAtIndex(int index)
        {
            return FTColumnSeries.ColumnMarkerPosition(this, index, this.DataMarkerPosition);
        }

        internal override void CalculateDataPointPosition(int index, ref double x, ref double y)
        {
            FTColumnSeries.CenterInSlot(this, ref x, ref y);
        }

        internal override PointF CalculateDataMarkerLabelPosition(DataMarkerLabel dataMarkerLabel, SizeF labelSize, PointF labelPoint, float padding, bool isCustomView)
        {
            return this.IsActualTransposed ?
                this.CalculateDataMarkerLabelPositionForBarSeries(dataMarkerLabel, labelSize, labelPoint, padding, isCustomView, this.DataMarkerPosition) :
                this.CalculateDataMarkerLabelPositionForColumnSeries(dataMarkerLabel, labelSize, labelPoint, padding, isCustomView, this.DataMarkerPosition);
        }
    }
}
