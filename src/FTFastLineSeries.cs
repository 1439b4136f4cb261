/*
 * Builds and hit-tests a line series drawn as one or more polyline segments. CreateSegments walks
 * the y values and cuts a new FTFastLineSegment at every NaN, so gaps in the data show as breaks
 * in the line, and each segment holds only its own slice of x and y values. Gradient start and end
 * points are mapped from relative fractions into each segment's GradientBounds, and the axes swap
 * when the chart is transposed. Touch handling works in two ways: DataPointIndexAtPoint tests a
 * fixed square around every point, while SeriesContainsPoint strokes the line pieces next to the
 * nearest point and tests the touch against that outline. AnimationForSegment reveals a segment by
 * growing its animation layer's bounds from one edge.
 */
using System.Collections.Generic;
using System.Drawing;
using CoreGraphics;
using Foundation;

namespace BriteZo.iOS
{
    public class FTFastLineSeries : FTXyDataSeries
    {
        #region Fields

        /// <summary>
        /// Dash pattern for the stroke; it is read back through Dashes, which asks for a redraw
        /// when the pattern is replaced.
        /// </summary>
        private NSArray dashes;

        #endregion

        #region Public property

        /// <summary>
        /// Gets or sets boolean value to draw the fast line series graph using antialias method.
        /// </summary>
        public bool EnableAntiAliasing { get; set; }

        #endregion

        #region Constructor

        public FTFastLineSeries()
        {
            // New series start antialiased with a 2-point stroke; both can be changed after
            // construction.
            EnableAntiAliasing = true;
            StrokeWidth = 2f;
        }

        #endregion

        #region Overridden methods

        protected override BriteZoSegment CreateSegment()
        {
            return new FTFastLineSegment();
        }

        internal override PointF CalculateDataMarkerLabelPosition(DataMarkerLabel dataMarkerLabel, SizeF labelSize, PointF labelPoint, float padding, bool isCustomView)
        {
            // Labels are placed by the shared continuous-series routine, which gets the same label
            // size, anchor point and padding.
            return CalculateDataMarkerLabelPositionForContinuousSeries(dataMarkerLabel, labelSize, labelPoint, padding, isCustomView);
        }

        protected internal override void SetFillColor(BriteZoSegment chartSegment)
        {
            // A gradient set for palette index 0 takes precedence; the solid color is assigned
            // only when SetGradient left the segment without one.
            SetGradient(chartSegment, 0);

            if (chartSegment.Gradient != null)
            {
                return;
            }

            chartSegment.Color = GetFillColor(0);
        }

        protected internal override CGPoint GetGradientStartPoint(BriteZoSegment chartSegment)
        {
            if (chartSegment == null)
            {
                return new CGPoint(0, 0);
            }

            var segmentBounds = chartSegment.GradientBounds;
            var startPoint = chartSegment.GradientColor.ActualStartPoint;
            // Missing relative coordinates default to (0, 0.5), the left-middle of the bounds, so
            // the default gradient runs horizontally; with bounds Left 10, Top 20, Width 100,
            // Height 40, the default start is (10, 40).
            nfloat relativeStartX = nfloat.IsNaN(startPoint.X) ? 0 : startPoint.X;
            nfloat relativeStartY = nfloat.IsNaN(startPoint.Y) ? 0.5f : startPoint.Y;
            // When transposed, the axes swap roles: the x result comes from Top and Height and the
            // y result from Left and Width.
            if (IsActualTransposed)
            {
                return new CGPoint(segmentBounds.Top + (segmentBounds.Height * relativeStartY), segmentBounds.Left + (segmentBounds.Width * relativeStartX));
            }

            return new CGPoint(segmentBounds.Left + (segmentBounds.Width * relativeStartX), segmentBounds.Top + (segmentBounds.Height * relativeStartY));
        }

        protected internal override CGPoint GetGradientEndPoint(BriteZoSegment chartSegment)
        {
            if (chartSegment == null)
            {
                return new CGPoint(0, 0);
            }

            var segmentBounds = chartSegment.GradientBounds;
            var startPoint = chartSegment.GradientColor.ActualEndPoint;
            // Missing end coordinates default to (1, 0.5), the right-middle; with the bounds from
            // the start-point example the default end is (110, 40).
            nfloat relativeEndX = nfloat.IsNaN(startPoint.X) ? 1 : startPoint.X;
            nfloat relativeEndY = nfloat.IsNaN(startPoint.Y) ? 0.5f : startPoint.Y;
            if (IsActualTransposed)
            {
                return new CGPoint(segmentBounds.Top + (segmentBounds.Height * relativeEndY), segmentBounds.Left + (segmentBounds.Width * relativeEndX));
            }

            return new CGPoint(segmentBounds.Left + (segmentBounds.Width * relativeEndX), segmentBounds.Top + (segmentBounds.Height * relativeEndY));
        }

        internal override bool IsIndividualSegment()
        {
            // The series is drawn as runs of connected points, not as one segment per data point.
            return false;
        }

        #endregion

        #region Public overridden methods

        public override void CreateSegments()
        {
            // This segment gets the full x and y data through SetData at the end; each segment
            // added to Segments gets only one NaN-free run.
            var segment = CreateSegment() as FTFastLineSegment;
            var xValuesTemp = GetXValues();
            var yValuesTemp = YValues as List<double>;
            int numOfSegments = 0;
            List<double> xList1 = new List<double>();
            int xpos = 0;
            int end = 0;
            // end is the index where the current run starts and counter is its length so far, so a
            // run is always the slice [end, end + counter).
            int counter = 0;
            if (!IsIndexed)
            {
                // Trace for y = [1, 2, NaN, NaN, 5, 6]: the first NaN closes run [0, 2) and sets
                // end to 3, the second NaN finds counter 0 and only moves end to 4, and the final
                // block emits run [4, 6). Leading NaNs likewise only move end, so no empty segment
                // is created.
                foreach (double point in YValues)
                {
                    if (double.IsNaN(point))
                    {
                        if (counter > 0)
                        {
                            //Create a new segment and add its x and y values
                            var xValues = xValuesTemp.GetRange(end, counter);
                            var yValues = yValuesTemp.GetRange(end, counter);
                            var tempSegment = CreateSegment() as FTFastLineSegment;
                            tempSegment.XValues = xValues;
                            tempSegment.YValues = yValues;
                            tempSegment.Alpha = Alpha;
                            tempSegment.Series = this;
                            tempSegment.Index = numOfSegments;
                            numOfSegments++;
                            Segments.Add(tempSegment);
                            // Moves past the run and the NaN that ended it.
                            end += counter + 1;
                            counter = 0;
                        }
                        else
                        {
                            end++;
                        }
                    }
                    else
                    {
                        counter++;
                    }
                }
            }
            else
            {
                // In indexed mode the x values are the positions 0, 1, 2 and so on. xList1 is
                // filled with them as the loop goes, so it holds end + counter entries when a run
                // is cut and GetRange stays in bounds.
                foreach (double point in YValues)
                {
                    if (double.IsNaN(point))
                    {
                        if (counter > 0)
                        {
                            //Create a new segment and add its x and y values
                            var xValues = xList1.GetRange(end, counter);
                            var yValues = yValuesTemp.GetRange(end, counter);
                            var tempSegment = CreateSegment() as FTFastLineSegment;
                            tempSegment.XValues = xValues;
                            tempSegment.YValues = yValues;
                            tempSegment.Alpha = Alpha;
                            tempSegment.Series = this;
                            tempSegment.Index = numOfSegments;
                            numOfSegments++;
                            Segments.Add(tempSegment);
                            // The NaN's own position is recorded after the slice, so x positions
                            // keep lining up with y indices.
                            xList1.Add(xpos);
                            xpos++;
                            end += counter + 1;
                            counter = 0;
                        }
                        else
                        {
                            xList1.Add(xpos);
                            xpos++;
                            end++;
                        }
                    }
                    else
                    {
                        xList1.Add(xpos);
                        xpos++;
                        counter++;
                    }
                }
            }

            //Creating the final segment
            if (counter >= 1)
            {
                var xValues = IsIndexed ? xList1.GetRange(end, counter) : xValuesTemp.GetRange(end, counter);
                var yValues = yValuesTemp.GetRange(end, counter);
                var tempSegment = CreateSegment() as FTFastLineSegment;
                tempSegment.XValues = xValues;
                tempSegment.YValues = yValues;
                tempSegment.Alpha = Alpha;
                tempSegment.Series = this;
                tempSegment.Index = numOfSegments;
                Segments.Add(tempSegment);
            }

            segment.Series = this;
            segment.SetData(xValuesTemp, YValues);
        }

        /// <summary>
        /// Returns the first index whose point has a 30-point square around it that contains the
        /// touch, where the touch also lies inside the series layer. The result DataCount + 1,
        /// which is past every data index, means nothing was hit.
        /// </summary>
        public override int DataPointIndexAtPoint(CGPoint hitPoint)
        {
            var seriesFrame = LayerFrame;
            var seriesPosition = seriesFrame.Location;
            // The touch is moved into layer-local coordinates to match TransformToVisibleX and
            // TransformToVisibleY; the original position is rebuilt below for the LayerFrame
            // check.
            hitPoint.X -= seriesPosition.X;
            hitPoint.Y -= seriesPosition.Y;
            var xVal = GetXValues();
            for (int index = 0; index < YValues.Count; index++)
            {
                var yValue = YValues[index];
                int hitRadius = 30;
                // NaN values have no drawn point, so they can never be hit.
                if (!double.IsNaN(yValue))
                {
                    var xValue = !IsIndexed ? xVal[index] : index;
                    double x = TransformToVisibleX(xValue, yValue);
                    double y = TransformToVisibleY(xValue, yValue);
                    seriesFrame = new CGRect(x - (hitRadius / 2), y - (hitRadius / 2), (double)hitRadius, (double)hitRadius);
                    if (seriesFrame.Contains(hitPoint))
                    {
                        seriesFrame = LayerFrame;
                        if (seriesFrame.Contains(new CGPoint(hitPoint.X + seriesPosition.X, hitPoint.Y + seriesPosition.Y)))
                        {
                            return index;
                        }
                    }
                }
            }

            return DataCount + 1;
        }

        /// <summary>
        /// A touch counts when it falls inside the outline of the line pieces that meet at the data
        /// point nearest to it. As a side effect this sets TooltipDataPointIndex.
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

            //get the nearest data point and index
            var nearestDataPoint = FindNearestChartPoint((float)point.X, (float)point.Y);
            if (nearestDataPoint == null || ActualData == null)
            {
                return false;
            }

            // The nearest point's position in ActualData; a negative index, a series with at most
            // one x value, or a NaN at that index means there is no line to hit.
            TooltipDataPointIndex = ActualData.IndexOf(nearestDataPoint);
            var xValues = GetXValues();
            if (TooltipDataPointIndex < 0 || xValues.Count <= 1 || double.IsNaN(YValues[TooltipDataPointIndex]))
            {
                return false;
            }

            var path = new CGPath();
            var dataPoint = new CGPoint();

            //add two lines to the path to the path each connects two pair of points.
            if (TooltipDataPointIndex == 0)
            {
                dataPoint.X = TransformToVisibleX(xValues[TooltipDataPointIndex], YValues[TooltipDataPointIndex]);
                dataPoint.Y = TransformToVisibleY(xValues[TooltipDataPointIndex], YValues[TooltipDataPointIndex]);
                path.MoveToPoint(dataPoint.X, dataPoint.Y);
            }
            else if (!double.IsNaN(YValues[TooltipDataPointIndex - 1]))
            {
                dataPoint.X = TransformToVisibleX(xValues[TooltipDataPointIndex - 1], YValues[TooltipDataPointIndex - 1]);
                dataPoint.Y = TransformToVisibleY(xValues[TooltipDataPointIndex - 1], YValues[TooltipDataPointIndex - 1]);
                path.MoveToPoint(dataPoint.X, dataPoint.Y);
                dataPoint.X = TransformToVisibleX(xValues[TooltipDataPointIndex], YValues[TooltipDataPointIndex]);
                dataPoint.Y = TransformToVisibleY(xValues[TooltipDataPointIndex], YValues[TooltipDataPointIndex]);
                path.AddLineToPoint(dataPoint.X, dataPoint.Y);
            }
            else
            {
                dataPoint.X = TransformToVisibleX(xValues[TooltipDataPointIndex], YValues[TooltipDataPointIndex]);
                dataPoint.Y = TransformToVisibleY(xValues[TooltipDataPointIndex], YValues[TooltipDataPointIndex]);
                path.MoveToPoint(dataPoint.X, dataPoint.Y);
            }

            // The path then ends at the next point when that exists and is not NaN; at the last
            // index it is drawn to the point itself.
            if (TooltipDataPointIndex == DataCount - 1)
            {
                dataPoint.X = TransformToVisibleX(xValues[TooltipDataPointIndex], YValues[TooltipDataPointIndex]);
                dataPoint.Y = TransformToVisibleY(xValues[TooltipDataPointIndex], YValues[TooltipDataPointIndex]);
                path.AddLineToPoint(dataPoint.X, dataPoint.Y);
            }
            else if (!double.IsNaN(YValues[TooltipDataPointIndex + 1]))
            {
                dataPoint.X = TransformToVisibleX(xValues[TooltipDataPointIndex + 1], YValues[TooltipDataPointIndex + 1]);
                dataPoint.Y = TransformToVisibleY(xValues[TooltipDataPointIndex + 1], YValues[TooltipDataPointIndex + 1]);
                path.AddLineToPoint(dataPoint.X, dataPoint.Y);
            }

            // The outline is at least DefaultSelectionStrokeWidth wide, so a thin line still has a
            // usable touch area.
            var strokedPath = path.CopyByStrokingPath(StrokeWidth > DefaultSelectionStrokeWidth ? StrokeWidth : DefaultSelectionStrokeWidth, CGLineCap.Square, CGLineJoin.Miter, 0);

            // The touch is turned into axis values and then back through the same transforms as
            // the path, so both are in one coordinate space before ContainsPoint.
            var xRangeValue = Chart.PointToValue(ActualXAxis, new PointF((float)point.X, (float)point.Y));
            var yRangeValue = Chart.PointToValue(ActualYAxis, new PointF((float)point.X, (float)point.Y));
            dataPoint.X = TransformToVisibleX(xRangeValue, yRangeValue);
            dataPoint.Y = TransformToVisibleY(xRangeValue, yRangeValue);
            var touchPoint = dataPoint;

            return strokedPath.ContainsPoint(touchPoint, false);
        }

        /// <summary>
        /// A base-class animation, when it gives one, is used instead; otherwise nothing animates
        /// unless the segment enables animation.
        /// </summary>
        protected internal override CoreAnimation.CAAnimation AnimationForSegment(BriteZoSegment animationSegment)
        {
            if (animationSegment == null)
            {
                return null;
            }

            var baseAnimation = base.AnimationForSegment(animationSegment);
            if (baseAnimation != null)
            {
                return baseAnimation;
            }

            if (!animationSegment.EnableAnimation)
            {
                return null;
            }

            var size = (CGSize)animationSegment.SegmentBounds.Size;
            // Default case, not transposed and not inversed: with the anchor at the top-left, the
            // bounds width grows from 0 to the segment width and the line is revealed left to
            // right.
            animationSegment.ActualAnimationLayer.AnchorPoint = new CGPoint(0, 0);
            animationSegment.ActualAnimationLayer.Position = new CGPoint(0, 0);
            NSString fromKey = new NSString("bounds.size.width");
            NSObject toValue = NSObject.FromObject(size.Width);
            NSObject fromValue = NSObject.FromObject(0);
            if (IsActualTransposed)
            {
                if (ActualXAxis.Inversed)
                {
                    // Transposed and inversed: the top-left anchor is kept and only the height
                    // grows, so the reveal runs top to bottom.
                    fromKey = new NSString("bounds.size.height");
                    toValue = NSObject.FromObject(size.Height);
                }
                else
                {
                    // Transposed without inversion: with the anchor at the bottom-left and the
                    // position at full height, the bounds grow from a zero-height rectangle at the
                    // bottom to full size, so the line appears from the bottom up.
                    animationSegment.ActualAnimationLayer.AnchorPoint = new CGPoint(0, 1);
                    animationSegment.ActualAnimationLayer.Position = new CGPoint(0, size.Height);
                    fromKey = new NSString("bounds");
                    CGRect fromFrame = new CGRect(0, size.Height, size.Width, 0);
                    CGRect toFrame = new CGRect(0, 0, size.Width, size.Height);
                    toValue = NSObject.FromObject(toFrame);
                    fromValue = NSObject.FromObject(fromFrame);
                }
            }
            else
            {
                if (ActualXAxis.Inversed)
                {
                    // Inversed x axis: with the anchor at the top-right and the position at full
                    // width, the bounds grow from a zero-width rectangle to full size and reveal
                    // right to left.
                    animationSegment.ActualAnimationLayer.AnchorPoint = new CGPoint(1, 0);
                    animationSegment.ActualAnimationLayer.Position = new CGPoint(size.Width, 0);
                    fromKey = new NSString("bounds");
                    CGRect fromFrame = new CGRect(size.Width, 0, 0, size.Height);
                    CGRect toFrame = new CGRect(0, 0, size.Width, size.Height);
                    toValue = NSObject.FromObject(toFrame);
                    fromValue = NSObject.FromObject(fromFrame);
                }
            }

            var move = CoreAnimation.CABasicAnimation.FromKeyPath(fromKey);
            move.Duration = animationSegment.AnimationDuration;
            move.From = fromValue;
            move.To = toValue;
            // Keeping the finished animation on the layer, with FillMode Both, holds the full
            // bounds instead of snapping back to the start value.
            move.RemovedOnCompletion = false;
            move.FillMode = CoreAnimation.CAFillMode.Both;
            move.TimingFunction = CoreAnimation.CAMediaTimingFunction.FromName(CoreAnimation.CAMediaTimingFunction.EaseInEaseOut);
            return move;
        }

        #endregion

        #region Properties

        public NSArray Dashes
        {
            get
            {
                return dashes;
            }

            set
            {
                // Assigning the same array instance again does not redraw.
                if (dashes == value)
                {
                    return;
                }

                dashes = value;
                SeriesRenderer.SetNeedsDisplay();
            }
        }

        /// <summary>
        /// Alias for StrokeWidth as nfloat; the value is narrowed to float when set.
        /// </summary>
        public nfloat LineWidth
        {
            get
            {
                return StrokeWidth;
            }

            set
            {
                StrokeWidth = (float)value;
            }
        }

        #endregion
    }
}
