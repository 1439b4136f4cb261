using System;
using System.Drawing;
using Foundation;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Straight line between two neighbouring points. SetData stores the data values and widens
    /// the series ranges, OnLayout maps them to visible coordinates, and OnDraw draws the line.
    /// </summary>
    public class FTLineSegment : BriteZoSegment
    {
        #region Properties

        /// <summary>
        /// Gets the x value of the start point.
        /// </summary>
        public double X1Pos { get; internal set; }

        /// <summary>
        /// Gets the y value of the start point.
        /// </summary>
        public double Y1Pos { get; internal set; }

        /// <summary>
        /// Gets the x value of the end point.
        /// </summary>
        public double X2Pos { get; internal set; }

        /// <summary>
        /// Gets the y value of the end point.
        /// </summary>
        public double Y2Pos { get; internal set; }

        /// <summary>
        /// Gets the visible x-coordinate of the start point.
        /// </summary>
        public float X1 { get; internal set; }

        /// <summary>
        /// Gets the visible y-coordinate of the start point.
        /// </summary>
        public float Y1 { get; internal set; }

        /// <summary>
        /// Gets the visible x-coordinate of the end point.
        /// </summary>
        public float X2 { get; internal set; }

        /// <summary>
        /// Gets the visible y-coordinate of the end point.
        /// </summary>
        public float Y2 { get; internal set; }

        #endregion

        #region Methods

        /// <summary>
        /// Array layout: 0 start x, 1 start y, 2 end x, 3 end y.
        /// </summary>
        internal override void SetData(double[] values)
        {
            X1Pos = values[0];
            Y1Pos = values[1];
            X2Pos = values[2];
            Y2Pos = values[3];

            Empty = double.IsNaN(X1Pos) || double.IsNaN(X2Pos) || double.IsNaN(Y1Pos) || double.IsNaN(Y2Pos);

            // A single-point series resets the ranges to that point. Otherwise each segment widens
            // them by its two ends.
            if (Series.DataCount == 1)
            {
                Series.XRange = new DoubleRange(X1Pos, X1Pos);
                Series.YRange = new DoubleRange(Y1Pos, Y1Pos);
            }
            else
            {
                Series.XRange += new DoubleRange(X1Pos, X2Pos);
                Series.YRange += new DoubleRange(Y1Pos, Y2Pos);
            }
        }

        /// <summary>
        /// Calculates the visible coordinates of the line.
        /// </summary>
        public override void OnLayout()
        {
            var xAxis = Series.ActualXAxis;
            var xmin = Math.Floor(xAxis.VisibleRange.Start);
            var xmax = Math.Ceiling(xAxis.VisibleRange.End);

            // Reset first, so a segment skipped below keeps no coordinates from an earlier layout.
            X1 = X2 = Y1 = Y2 = float.NaN;

            // Skipped only when both ends fall outside the visible range widened to whole numbers.
            if ((X1Pos < xmin || X1Pos > xmax) && (X2Pos < xmin || X2Pos > xmax))
            {
                // A line crossing the whole visible range still has to be drawn.
                if (!(Math.Min(X1Pos, X2Pos) < xmin && Math.Max(X1Pos, X2Pos) > xmax))
                    return;
            }

            X1 = Series.TransformToVisibleX(X1Pos, Y1Pos);
            Y1 = Series.TransformToVisibleY(X1Pos, Y1Pos);
            X2 = Series.TransformToVisibleX(X2Pos, Y2Pos);
            Y2 = Series.TransformToVisibleY(X2Pos, Y2Pos);
        }

        /// <summary>
        /// Called when the chart has to draw the segment.
        /// </summary>
        /// <param name="drawing">Drawing context of this chart.</param>
        internal override void OnDraw(Drawing drawing)
        {
            if (Empty || float.IsNaN(X1) || float.IsNaN(X2))
                return;

            drawing.DrawLine(X1, Y1, X2, Y2, Paint);
        }

        /// <summary>
        /// Gets the index of the data point at the touch position.
        /// </summary>
        /// <param name="x">x touch position.</param>
        /// <param name="y">y touch position.</param>
        /// <returns>The index of the data point at the touch position, or -1 if there is none.</returns>
        internal override int GetDataPointIndex(float x, float y)
        {
            var index = Series.Segments.IndexOf(this);

            // Checks the touch position falls on top of the first point.
            if (IsRectContains(X1, Y1, x, y, Series.StrokeWidth))
                return index;

            // The last segment also owns the end point of the series.
            if (index == Series.Segments.Count - 1 && IsRectContains(X2, Y2, x, y, Series.StrokeWidth))
                return index + 1;

            return -1;
        }

        #endregion
    }
}
