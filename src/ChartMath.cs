using System;
using System.Drawing;

namespace BriteZo.iOS
{
    /// <summary>
    /// Angle conversions, thickness and min-max helpers shared by the segments and layouts.
    /// </summary>
    internal static class ChartMath
    {
        internal const double FullDegree = 360;

        internal const double DegressToPI = Math.PI / 180;

        internal static float DegreeToRadian(double degree)
        {
            return (float)(degree * DegressToPI);
        }

        internal static double RadianToDegree(double radian)
        {
            return radian / DegressToPI;
        }

        /// <summary>
        /// The rectangle left when the thickness is taken off each side; width and height stay at least 0.
        /// </summary>
        internal static RectangleF SubtractThickness(RectangleF rect, Thickness thickness)
        {
            float left = rect.X + (float)thickness.Left;
            float top = rect.Y + (float)thickness.Top;
            float width = Math.Max(0, rect.Width - (float)(thickness.Left + thickness.Right));
            float height = Math.Max(0, rect.Height - (float)(thickness.Top + thickness.Bottom));
            return new RectangleF(left, top, width, height);
        }

        /// <summary>
        /// The smallest and the largest of the values, NaNs left out, as { min, max }.
        /// </summary>
        internal static double[] MinMax(params double[] values)
        {
            DoubleRange range = DoubleRange.Union(values);
            return new[] { range.Start, range.End };
        }
    }
}
