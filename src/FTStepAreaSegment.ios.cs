using System;
using System.Collections.Generic;
using System.Linq;
using UIKit;
namespace BriteZo.iOS
{
    /// <summary>
    /// One run of consecutive non-NaN points, drawn as a filled step shape with its stroke outline.
    /// </summary>
    public class FTStepAreaSegment : FTAreaSegment
    {
        /// <summary>
        /// Called when the chart has to draw the segment.
        /// </summary>
        /// <param name="drawing">Drawing context of this chart.</param>
        internal override void OnDraw(Drawing drawing)
        {
            drawing.DrawPath(FillPoints, StrokePoints, Paint);
        }

        /// <summary>
        /// Calculates the visual parameters of the segment.
        /// </summary>
        public override void OnLayout()
        {
            if (XValues == null)
                return;
            CalculateInteriorPoints();

            // The stroke is skipped for an empty colour or a non-positive width. In that case
            // StrokePoints is not rebuilt here.
            if (ChartColor.IsEmpty(StrokeColor) || StrokeWidth <= 0)
                return;

            CalculateStrokePoints();
        }

        /// <summary>
        /// Calculates the interior points for the step series.
        /// </summary>
        void CalculateInteriorPoints()
        {
            // Fill order is the baseline at the first x, then each point and a horizontal step to
            // the next x, then the baseline at the last x. For x 0,1,2 and y 5,3,4:
            // (0,b),(0,5),(1,5),(1,3),(2,3),(2,4),(2,4),(2,b). Needs at least one x value.
            var crossingValue = Series.ActualXAxis.ActualCrossingValue;
            int count = XValues.Count();
            FillPoints = new List<float>();

            // We need to add the base line coordinates similar to baseline coordinates for area series, otherwise when the points animate, the fill colour will not be rendered.
            var startXVal = XValues[0];
            FillPoints.Add(Series.TransformToVisibleX(startXVal, 0));
            // The baseline is the x-axis crossing value, or 0 when that is NaN.
            FillPoints.Add(Series.TransformToVisibleY(startXVal, double.IsNaN(crossingValue) ? 0 : crossingValue));

            for (int i = 0; i < count; i++)
            {
                var yValue = (double)YValues[i];
                // A NaN y is plotted at 0.
                var yPos = double.IsNaN(yValue) ? 0 : yValue;
                var xValue = XValues[i];

                FillPoints.Add(Series.TransformToVisibleX(xValue, yPos));
                FillPoints.Add(Series.TransformToVisibleY(xValue, yPos));

                // The last point has no next x, so its step collapses onto itself with zero
                // length.
                var nextXValue = XValues[count > i + 1 ? i + 1 : i];
                // We need to just draw horizontal lines until the point on x axis for all the points and last point is not to be added.
                float xPos = Series.TransformToVisibleX(nextXValue, yPos);
                float y2Pos = Series.TransformToVisibleY(nextXValue, yPos);

                if (i == count - 1)
                {
                    var endXval = XValues[i];
                    xPos = Series.TransformToVisibleX(endXval, yPos);
                    y2Pos = Series.TransformToVisibleY(endXval, yPos);
                }

                FillPoints.Add(xPos);
                FillPoints.Add(y2Pos);
            }

            // We need to add the base line coordinates similar to baseline coordinates for area series, so that when the points animate in y axis, the fill colour does not flicker on the chart.
            var endXValue = XValues[count - 1];
            FillPoints.Add(Series.TransformToVisibleX(endXValue, 0));
            FillPoints.Add(Series.TransformToVisibleY(endXValue, double.IsNaN(crossingValue) ? 0 : crossingValue));
        }

        /// <summary>
        /// Calculates the stroke points for the step series.
        /// </summary>
        void CalculateStrokePoints()
        {
            StrokePoints = new List<float>();
            var crossingValue = Series.ActualXAxis.ActualCrossingValue;

            FTStepAreaSeries stepAreaSeries = Series as FTStepAreaSeries;
            if (stepAreaSeries == null)
                return;

            // We need to add the base line coordinates similar to baseline coordinates for area series, otherwise when the points animate, the line is cut out at starting and ending of the area drawn below baseline.
            var startXVal = XValues[0];
            var startYVal = YValues[0];
            StrokePoints.Add(Series.TransformToVisibleX(startXVal, 0));
            StrokePoints.Add(Series.TransformToVisibleY(startXVal, double.IsNaN(crossingValue) ? 0 : crossingValue));

            var endXVal = XValues[XValues.Length - 1];
            var endYVal = YValues[YValues.Length - 1];
            float endX1 = stepAreaSeries.TransformToVisibleX(endXVal, endYVal);
            float endY1 = stepAreaSeries.TransformToVisibleY(endXVal, endYVal);

            // The outline is a thin band offset by half the stroke width. The x offset flips with
            // the sign of each point's y, and the y offset with the sign of the first y.
            float strokeWidth = stepAreaSeries.StrokeWidth / 2;

            for (int i = 0; i < XValues.Length; i++)
            {
                var xVal = XValues[i];
                var yVal = YValues[i];

                float xPos1 = stepAreaSeries.TransformToVisibleX(xVal, yVal);
                float yPos1 = stepAreaSeries.TransformToVisibleY(xVal, yVal);

                double nextXVal = XValues[XValues.Length > i + 1 ? i + 1 : i];

                float nextXPos = stepAreaSeries.TransformToVisibleX(nextXVal, yVal);
                float nextYPos = stepAreaSeries.TransformToVisibleY(nextXVal, yVal);

                // Here, we just draw a small rectangle which will fill the stroke color.
                StrokePoints.Add(xPos1 - (yVal >= 0 ? strokeWidth : -strokeWidth));
                StrokePoints.Add(yPos1 + (YValues[0] >= 0 ? strokeWidth : -strokeWidth));

                StrokePoints.Add(nextXPos - (yVal >= 0 ? strokeWidth : -strokeWidth));
                StrokePoints.Add(nextYPos + (YValues[0] >= 0 ? strokeWidth : -strokeWidth));
            }

            var YVal = YValues[YValues.Length - 1];

            var XVal = XValues[XValues.Length - 1];

            // The closing baseline point is added only when the last y is positive.
            if (YVal <= 0)
                return;

            // We need to add the base line coordinates similar to baseline coordinates for area series, so that when the points animate in y axis, the line is not cut out on the chart.
            StrokePoints.Add(Series.TransformToVisibleX(XVal, 0));
            StrokePoints.Add(Series.TransformToVisibleY(XVal, double.IsNaN(crossingValue) ? 0 : crossingValue));
        }

        /// <summary>
        /// Sets the x and y values of the segment and extends the series ranges.
        /// </summary>
        /// <param name="xValues">The x values of the segment.</param>
        /// <param name="yValues">The y values of the segment.</param>
        internal void SetData(List<double> xValues, List<double> yValues)
        {
            // Both lists are copied into arrays owned by the segment. yValues must not be longer
            // than xValues, or the copy throws.
            int count = xValues.Count;
            YValues = new double[count];
            XValues = new double[count];
            xValues.CopyTo(XValues, 0);
            yValues.CopyTo(YValues, 0);

            // LINQ Min returns NaN if any value is NaN, so the smallest non-NaN value is used
            // instead: [NaN,3,5] gives 3. All-NaN gives 0, and a zero minimum is replaced by the
            // y-axis visible start. An empty array throws here.
            var minY = YValues.Min();
            var actualMinY = double.IsNaN(minY)
                ? (YValues.Any() ? YValues.Where(value => !double.IsNaN(value)).DefaultIfEmpty().Min() : 0)
                : minY;
            var startY = actualMinY == 0 ? Series.ActualYAxis.VisibleRange.Start : actualMinY;

            Series.XRange += new DoubleRange(XValues.Min(), XValues.Max());
            Series.YRange += new DoubleRange(startY, YValues.Max());
        }

        /// <summary>
        /// Gets the index of the data point at the touch position.
        /// </summary>
        /// <param name="x">x touch position.</param>
        /// <param name="y">y touch position.</param>
        /// <returns>Always -1, as step area segments do not hit-test individual points.</returns>
        internal override int GetDataPointIndex(float x, float y)
        {
            return -1;
        }
    }
}
