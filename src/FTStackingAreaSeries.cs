/*
 * Builds, hit-tests and animates a stacked area series whose y values sit on top of earlier
 * series. CreateSegments splits the data into runs of non-NaN points, fills each run with x values
 * and stacked top and bottom values, and adds one FTStackingAreaSegment per run. The stacked
 * values come from CalculateStackingValues, which runs only while BottomValues is still null.
 * UpdateRange pulls the y range to include zero before the base range update. Two hit tests exist:
 * DataPointIndexAtPoint checks a fixed box around each stacked top, and SeriesContainsPoint builds
 * a polygon around the area next to the nearest data point.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using CoreAnimation;
using CoreGraphics;
using Foundation;

namespace BriteZo.iOS
{
    public class FTStackingAreaSeries : FTStackingSeries
    {
        #region Overrides

        internal override bool IsStacked
        {
            get { return true; }
        }

        public override void CreateSegments()
        {
            // With no x values, or x values not held as a List<double>, there is nothing to build
            // and no segment is added.
            if (GetXValues() is not List<double> xValues || xValues.Count == 0)
            {
                return;
            }

            // These three parallel lists collect one run of non-NaN points; null means no run is
            // open yet.
            List<double> tempXValues = null;
            List<double> topValues = null;
            List<double> bottomValues = null;

            // Stacking values are computed lazily; the second check covers the case where
            // computing them still leaves BottomValues null.
            if (BottomValues == null)
            {
                this.CalculateStackingValues();
            }

            if (BottomValues == null)
            {
                return;
            }

            // Example: for YValues [1, NaN, 2, 3], i = 1 closes the run {x0}, and i = 3 adds x3
            // and then closes {x2, x3}, so two segments are added to Segments.
            for (int i = 0; i < this.DataCount; i++)
            {
                var currentBottomValues = this.BottomValues;
                var currentTopValues = this.TopValues;

                if (!Double.IsNaN(this.YValues[i]))
                {
                    if (tempXValues == null)
                    {
                        tempXValues = new List<double>();
                        topValues = new List<double>();
                        bottomValues = new List<double>();
                    }
                    tempXValues.Add(xValues[i]);
                    topValues.Add(currentTopValues[i]);
                    bottomValues.Add(currentBottomValues[i]);
                }

                // A run closes at a gap or at the last index; at the last index the point itself
                // was already added above, so it is part of the closed run.
                if (Double.IsNaN(this.YValues[i]) || i == this.DataCount - 1)
                {
                    if (tempXValues != null)
                    {
                        // The as-cast gives null if CreateSegment returns another segment type;
                        // that run is then discarded without a segment.
                        var segment = this.CreateSegment() as FTStackingAreaSegment;

                        if (segment != null)
                        {
                            segment.Series = this;
                            segment.SetData(tempXValues, topValues, bottomValues);
                            this.Segments.Add(segment);
                        }
                        bottomValues = null;
                        tempXValues = null;
                        topValues = null;
                    }

                    // A NaN point gets its own segment with the NaN as top and bottom, but that
                    // segment is not added to Segments.
                    if (Double.IsNaN(this.YValues[i]))
                    {
                        tempXValues = new List<double>() { xValues[i] };
                        bottomValues = new List<double>() { this.YValues[i] };
                        topValues = new List<double>() { this.YValues[i] };

                        var segment = (FTStackingAreaSegment)CreateSegment();
                        segment.Series = this;
                        segment.SetData(tempXValues, topValues, bottomValues);

                        bottomValues = null;
                        tempXValues = null;
                        topValues = null;
                    }
                }
            }
            // Trendline segments are created after all data segments.
            CreateTrendlineSegments();
        }

        protected override BriteZoSegment CreateSegment()
        {
            return new FTStackingAreaSegment();
        }

        /// <summary>
        /// The segment takes the series stroke color as it stands.
        /// </summary>
        internal override void SetStrokeColor(BriteZoSegment segment)
        {
            segment.StrokeColor = this.StrokeColor;
        }

        /// <summary>
        /// Markers sit on the stacked top, not on the raw y value; gaps return NaN, and a null
        /// TopValues gives 0.
        /// </summary>
        internal override double GetDataMarkerPositionAtIndex(int index)
        {
            if (Double.IsNaN(this.YValues[index]))
            {
                return Double.NaN;
            }

            return TopValues?[index] ?? 0;
        }

        internal override PointF CalculateDataMarkerLabelPosition(DataMarkerLabel dataMarkerLabel,
          SizeF labelSize,
          PointF labelPoint,
          float padding,
          bool isCustomView)
        {
            return this.CalculateDataMarkerLabelPositionForAreaSeries(
              dataMarkerLabel,
              labelSize,
              labelPoint,
              padding,
              isCustomView);
        }

        /// <summary>
        /// The connector starts at the label point and moves ConnectorHeight times density along
        /// the rotation angle. For Inner or Auto labels, positive values move by +sin and negative
        /// by -sin; other positions reverse this. Example: angle 0, height 10, density 2 moves X by
        /// 20 and Y by 0.
        /// </summary>
        internal override PointF CalculateDataMarkerConnectorLinePoint(
          DataMarkerLabel dataMarkerLabel,
          PointF labelPoint,
          FTConnectorLineStyle connectorLineStyle)
        {
            dataMarkerLabel.LineStartPoint = labelPoint;
            var connectorAngleRadian = ChartMath.DegreeToRadian(connectorLineStyle.ActualConnectorRotationAngle);
            var isPositivevalue = this.YValues[dataMarkerLabel.Index] >= 0;
            var checkLablePosition = DataMarker.LabelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Inner
              || DataMarker.LabelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Auto;

            var anglePadding = connectorLineStyle.ConnectorHeight * ChartBase.Density;
            var yValue = ((float)Math.Sin(connectorAngleRadian)) * anglePadding;
            labelPoint.X += ((float)Math.Cos(connectorAngleRadian)) * anglePadding;
            labelPoint.Y += checkLablePosition ? (isPositivevalue ? yValue : -yValue)
                        : (isPositivevalue ? -yValue : yValue);
            dataMarkerLabel.LineEndPoint = labelPoint;
            return labelPoint;
        }

        /// <summary>
        /// The range always includes zero: a YRange of 5..40 becomes 0..40. For
        /// FTStackingArea100Series it is also clamped, so -150..120 becomes -100..100.
        /// </summary>
        internal override void UpdateRange()
        {
            bool is100Percent = this is FTStackingArea100Series;

            var start = YRange.Start;
            var end = YRange.End;
            if (start > 0.0)
            {
                start = 0.0;
            }

            if (end < 0.0)
            {
                end = 0.0;
            }

            if (is100Percent)
            {
                start = start <= -100.0 ? -100.0 : start;
                end = end >= 100.0 ? 100.0 : end;
            }

            this.YRange = new DoubleRange(start, end);

            base.UpdateRange();
        }

        /// <summary>
        /// A gradient takes precedence; the solid color from GetFillColor(0) is used only when
        /// SetGradient leaves no gradient.
        /// </summary>
        protected internal override void SetFillColor(BriteZoSegment segment)
        {
            this.SetGradient(segment, 0);

            if (segment.Gradient != null)
            {
                return;
            }

            segment.Color = this.GetFillColor(0);
        }

        internal override bool IsIndividualSegment()
        {
            return false;
        }

        /// <summary>
        /// Start and end points are fractions of GradientBounds. A NaN start defaults to (0, 0.5),
        /// the left middle: bounds (10, 20, 100, 50) give (10, 45). When transposed, the two
        /// coordinates swap roles.
        /// </summary>
        protected internal override CGPoint GetGradientStartPoint(BriteZoSegment segment)
        {
            if (segment == null)
            {
                return new CGPoint(0f, 0f);
            }

            var bounds = segment.GradientBounds;
            var startPoint = segment.GradientColor.ActualStartPoint;

            nfloat x = (nfloat)(nfloat.IsNaN((nfloat)(startPoint.X))
              ? 0f
              : startPoint.X);
            nfloat y = (nfloat)(nfloat.IsNaN((nfloat)(startPoint.Y))
              ? 0.5f
              : startPoint.Y);

            return !this.IsActualTransposed
              ? new CGPoint(
                  bounds.Left + (bounds.Width * x),
                  bounds.Top + (bounds.Height * y))
              : new CGPoint(
                  bounds.Top + (bounds.Height * y),
                  bounds.Left + (bounds.Width * x));
        }

        /// <summary>
        /// A NaN end defaults to (1, 0.5), the right middle: bounds (10, 20, 100, 50) give (110,
        /// 45).
        /// </summary>
        protected internal override CGPoint GetGradientEndPoint(BriteZoSegment segment)
        {
            if (segment == null)
            {
                return new CGPoint(0f, 0f);
            }

            var bounds = segment.GradientBounds;
            var endPoint = segment.GradientColor.ActualEndPoint;

            nfloat x = (nfloat)(nfloat.IsNaN((nfloat)(endPoint.X))
              ? 1f
              : endPoint.X);
            nfloat y = (nfloat)(nfloat.IsNaN((nfloat)(endPoint.Y))
              ? 0.5f
              : endPoint.Y);

            return !this.IsActualTransposed
              ? new CGPoint(
                  bounds.Left + (bounds.Width * x),
                  bounds.Top + (bounds.Height * y))
              : new CGPoint(
                  bounds.Top + (bounds.Height * y),
                  bounds.Left + (bounds.Width * x));
        }

        /// <summary>
        /// The hit point is made relative to the layer by removing the LayerFrame origin. Each
        /// non-NaN point gets a 30 by 30 box centred on its stacked top, and the first box that
        /// contains the point wins. A miss returns DataCount + 1, which is past the last index.
        /// </summary>
        public override int DataPointIndexAtPoint(CGPoint hitPoint)
        {
            var frame = this.LayerFrame.Location;
            hitPoint.X -= frame.X;
            hitPoint.Y -= frame.Y;
            var xValues = GetXValues();
            for (int i = 0; i < this.YValues.Count; i++)
            {
                var val = this.YValues[i];
                var markerSize = 30;
                if (!Double.IsNaN(val))
                {
                    // The index is used as x when the series is indexed and the x axis is either
                    // not a category axis or arranges by index.
                    double x = ((IsIndexed && ((this.ActualXAxis as FTCategoryAxis) ?.ArrangeByIndex ?? true)) ? i : xValues[i]);
                    var y = this.TopValues[i];
                    var xPoint = this.TransformToVisibleX(x, y);
                    var yPoint = this.TransformToVisibleY(x, y);
                    // markerSize / 2 is integer division, giving 15.
                    var location = new CGPoint(xPoint - markerSize / 2, yPoint - markerSize / 2);
                    var size = new CGSize(markerSize, markerSize);
                    var rect = new CGRect(location, size);

                    if (rect.Contains(hitPoint))
                    {
                        return i;
                    }
                }
            }
            return this.DataCount + 1;
        }

        /// <summary>
        /// With a category axis that does not arrange by index, xval is only unboxed, so it must
        /// then be a boxed double. Otherwise an NSDate becomes seconds since the reference date,
        /// and an NSString or an indexed series uses the index.
        /// </summary>
        internal double GetXValue(object xval, int index)
        {
            if (this.ActualXAxis is FTCategoryAxis && !(this.ActualXAxis as FTCategoryAxis).ArrangeByIndex)
            {
                return (double)xval;
            }

            double xValue = (xval is NSDate date) ? date.SecondsSinceReferenceDate : (double)xval;
            if ((xval is NSString || this.IsIndexed))
            {
                xValue = index;
            }

            return xValue;
        }

        /// <summary>
        /// The base check runs first. After that, the area around the nearest data point is traced
        /// as a closed path: from the previous bottom up to the previous top, to the point's own
        /// top, to the next top and bottom, and back to its own bottom. At index 0, after a gap, at
        /// the last index or before a gap, the path uses the point's own bottom instead of a
        /// neighbour.
        /// </summary>
        public override bool SeriesContainsPoint(CGPoint point)
        {
            if (base.SeriesContainsPoint(point))
            {
                return true;
            }

            if (DataCount == 0)
            {
                return false;
            }

            var nearestPoint = (object)FindNearestChartPoint(
              (float)point.X,
              (float)point.Y);

            if (nearestPoint == null || ActualData == null)
            {
                return false;
            }

            // TooltipDataPointIndex is set as a side effect, even when the method later returns
            // false.
            TooltipDataPointIndex = ActualData.IndexOf(nearestPoint);
            if (TooltipDataPointIndex < 0 || Double.IsNaN(YValues[TooltipDataPointIndex]))
            {
                return false;
            }

            var currentPoint = new CGPoint(0, 0);

            // Find segment at index point.
            var path = new CGPath();
            // This first read of the top value is replaced by the same value further down.
            var currentValue = StackedTopYValue(TooltipDataPointIndex);
            var xValues = GetXValues();
            var yValues = YValues;

            double xVal = GetXValue(xValues[TooltipDataPointIndex], TooltipDataPointIndex);
            if (TooltipDataPointIndex == 0)
            {
                currentPoint.X = (nfloat)TransformToVisibleX(xVal, StackedBottomYValue(TooltipDataPointIndex));
                currentPoint.Y = (nfloat)TransformToVisibleY(xVal, StackedBottomYValue(TooltipDataPointIndex));
                path.MoveToPoint(currentPoint.X, currentPoint.Y);
            }
            else
            {
                var prevVal = StackedTopYValue(TooltipDataPointIndex - 1);
                if (!Double.IsNaN(yValues[TooltipDataPointIndex - 1]))
                {
                    var lastVal = GetXValue(xValues[TooltipDataPointIndex - 1], TooltipDataPointIndex - 1);
                    currentPoint.X = (nfloat)TransformToVisibleX(lastVal, StackedBottomYValue(TooltipDataPointIndex - 1));
                    currentPoint.Y = (nfloat)TransformToVisibleY(lastVal, StackedBottomYValue(TooltipDataPointIndex - 1));
                    path.MoveToPoint(currentPoint.X, currentPoint.Y);

                    currentPoint.X = (nfloat)TransformToVisibleX(lastVal, prevVal);
                    currentPoint.Y = (nfloat)TransformToVisibleY(lastVal, prevVal);
                    path.AddLineToPoint(currentPoint.X, currentPoint.Y);
                }
                else
                {
                    currentPoint.X = (nfloat)TransformToVisibleX(xVal, StackedBottomYValue(TooltipDataPointIndex));
                    currentPoint.Y = (nfloat)TransformToVisibleY(xVal, StackedBottomYValue(TooltipDataPointIndex));
                    path.MoveToPoint(currentPoint.X, currentPoint.Y);
                }
            }

            currentValue = StackedTopYValue(TooltipDataPointIndex);
            xVal = GetXValue(xValues[TooltipDataPointIndex], TooltipDataPointIndex);
            currentPoint.X = (nfloat)TransformToVisibleX(xVal, currentValue);
            currentPoint.Y = (nfloat)TransformToVisibleY(xVal, currentValue);
            path.AddLineToPoint(currentPoint.X, currentPoint.Y);

            // At the last index the line to the top is repeated, a zero-length step, and then
            // drops to the point's own bottom.
            if (TooltipDataPointIndex == DataCount - 1)
            {
                currentPoint.X = (nfloat)TransformToVisibleX(xVal, currentValue);
                currentPoint.Y = (nfloat)TransformToVisibleY(xVal, currentValue);
                path.AddLineToPoint(currentPoint.X, currentPoint.Y);

                currentPoint.X = (nfloat)TransformToVisibleX(xVal, StackedBottomYValue(TooltipDataPointIndex));
                currentPoint.Y = (nfloat)TransformToVisibleY(xVal, StackedBottomYValue(TooltipDataPointIndex));
                path.AddLineToPoint(currentPoint.X, currentPoint.Y);
            }
            else
            {
                var nextVal = StackedTopYValue(TooltipDataPointIndex + 1);
                if (!Double.IsNaN(yValues[TooltipDataPointIndex + 1]))
                {
                    var nextValue = GetXValue(xValues[TooltipDataPointIndex + 1], TooltipDataPointIndex + 1);
                    currentPoint.X = (nfloat)TransformToVisibleX(nextValue, nextVal);
                    currentPoint.Y = (nfloat)TransformToVisibleY(nextValue, nextVal);
                    path.AddLineToPoint(currentPoint.X, currentPoint.Y);

                    currentPoint.X = (nfloat)TransformToVisibleX(nextValue, StackedBottomYValue(TooltipDataPointIndex + 1));
                    currentPoint.Y = (nfloat)TransformToVisibleY(nextValue, StackedBottomYValue(TooltipDataPointIndex + 1));
                    path.AddLineToPoint(currentPoint.X, currentPoint.Y);
                }
                else
                {
                    // Before a gap the outline drops straight down at the point's own x.
                    var nextValue = GetXValue(xValues[TooltipDataPointIndex], TooltipDataPointIndex);
                    currentPoint.X = (nfloat)TransformToVisibleX(nextValue, StackedBottomYValue(TooltipDataPointIndex));
                    currentPoint.Y = (nfloat)TransformToVisibleY(nextValue, StackedBottomYValue(TooltipDataPointIndex));
                    path.AddLineToPoint(currentPoint.X, currentPoint.Y);
                }
            }

            // The path returns to the point's own bottom, and CloseSubpath completes the polygon.
            currentValue = StackedBottomYValue(TooltipDataPointIndex);
            xVal = GetXValue(xValues[TooltipDataPointIndex], TooltipDataPointIndex);
            currentPoint.X = (nfloat)TransformToVisibleX(xVal, currentValue);
            currentPoint.Y = (nfloat)TransformToVisibleY(xVal, currentValue);
            path.AddLineToPoint(currentPoint.X, currentPoint.Y);

            path.CloseSubpath();

            // The touch point is converted to axis values and back through TransformToVisible, so
            // it lies in the same coordinate space as the path.
            var finalXValue = Chart.PointToValue(this.ActualXAxis, new PointF((float)point.X, (float)point.Y));
            var finalYValue = Chart.PointToValue(this.ActualYAxis, new PointF((float)point.X, (float)point.Y));
            currentPoint.X = (nfloat)TransformToVisibleX(finalXValue, finalYValue);
            currentPoint.Y = (nfloat)TransformToVisibleY(finalXValue, finalYValue);

            // Passing true tests the path with the even-odd fill rule.
            return path.ContainsPoint(currentPoint, true);
        }

        /// <summary>
        /// A base animation, when present, is used instead of this one. By default the reveal grows
        /// bounds.size.width from 0, anchored top-left, left to right. When transposed and not
        /// inversed, the bounds grow from a zero-height rectangle at the bottom. When transposed
        /// and inversed, only the height grows. When only inversed, the bounds grow from a
        /// zero-width rectangle at the right edge.
        /// </summary>
        protected internal override CAAnimation AnimationForSegment(BriteZoSegment segment)
        {
            if (segment == null)
            {
                return null;
            }

            var animation = base.AnimationForSegment(segment);
            if (animation is not null)
            {
                return animation;
            }

            if (!segment.EnableAnimation)
            {
                return null;
            }

            var segmentBounds = segment.SegmentBounds.Size;
            segment.ActualAnimationLayer.AnchorPoint = new CGPoint(0, 0);
            segment.ActualAnimationLayer.Position = new CGPoint(0, 0);
            NSString property = (NSString)"bounds.size.width";
            NSObject to = NSObject.FromObject(segmentBounds.Width);
            NSObject from = NSObject.FromObject(0);

            if (this.IsActualTransposed)
            {
                if (!this.ActualXAxis.Inversed)
                {
                    segment.ActualAnimationLayer.AnchorPoint = new CGPoint(0, 1);
                    segment.ActualAnimationLayer.Position = new CGPoint(0, segmentBounds.Height);
                    property = (NSString)"bounds";
                    CGRect rectangle = new CGRect(0, segmentBounds.Height, segmentBounds.Width, 0);

                    to = NSObject.FromObject(new CGRect(0, 0, segmentBounds.Width, segmentBounds.Height));
                    from = NSObject.FromObject(rectangle);
                }
                else
                {
                    property = (NSString)"bounds.size.height";
                    to = NSObject.FromObject(segmentBounds.Height);
                }
            }
            else if (this.ActualXAxis.Inversed)
            {
                segment.ActualAnimationLayer.AnchorPoint = new CGPoint(1, 0);
                segment.ActualAnimationLayer.Position = new CGPoint(segmentBounds.Width, 0);
                property = (NSString)"bounds";
                CGRect rectangle = new CGRect(segmentBounds.Width, 0, 0, segmentBounds.Height);

                to = NSObject.FromObject(new CGRect(0, 0, segmentBounds.Width, segmentBounds.Height));
                from = NSObject.FromObject(rectangle);
            }

            var animate = CABasicAnimation.FromKeyPath(property);
            animate.Duration = segment.AnimationDuration;
            animate.From = from;
            animate.To = to;
            // Keeping the animation on the layer and filling both ways holds the final state after
            // it completes.
            animate.RemovedOnCompletion = false;
            animate.FillMode = CAFillMode.Both;
            animate.TimingFunction = CAMediaTimingFunction.FromName(CAMediaTimingFunction.EaseInEaseOut);
            return animate;
        }

        #endregion
    }
}
