/*
 * Builds one column segment per data point, each spanning the point's side-by-side slot around its
 * x value and running from 0 to its y value. The slot comes from SbsInfo, which UpdateSbsSeries
 * recomputes when Width or Spacing changes. The same slot offset places each data marker at the
 * middle of its column. Marker values and label placement depend on DataMarkerPosition and on
 * whether the axes are transposed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using CoreAnimation;

namespace BriteZo.iOS
{
    /// <summary>
    /// Column series: a rectangle per point from the origin (0) to its value, in the point's share of the
    /// category width (Width) beside the other side-by-side series.
    /// </summary>
    public class FTColumnSeries : FTXyDataSeries
    {
        ChartCornerRadius cornerRadius = ChartCornerRadius.Empty();

        /// <summary>
        /// Share of the category width taken by the column slots, 0.8 by default, handed to the
        /// slot split through GetActualWidth.
        /// </summary>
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
                // A new gap or width moves the slots of the side-by-side series, so they are
                // recomputed rather than just redrawn.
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
                // The render is invalidated on every set, even when the value is unchanged;
                // segments read the radius in OnDraw.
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
                // Marker placement feeds GetDataMarkerPositionAtIndex, so an area update is
                // scheduled.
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

        /// <summary>
        /// Gives each point a segment { x + slot start, x + slot end, y, 0, x }, reusing the segments it
        /// already has.
        /// </summary>
        public override void CreateSegments()
        {
            List<double> xValues = this.GetXValues();
            if (xValues == null || this.YValues == null)
            {
                return;
            }

            // The loop stops at the shorter of DataCount and the x list, and a column segment
            // already at index i is updated in place.
            for (int i = 0; i < this.DataCount && i < xValues.Count; i++)
            {
                double xValue = xValues[i];
                // For x 2, a slot from -0.2 to 0.2 and y 5 this is { 1.8, 2.2, 5, 0, 2 }; Top is
                // the value and Bottom the origin, so a negative y gives a column below 0.
                var values = new[] { xValue + this.SbsInfo.Start, xValue + this.SbsInfo.End, this.YValues[i], 0, xValue };
                if (i < this.Segments.Count && this.Segments[i] is FTColumnSegment existing)
                {
                    existing.SetData(values);
                    continue;
                }

                BriteZoSegment segment = this.CreateSegment();
                // Series must be set before SetData, which widens Series.XRange and YRange.
                segment.Series = this;
                segment.SetData(values);
                this.Segments.Add(segment);
            }

            this.CreateTrendlineSegments();
        }

        protected override BriteZoSegment CreateSegment()
        {
            return new FTColumnSegment();
        }

        protected internal override CAAnimation AnimationForSegment(BriteZoSegment segment)
        {
            return FTRangeColumnSeries.GrowAnimation(this, segment, base.AnimationForSegment(segment));
        }

        /// <summary>
        /// The value a marker sits at: the column's top, its middle (Center) or its base (Bottom).
        /// </summary>
        internal override double GetDataMarkerPositionAtIndex(int index)
        {
            double value = this.YValues[index];
            if (double.IsNaN(value))
            {
                return double.NaN;
            }

            // Bottom puts the marker at 0, Center halfway (y 8 gives 4), and any other position at
            // the value itself.
            if (this.DataMarkerPosition == BriteZoDataMarkerPosition.Bottom)
            {
                return 0;
            }

            return this.DataMarkerPosition == BriteZoDataMarkerPosition.Center ? value / 2 : value;
        }

        /// <summary>
        /// Turns a point's x and y into the screen point at the middle of its side-by-side slot.
        /// </summary>
        internal override void CalculateDataPointPosition(int index, ref double x, ref double y)
        {
            // The slot midpoint: for x 2 and a slot from 0 to 0.4, newX is 2 + 0 + 0.2 = 2.2.
            double newX = x + this.SbsInfo.Start + (this.SbsInfo.End - this.SbsInfo.Start) / 2;
            double newY = y;
            // Without both axes, or with a NaN x, x and y are left unchanged.
            if (this.ActualXAxis == null || this.ActualYAxis == null || double.IsNaN(x))
            {
                return;
            }

            // On transposed axes the category runs along the y-axis, so the screen y comes from
            // the x-axis at newX and the screen x from the y-axis at the value; a NaN value leaves
            // y unchanged.
            if (!double.IsNaN(newY))
            {
                y = this.IsActualTransposed ? this.ActualXAxis.ValueToPoint(newX) : this.ActualYAxis.ValueToPoint(newY);
            }

            x = this.IsActualTransposed ? this.ActualYAxis.ValueToPoint(newY) : this.ActualXAxis.ValueToPoint(newX);
        }

        internal override PointF CalculateDataMarkerLabelPosition(DataMarkerLabel dataMarkerLabel, SizeF labelSize, PointF labelPoint, float padding, bool isCustomView)
        {
            // Transposed series place labels as bars and others as columns, both using
            // DataMarkerPosition.
            return this.IsActualTransposed ?
                this.CalculateDataMarkerLabelPositionForBarSeries(dataMarkerLabel, labelSize, labelPoint, padding, isCustomView, this.DataMarkerPosition) :
                this.CalculateDataMarkerLabelPositionForColumnSeries(dataMarkerLabel, labelSize, labelPoint, padding, isCustomView, this.DataMarkerPosition);
        }
    }
}
