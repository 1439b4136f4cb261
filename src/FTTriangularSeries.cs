using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Foundation;

namespace BriteZo.iOS
{
    /// <summary>
    /// Base of the pyramid and funnel series: the points share the height of a triangle by their share of the
    /// sum of the values, the first point at the top. A pyramid has its apex at the top, a funnel at the
    /// bottom. An exploded slice moves right by ExplodeOffset.
    /// </summary>
    public abstract class FTTriangularSeries : FTAccumulationSeries
    {
        private nfloat explodeOffset = 40;

        public nfloat ExplodeOffset
        {
            get
            {
                return explodeOffset;
            }

            set
            {
                explodeOffset = value;
                ScheduleUpdateArea();
            }
        }

        /// <summary>
        /// Whether the triangle is widest at the top (funnel) rather than at the bottom (pyramid).
        /// </summary>
        internal abstract bool IsInverted { get; }

        /// <summary>
        /// Gives each value a slice from the fraction of the height where the one before it ended, as tall as
        /// its share of the sum.
        /// </summary>
        public override void CreateSegments()
        {
            Segments.Clear();
            double sum = YValues.Where(value => !double.IsNaN(value)).Sum(value => Math.Abs(value));
            double top = 0;
            for (int i = 0; i < YValues.Count; i++)
            {
                double value = YValues[i];
                double height = double.IsNaN(value) || sum == 0 ? 0 : Math.Abs(value) / sum;
                BriteZoSegment segment = CreateSegment();
                segment.Series = this;
                segment.SetData((float)top, (float)(top + height), (float)value);
                Segments.Add(segment);
                top += height;
            }
        }

        /// <summary>
        /// One data marker label per slice, at the middle of the slice (moved with it when exploded). Zero and
        /// NaN values get an empty label; the delegate may give a custom view or rewrite the text.
        /// </summary>
        internal override void CreateDataMarkerLabels()
        {
            if (!DataMarker.ShowLabel && !DataMarker.ShowMarker)
            {
                return;
            }

            if (!SegmentsCreated)
            {
                DataMarkerLabels.Clear();
                foreach (var view in SeriesDataMarkerRenderer.Subviews)
                {
                    ChartUtils.RemoveSuperView(view);
                }
            }

            for (int i = 0; i < Segments.Count; i++)
            {
                var segment = (FTPyramidSegment)Segments[i];
                float[] points = SlicePoints(segment.Top, segment.Bottom, segment.Exploded);
                var point = new PointF((points[0] + points[2]) / 2, (points[1] + points[5]) / 2);
                double value = YValues[i];
                DataMarkerLabel label = i < DataMarkerLabels.Count ? DataMarkerLabels[i] : null;
                if (label == null)
                {
                    label = CreateDataMarkerInstance(i);
                    label.Series = this;
                    label.Index = i;
                    label.Data = ActualData[i];
                    label.ActualLabelStyle = label.LabelStyle ?? DataMarker.LabelStyle;
                    label.Label = GetDataMarkerLabelContent(value, SumOfYValues(), label);
                    DataMarkerLabels.Add(label);
                    if (Chart is BriteZo chart && chart.Delegate != null)
                    {
                        label.View = chart.Delegate.ViewForDataMarkerLabel(chart, new NSString(label.Label), i, this);
                        string content = label.View == null ? (string)chart.Delegate.GetFormattedDataMarkerLabel(chart, new NSString(label.Label), i, this) : label.Label;
                        if (!content.Equals(label.Label))
                        {
                            label.CustomLabel = label.Label = content;
                        }
                    }

                    OnDataMarkerLabelCreated(label);
                }

                label.IsEmpty = double.IsNaN(value) || value == 0;
                label.SetData(point.X, point.Y);
                if (label.CustomLabel == null)
                {
                    label.Label = GetDataMarkerLabelContent(value, SumOfYValues(), label);
                }

                bool isCustomView = label.View != null;
                SizeF size = isCustomView ? GetCustomViewSize(label.View) : label.ActualLabelStyle.MeasureLabel(label.Label);
                PointF origin = isCustomView ? new PointF(point.X - size.Width / 2, point.Y - size.Height / 2) : point;
                label.LabelPositionPoint = CalculateDataMarkerLabelPosition(label, size, origin, label.ActualLabelStyle.GetLabelPadding(), isCustomView);
            }
        }

        /// <summary>
        /// The rectangle of the whole triangle in the series layer.
        /// </summary>
        internal RectangleF TriangleBounds()
        {
            var frame = LayerFrame;
            return new RectangleF(0, 0, (float)frame.Width, (float)frame.Height);
        }

        /// <summary>
        /// The corners of the slice between the fractions of the height, clockwise from the top left, as
        /// x, y pairs in the layout that the funnel and pyramid paths read (pairs 2 and 5 repeat their
        /// neighbours).
        /// </summary>
        internal float[] SlicePoints(double top, double bottom, bool exploded)
        {
            RectangleF bounds = TriangleBounds();
            float center = bounds.X + bounds.Width / 2 + (exploded ? (float)ExplodeOffset : 0);
            float HalfWidth(double fraction) => (float)((IsInverted ? 1 - fraction : fraction) * bounds.Width / 2);
            float topY = (float)(bounds.Y + top * bounds.Height);
            float bottomY = (float)(bounds.Y + bottom * bounds.Height);
            return new[]
            {
                center - HalfWidth(top), topY,
                center + HalfWidth(top), topY,
                center + HalfWidth(bottom), bottomY,
                center + HalfWidth(bottom), bottomY,
                center - HalfWidth(bottom), bottomY,
                center - HalfWidth(bottom), bottomY
            };
        }
    }
}
