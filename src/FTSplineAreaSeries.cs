using System;
using System.Collections.Generic;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Area series whose top edge is a spline curve through the points. Runs of non-NaN points
    /// become separate area segments, so a NaN leaves a gap.
    /// </summary>
    public class FTSplineAreaSeries : FTAreaSeries
    {
        #region SplineType Property

        SplineType splineType;

        /// <summary>
        /// Gets or sets the type of the spline.
        /// </summary>
        /// <value>The type of the spline.</value>
        public SplineType SplineType
        {
            get
            {
                return splineType;
            }
            set
            {
                if (splineType == value)
                    return;

                splineType = value;
                // Forces the control points to be rebuilt for the new curve type on the next
                // update.
                SegmentsCreated = false;
                ScheduleUpdateArea();
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Computes the control points of every span over the whole series, then splits the data
        /// into runs of non-NaN points, one area segment per run.
        /// </summary>
        public override void CreateSegments()
        {
            List<double> xValues = GetXValues();
            if (xValues == null || xValues.Count == 0)
                return;

            // There is one curve span between each pair of neighbouring points.
            int length = DataCount - 1;
            var startControlX = new double[Math.Max(length, 0)];
            var startControlY = new double[Math.Max(length, 0)];
            var endControlX = new double[Math.Max(length, 0)];
            var endControlY = new double[Math.Max(length, 0)];

            if (length > 0)
            {
                double[] dM = null;
                double[] valsPoints;
                if (SplineType == SplineType.Monotonic)
                    valsPoints = GetMonotonicSpline(xValues, YValues, out dM);
                else if (SplineType == SplineType.Cardinal)
                    valsPoints = GetCardinalSpline(xValues, YValues);
                else
                    valsPoints = NaturalSpline(YValues);

                for (int i = 0; i < length; i++)
                {
                    List<double> controlPoints;
                    if (dM != null && SplineType == SplineType.Monotonic && dM.Length > 0)
                        controlPoints = CalculateControlPoints(xValues[i], YValues[i], xValues[i + 1], YValues[i + 1], valsPoints[i], valsPoints[i + 1], dM[i]);
                    else if (SplineType == SplineType.Cardinal)
                        controlPoints = CalculateControlPoints(xValues[i], YValues[i], xValues[i + 1], YValues[i + 1], valsPoints[i], valsPoints[i + 1]);
                    else
                        controlPoints = CalculateControlPoints(YValues, valsPoints[i], valsPoints[i + 1], i);

                    // Each control point list holds [startX, startY, endX, endY] for the span from
                    // point i to point i + 1.
                    startControlX[i] = controlPoints[0];
                    startControlY[i] = controlPoints[1];
                    endControlX[i] = controlPoints[2];
                    endControlY[i] = controlPoints[3];
                }
            }

            List<double> xRun = null, yRun = null, startXRun = null, startYRun = null, endXRun = null, endYRun = null;
            for (int i = 0; i < DataCount; i++)
            {
                if (!double.IsNaN(YValues[i]))
                {
                    if (xRun == null)
                    {
                        xRun = new List<double>();
                        yRun = new List<double>();
                        startXRun = new List<double>();
                        startYRun = new List<double>();
                        endXRun = new List<double>();
                        endYRun = new List<double>();
                    }

                    xRun.Add(xValues[i]);
                    yRun.Add(YValues[i]);

                    // A span is part of the run only when its end point is part of it too.
                    if (i < length && !double.IsNaN(YValues[i + 1]))
                    {
                        startXRun.Add(startControlX[i]);
                        startYRun.Add(startControlY[i]);
                        endXRun.Add(endControlX[i]);
                        endYRun.Add(endControlY[i]);
                    }
                }

                // A gap, or reaching the last point, closes the run collected so far.
                if ((double.IsNaN(YValues[i]) || i == DataCount - 1) && xRun != null)
                {
                    if (CreateSegment() is FTAreaSegment segment)
                    {
                        segment.Series = this;
                        segment.SetData(xRun, yRun, startXRun, startYRun, endXRun, endYRun);
                        Segments.Add(segment);
                    }

                    xRun = yRun = startXRun = startYRun = endXRun = endYRun = null;
                }
            }

            CreateTrendlineSegments();
        }

        #endregion
    }
}
