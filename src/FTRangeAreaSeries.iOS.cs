/*
 * Builds and renders a range area series for iOS charts, where each data point has a high and a
 * low value and the band between them is filled. CreateSegments walks the high/low lists and
 * splits them at NaN points into runs of valid points, each handed to a new FTRangeAreaSegment
 * that is added to Segments. Each segment then gets the series stroke color and either a gradient
 * or the fill color for index 0, with gradient end points mapped from relative coordinates into
 * the segment's gradient bounds. For touch handling, DataPointIndexAtPoint tests small squares
 * around each high and low point, and SeriesContainsPoint builds a polygon around the nearest
 * point and tests the touch against it. AnimationForSegment reveals each segment by growing its
 * animation layer's bounds from an edge chosen by transposition and axis inversion.
 */
using System;
using System.Collections.Generic;
using Foundation;
using UIKit;
using CoreGraphics;
using CoreAnimation;
using System.Linq;
using System.Drawing;

namespace BriteZo.iOS
{
    public class FTRangeAreaSeries : FTRangeSeries
    {
        /// <summary>
        /// Backing field for StrokeColor; the setter compares against it before doing any update
        /// work.
        /// </summary>
        UIColor strokeColor = ChartColor.CreateEmtpy();

        public UIColor StrokeColor
        {
            get
            {
                return strokeColor;
            }
            set
            {
                // Assigning the same color again returns early, so no stroke update or redraw is
                // triggered; otherwise the stroke is updated first, then layout and render are
                // invalidated in that order.
                if (strokeColor == value)
                    return;

                strokeColor = value;
                UpdateStrokeColor();
                Invalidate();
                InvalidateRender();
            }
        }

        public FTRangeAreaSeries():base()
        {
            // The series starts at 0.6 alpha; a later assignment to Alpha replaces it.
            Alpha = 0.6f;
        }

        public override void CreateSegments()
        {
            var xValues = GetXValues();
            // With no x values no segments are made, and the trendline segments at the end are
            // skipped too.
            if (xValues == null)
                return;
            List<double> xInterValues = null;
            List<double> highInterValues = null;
            List<double> lowInterValues = null;

            // Consecutive points with both values present are gathered into one run. A run is
            // closed when a NaN point or the last index is reached. Example: high [1, 2, NaN, 4],
            // low [0, 1, 0, 2] gives a run of indices 0 and 1, closed at index 2, and a run of
            // index 3, closed as the last index. The lists are indexed up to DataCount, so
            // HighValues, LowValues and the x values must each hold at least that many entries.
            for (int i = 0; i < DataCount; i++)
            {
                if (!double.IsNaN(HighValues[i]) && !double.IsNaN(LowValues[i]))
                {
                   
                    // The lists are created lazily, so a run exists only once a valid point is
                    // found and a leading NaN never opens an empty segment.
                    if (xInterValues == null)
                    {
                        xInterValues = new List<double>();
                        highInterValues = new List<double>();
                        lowInterValues = new List<double>();
                    }

                    xInterValues.Add(xValues[i]);
                    highInterValues.Add(HighValues[i]);
                    lowInterValues.Add(LowValues[i]);
                    
                }
                if (double.IsNaN(HighValues[i]) || double.IsNaN(LowValues[i]) || i == DataCount - 1)
                {
                    if (xInterValues != null)
                    {
                        var segment = (FTRangeAreaSegment)CreateSegment();
                        segment.Series = this;
                        segment.SetData(xInterValues, highInterValues, lowInterValues);
                        Segments.Add(segment);
                        // Clearing the references makes the next valid point start fresh lists, so
                        // the lists already passed to SetData are not appended to afterwards.
                        highInterValues = null;
                        lowInterValues = null;
                        xInterValues = null;
                    }
                    if (double.IsNaN(HighValues[i]) || double.IsNaN(LowValues[i]))
                    {
                        xInterValues = new List<double>() { xValues[i] };
                        highInterValues = new List<double>() { HighValues[i] };
                        lowInterValues = new List<double>() { LowValues[i] };
                        var segment1 = (FTRangeAreaSegment)CreateSegment();
                        segment1.Series = this;
                        segment1.SetData(xInterValues, highInterValues, lowInterValues);
                        lowInterValues = null;
                        highInterValues = null;
                        xInterValues = null;
                    }
                 
                }
            }
            
            // Trendline segments are created after all data segments.
            CreateTrendlineSegments();
        }

        protected override BriteZoSegment CreateSegment()
        {
            return new FTRangeAreaSegment();
        }

        internal override void SetStrokeColor(BriteZoSegment segment)
        {
            segment.StrokeColor = StrokeColor;
        }

        protected internal override void SetFillColor(BriteZoSegment segment)
        {
            // A gradient takes precedence: when SetGradient leaves one on the segment, the flat
            // fill color is not applied. Index 0 is passed in both cases.
            SetGradient(segment, 0);
            if (segment.Gradient != null)
                return;
            segment.Color = GetFillColor(0);
        }

        internal override bool IsIndividualSegment()
        {
            return false;
        }

        /// <summary>
        /// Null yields the origin. The start point comes from the gradient's relative start point.
        /// A NaN x defaults to 0 and a NaN y to 0.5, and each is scaled into GradientBounds.
        /// Example: bounds Left 10, Top 20, Width 100, Height 40 with a NaN start gives (10 +
        /// 100·0, 20 + 40·0.5) = (10, 40). When transposed the two coordinates are swapped, giving
        /// (40, 10).
        /// </summary>
        protected internal override CGPoint GetGradientStartPoint(BriteZoSegment segment)
        {
            if (segment == null)
                return new CGPoint(0f, 0f);

            var gradBounds = segment.GradientBounds;
            PointF point = segment.GradientColor.ActualStartPoint;
            var x = float.IsNaN(point.X) ? 0f : (nfloat)point.X;
            var y = float.IsNaN(point.Y) ? 0.5f : (nfloat)point.Y;

            if ((!IsActualTransposed))
                return new CGPoint(((nfloat)gradBounds.Left + (nfloat)gradBounds.Width * x), ((nfloat)gradBounds.Top + (nfloat)gradBounds.Height * y));
            else
                return new CGPoint(((nfloat)gradBounds.Top + (nfloat)gradBounds.Height * y), ((nfloat)gradBounds.Left + (nfloat)gradBounds.Width * x));
        }

        /// <summary>
        /// Mirrors GetGradientStartPoint, but a NaN x defaults to 1. With the same bounds, a NaN
        /// end gives (110, 40), so the default gradient runs left to right across the vertical
        /// middle.
        /// </summary>
        protected internal override CGPoint GetGradientEndPoint(BriteZoSegment segment)
        {
            if (segment == null)
                return new CGPoint(0f, 0f);

            var gradBounds = segment.GradientBounds;
            PointF point = segment.GradientColor.ActualEndPoint;
            var x = float.IsNaN(point.X) ? 1f : (nfloat)point.X;
            var y = float.IsNaN(point.Y) ? 0.5f : (nfloat)point.Y;

            if ((!IsActualTransposed))
                return new CGPoint(((nfloat)gradBounds.Left + (nfloat)gradBounds.Width * x), ((nfloat)gradBounds.Top + (nfloat)gradBounds.Height * y));
            else
                return new CGPoint(((nfloat)gradBounds.Top + (nfloat)gradBounds.Height * y), ((nfloat)gradBounds.Left + (nfloat)gradBounds.Width * x));
        }

        #region Deprecated properties

        [Obsolete("This property has been deprecated, Please use StrokeColor property instead.")]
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

        [Obsolete("This property has been deprecated, Please use StrokeWidth property instead.")]
        public nfloat BorderWidth
        {
            get
            {
                return StrokeWidth;
            }

            set
            {
                // The nfloat value is narrowed to float before it is stored in StrokeWidth.
                StrokeWidth = (float)value;
            }
        }
        #endregion
        #region Public methods

        /// <summary>
        /// The hit point is first made relative to LayerFrame's origin, because the transformed
        /// point positions are compared in layer-local coordinates. Each index is tested against a
        /// 30-point square centred on its high point and then on its low point, using a half-width
        /// of 15 from integer division. A match also requires the untranslated touch to lie inside
        /// LayerFrame. The first matching index wins, and DataCount + 1 is returned when nothing
        /// matches. The loop runs to HighValues.Count, so LowValues and the x values must be at
        /// least as long.
        /// </summary>
        public override int DataPointIndexAtPoint(CGPoint hitPoint)
        {

            var bounds = LayerFrame;
            CGPoint location = bounds.Location;
            hitPoint.X -= location.X;
            hitPoint.Y -= location.Y;
            var xValues = GetXValues();
            for (var i = 0; i < HighValues.Count; ++i)
            {
                var high = HighValues[i];
                var low = LowValues[i];
                // The position index is used as x when the series is indexed, unless the x axis is
                // a category axis that is not arranged by index.
                var xVal = (IsIndexed && (!(ActualXAxis is FTCategoryAxis) || ((ActualXAxis as FTCategoryAxis).ArrangeByIndex))) ? i : xValues[i];
                var xAxisValue = TransformToVisibleX(xVal, high);

                var diameter = 30;

                if (!double.IsNaN(high))
                {
                    var yAxisValue = TransformToVisibleY(xVal, high);
                    bounds = new CGRect(xAxisValue - diameter / 2, yAxisValue - diameter / 2, diameter, diameter);
                    if (bounds.Contains(hitPoint))
                    {
                        bounds = LayerFrame;
                        if (bounds.Contains(new CGPoint(hitPoint.X + location.X, hitPoint.Y + location.Y)))
                            return i;
                    }
                }

                if (!double.IsNaN(low))
                {
                    xAxisValue = TransformToVisibleX(xVal, low);
                    var yAxisValue = TransformToVisibleY(xVal, low);
                    bounds = new CGRect(xAxisValue - diameter / 2, yAxisValue - diameter / 2, diameter, diameter);
                    if (bounds.Contains(hitPoint))
                    {
                        bounds = LayerFrame;
                        if (bounds.Contains(new CGPoint(hitPoint.X + location.X, hitPoint.Y + location.Y)))
                            return i;
                    }
                }
            }
            return DataCount + 1;
        }

        /// <summary>
        /// For a category axis not arranged by index, the value is unboxed as a double. Otherwise
        /// dates become seconds since the NSDate reference date, other values are unboxed as
        /// double, and indexed series use the index instead.
        /// </summary>
        internal double GetXValue(object xval, int index)
        {
            if (((ActualXAxis is FTCategoryAxis) && !(ActualXAxis as FTCategoryAxis).ArrangeByIndex))
                return (double)xval;
            var date = xval as NSDate;
            var x = xval is NSDate ? date.SecondsSinceReferenceDate : (double)xval;
            return ((xval is NSString) || IsIndexed) ? index : x;
        }

        /// <summary>
        /// The base check runs first. Otherwise the nearest data point is found and its index is
        /// stored in TooltipDataPointIndex, which stays set even when the method later returns
        /// false. A polygon is then traced around that point and tested against the touch position.
        /// </summary>
        public override bool SeriesContainsPoint(CGPoint point)
        {
            if (base.SeriesContainsPoint(point))
                return true;

            if (DataCount == 0)
                return false;
            var actualDataPoint = FindNearestChartPoint((float)point.X, (float)point.Y);
            if (actualDataPoint == null || ActualData == null)
                return false;

            TooltipDataPointIndex = ActualData.IndexOf(actualDataPoint);
            if (TooltipDataPointIndex < 0)
                return false;

            CGPath path = new CGPath();
            var tempPoint = new CGPoint();
            // A point missing either value has no band to hit, so it is rejected before any path
            // is built.
            if (double.IsNaN(HighValues[TooltipDataPointIndex]) || double.IsNaN(LowValues[TooltipDataPointIndex]))
                return false;
            var high = HighValues[TooltipDataPointIndex];
            var low = LowValues[TooltipDataPointIndex];
            var xValues = GetXValues();
            var x = GetXValue(xValues[TooltipDataPointIndex], TooltipDataPointIndex);
            var prevIndex = TooltipDataPointIndex - 1;
            var nextIndex = TooltipDataPointIndex + 1;

            tempPoint.X = (nfloat)TransformToVisibleX(x, high);
            tempPoint.Y = (nfloat)TransformToVisibleY(x, high);
            path.MoveToPoint(tempPoint.X, tempPoint.Y);

            // At the first or last index the path adds the current high again and then the current
            // low. For interior points it steps back to the previous point's high and then its
            // low, but only when both are present.
            if (TooltipDataPointIndex == 0 || TooltipDataPointIndex == DataCount - 1)
            {
                tempPoint.X = (nfloat)TransformToVisibleX(x, high);
                tempPoint.Y = (nfloat)TransformToVisibleY(x, high);
                path.AddLineToPoint(tempPoint.X, tempPoint.Y);
                tempPoint.X = (nfloat)TransformToVisibleX(x, low);
                tempPoint.Y = (nfloat)TransformToVisibleY(x, low);
                path.AddLineToPoint(tempPoint.X, tempPoint.Y);
            }
            else
            {
                var prevHigh = HighValues[prevIndex];
                var prevLow = LowValues[prevIndex];
                if (!double.IsNaN(prevHigh) && !double.IsNaN(prevLow))
                {
                    var prevX = GetXValue(xValues[prevIndex], prevIndex);
                    tempPoint.X = (nfloat)TransformToVisibleX(prevX, prevHigh);
                    tempPoint.Y = (nfloat)TransformToVisibleY(prevX, prevHigh);
                    path.AddLineToPoint(tempPoint.X, tempPoint.Y);
                    tempPoint.X = (nfloat)TransformToVisibleX(prevX, prevLow);
                    tempPoint.Y = (nfloat)TransformToVisibleY(prevX, prevLow);
                    path.AddLineToPoint(tempPoint.X, tempPoint.Y);
                }
            }

            // The variable named high is reused here to hold the current low value.
            high = LowValues[TooltipDataPointIndex];
            tempPoint.X = (nfloat)TransformToVisibleX(x, high);
            tempPoint.Y = (nfloat)TransformToVisibleY(x, high);
            path.AddLineToPoint(tempPoint.X, tempPoint.Y);

            // At the last index the path closes back through the previous point's low and then its
            // high. Elsewhere it goes through the next point's low and then its high, or repeats
            // the current low and high when the next point has a NaN value.
            if (TooltipDataPointIndex == DataCount - 1)
            {
                if (prevIndex >= 0)
                {
                    var prevHigh = HighValues[prevIndex];
                    var prevLow = LowValues[prevIndex];
                    var prevX = GetXValue(xValues[prevIndex], prevIndex);
                    tempPoint.X = (nfloat)TransformToVisibleX(prevX, prevLow);
                    tempPoint.Y = (nfloat)TransformToVisibleY(prevX, prevLow);
                    path.AddLineToPoint(tempPoint.X, tempPoint.Y);
                    tempPoint.X = (nfloat)TransformToVisibleX(prevX, prevHigh);
                    tempPoint.Y = (nfloat)TransformToVisibleY(prevX, prevHigh);
                    path.AddLineToPoint(tempPoint.X, tempPoint.Y);
                }
            }
            else
            {
                var nextHigh = HighValues[nextIndex];
                var nextLow = LowValues[nextIndex];
                if (!double.IsNaN(nextHigh) && !double.IsNaN(nextLow))
                {
                    var nextX = GetXValue(xValues[nextIndex], nextIndex);
                    tempPoint.X = (nfloat)TransformToVisibleX(nextX, nextLow);
                    tempPoint.Y = (nfloat)TransformToVisibleY(nextX, nextLow);
                    path.AddLineToPoint(tempPoint.X, tempPoint.Y);
                    tempPoint.X = (nfloat)TransformToVisibleX(nextX, nextHigh);
                    tempPoint.Y = (nfloat)TransformToVisibleY(nextX, nextHigh);
                    path.AddLineToPoint(tempPoint.X, tempPoint.Y);
                }
                else
                {
                    var currentHigh = HighValues[TooltipDataPointIndex];
                    var currentLow = LowValues[TooltipDataPointIndex];
                    var currentX = GetXValue(xValues[TooltipDataPointIndex], TooltipDataPointIndex);
                    tempPoint.X = (nfloat)TransformToVisibleX(currentX, currentLow);
                    tempPoint.Y = (nfloat)TransformToVisibleY(currentX, currentLow);
                    path.AddLineToPoint(tempPoint.X, tempPoint.Y);
                    tempPoint.X = (nfloat)TransformToVisibleX(currentX, currentHigh);
                    tempPoint.Y = (nfloat)TransformToVisibleY(currentX, currentHigh);
                    path.AddLineToPoint(tempPoint.X, tempPoint.Y);
                }
            }
            path.CloseSubpath();

            // The touch is converted to axis values and then back through TransformToVisibleX/Y,
            // so it lies in the same coordinate space as the path. The path is then tested with
            // the even-odd fill rule.
            var xVal = Chart.PointToValue(ActualXAxis, new PointF((float)point.X, (float)point.Y));
            var yVal = Chart.PointToValue(ActualYAxis, new PointF((float)point.X, (float)point.Y));

            tempPoint.X = (nfloat)TransformToVisibleX(xVal, yVal);
            tempPoint.Y = (nfloat)TransformToVisibleY(xVal, yVal);

            return path.ContainsPoint(tempPoint, true);
        }
        #endregion

        #region Segment Animation

        /// <summary>
        /// An animation from the base class takes precedence, and segments with animation disabled
        /// get none. By default the layer is anchored at its top-left and bounds.size.width grows
        /// from 0 to the segment width, revealing the area from the left.
        /// </summary>
        protected internal override CAAnimation AnimationForSegment(BriteZoSegment segment)
        {
            if (segment == null)
                return null;
            var animation = base.AnimationForSegment(segment);
            if (animation != null)
                return animation;

            if (!segment.EnableAnimation)
                return null;

            CGSize size = segment.SegmentBounds.Size;
            segment.ActualAnimationLayer.AnchorPoint = new CGPoint(0, 0);
            segment.ActualAnimationLayer.Position = new CGPoint(0, 0);
            NSString keyPath = new NSString("bounds.size.width");
            NSObject to = NSObject.FromObject(size.Width);
            NSObject from = NSObject.FromObject(0);
            // When transposed with an inversed x axis, the height grows from 0 while the top-left
            // anchor is kept. When transposed without inversion, the layer is anchored at its
            // bottom-left and its bounds grow from a zero-height rectangle at the bottom edge to
            // the full size.
            if (IsActualTransposed)
            {
                if (ActualXAxis.Inversed)
                {
                    keyPath = new NSString("bounds.size.height");
                    to = NSObject.FromObject(size.Height);
                }
                else
                {
                    segment.ActualAnimationLayer.AnchorPoint = new CGPoint(0, 1);
                    segment.ActualAnimationLayer.Position = new CGPoint(0, size.Height);
                    keyPath = new NSString("bounds");
                    var bounds = new CGRect(0, size.Height, size.Width, 0);
                    to = NSObject.FromObject(new CGRect(0, 0, size.Width, size.Height));
                    from = NSObject.FromObject(bounds);
                }
            }
            else
            {
                // For an untransposed series with an inversed x axis, the layer is anchored at its
                // top-right and its bounds grow from a zero-width rectangle at the right edge, so
                // the reveal runs right to left.
                if (ActualXAxis.Inversed)
                {
                    segment.ActualAnimationLayer.AnchorPoint = new CGPoint(1, 0);
                    segment.ActualAnimationLayer.Position = new CGPoint(size.Width, 0);
                    keyPath = new NSString("bounds");
                    var bounds = new CGRect(size.Width, 0, 0, size.Height);
                    to = NSObject.FromObject(new CGRect(0, 0, size.Width, size.Height));
                    from = NSObject.FromObject(bounds);
                }
            }
            CABasicAnimation areaAnimation = CABasicAnimation.FromKeyPath(keyPath);
            areaAnimation.Duration = segment.AnimationDuration;
            areaAnimation.From = from;
            areaAnimation.To = to;
            // The animation is not removed on completion and uses fill mode both, so the layer
            // shows the from value before it starts and keeps the final full-size bounds
            // afterwards.
            areaAnimation.RemovedOnCompletion = false;
            areaAnimation.FillMode = CAFillMode.Both;
            areaAnimation.TimingFunction = CAMediaTimingFunction.FromName(CAMediaTimingFunction.EaseInEaseOut);
            return areaAnimation;
        }
        #endregion
    }
}
