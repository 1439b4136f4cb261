/*
 * Draws a filled area series on iOS: CreateSegments splits the Y values into runs of non-NaN
 * values and makes one area segment per run. The fill, stroke, gradient end points and reveal
 * animation are then supplied per segment. Hit testing comes in two forms. DataPointIndexAtPoint
 * checks a fixed square around each point. SeriesContainsPoint builds the polygon of the area
 * slice around the nearest point and tests the touch against it, storing that point's index in
 * TooltipDataPointIndex. UpdateRange keeps zero inside the Y range, so the fill can reach its
 * baseline.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using CoreAnimation;
using CoreGraphics;
using Foundation;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Represents the BriteZo for Xamarin.iOS AreaSeries. 
    /// </summary>
    public class FTAreaSeries : FTXyDataSeries
    {
        /// <summary>
        /// Gets or sets the StrokeColor of the series.
        /// </summary>
        public UIColor BorderColor
        {
            get
            {
                return StrokeColor;
            }
            set
            {
                StrokeColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the StrokeWidth of the series.
        /// </summary>
        public nfloat BorderWidth
        {
            get
            {
                return StrokeWidth;
            }
            set
            {
                // The nfloat value is narrowed to float when stored as StrokeWidth.
                StrokeWidth = (float)value;
            }
        }

        public override int DataPointIndexAtPoint(CGPoint hitPoint)
        {
            var oldRect = LayerFrame;
            var loc = oldRect.Location;
            // The hit point is moved into the layer's local coordinates to match the transformed
            // data positions, and the original position is rebuilt below to check it against
            // LayerFrame.
            hitPoint.X = hitPoint.X - loc.X;
            hitPoint.Y = hitPoint.Y - loc.Y;
            var XValues = GetXValues();
            for (var i = 0; i < YValues.Count; i++)
            {
                // Each point counts as hit inside a 30-point square centred on it; the first point
                // whose square contains the touch wins.
                var extent = 30;
                var xVal = YValues[i];
                if (double.IsNaN(xVal)) continue;
                // Points are placed by their position index only when the series is indexed and
                // the axis is not a category axis that ignores ArrangeByIndex; in every other case
                // the stored X value is used.
                var xValue2 = (!IsIndexed || (ActualXAxis is FTCategoryAxis && !(ActualXAxis as FTCategoryAxis).ArrangeByIndex)) ? XValues[i] : i;
                var dataVal = TransformToVisibleX(xValue2, xVal);
                var dataVal2 = TransformToVisibleY(xValue2, xVal);
                var rect = new CGRect(dataVal - extent / 2, dataVal2 - extent / 2, extent, extent);
                if (rect.Contains(hitPoint) && LayerFrame.Contains(new CGPoint(hitPoint.X + loc.X,hitPoint.Y + loc.Y)))
                    return i;
            }
            // DataCount + 1 is returned when no point is hit; it can never be a valid index.
            return DataCount + 1;
        }

        internal double GetXValue(object xval, int index)
        {
            if (ActualXAxis is FTCategoryAxis && !((ActualXAxis as FTCategoryAxis).ArrangeByIndex))
                return (double)xval;
            // NSDate values become seconds since the reference date; other values are unboxed as
            // double.
            var actualXValue = (xval is NSDate) ? (xval as NSDate).SecondsSinceReferenceDate : (double)xval;
            if (!(xval is NSString) && !IsIndexed)
                return actualXValue;
            return index;
        }

        public override bool SeriesContainsPoint(CGPoint point)
        {
            if (base.SeriesContainsPoint(point)) return true;
            if (DataCount == 0) return false;
            // The nearest chart point chooses which slice of the area to test, and its index is
            // kept in TooltipDataPointIndex as a side effect, even when the method goes on to
            // return false.
            var localPoint = FindNearestChartPoint((float)point.X, (float)point.Y);
            if (localPoint == null || ActualData == null) return false;
            TooltipDataPointIndex = ActualData.IndexOf(localPoint);
            if (TooltipDataPointIndex < 0 || double.IsNaN(YValues[TooltipDataPointIndex])) return false;
            CGPoint ptUpper = default(CGPoint);
            var path = new CGPath();
            var xValues = GetXValues();
            var xValue = GetXValue(xValues[TooltipDataPointIndex], TooltipDataPointIndex);
            var stepAreaSeries = this as FTStepAreaSeries;
            // The polygon starts on the baseline. For the first point, or when the previous value
            // is NaN, it starts below the current point. Otherwise it starts below the previous
            // point and rises to that point's value.
            if (TooltipDataPointIndex == 0)
            {
                ptUpper.X = (nfloat)TransformToVisibleX(xValue, 0);
                ptUpper.Y = (nfloat)TransformToVisibleY(xValue, 0);
                path.MoveToPoint(ptUpper.X, ptUpper.Y);
            }
            else
            {
                var prevDataValue = YValues[TooltipDataPointIndex - 1];
                if (!double.IsNaN(prevDataValue))
                {
                    var prevXValue = GetXValue(xValues[TooltipDataPointIndex - 1], TooltipDataPointIndex - 1);

                    ptUpper.X = (nfloat)TransformToVisibleX(prevXValue, 0);
                    ptUpper.Y = (nfloat)TransformToVisibleY(prevXValue, 0);
                    path.MoveToPoint(ptUpper.X, ptUpper.Y);

                    ptUpper.X = (nfloat)TransformToVisibleX(prevXValue, prevDataValue);
                    ptUpper.Y = (nfloat)TransformToVisibleY(prevXValue, prevDataValue);
                    path.AddLineToPoint(ptUpper.X, ptUpper.Y);
                    var currentXValue = GetXValue(xValues[TooltipDataPointIndex], TooltipDataPointIndex);
                    // Step area series add a horizontal run at the previous value up to the
                    // current X, so the polygon matches the stepped outline.
                    if (stepAreaSeries != null)
                    {
                        ptUpper.X = (nfloat)TransformToVisibleX(currentXValue, prevDataValue);
                        ptUpper.Y = (nfloat)TransformToVisibleY(currentXValue, prevDataValue);
                        path.AddLineToPoint(ptUpper.X, ptUpper.Y);
                    }
                }
                else
                {
                    ptUpper.X = (nfloat)TransformToVisibleX(xValue, 0);
                    ptUpper.Y = (nfloat)TransformToVisibleY(xValue, 0);
                    path.MoveToPoint(ptUpper.X, ptUpper.Y);
                }
            }
            var xValue1 = GetXValue(xValues[TooltipDataPointIndex], TooltipDataPointIndex);
            var yValue1 = YValues[TooltipDataPointIndex];
            ptUpper.X = (nfloat)TransformToVisibleX(xValue1, yValue1);
            ptUpper.Y = (nfloat)TransformToVisibleY(xValue1, yValue1);
            path.AddLineToPoint(ptUpper.X, ptUpper.Y);
            // The polygon closes on the baseline: below the current point when it is last or the
            // next value is NaN, or else below the next point after reaching it. For values 5 then
            // 8 at index 0, the path runs (x0,0), (x0,5), (x1,8), (x1,0).
            if (TooltipDataPointIndex == DataCount - 1)
            {
                ptUpper.X = (nfloat)TransformToVisibleX(xValue1, yValue1);
                ptUpper.Y = (nfloat)TransformToVisibleY(xValue1, yValue1);
                path.AddLineToPoint(ptUpper.X, ptUpper.Y);
                ptUpper.X = (nfloat)TransformToVisibleX(xValue1, 0);
                ptUpper.Y = (nfloat)TransformToVisibleY(xValue1, 0);
                path.AddLineToPoint(ptUpper.X, ptUpper.Y);
            }
            else if (!double.IsNaN(YValues[TooltipDataPointIndex + 1]))
            {
                var nextXValue = GetXValue(xValues[TooltipDataPointIndex + 1], TooltipDataPointIndex + 1);
                if (stepAreaSeries != null)
                {
                    var currentDataValue = YValues[TooltipDataPointIndex];
                    ptUpper.X = (nfloat)TransformToVisibleX(nextXValue, currentDataValue);
                    ptUpper.Y = (nfloat)TransformToVisibleY(nextXValue, currentDataValue);
                    path.AddLineToPoint(ptUpper.X, ptUpper.Y);
                }
                var nextDataValue = YValues[TooltipDataPointIndex + 1];
                ptUpper.X = (nfloat)TransformToVisibleX(nextXValue, nextDataValue);
                ptUpper.Y = (nfloat)TransformToVisibleY(nextXValue, nextDataValue);
                path.AddLineToPoint(ptUpper.X, ptUpper.Y);
                ptUpper.X = (nfloat)TransformToVisibleX(nextXValue,0);
                ptUpper.Y = (nfloat)TransformToVisibleY(nextXValue, 0);
                path.AddLineToPoint(ptUpper.X, ptUpper.Y);
            }
            else
            {
                var xValue2 = GetXValue(xValues[TooltipDataPointIndex], TooltipDataPointIndex);
                ptUpper.X = (nfloat)TransformToVisibleX(xValue2, 0);
                ptUpper.Y = (nfloat)TransformToVisibleY(xValue2, 0);
                path.AddLineToPoint(ptUpper.X, ptUpper.Y);
            }
            path.CloseSubpath();
            // The touch is converted to axis values and back through the same transforms as the
            // polygon, so both are in one coordinate space; false selects the non-zero winding
            // rule.
            var xVal = Chart.PointToValue(ActualXAxis, new System.Drawing.PointF((float)point.X, (float)point.Y));
            var yVal = Chart.PointToValue(ActualYAxis, new System.Drawing.PointF((float)point.X, (float)point.Y));
            ptUpper.X = (nfloat)TransformToVisibleX(xVal, yVal);
            ptUpper.Y = (nfloat)TransformToVisibleY(xVal, yVal);
            return path.ContainsPoint(ptUpper, false);
        }

        private UIColor strokeColor = ChartColor.CreateEmtpy();

        /// <summary>
        /// Gets or sets the stroke color of the series.
        /// </summary>
        public UIKit.UIColor StrokeColor
        {
            get
            {
                return strokeColor;
            }

            set
            {
                // An equal colour is ignored; otherwise the stroke is reapplied and both layout
                // and rendering are invalidated.
                if (strokeColor == value) return;
                strokeColor = value;
                UpdateStrokeColor();
                Invalidate();
                InvalidateRender();
            }
        }

        public override void CreateSegments()
        {
            var xValues = GetXValues();
            if (xValues == null) return;
            List<Double> xVal = null;
            List<Double> yVal = null;
            // Consecutive non-NaN values build up one run, and a NaN or the last index closes the
            // current run into a segment. Y values 1, 2, NaN, 4 give two segments, [1, 2] and [4].
            for (var i = 0; i < DataCount; i++)
            {
                if (!double.IsNaN(YValues[i]))
                {
                    if (xVal == null)
                    {
                        xVal = new List<double>();
                        yVal = new List<double>();
                    }
                    xVal.Add(xValues[i]);
                    yVal.Add(YValues[i]);
                }

                if (double.IsNaN(YValues[i]) || (i == DataCount - 1))
                {
                    if (xVal != null)
                    {
                        var segment = CreateSegment() as FTAreaSegment;
                        if (segment != null)
                        {
                            segment.Series = this;
                            segment.SetData(xVal, yVal);
                            Segments.Add(segment);
                        }
                        xVal = null;
                        yVal = null;
                    }
                    if (double.IsNaN(YValues[i]))
                    {
                        var xValue = new List<Double>() { xValues[i] };
                        var yValue = new List<Double>() { YValues[i] };
                        var segment = (FTAreaSegment)CreateSegment();
                        segment.Series = this;
                        segment.SetData(xValue, yValue);
                        xVal = null;
                        yVal = null;
                    }
                }
            }
            // Trendline segments are created after the area segments.
            CreateTrendlineSegments();
        }

        protected override BriteZoSegment CreateSegment()
        {
            return new FTAreaSegment();
        }

        internal override void SetStrokeColor(BriteZoSegment segment)
        {
            segment.StrokeColor = StrokeColor;
        }

        protected internal override void SetFillColor(BriteZoSegment segment)
        {
            // A gradient takes precedence; the solid fill from GetFillColor(0) is applied only
            // when no gradient was set.
            SetGradient(segment, 0);
            if (segment.Gradient != null) return;
            segment.Color = GetFillColor(0);
        }

        internal override PointF CalculateDataMarkerLabelPosition(DataMarkerLabel dataMarkerLabel, SizeF labelSize, PointF labelPoint, float padding, bool isCustomView)
        {
            return CalculateDataMarkerLabelPositionForAreaSeries(dataMarkerLabel, labelSize, labelPoint, padding, isCustomView);
        }

        internal override void UpdateRange()
        {
            var start = YRange.Start;
            var end = YRange.End;
            // Zero is pulled into the range so the area can fill down to its baseline: 5..20
            // becomes 0..20, and -10..-2 becomes -10..0.
            if (start > 0) start = 0;
            if (end < 0) end = 0;
            YRange = new DoubleRange(start, end);
            base.UpdateRange();
        }

        internal override bool IsIndividualSegment()
        {
            return false;
        }

        protected internal override CoreGraphics.CGPoint GetGradientStartPoint(BriteZoSegment segment)
        {
            if (segment == null)
                return new CGPoint(0f, 0f);
            var rect = segment.GradientBounds;
            var pt = segment.GradientColor.ActualStartPoint;
            // An unset start point defaults to the left edge at half height, giving a horizontal
            // gradient. When transposed, the X and Y roles of the bounds are swapped.
            nfloat startX = (float.IsNaN(pt.X)) ? 0 : pt.X;
            nfloat startY = (float.IsNaN(pt.Y)) ? 0.5f : pt.Y;
            if (!IsActualTransposed)
            {
                return new CGPoint(rect.Left + rect.Width * startX, rect.Top + startY * rect.Height);
            }
            else
            {
                return new CGPoint(rect.Top + rect.Height * startY, rect.Left + startX * rect.Width);
            }
        }

        protected internal override CoreGraphics.CGPoint GetGradientEndPoint(BriteZoSegment segment)
        {
            if (segment == null)
                return new CGPoint(0f, 0f);
            var rect = segment.GradientBounds;
            var pt = segment.GradientColor.ActualEndPoint;
            // An unset end point defaults to the right edge at half height, pairing with the
            // default start at the left.
            nfloat endX = (float.IsNaN(pt.X)) ? 1 : pt.X;
            nfloat endY = (float.IsNaN(pt.Y)) ? 0.5f : pt.Y;
            if (!IsActualTransposed)
            {
                return new CGPoint(rect.Left + rect.Width * endX, rect.Top + endY * rect.Height);
            }
            else
            {
                return new CGPoint(rect.Top + rect.Height * endY, rect.Left + endX * rect.Width);
            }
        }

        protected internal override CAAnimation AnimationForSegment(BriteZoSegment segment)
        {
            if (segment == null)
                return null;
            // An animation from the base class is used as is; the reveal animation below is built
            // only when it returns none and the segment has animation enabled.
            var animation = base.AnimationForSegment(segment);
            if (animation != null) return animation;
            if (!segment.EnableAnimation) return null;
            var rect = segment.SegmentBounds;
            var size = (CGSize)rect.Size;
            (segment.ActualAnimationLayer as CALayer).AnchorPoint = new CGPoint(0, 0);
            (segment.ActualAnimationLayer as CALayer).Position = new CGPoint(0, 0);
            // Default reveal: anchored at the top-left, the bounds width grows from 0 to the full
            // width, sweeping left to right.
            NSString animationKey = new NSString("bounds.size.width");
            var toValue = NSObject.FromObject(size.Width);
            var fromValue = NSObject.FromObject(0);
            if (IsActualTransposed)
            {
                // Transposed and inversed: only the height grows from the top. Transposed
                // otherwise: anchored bottom-left, the bounds grow upward from a zero-height
                // rectangle at the bottom.
                if (ActualXAxis.Inversed)
                {
                    animationKey = new NSString("bounds.size.height");
                    toValue = NSObject.FromObject(size.Height);
                }
                else
                {
                    (segment.ActualAnimationLayer as CALayer).AnchorPoint = new CGPoint(0, 1);
                    (segment.ActualAnimationLayer as CALayer).Position = new CGPoint(0, size.Height);
                    animationKey = new NSString("bounds");
                    toValue = NSObject.FromObject(new CGRect(0, 0, size.Width, size.Height));
                    fromValue = NSObject.FromObject(new CGRect(0, size.Height, size.Width, 0));
                }
            }
            else if (ActualXAxis.Inversed)
            {
                (segment.ActualAnimationLayer as CALayer).AnchorPoint = new CGPoint(1, 0);
                (segment.ActualAnimationLayer as CALayer).Position = new CGPoint(size.Width, 0);
                animationKey = new NSString("bounds");
                fromValue = NSObject.FromObject(new CGRect(size.Width, 0, 0, size.Height));
                toValue = NSObject.FromObject(new CGRect(0, 0, size.Width, size.Height));
            }
            var frameAnimation = CABasicAnimation.FromKeyPath((string)animationKey);
            frameAnimation.Duration = segment.AnimationDuration;
            frameAnimation.From = fromValue;
            frameAnimation.To = toValue;
            // Keeping the animation after completion, with both fill modes, holds the final bounds
            // on screen instead of snapping back to the start value.
            frameAnimation.RemovedOnCompletion = false;
            frameAnimation.FillMode = (string)CAFillMode.Both;
            frameAnimation.TimingFunction = CAMediaTimingFunction.FromName(CAMediaTimingFunction.EaseInEaseOut);
            return frameAnimation as CABasicAnimation;
        }
    }
}
