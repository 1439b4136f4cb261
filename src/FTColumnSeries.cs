using System;
using System.Collections.Generic;
using System.Drawing;

namespace BriteZo.iOS
{
    /// <summary>
    /// Column series: a rectangle per point from the origin (0) to its value, in the point's share of the
    /// category width (Width) beside the other side-by-side series.
    /// </summary>
    public class FTColumnSeries : FTXyDataSeries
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
            CreateColumnSegments(this, this.CreateSegment);
        }

        protected override BriteZoSegment CreateSegment()
        {
            return new FTColumnSegment();
        }

        internal override double GetDataMarkerPositionAtIndex(int index)
        {
            return ColumnMarkerPosition(this, index, this.DataMarkerPosition);
        }

        internal override void CalculateDataPointPosition(int index, ref double x, ref double y)
        {
            CenterInSlot(this, ref x, ref y);
        }

        internal override PointF CalculateDataMarkerLabelPosition(DataMarkerLabel dataMarkerLabel, SizeF labelSize, PointF labelPoint, float padding, bool isCustomView)
        {
            return this.IsActualTransposed ?
                this.CalculateDataMarkerLabelPositionForBarSeries(dataMarkerLabel, labelSize, labelPoint, padding, isCustomView, this.DataMarkerPosition) :
                this.CalculateDataMarkerLabelPositionForColumnSeries(dataMarkerLabel, labelSize, labelPoint, padding, isCustomView, this.DataMarkerPosition);
        }

        /// <summary>
        /// Gives each point of a column or bar series a segment { x + slot start, x + slot end, y, 0, x },
        /// reusing the segments it already has.
        /// </summary>
        internal static void CreateColumnSegments(FTXyDataSeries series, Func<BriteZoSegment> create)
        {
            List<double> xValues = series.GetXValues();
            if (xValues == null || series.YValues == null)
            {
                return;
            }

            for (int i = 0; i < series.DataCount && i < xValues.Count; i++)
            {
                double xValue = xValues[i];
                var values = new[] { xValue + series.SbsInfo.Start, xValue + series.SbsInfo.End, series.YValues[i], 0, xValue };
                if (i < series.Segments.Count && series.Segments[i] is FTColumnSegment existing)
                {
                    existing.SetData(values);
                    continue;
                }

                BriteZoSegment segment = create();
                segment.Series = series;
                segment.SetData(values);
                series.Segments.Add(segment);
            }

            series.CreateTrendlineSegments();
        }

        /// <summary>
        /// The value a marker sits at: the column's top, its middle (Center) or its base (Bottom).
        /// </summary>
        internal static double ColumnMarkerPosition(FTXyDataSeries series, int index, BriteZoDataMarkerPosition position)
        {
            double value = series.YValues[index];
            if (double.IsNaN(value))
            {
                return double.NaN;
            }

            if (position == BriteZoDataMarkerPosition.Bottom)
            {
                return 0;
            }

            return position == BriteZoDataMarkerPosition.Center ? value / 2 : value;
        }

        /// <summary>
        /// Turns a point's x and y into the screen point at the middle of its side-by-side slot.
        /// </summary>
        internal static void CenterInSlot(FTCartesianSeries series, ref double x, ref double y)
        {
            double newX = x + series.SbsInfo.Start + (series.SbsInfo.End - series.SbsInfo.Start) / 2;
            double newY = y;
            if (series.ActualXAxis == null || series.ActualYAxis == null || double.IsNaN(x))
            {
                return;
            }

            if (!double.IsNaN(newY))
            {
                y = series.IsActualTransposed ? series.ActualXAxis.ValueToPoint(newX) : series.ActualYAxis.ValueToPoint(newY);
            }

            x = series.IsActualTransposed ? series.ActualYAxis.ValueToPoint(newY) : series.ActualXAxis.ValueToPoint(newX);
        }
    }
}
