/*
 * Builds a spline-smoothed range area from paired high and low values and gives it a reveal
 * animation. CreateSegments first computes spline coefficients for both the high and the low
 * values with the algorithm chosen by SplineType. It then derives one pair of Bézier control
 * points for each gap between neighbouring points and stores them in parallel arrays. The private
 * CreateSegment overload walks the data again and groups consecutive points whose high and low
 * values are both numbers into runs. It hands each run, with its control points, to a new
 * FTSplineRangeAreaSegment that is added to Segments.
 */
using System.Collections.Generic;
using System.Drawing;
using UIKit;
using CoreAnimation;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace BriteZo.iOS
{
    /// <summary>
    /// Uses HighValues, LowValues, DataCount and the spline helpers from its base types; only
    /// segment building, the segment factory and the animation are defined here.
    /// </summary>
    public class FTSplineRangeAreaSeries : FTRangeAreaSeries
    {

        #region SplineType Property
        /// <summary>
        /// Backing field for SplineType; until it is set it holds the enum's zero value, and
        /// CreateSegments treats any value other than Monotonic or Cardinal as a natural spline.
        /// </summary>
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
                // Assigning the current type is a no-op, so nothing is invalidated and no update
                // is queued.
                if (splineType == value)
                {
                    return;
                }
                else
                {
                    splineType = value;
                    // A real change clears SegmentsCreated before ScheduleUpdateArea runs, so the
                    // scheduled update starts with that flag already false.
                    SegmentsCreated = false;
                    ScheduleUpdateArea();
                }
            }
        }
        #endregion

        /// <summary>
        /// Rebuilds curve data from the current X, high and low values and then rebuilds trendline
        /// segments; it returns without doing anything when there are no X values.
        /// </summary>
        public override void CreateSegments()
        {
            List<double> xValues = GetXValues();
            if (xValues == null || xValues.Count == 0)
                return;

            // There is one slot per gap between neighbouring points. With DataCount 5 each array
            // holds 4 entries; with DataCount 1 the arrays are empty, the loop below is skipped,
            // and only the single point reaches CreateSegment.
            int length = DataCount - 1;
            double[] highStartControlXList = new double[length];
            double[] highStartControlYList = new double[length];
            double[] lowStartControlXList = new double[length];
            double[] lowStartControlYList = new double[length];
            double[] highEndControlXList = new double[length];
            double[] highEndControlYList = new double[length];
            double[] lowEndControlXList = new double[length];
            double[] lowEndControlYList = new double[length];

            // dM is filled only in the monotonic branch; it stays null for the cardinal and
            // natural cases, which the first test inside the loop relies on.
            double[] dM = null;
            double[] highValsPoints;
            double[] lowValsPoints;
            // Monotonic and Cardinal use their own helpers; every other SplineType falls through
            // to the natural spline, which works from the Y values alone.
            if (this.SplineType == SplineType.Monotonic)
            {
                highValsPoints = GetMonotonicSpline(xValues, HighValues, out dM);
                lowValsPoints = GetMonotonicSpline(xValues, LowValues, out dM);
            }
            else if (this.SplineType == SplineType.Cardinal)
            {
                highValsPoints = GetCardinalSpline(xValues, HighValues);
                lowValsPoints = GetCardinalSpline(xValues, LowValues);
            }
            else
            {
                highValsPoints = NaturalSpline(HighValues);
                lowValsPoints = NaturalSpline(LowValues);

            }
            for (int i = 0; i < length; i++)
            {
                double x = xValues[i];
                var highYval = HighValues[i];
                var lowYval = LowValues[i];
                var nextX = xValues[i + 1];
                var nextHighYval = HighValues[i + 1];
                var nextLowYval = LowValues[i + 1];

                List<double> highControlPoints, lowControlPoints;
                // The monotonic overload also takes dM[i]. If dM came back null or empty, a
                // monotonic series fails the cardinal test as well and ends up in the index-based
                // natural overload.
                if (dM != null && this.SplineType == SplineType.Monotonic && dM.Length > 0)
                {
                    highControlPoints = CalculateControlPoints(x, highYval, nextX, nextHighYval, highValsPoints[i], highValsPoints[i + 1], dM[i]);
                    lowControlPoints = CalculateControlPoints(x, lowYval, nextX, nextLowYval, lowValsPoints[i], lowValsPoints[i + 1], dM[i]);
                }
                else if (this.SplineType == SplineType.Cardinal)
                {
                    highControlPoints = CalculateControlPoints(x, highYval, nextX, nextHighYval, highValsPoints[i], highValsPoints[i + 1]);
                    lowControlPoints = CalculateControlPoints(x, lowYval, nextX, nextLowYval, lowValsPoints[i], lowValsPoints[i + 1]);
                }
                else
                {
                    // The natural overload receives the whole value list and the gap index i
                    // instead of the two neighbouring points.
                    highControlPoints = CalculateControlPoints(HighValues, highValsPoints[i], highValsPoints[i + 1], i);
                    lowControlPoints = CalculateControlPoints(LowValues, lowValsPoints[i], lowValsPoints[i + 1], i);
                }
                // Each returned list is read as start control X, start control Y, end control X
                // and end control Y for the curve from point i to point i + 1.
                highStartControlXList[i] = highControlPoints[0];
                highStartControlYList[i] = highControlPoints[1];

                lowStartControlXList[i] = lowControlPoints[0];
                lowStartControlYList[i] = lowControlPoints[1];

                highEndControlXList[i] = highControlPoints[2];
                highEndControlYList[i] = highControlPoints[3];

                lowEndControlXList[i] = lowControlPoints[2];
                lowEndControlYList[i] = lowControlPoints[3];
            }

            // High and low arrays are passed together because each output segment carries both
            // edges of the band for the same run of points.
            CreateSegment(xValues, HighValues, highStartControlXList, highStartControlYList, highEndControlXList,
                highEndControlYList, LowValues, lowStartControlXList, lowStartControlYList, lowEndControlXList, lowEndControlYList);

            CreateTrendlineSegments();
        }

        #region Overrides

        #region CreateSegment

        /// <summary>
        /// Factory used by the run splitter below, which keeps the result only when it is an
        /// FTSplineRangeAreaSegment.
        /// </summary>
        protected override BriteZoSegment CreateSegment()
        {
            return new FTSplineRangeAreaSegment();
        }

        #endregion

        /// <summary>
        /// Return the animation for segment based on animationType.
        /// </summary>
        /// <param name="segment">Segment.</param>
        /// <returns>The animation for segment.</returns>
        protected internal override CAAnimation AnimationForSegment(BriteZoSegment segment)
        {
            // An animation from the base class takes priority; the reveal below is built only when
            // the base returns null.
            CAAnimation seriesAnimation = base.AnimationForSegment(segment);
            if (seriesAnimation != null)
                return seriesAnimation;


            // The segment is used as an FTSplineRangeAreaSegment, and its EnableAnimation flag can
            // switch the reveal off entirely.
            var splineSegment = segment as FTSplineRangeAreaSegment;
            if (!splineSegment.EnableAnimation)
                return null;

            // In the default case (not transposed, X axis not inversed), the animation layer is
            // pinned at its top-left corner and its width is animated, so the area appears from
            // left to right.
            var size = splineSegment.SegmentBounds.Size;
            splineSegment.ActualAnimationLayer.AnchorPoint = new CGPoint(0, 0);
            splineSegment.ActualAnimationLayer.Position = new CGPoint(0, 0);

            NSString animationKeyPath = new NSString("bounds.size.width");
            NSObject fromValue = NSObject.FromObject(size.Width);
            NSObject toValue = NSObject.FromObject(0);

            if (IsActualTransposed)
            {
                // Transposed with an inversed X axis keeps the top-left anchor but animates the
                // height, so the area grows downward from the top edge.
                if (ActualXAxis.Inversed)
                {
                    animationKeyPath = new NSString("bounds.size.height");
                    fromValue = NSObject.FromObject(size.Height);
                    toValue = NSObject.FromObject(0);
                }
                else
                {
                    // Transposed without inversion pins the bottom-left corner and animates the
                    // whole bounds from a zero-height rect at y = height to the full rect, so the
                    // area grows upward.
                    splineSegment.ActualAnimationLayer.AnchorPoint = new CGPoint(0, 1);
                    splineSegment.ActualAnimationLayer.Position = new CGPoint(0, size.Height);
                    animationKeyPath = new NSString("bounds");
                    var toBounds = new CGRect(0, size.Height, size.Width, 0);
                    fromValue = NSObject.FromObject(new CGRect(0, 0, size.Width, size.Height));
                    toValue = NSObject.FromObject(toBounds);
                }
            }
            else if (ActualXAxis.Inversed)
            {
                // An inversed X axis without transposition pins the right edge and animates from a
                // zero-width rect at x = width to the full rect, so the area grows from right to
                // left.
                splineSegment.ActualAnimationLayer.AnchorPoint = new CGPoint(1, 0);
                splineSegment.ActualAnimationLayer.Position = new CGPoint(size.Width, 0);
                animationKeyPath = new NSString("bounds");
                var toBounds = new CGRect(size.Width, 0, 0, size.Height);
                fromValue = NSObject.FromObject(new CGRect(0, 0, size.Width, size.Height));
                toValue = NSObject.FromObject(toBounds);
            }
            var revealAnimation = CABasicAnimation.FromKeyPath(animationKeyPath);

            revealAnimation.Duration = splineSegment.AnimationDuration;
            // From takes toValue and To takes fromValue, so every case runs from the collapsed
            // size to the full size; for a 300-wide segment the width goes from 0 to 300.
            revealAnimation.From = toValue;
            revealAnimation.To = fromValue;
            // Keeping the animation after completion, together with FillMode Both, holds the
            // collapsed value before the start and the full value after the end.
            revealAnimation.RemovedOnCompletion = false;
            revealAnimation.FillMode = CAFillMode.Both;
            revealAnimation.TimingFunction = CAMediaTimingFunction.FromName(CAMediaTimingFunction.EaseInEaseOut);
            return revealAnimation;
        }

        #endregion


        /// <summary>
        /// Splits the points into runs where both high and low are numbers and creates one segment
        /// per run. For example, with DataCount 5 and a NaN high at index 2, the first run gets x0
        /// and x1 with controls for gaps 0 and 1 and is emitted at i = 2. The second run gets x3
        /// and x4 with controls for gap 3 only and is emitted at i = 4, the last index.
        /// </summary>
        void CreateSegment(IList<double> xVals,
           IList<double> highVals, double[] highStartPointsX, double[] highStartPointsY, double[] highEndPointsX,
           double[] highEndPointsY, IList<double> lowVals, double[] lowStartPointsX, double[] lowStartPointsY,
           double[] lowEndPointsX, double[] lowEndPointsY)
        {
            List<double> xValues = null;
            List<double> yValues = null;
            List<double> startXs = null;
            List<double> startYs = null;
            List<double> endXs = null;
            List<double> endYs = null;
            List<double> lowYValues = null;
            List<double> lowStartXs = null;
            List<double> lowStartYs = null;
            List<double> lowEndXs = null;
            List<double> lowEndYs = null;
            for (int i = 0; i < this.DataCount; i += 1)
            {
                var highyval = this.HighValues[i];
                var lowyval = this.LowValues[i];

                if (!double.IsNaN(highyval) && !double.IsNaN(lowyval))
                {
                    // The lists are created at the first valid point of a run, so a null xValues
                    // means no run is open.
                    if (xValues == null)
                    {
                        xValues = new List<double>();
                        yValues = new List<double>();
                        startXs = new List<double>();
                        startYs = new List<double>();
                        endXs = new List<double>();
                        endYs = new List<double>();
                        lowYValues = new List<double>();
                        lowStartXs = new List<double>();
                        lowStartYs = new List<double>();
                        lowEndXs = new List<double>();
                        lowEndYs = new List<double>();
                    }

                    xValues.Add(xVals[i]);
                    yValues.Add(highVals[i]);
                    lowYValues.Add(lowVals[i]);

                    // The last point has no following gap, so it adds a point but no control
                    // entries. Every other valid point adds the controls toward its successor,
                    // even when that successor is NaN.
                    if (i != this.DataCount - 1)
                    {
                        startXs.Add(highStartPointsX[i]);
                        startYs.Add(highStartPointsY[i]);
                        endXs.Add(highEndPointsX[i]);
                        endYs.Add(highEndPointsY[i]);

                        lowStartXs.Add(lowStartPointsX[i]);
                        lowStartYs.Add(lowStartPointsY[i]);
                        lowEndXs.Add(lowEndPointsX[i]);
                        lowEndYs.Add(lowEndPointsY[i]);
                    }
                }

                // A run is closed either by a NaN in high or low or by reaching the last index,
                // which flushes the final run.
                if (double.IsNaN(highyval) || double.IsNaN(lowyval) || i == (this.DataCount - 1))
                {
                    if (xValues != null)
                    {
                        if (this.CreateSegment() is FTSplineRangeAreaSegment splineSegment)
                        {
                            splineSegment.Series = this;
                            splineSegment.SetData(xValues, yValues, startXs, startYs,
                                endXs, endYs, lowYValues, lowStartXs, lowStartYs, lowEndXs, lowEndYs);
                            Segments.Add(splineSegment);
                        }
                        // Clearing the lists after the flush makes the next valid point open a
                        // fresh run with new lists instead of appending to the emitted ones.
                        lowEndYs = null;
                        lowEndXs = null;
                        lowStartYs = null;
                        lowStartXs = null;
                        lowYValues = null;
                        endYs = null;
                        endXs = null;
                        startYs = null;
                        startXs = null;
                        xValues = null;
                        yValues = null;
                    }
                }

                if (double.IsNaN(highyval) || double.IsNaN(lowyval))
                {
                    xValues = new List<double> { xVals[i] };
                    yValues = new List<double> { highVals[i] };
                    startXs = new List<double>();
                    startYs = new List<double>();
                    endXs = new List<double>();
                    endYs = new List<double>();
                    lowYValues = new List<double> { lowVals[i] };
                    lowStartXs = new List<double>();
                    lowStartYs = new List<double>();
                    lowEndXs = new List<double>();
                    lowEndYs = new List<double>();

                    FTSplineRangeAreaSegment segment = (FTSplineRangeAreaSegment)this.CreateSegment();
                    segment.Series = this;
                    segment.SetData(xValues, yValues, startXs, startYs,
                                endXs, endYs, lowYValues, lowStartXs, lowStartYs, lowEndXs, lowEndYs);
                    lowEndYs = null;
                    lowEndXs = null;
                    lowStartYs = null;
                    lowStartXs = null;
                    lowYValues = null;
                    endYs = null;
                    endXs = null;
                    startYs = null;
                    startXs = null;
                    xValues = null;
                    yValues = null;
                }
            }
        }
    }
}
