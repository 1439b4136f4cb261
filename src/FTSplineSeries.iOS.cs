/*
 * Draws a line series as a chain of cubic Bézier curves, one per pair of neighbouring points, and
 * supplies its hit testing, gradient endpoints and reveal animation. CreateSegments computes
 * spline coefficients with the algorithm chosen by SplineType and turns them into control points
 * for each gap. For each gap it either updates the existing FTSplineSegment at that index or
 * appends a new one. SeriesContainsPoint reuses those segments: it redraws the curves next to the
 * nearest data point, strokes them to a minimum width and tests the touch against that outline.
 * LineWidth is a view over StrokeWidth, and changing Dashes asks the renderer to redraw.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using UIKit;
using CoreAnimation;
using CoreGraphics;
using Foundation;

namespace BriteZo.iOS
{
    public class FTSplineSeries : FTXyDataSeries
    {
        #region private members

        SplineType splineType;
        /// <summary>
        /// The dash pattern is only stored here; setting it through Dashes marks SeriesRenderer for
        /// redisplay.
        /// </summary>
        NSArray dashes;

        #endregion

        #region Constructor

        public FTSplineSeries()
        {
            // Starts with a 2-point stroke, which LineWidth writes through to StrokeWidth.
            LineWidth = 2;
        }
        #endregion

        #region Properties

        #region SplineType Property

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
                // Assigning the current type does nothing; a real change clears SegmentsCreated
                // and then schedules an area update.
                if (splineType == value)
                {
                    return;
                }
                else
                {
                    splineType = value;
                    SegmentsCreated = false;
                    ScheduleUpdateArea();
                }
            }
        }

        #endregion

        #endregion

        #region Overrides

        #region CreateSegment

        /// <summary>
        /// Rebuilds curve segment data and then trendline segments; it returns without changes when
        /// there are no X values.
        /// </summary>
        public override void CreateSegments()
        {
            List<double> xValues = GetXValues();
            if (xValues == null || xValues.Count == 0)
                return;

            double[] dM = null;
            if (DataCount == 1)
            {
                // A lone point has no neighbour to curve toward, so its segment gets the point
                // followed by six NaNs in the control and end positions of the eight-value layout.
                this.CreateSegment(new double[] { xValues[0], this.YValues[0], double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, });
            }
            else
            {

                // Monotonic and Cardinal use their own helpers; any other SplineType uses the
                // natural spline over the Y values alone.
                double[] valsPoints;
                if (this.SplineType == SplineType.Monotonic)
                    valsPoints = GetMonotonicSpline(xValues, YValues, out dM);
                else if (this.SplineType == SplineType.Cardinal)
                    valsPoints = GetCardinalSpline(xValues, YValues);
                else
                    valsPoints = NaturalSpline(YValues);
                for (int i = 0; i < DataCount - 1; i++)
                {
                    var x = xValues[i];
                    var yval1 = YValues[i];
                    var nextX = xValues[i + 1];
                    var nextyval = YValues[i + 1];
                    List<double> controlPoints;
                    // The monotonic overload needs dM[i]; if dM is null or empty, a monotonic
                    // series drops through to the natural, index-based overload.
                    if (dM != null && this.SplineType == SplineType.Monotonic && dM.Length > 0)
                        controlPoints = CalculateControlPoints(x, yval1, nextX, nextyval,
                            valsPoints[i], valsPoints[i + 1], dM[i]);
                    else if (this.SplineType == SplineType.Cardinal)
                        controlPoints = CalculateControlPoints(x, yval1, nextX, nextyval,
                            valsPoints[i], valsPoints[i + 1]);
                    else
                        controlPoints = CalculateControlPoints(YValues, valsPoints[i],
                            valsPoints[i + 1], i);

                    // Existing segments are updated in place by index, and new ones are appended
                    // only past the current count. Each data array is x1, y1, start control x and
                    // y, end control x and y, x2, y2.
                    if (i < Segments.Count)
                        Segments[i].SetData(new double[] { x, yval1, controlPoints[0], controlPoints[1], controlPoints[2], controlPoints[3], nextX, nextyval, });
                    else
                        this.CreateSegment(new double[] { x, yval1, controlPoints[0], controlPoints[1], controlPoints[2], controlPoints[3], nextX, nextyval, });
                }
            }

            CreateTrendlineSegments();
        }

        /// <summary>
        /// Adds the segment only when the factory yields an FTSplineSegment, after linking it to
        /// this series and loading its eight values.
        /// </summary>
        void CreateSegment(double[] values)
        {
            if (this.CreateSegment() is FTSplineSegment segment)
            {
                segment.Series = this;
                segment.SetData(values);
                Segments.Add(segment);
            }
        }


        protected override BriteZoSegment CreateSegment()
        {
            return new FTSplineSegment();
        }

        internal override PointF CalculateDataMarkerLabelPosition(DataMarkerLabel dataMarkerLabel, SizeF labelSize,
            PointF labelPoint, float padding, bool isCustomView)
        {
            // Label placement is delegated to the routine for continuous series.
            return CalculateDataMarkerLabelPositionForContinuousSeries(dataMarkerLabel, labelSize, labelPoint, padding, isCustomView);
        }

        internal override bool IsIndividualSegment()
        {
            return false;
        }

        #endregion

        #region GetGradientBounds

        /// <summary>
        /// Maps the gradient's relative start point onto the segment's GradientBounds; a null
        /// segment yields the origin.
        /// </summary>
        protected internal override CGPoint GetGradientStartPoint(BriteZoSegment segment)
        {
            if (segment == null)
                return new CGPoint(0, 0);

            var bounds = segment.GradientBounds;
            var gradientStartPoint = segment.GradientColor.ActualStartPoint;
            // NaN coordinates default to the left middle (0, 0.5). With bounds at (10, 20) sized
            // 100×40 and both coordinates NaN, the result is (10 + 0, 20 + 20) = (10, 40).
            var actualStartPointX = float.IsNaN(gradientStartPoint.X) ? 0 : gradientStartPoint.X;
            var actualStartPointY = float.IsNaN(gradientStartPoint.Y) ? 0.5f : gradientStartPoint.Y;
            if (!IsActualTransposed)
            {
                return new CGPoint(bounds.Left + bounds.Width * actualStartPointX, (bounds.Top + bounds.Height * actualStartPointY));
            }

            // When transposed, the roles swap: X comes from Top plus a share of Height and Y from
            // Left plus a share of Width, giving (40, 10) for the same bounds.
            return new CGPoint(bounds.Top + bounds.Height * actualStartPointY, (bounds.Left + bounds.Width * actualStartPointX));
        }

        protected internal override CGPoint GetGradientEndPoint(BriteZoSegment segment)
        {
            if (segment == null)
                return new CGPoint(0, 0);

            var bounds = segment.GradientBounds;
            var gradientEndPoint = segment.GradientColor.ActualEndPoint;
            // NaN end coordinates default to the right middle (1, 0.5); the same bounds give (110,
            // 40), so the default gradient runs horizontally across the bounds.
            var actualEndPointX = float.IsNaN(gradientEndPoint.X) ? 1 : gradientEndPoint.X;
            var actualEndPointY = float.IsNaN(gradientEndPoint.Y) ? 0.5f : gradientEndPoint.Y;
            if (!IsActualTransposed)
            {
                return new CGPoint(bounds.Left + bounds.Width * actualEndPointX, bounds.Top + bounds.Height * actualEndPointY);
            }

            return new CGPoint(bounds.Top + bounds.Height * actualEndPointY, bounds.Left + bounds.Width * actualEndPointX);
        }

        #endregion


        #region LineWidth

        /// <summary>
        /// Gets or sets the width of the line.
        /// </summary>
        /// <value>The width of the line.</value>
        public nfloat LineWidth
        {
            get
            {
                // Reading returns StrokeWidth and writing stores a float cast of the value, so
                // LineWidth and StrokeWidth always match.
                return StrokeWidth;
            }
            set
            {
                StrokeWidth = (float)value;
            }
        }

        #endregion

        #region Dashes

        /// <summary>
        /// Gets or sets the dashes.
        /// </summary>
        /// <value>The dashes.</value>
        public NSArray Dashes
        {
            get { return dashes; }
            set
            {
                // Assigning the current array is ignored; otherwise the series renderer is marked
                // for redisplay.
                if (dashes == value) return;
                dashes = value;
                this.SeriesRenderer.SetNeedsDisplay();
            }
        }


        #endregion

        /// <summary>
        /// Returns the index of the first non-NaN point whose 30×30 box, centred on its visible
        /// position, contains the hit point, or DataCount + 1 when no box does.
        /// </summary>
        public override int DataPointIndexAtPoint(CGPoint hitPoint)
        {
            var rect = LayerFrame;
            var layerOrigin = rect.Location;
            // The hit point is shifted into layer-local coordinates so it can be compared with the
            // results of TransformToVisibleX/Y.
            hitPoint.X = hitPoint.X - layerOrigin.X;
            hitPoint.Y = hitPoint.Y - layerOrigin.Y;

            double x;
            var xVals = GetXValues();
            for (int index = 0; index < YValues.Count; index += 1)
            {
                var yValue = YValues[index];
                var hitPointSize = 30;
                if (!double.IsNaN(yValue))
                {
                    // Indexed series place points by their index instead of their X value.
                    x = !IsIndexed ? xVals[index] : index;
                    var xPosition = TransformToVisibleX(x, yValue);
                    var yPosition = TransformToVisibleY(x, yValue);
                    // hitPointSize / 2 is the integer 15, so a point drawn at (100, 50) gets the
                    // box (85, 35, 30, 30), and a hit at (110, 60) matches.
                    rect = new CGRect(xPosition - hitPointSize / 2, yPosition - hitPointSize / 2, hitPointSize, hitPointSize);
                    if (rect.Contains(hitPoint))
                    {
                        // The original, unshifted point must also lie inside LayerFrame, so a hit
                        // inside a point's box but outside the plotted layer is rejected.
                        rect = LayerFrame;
                        if (rect.Contains(new CGPoint(hitPoint.X + layerOrigin.X, hitPoint.Y + layerOrigin.Y)))
                        {
                            return index;
                        }

                    }
                }
            }
            // DataCount + 1 is beyond every valid index and signals that nothing was hit.
            return DataCount + 1;
        }

        /// <summary>
        /// Tests the curve itself when the base test fails.
        /// </summary>
        public override bool SeriesContainsPoint(CGPoint point)
        {
            if (base.SeriesContainsPoint(point))
                return true;
            if (this.DataCount == 0)
                return false;
            var item = this.FindNearestChartPoint((float)point.X, (float)point.Y);
            if (item == null || ActualData == null)
                return false;
            // TooltipDataPointIndex is set here even when a later check returns false.
            TooltipDataPointIndex = ActualData.IndexOf(item);
            if (TooltipDataPointIndex < 0 || double.IsNaN(YValues[TooltipDataPointIndex]))
                return false;
            var path = new CGPath();
            FTSplineSegment firstSegment = null, secondSegment = null;
            // Only the curves touching the nearest point are tested: segment 0 for the first
            // point, the segment before it for the last point, and both neighbouring segments
            // otherwise.
            if (TooltipDataPointIndex == 0)
            {
                secondSegment = Segments[TooltipDataPointIndex] as FTSplineSegment;
            }
            else if (TooltipDataPointIndex == DataCount - 1)
            {
                secondSegment = Segments[TooltipDataPointIndex - 1] as FTSplineSegment;
            }
            else
            {
                secondSegment = Segments[TooltipDataPointIndex - 1] as FTSplineSegment;
                firstSegment = Segments[TooltipDataPointIndex] as FTSplineSegment;
            }
            // Each segment is re-added as a cubic curve from (X1, Y1) to (X2, Y2) through its two
            // control points, in the same layout CreateSegments stores.
            path.MoveToPoint(secondSegment.X1, secondSegment.Y1);
            path.AddCurveToPoint(secondSegment.StartControlX, secondSegment.StartControlY,
                secondSegment.EndControlX, secondSegment.EndControlY,
                secondSegment.X2, secondSegment.Y2);
            if (firstSegment != null)
            {
                path.MoveToPoint(firstSegment.X1, firstSegment.Y1);
                path.AddCurveToPoint(firstSegment.StartControlX, firstSegment.StartControlY,
                    firstSegment.EndControlX, firstSegment.EndControlY,
                    firstSegment.X2, firstSegment.Y2);
            }
            // The curves are outlined with a stroke at least DefaultSelectionStrokeWidth wide, so
            // a thin line still leaves a usable touch band.
            var path1 = path.CopyByStrokingPath(LineWidth > DefaultSelectionStrokeWidth ? LineWidth : DefaultSelectionStrokeWidth,
                CGLineCap.Square, CGLineJoin.Miter, 0);
            // The touch point is converted to axis values and back through TransformToVisibleX/Y,
            // the same mapping used to place plotted points.
            var xvalue = this.Chart.PointToValue(ActualXAxis, new PointF((float)point.X, (float)point.Y));
            var yvalue = this.Chart.PointToValue(ActualYAxis, new PointF((float)point.X, (float)point.Y));
            var pPoint = new CGPoint(this.TransformToVisibleX(xvalue, yvalue), this.TransformToVisibleY(xvalue, yvalue));
            // Passing false selects the non-zero winding rule for the containment test.
            return path1.ContainsPoint(pPoint, false);
        }
        #region AnimationForSegment

        /// <summary>
        /// Return the animation for segment based on animationType.
        /// </summary>
        /// <param name="segment">Segment.</param>
        /// <returns>The animation for segment.</returns>
        protected internal override CAAnimation AnimationForSegment(BriteZoSegment segment)
        {
            // A null segment gets no animation, and this is checked before the base class is
            // consulted.
            if (segment == null)
                return null;

            CAAnimation seriesAnimation = base.AnimationForSegment(segment);
            if (seriesAnimation != null)
                return seriesAnimation;


            var splineSegment = segment;
            if (!splineSegment.EnableAnimation)
                return null;

            // In the default case, the layer's top-left corner is pinned and its width grows from
            // 0 to the full segment width.
            var size = (CGSize)splineSegment.SegmentBounds.Size;
            splineSegment.ActualAnimationLayer.AnchorPoint = new CGPoint(0, 0);
            splineSegment.ActualAnimationLayer.Position = new CGPoint(0, 0);

            NSString animationKeyPath = new NSString("bounds.size.width");
            NSObject fromValue = NSObject.FromObject(size.Width);
            NSObject toValue = NSObject.FromObject(0);

            if (IsActualTransposed)
            {
                // Transposed with an inversed X axis animates the height from the top edge.
                // Transposed otherwise anchors the bottom-left corner and grows the bounds upward
                // from a zero-height rect.
                if (ActualXAxis.Inversed)
                {
                    animationKeyPath = new NSString("bounds.size.height");
                    fromValue = NSObject.FromObject(size.Height);
                    toValue = NSObject.FromObject(0);
                }
                else
                {
                    splineSegment.ActualAnimationLayer.AnchorPoint = new CGPoint(0, 1);
                    splineSegment.ActualAnimationLayer.Position = new CGPoint(0, size.Height);
                    animationKeyPath = new NSString("bounds");
                    CGRect toBounds = new CGRect(0, size.Height, size.Width, 0);
                    fromValue = NSObject.FromObject(new CGRect(0, 0, size.Width, size.Height));
                    toValue = NSObject.FromObject(toBounds);
                }
            }
            else if (ActualXAxis.Inversed)
            {
                // An inversed X axis alone anchors the right edge and grows the bounds leftward
                // from a zero-width rect at x = width.
                splineSegment.ActualAnimationLayer.AnchorPoint = new CGPoint(1, 0);
                splineSegment.ActualAnimationLayer.Position = new CGPoint(size.Width, 0);
                animationKeyPath = new NSString("bounds");
                CGRect toBounds = new CGRect(size.Width, 0, 0, size.Height);
                fromValue = NSObject.FromObject(new CGRect(0, 0, size.Width, size.Height));
                toValue = NSObject.FromObject(toBounds);
            }
            var revealAnimation = CABasicAnimation.FromKeyPath(animationKeyPath);

            revealAnimation.Duration = splineSegment.AnimationDuration;
            // From and To are assigned crosswise, so each case runs from collapsed to full, for
            // example width 0 to 250 for a 250-wide segment, and the result stays applied after
            // the animation finishes.
            revealAnimation.From = toValue;
            revealAnimation.To = fromValue;
            revealAnimation.RemovedOnCompletion = false;
            revealAnimation.FillMode = CAFillMode.Both;
            revealAnimation.TimingFunction = CAMediaTimingFunction.FromName(CAMediaTimingFunction.EaseInEaseOut);
            return revealAnimation;
        }
        #endregion

        #endregion
    }
}
