using System;
using Foundation;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Step line between two points: a horizontal line at the first y to the next x, then a
    /// vertical line to the second point.
    /// </summary>
    public class FTStepLineSegment : FTLineSegment
    {
        /// <summary>
        /// Y-coordinate of the middle point of the step line.
        /// </summary>
        double midY;

        /// <summary>
        /// X-coordinate of the middle point of the step line.
        /// </summary>
        double midX;

        /// <summary>
        /// Gets or sets the x3 position of the segment.
        /// </summary>
        /// <value>The x3 position</value>
        internal float X3
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the y3 position of the segment.
        /// </summary>
        /// <value>The y3 position</value>
        internal float Y3
        {
            get;
            set;
        }

        internal override void SetData(double[] values)
        {
            X1Pos = values[0];
            Y1Pos = values[1];
            X2Pos = values[2];
            Y2Pos = values[3];
            // The corner of the step takes the next point's x and the current point's y.
            midX = X2Pos;
            midY = Y1Pos;

            Empty = double.IsNaN(X1Pos) || double.IsNaN(X2Pos) || double.IsNaN(Y1Pos) || double.IsNaN(Y2Pos);

            // A single-point series resets the ranges to that point. Otherwise each segment widens
            // them.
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
        /// Calculates the visual parameters of the step line.
        /// </summary>
        public override void OnLayout()
        {
            var xAxis = Series.ActualXAxis;
            var xmin = Math.Floor(xAxis.VisibleRange.Start);
            var xmax = Math.Ceiling(xAxis.VisibleRange.End);

            // Everything is reset to NaN first, so a segment skipped below keeps no stale
            // coordinates from an earlier layout.
            X1 = X2 = Y1 = Y2 = X3 = Y3 = float.NaN;

            // Skipped only when both ends fall on the same side outside the visible range widened to
            // whole numbers, e.g. 2.3..5.7 becomes 2..6.
            if (X1Pos < xmin || X1Pos > xmax)
            {
                if ((X1Pos < xmin && X2Pos < xmin) || (X1Pos > xmax && X2Pos > xmax))
                    return;
            }

            X1 = Series.TransformToVisibleX(X1Pos, Y1Pos);
            Y1 = Series.TransformToVisibleY(X1Pos, Y1Pos);
            X2 = Series.TransformToVisibleX(midX, midY);
            Y2 = Series.TransformToVisibleY(midX, midY);
            X3 = Series.TransformToVisibleX(X2Pos, Y2Pos);
            Y3 = Series.TransformToVisibleY(X2Pos, Y2Pos);
        }

        /// <summary>
        /// Called when the chart has to draw the segment.
        /// </summary>
        /// <param name="context">Drawing context of this chart.</param>
        internal override void OnDraw(Drawing context)
        {
            if (Empty)
                return;

            context.DrawLine(X1, Y1, X2, Y2, Paint);
            context.DrawLine(X2, Y2, X3, Y3, Paint);
        }

        /// <summary>
        /// Get the index of data point present at touch position in step line.
        /// </summary>
        /// <param name="x">x touch position.</param>
        /// <param name="y">y touch position.</param>
        /// <returns>The index of the data point at the touch position, or -1 if there is none.</returns>
        internal override int GetDataPointIndex(float x, float y)
        {
            //// Checks the touch position falls on top of the first point.
            if (IsRectContains(X1, Y1, x, y, Series.StrokeWidth))
                return Series.Segments.IndexOf(this);

            //// Checks the touch position falls on top of the last point. Then return the index of last point. 
            if (Series.Segments.IndexOf(this) == Series.Segments.Count - 1)
                if (IsRectContains(X3, Y3, x, y, Series.StrokeWidth))
                    return Series.Segments.IndexOf(this) + 1;

            return -1;
        }
    }
}
