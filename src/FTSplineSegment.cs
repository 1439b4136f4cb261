using System;
using System.Drawing;
using Foundation;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// One curve span of a spline: a cubic Bézier from one data point to the next, bent by the two
    /// control points the series computed, so the curve passes through both points.
    /// </summary>
    public class FTSplineSegment : BriteZoSegment
    {
        #region Fields

        double x1Value, y1Value, x2Value, y2Value;

        double startControlXValue, startControlYValue, endControlXValue, endControlYValue;

        #endregion

        #region Properties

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

        /// <summary>
        /// Gets the visible x-coordinate of the first control point.
        /// </summary>
        public float StartControlX { get; internal set; }

        /// <summary>
        /// Gets the visible y-coordinate of the first control point.
        /// </summary>
        public float StartControlY { get; internal set; }

        /// <summary>
        /// Gets the visible x-coordinate of the second control point.
        /// </summary>
        public float EndControlX { get; internal set; }

        /// <summary>
        /// Gets the visible y-coordinate of the second control point.
        /// </summary>
        public float EndControlY { get; internal set; }

        #endregion

        #region Methods

        /// <summary>
        /// Array layout: [x1, y1, startCtrlX, startCtrlY, endCtrlX, endCtrlY, x2, y2].
        /// </summary>
        internal override void SetData(double[] values)
        {
            x1Value = values[0];
            y1Value = values[1];
            startControlXValue = values[2];
            startControlYValue = values[3];
            endControlXValue = values[4];
            endControlYValue = values[5];
            x2Value = values[6];
            y2Value = values[7];

            Empty = double.IsNaN(x1Value) || double.IsNaN(y1Value) || double.IsNaN(x2Value) || double.IsNaN(y2Value);

            // A single-point series resets the ranges to that point.
            if (Series.DataCount == 1)
            {
                Series.XRange = new DoubleRange(x1Value, x1Value);
                Series.YRange = new DoubleRange(y1Value, y1Value);
                return;
            }

            Series.XRange += new DoubleRange(x1Value, x2Value);
            Series.YRange += new DoubleRange(y1Value, y2Value);

            // The curve stays inside the hull of its end and control points, so the control
            // points widen the y range too and an overshooting curve is not cut off.
            if (!Empty && !double.IsNaN(startControlYValue) && !double.IsNaN(endControlYValue))
                Series.YRange += new DoubleRange(Math.Min(startControlYValue, endControlYValue), Math.Max(startControlYValue, endControlYValue));
        }

        /// <summary>
        /// Converts the end and control points to visible coordinates.
        /// </summary>
        public override void OnLayout()
        {
            X1 = Series.TransformToVisibleX(x1Value, y1Value);
            Y1 = Series.TransformToVisibleY(x1Value, y1Value);
            X2 = Series.TransformToVisibleX(x2Value, y2Value);
            Y2 = Series.TransformToVisibleY(x2Value, y2Value);
            StartControlX = Series.TransformToVisibleX(startControlXValue, startControlYValue);
            StartControlY = Series.TransformToVisibleY(startControlXValue, startControlYValue);
            EndControlX = Series.TransformToVisibleX(endControlXValue, endControlYValue);
            EndControlY = Series.TransformToVisibleY(endControlXValue, endControlYValue);
        }

        /// <summary>
        /// Draws the curve from the start point to the end point through the two control points.
        /// </summary>
        internal override void OnDraw(Drawing drawing)
        {
            if (Empty)
                return;

            // DrawQuad takes start (0, 1), end (2, 3), first control point (4, 5) and second
            // control point (6, 7).
            var values = new float[] { X1, Y1, X2, Y2, StartControlX, StartControlY, EndControlX, EndControlY };
            drawing.DrawQuad(values, Paint, ChartUtils.NSArrayTonfloat(Paint.Dashes));
        }

        /// <summary>
        /// Gets the index of the data point at the touch position.
        /// </summary>
        internal override int GetDataPointIndex(float x, float y)
        {
            var index = Series.Segments.IndexOf(this);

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
