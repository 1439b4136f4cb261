/*
 * SetData copies the highs, the lows and their control points into arrays and widens the series
 * ranges. OnLayout turns both splines into screen points and joins them into a closed fill
 * outline. OnDraw fills that outline and strokes each spline on its own. Screen points exist only
 * after OnLayout, so drawing before layout draws nothing.
 */
using System.Collections.Generic;

namespace BriteZo.iOS
{
    /// <summary>
    /// A run of a spline range area: the region between the spline through the highs and the spline through
    /// the lows, each span a cubic curve between its start and end control points, drawn as a polygon of
    /// points taken along the curves and outlined along both splines.
    /// </summary>
    public class FTSplineRangeAreaSegment : BriteZoSegment
    {
        /// <summary>
        /// With 10 steps, a run of 3 points has 2 spans and yields 1 + 20 = 21 screen points per
        /// curve.
        /// </summary>
        const int StepsPerSpan = 10;

        double[] xValues, highValues, highStartXs, highStartYs, highEndXs, highEndYs;

        double[] lowValues, lowStartXs, lowStartYs, lowEndXs, lowEndYs;

        internal List<float> FillPoints { get; private set; }

        internal List<float> HighStrokePoints { get; private set; }

        internal List<float> LowStrokePoints { get; private set; }

        internal void SetData(List<double> xValues, List<double> highValues, List<double> highStartXs, List<double> highStartYs, List<double> highEndXs, List<double> highEndYs, List<double> lowValues, List<double> lowStartXs, List<double> lowStartYs, List<double> lowEndXs, List<double> lowEndYs)
        {
            // The lists are copied, so later changes to the caller's lists do not reach the
            // segment.
            this.xValues = xValues.ToArray();
            this.highValues = highValues.ToArray();
            this.highStartXs = highStartXs.ToArray();
            this.highStartYs = highStartYs.ToArray();
            this.highEndXs = highEndXs.ToArray();
            this.highEndYs = highEndYs.ToArray();
            this.lowValues = lowValues.ToArray();
            this.lowStartXs = lowStartXs.ToArray();
            this.lowStartYs = lowStartYs.ToArray();
            this.lowEndXs = lowEndXs.ToArray();
            this.lowEndYs = lowEndYs.ToArray();
            Empty = this.xValues.Length == 0;
            if (!Empty)
            {
                Series.XRange += DoubleRange.Union(this.xValues);
                // The Y range spans both the highs and the lows, so the whole band fits on the
                // axis.
                Series.YRange += DoubleRange.Union(this.highValues) + DoubleRange.Union(this.lowValues);
            }
        }

        public override void OnLayout()
        {
            if (Empty)
            {
                return;
            }

            HighStrokePoints = Curve(highValues, highStartXs, highStartYs, highEndXs, highEndYs);
            LowStrokePoints = Curve(lowValues, lowStartXs, lowStartYs, lowEndXs, lowEndYs);
            // The fill goes forward along the highs and then back along the lows. Highs A, B, C
            // and lows a, b, c give the outline A B C c b a.
            FillPoints = new List<float>(HighStrokePoints);
            // The loop steps back one x, y pair at a time, starting at Count - 2, so each pair
            // keeps its x-then-y order.
            for (int i = LowStrokePoints.Count - 2; i >= 0; i -= 2)
            {
                FillPoints.Add(LowStrokePoints[i]);
                FillPoints.Add(LowStrokePoints[i + 1]);
            }
        }

        internal override void OnDraw(Drawing drawing)
        {
            if (Empty || FillPoints == null)
            {
                return;
            }

            bool stroke = !ChartColor.IsEmpty(StrokeColor) && StrokeWidth > 0;
            // The first call fills the band and strokes only the high curve; the second strokes
            // only the low curve. The end edges joining the two curves are never stroked.
            drawing.DrawPath(FillPoints, stroke ? HighStrokePoints : null, Paint);
            if (stroke)
            {
                drawing.DrawPath(null, LowStrokePoints, Paint);
            }
        }

        internal override int GetDataPointIndex(float x, float y)
        {
            // This segment never reports a touched data point.
            return -1;
        }

        /// <summary>
        /// Screen points along the curve through the values: the first point, then StepsPerSpan points of
        /// each cubic span.
        /// </summary>
        List<float> Curve(double[] values, double[] startXs, double[] startYs, double[] endXs, double[] endYs)
        {
            // OnLayout returns early when Empty, so xValues[0] exists here.
            var points = new List<float> { Series.TransformToVisibleX(xValues[0], values[0]), Series.TransformToVisibleY(xValues[0], values[0]) };
            // The span count is capped by both the number of points and the number of control
            // points.
            for (int span = 0; span < xValues.Length - 1 && span < startXs.Length; span++)
            {
                for (int step = 1; step <= StepsPerSpan; step++)
                {
                    // Step 0 is skipped because it is the same as the end point of the previous
                    // span.
                    double t = (double)step / StepsPerSpan;
                    double u = 1 - t;
                    // This is the cubic Bézier formula: at t = 0.5 the weights are 1/8, 3/8, 3/8
                    // and 1/8, and at t = 1 it lands on the next data point.
                    double x = u * u * u * xValues[span] + 3 * u * u * t * startXs[span] + 3 * u * t * t * endXs[span] + t * t * t * xValues[span + 1];
                    double y = u * u * u * values[span] + 3 * u * u * t * startYs[span] + 3 * u * t * t * endYs[span] + t * t * t * values[span + 1];
                    points.Add(Series.TransformToVisibleX(x, y));
                    points.Add(Series.TransformToVisibleY(x, y));
                }
            }

            return points;
        }
    }
}
