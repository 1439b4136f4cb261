using System;
using System.Drawing;

namespace BriteZo.iOS
{
    /// <summary>
    /// A gradient fill: its stops, and the start and end points as fractions of the filled bounds.
    /// A NaN coordinate (the default) lets the series use its own default direction.
    /// </summary>
    public class ChartGradientColor
    {
        public ChartGradientStopCollection GradientStops { get; } = new ChartGradientStopCollection();

        internal PointF ActualStartPoint { get; set; } = new PointF(float.NaN, float.NaN);

        internal PointF ActualEndPoint { get; set; } = new PointF(float.NaN, float.NaN);
    }
}
