using System;
using System.Collections.Generic;
using System.Linq;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// One run of consecutive non-NaN points, drawn as a filled shape down to the baseline with its
    /// stroke along the top edge. A spline area run also holds the control points of each span,
    /// and its edge is then drawn as curves through the points.
    /// </summary>
    public class FTAreaSegment : BriteZoSegment
    {
        #region Properties

        /// <summary>
        /// Gets the x values of the run.
        /// </summary>
        public double[] XValues { get; internal set; }

        /// <summary>
        /// Gets the y values of the run.
        /// </summary>
        public double[] YValues { get; internal set; }

        /// <summary>
        /// Gets or sets the fill polygon as x, y pairs: the baseline under the first point, every
        /// point, then the baseline under the last point.
        /// </summary>
        internal List<float> FillPoints { get; set; }

        /// <summary>
        /// Gets or sets the stroke line as x, y pairs through every point.
        /// </summary>
        internal List<float> StrokePoints { get; set; }

        /// <summary>
        /// Control point values of each span of a spline area, one entry per span; null for a
        /// straight area.
        /// </summary>
        internal double[] StartControlXValues { get; set; }

        internal double[] StartControlYValues { get; set; }

        internal double[] EndControlXValues { get; set; }

        internal double[] EndControlYValues { get; set; }

        /// <summary>
        /// Visible control points as x, y pairs, one pair per span; filled by OnLayout for a spline
        /// area.
        /// </summary>
        internal List<float> StartControlPoints { get; set; }

        internal List<float> EndControlPoints { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Called when the chart has to draw the segment.
        /// </summary>
        /// <param name="drawing">Drawing context of this chart.</param>
        internal override void OnDraw(Drawing drawing)
        {
            if (FillPoints == null || FillPoints.Count == 0)
                return;

            if (StartControlPoints == null || StartControlPoints.Count == 0)
            {
                drawing.DrawPath(FillPoints, StrokePoints, Paint);
                return;
            }

            // Without stroke points only the curved fill is drawn.
            if (StrokePoints == null)
                drawing.DrawPath(FillPoints, StartControlPoints, EndControlPoints, Paint);
            else
                drawing.DrawPath(FillPoints, StrokePoints, StartControlPoints, EndControlPoints, StartControlPoints, EndControlPoints, Paint);
        }

        /// <summary>
        /// Calculates the visible fill, stroke and control points of the segment.
        /// </summary>
        public override void OnLayout()
        {
            if (XValues == null || XValues.Length == 0)
                return;

            CalculateInteriorPoints();
            CalculateControlPoints();

            // The stroke is skipped for an empty colour or a non-positive width.
            StrokePoints = null;
            if (ChartColor.IsEmpty(StrokeColor) || StrokeWidth <= 0)
                return;

            CalculateStrokePoints();
        }

        /// <summary>
        /// Fill order is the baseline at the first x, then each point, then the baseline at the
        /// last x. The baseline is the x-axis crossing value, or 0 when that is NaN.
        /// </summary>
        void CalculateInteriorPoints()
        {
            var crossingValue = Series.ActualXAxis.ActualCrossingValue;
            var baseline = double.IsNaN(crossingValue) ? 0 : crossingValue;
            int count = XValues.Length;
            FillPoints = new List<float>();

            var startXValue = XValues[0];
            FillPoints.Add(Series.TransformToVisibleX(startXValue, baseline));
            FillPoints.Add(Series.TransformToVisibleY(startXValue, baseline));

            for (int i = 0; i < count; i++)
            {
                FillPoints.Add(Series.TransformToVisibleX(XValues[i], YValues[i]));
                FillPoints.Add(Series.TransformToVisibleY(XValues[i], YValues[i]));
            }

            var endXValue = XValues[count - 1];
            FillPoints.Add(Series.TransformToVisibleX(endXValue, baseline));
            FillPoints.Add(Series.TransformToVisibleY(endXValue, baseline));
        }

        /// <summary>
        /// The stroke runs along the top edge through every point.
        /// </summary>
        void CalculateStrokePoints()
        {
            StrokePoints = new List<float>();
            for (int i = 0; i < XValues.Length; i++)
            {
                StrokePoints.Add(Series.TransformToVisibleX(XValues[i], YValues[i]));
                StrokePoints.Add(Series.TransformToVisibleY(XValues[i], YValues[i]));
            }
        }

        /// <summary>
        /// Converts the control points of a spline area. A run of n points has n - 1 spans.
        /// </summary>
        void CalculateControlPoints()
        {
            StartControlPoints = null;
            EndControlPoints = null;
            if (StartControlXValues == null)
                return;

            StartControlPoints = new List<float>();
            EndControlPoints = new List<float>();
            int spans = Math.Min(XValues.Length - 1, StartControlXValues.Length);
            for (int i = 0; i < spans; i++)
            {
                StartControlPoints.Add(Series.TransformToVisibleX(StartControlXValues[i], StartControlYValues[i]));
                StartControlPoints.Add(Series.TransformToVisibleY(StartControlXValues[i], StartControlYValues[i]));
                EndControlPoints.Add(Series.TransformToVisibleX(EndControlXValues[i], EndControlYValues[i]));
                EndControlPoints.Add(Series.TransformToVisibleY(EndControlXValues[i], EndControlYValues[i]));
            }
        }

        /// <summary>
        /// Sets the x and y values of the segment and extends the series ranges.
        /// </summary>
        /// <param name="xValues">The x values of the segment.</param>
        /// <param name="yValues">The y values of the segment.</param>
        internal void SetData(List<double> xValues, List<double> yValues)
        {
            XValues = xValues.ToArray();
            YValues = yValues.ToArray();
            StartControlXValues = StartControlYValues = EndControlXValues = EndControlYValues = null;
            UpdateRange();
        }

        /// <summary>
        /// Sets the values of a spline area run together with the control points of its spans.
        /// </summary>
        internal void SetData(List<double> xValues, List<double> yValues, List<double> startControlXValues, List<double> startControlYValues, List<double> endControlXValues, List<double> endControlYValues)
        {
            XValues = xValues.ToArray();
            YValues = yValues.ToArray();
            StartControlXValues = startControlXValues.ToArray();
            StartControlYValues = startControlYValues.ToArray();
            EndControlXValues = endControlXValues.ToArray();
            EndControlYValues = endControlYValues.ToArray();
            UpdateRange();
        }

        /// <summary>
        /// Widens the series ranges by the non-NaN values of the run.
        /// </summary>
        void UpdateRange()
        {
            Empty = YValues.All(double.IsNaN);
            if (Empty)
                return;

            var yValues = YValues.Where(value => !double.IsNaN(value));
            Series.XRange += new DoubleRange(XValues.Min(), XValues.Max());
            Series.YRange += new DoubleRange(yValues.Min(), yValues.Max());
        }

        /// <summary>
        /// Gets the index of the data point at the touch position.
        /// </summary>
        /// <returns>Always -1; the area series hit-tests its points itself.</returns>
        internal override int GetDataPointIndex(float x, float y)
        {
            return -1;
        }

        /// <summary>
        /// The bounds span the full axis ranges, so every run of the series shares one gradient.
        /// </summary>
        internal override void SetGradientBoundRect()
        {
            var xAxis = Series.ActualXAxis;
            var yAxis = Series.ActualYAxis;
            float xStart = xAxis.ValueToPoint(xAxis.ActualRange.Start);
            float xEnd = xAxis.ValueToPoint(xAxis.ActualRange.End);
            float yStart = yAxis.ValueToPoint(yAxis.ActualRange.End);
            float yEnd = yAxis.ValueToPoint(yAxis.ActualRange.Start);
            GradientBounds = new System.Drawing.RectangleF(xStart, yStart, xEnd - xStart, yEnd - yStart);
        }

        #endregion
    }
}
