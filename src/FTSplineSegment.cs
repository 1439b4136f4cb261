using System;

namespace BriteZo.iOS
{
    /// <summary>
    /// A cubic curve between two neighbouring points through two control points: a line segment whose ends
    /// are joined by a curve. SetData takes start x, start y, start control x, start control y, end control x,
    /// end control y, end x, end y.
    /// </summary>
    public class FTSplineSegment : FTLineSegment
    {
        #region Fields

        double startControlXValue, startControlYValue, endControlXValue, endControlYValue;

        #endregion

        #region Properties

        public float StartControlX { get; internal set; }

        public float StartControlY { get; internal set; }

        public float EndControlX { get; internal set; }

        public float EndControlY { get; internal set; }

        #endregion

        #region Methods

        internal override void SetData(double[] values)
        {
            startControlXValue = values[2];
            startControlYValue = values[3];
            endControlXValue = values[4];
            endControlYValue = values[5];
            base.SetData(new[] { values[0], values[1], values[6], values[7] });

            // The curve stays inside the hull of its end and control points, so the control
            // points widen the y range too and an overshooting curve is not cut off.
            if (Series.DataCount != 1 && !Empty && !double.IsNaN(startControlYValue) && !double.IsNaN(endControlYValue))
                Series.YRange += new DoubleRange(Math.Min(startControlYValue, endControlYValue), Math.Max(startControlYValue, endControlYValue));
        }

        /// <summary>
        /// Converts the end and control points to visible coordinates.
        /// </summary>
        public override void OnLayout()
        {
            X1 = Series.TransformToVisibleX(X1Pos, Y1Pos);
            Y1 = Series.TransformToVisibleY(X1Pos, Y1Pos);
            X2 = Series.TransformToVisibleX(X2Pos, Y2Pos);
            Y2 = Series.TransformToVisibleY(X2Pos, Y2Pos);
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

        #endregion
    }
}
