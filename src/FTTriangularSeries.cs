using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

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
