using CoreAnimation;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using System;
using System.Drawing;
using System.Linq;
using UIKit;

namespace BriteZo.iOS
{
	/// <summary>
	/// Stacked line series: each segment joins the stacked top values of two neighbouring points,
	/// not their raw y values.
	/// </summary>
	public class FTStackingLineSeries : FTStackingSeries
    {
        #region Properties

        #region Public Properties

        /// <summary>
        /// Gets or sets the stroke thickness of the series.
        /// </summary>
        /// <value>The value that represents the stroke thickness of the series. The default value is 1.</value>
        public nfloat LineWidth 
        { 
            get 
            {
                return StrokeWidth;
            }

            set 
            { 
                // Stored in StrokeWidth as a float, so a value with more precision than a float is
                // narrowed when set.
                StrokeWidth = (float)value;
            }
        }

        /// <summary>
        /// Gets or sets the interval in an array of sequential dash and space lengths.
        /// </summary>
        /// <value>An interval in an array of sequential dash and space lengths.</value>
        public NSArray Dashes
        {
            get
            {
                return dashes;
            }
            set
            {
                // A redraw is asked for only when the assigned value changes. With no renderer
                // yet, only the field is stored.
                if (dashes != value)
                {
                    dashes = value;
                    //Check the case to update the SeriesRenderer dependency property value
                    if (SeriesRenderer != null)
                    {
                        SeriesRenderer.SetNeedsDisplay();
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Gets a boolean value indicates whether the series is stacked.
        /// </summary>
        /// <value>
        /// A boolean value that indicates whether the series is stacked.
        /// </value>
        internal override bool IsStacked => true;

        // The dashes style object.
        NSArray dashes;

        #endregion

        #region Methods

        #region Overridden methods
        /// <summary>
        /// Creates the segments.
        /// </summary>
        public override void CreateSegments()
        {
            var xValues = GetXValues();
            if (xValues == null)
                return;

            // Stacking values are computed only when missing. If they are still null afterwards,
            // there is nothing to lay out.
            if (BottomValues == null)
                CalculateStackingValues();

            if (BottomValues == null)
                return;

            var bottomValues = BottomValues;
            var topValues = TopValues;

            // One point gives one segment whose end is NaN, because there is no next point to
            // join.
            if (DataCount == 1)
                CreateSegment(new double[] { xValues[0], topValues[0], double.NaN, double.NaN });
            else
            {
                // N points give N-1 segments, and segment i joins point i to point i+1. Existing
                // segments are reused through SetData, and only the missing ones are created.
                for (int i = 0; i < DataCount - 1; i++)
                {
                    if (i < Segments.Count)
                        Segments[i].SetData(new double[] { xValues[i], topValues[i], xValues[i + 1], topValues[i + 1] });
                    else
                        CreateSegment(new double[] { xValues[i], topValues[i], xValues[i + 1], topValues[i + 1] });
                }
            }

            CreateTrendlineSegments();
        }

        /// <summary>
        /// Creates the segment for the FTLineseries using the specified values.
        /// </summary>
        /// <param name="values">The segment parameters.</param>
        void CreateSegment(double[] values)
        {
            var segment = CreateSegment() as FTLineSegment;
            if (segment == null)
                return;

            segment.Series = this;
            segment.SetData(values);
            Segments.Add(segment);
        }

        /// <summary>
        /// Creates interior segment for the FTLineSeries.
        /// </summary>
        /// <returns>The created <see cref="FTStackingLineSeries"/>  segment object.</returns>
        protected override BriteZoSegment CreateSegment()
        {
            return new FTLineSegment();
        }

        /// <summary>
        /// Returns true if series segments should be updated individually.
        /// </summary>
        /// <returns>A boolean value representing whether/if series segments should be updated individually.</returns>
        internal override bool IsIndividualSegment()
        {
            return false;
        }

        /// <summary>
        /// Gets the y-position of the data marker in stacked segmented series.
        /// </summary>
        /// <param name="index">Index of the data point.</param>
        /// <returns>The y-position of the data point, passed as parameter.</returns>
        internal override double GetDataMarkerPositionAtIndex(int index)
        {
            // A NaN y is a gap and gets no marker. Otherwise the marker sits on the stacked top
            // value, and falls back to 0 while TopValues is null.
            if (double.IsNaN(YValues[index]))
                return double.NaN;
            else
            {
                var topValues = TopValues;
                if (topValues != null)
                    return topValues[index];
            }

            return 0;
        }

        /// <summary>
        /// Calculates the position of the data marker label.
        /// </summary>
        /// <param name="dataMarkerLabel">Data marker label.</param>
        /// <param name="labelSize">Size of the label.</param>
        /// <param name="labelPoint">Position of the label.</param>
        /// <param name="padding">Padding to be applied to the label position.</param>
        /// <returns>Modified positions of the data marker label.</returns>
        internal override PointF CalculateDataMarkerLabelPosition(DataMarkerLabel dataMarkerLabel, SizeF labelSize, PointF labelPoint, float padding, bool isCustomView)
        {
            return CalculateDataMarkerLabelPositionForContinuousSeries(dataMarkerLabel, labelSize, labelPoint, padding, isCustomView);
        }

        /// <summary>
        /// Updates the range for the FTStackingLine series.
        /// </summary>
        internal override void UpdateRange()
        {
            // The range always includes zero, so 20..80 becomes 0..80 and -50..-10 becomes -50..0.
            // The 100% variant is also clamped to -100..100, so -150..130 becomes -100..100.
            var isStackingLine100 = this is FTStackingLine100Series;

            var minY = YRange.Start;
            var maxY = YRange.End;

            if (minY > 0)
                minY = 0;

            if (maxY < 0)
                maxY = 0;

            if (isStackingLine100)
            {
                minY = minY <= -100 ? -100 : minY;
                maxY = maxY >= 100 ? 100 : maxY;
            }

            // Assigned before the base call, so the base runs with the adjusted range.
            this.YRange = new DoubleRange(minY, maxY);
            base.UpdateRange();
        }

        /// <summary>
        /// Determines whether the given touch location lies on the series.
        /// </summary>
        /// <param name="point">The Point, where the interaction is happened.</param>
        /// <returns>This returns true when the given touch location contains in the series.</returns>

        public override bool SeriesContainsPoint(CGPoint point)
        {
            if (base.SeriesContainsPoint(point))
                return true;

            // With no data there are no segments to test against.
            if (DataCount == 0)
                return false;

            int index = 0;

            // The hit test is limited to the segments next to the nearest data point. When no
            // point is found, it counts as a miss.
            var nearPoint = FindNearestChartPoint((float)point.X, (float)point.Y);
            if (nearPoint != null && ActualData != null)
                index = ActualData.IndexOf(nearPoint);
            else
                return false;

            double xValue = Chart.PointToValue(ActualXAxis, new PointF((float)point.X, (float)point.Y));
            double yValue = Chart.PointToValue(ActualYAxis, new PointF((float)point.X, (float)point.Y));

            var path = new CGPath();

            FTLineSegment prevLine = null, currentLine = null;

            // Set before the hit test, so the tooltip index changes even when the method returns
            // false.
            TooltipDataPointIndex = index;

            // A point with a NaN y is never a hit. The first point has only its outgoing segment,
            // the last only its incoming one, and a middle point has both.
            if (TooltipDataPointIndex >= 0 && !double.IsNaN(YValues[TooltipDataPointIndex]))
            {
                if (TooltipDataPointIndex == 0)
                    currentLine = Segments[TooltipDataPointIndex] as FTLineSegment;
                else if (TooltipDataPointIndex == DataCount - 1)
                    prevLine = Segments[TooltipDataPointIndex - 1] as FTLineSegment;
                else
                {
                    prevLine = Segments[TooltipDataPointIndex - 1] as FTLineSegment;
                    currentLine = Segments[TooltipDataPointIndex] as FTLineSegment;
                }

                // Check whether the point is contained in prevLine or currentLine or not.
                if (prevLine != null)
                {
                    path.MoveToPoint(prevLine.X1, prevLine.Y1);
                    path.AddLineToPoint(prevLine.X2, prevLine.Y2);
                }
                if (currentLine != null)
                {
                    path.MoveToPoint(currentLine.X1, currentLine.Y1);
                    path.AddLineToPoint(currentLine.X2, currentLine.Y2);
                }

                // The outline is widened to at least DefaultSelectionStrokeWidth, so a very thin
                // line can still be touched.
                var path1 = path.CopyByStrokingPath(StrokeWidth > DefaultSelectionStrokeWidth ? StrokeWidth : DefaultSelectionStrokeWidth, CGLineCap.Square, CGLineJoin.Miter, 0);

                // The touch is turned into axis values and back into visible coordinates, which
                // puts it in the same space as the segment's X1..Y2.
                var xPos = TransformToVisibleX(xValue, yValue);
                var yPos = TransformToVisibleY(xValue, yValue);

                var touchPoint = new CGPoint(xPos, yPos);

                return path1.ContainsPoint(touchPoint, false);
            }

            return false;
        }

        #region AnimationSupport

        /// <summary>
        /// Method to create CAAnimations for segments
        /// </summary>
        /// <param name="segment">The segment to animate.</param>
        /// <returns>The animation for the segment, or null when the segment is not animated.</returns>
        internal protected override CAAnimation AnimationForSegment(BriteZoSegment segment)
        {
            return RevealAnimation(this, segment, base.AnimationForSegment(segment));
        }

        /// <summary>
        /// The reveal of a line, which stacking line and line series share: the segment's layer, over the
        /// whole series layer, grows from zero width left to right. A base-class animation is kept.
        /// </summary>
        internal static CAAnimation RevealAnimation(FTSeries series, BriteZoSegment segment, CAAnimation animation)
        {
            if (segment == null)
                return null;

            // An animation from the base class takes priority over the reveal built here.
            if (animation != null)
                return animation;

            if (segment.EnableAnimation == false)
                return null;

            CGSize size = (CGSize)segment.SegmentBounds.Size;

            // By default the layer is anchored top-left and its width grows from 0, which reveals
            // the segment left to right.
            segment.ActualAnimationLayer.AnchorPoint = new CGPoint(0f, 0f);
            segment.ActualAnimationLayer.Position = new CGPoint(0f, 0f);

            var keyPath = new NSString("bounds.size.width");
            var widthValue = NSObject.FromObject(size.Width);
            var zeroValue = NSObject.FromObject(0);

            var xAxisInverse = series.ActualXAxis.Inversed;

            if (series.IsActualTransposed)
            {
                // Transposed with an inversed x-axis: the height grows from 0 at the top edge
                // instead.
                if (xAxisInverse)
                {
                    keyPath = new NSString("bounds.size.height");
                    widthValue = NSObject.FromObject(size.Height);

                }
                else
                {

                    // Transposed without inversion: anchored bottom-left, the bounds grow from a
                    // zero-height rectangle at the bottom edge up to full size.
                    segment.ActualAnimationLayer.AnchorPoint = new CGPoint(0f, 1f);
                    segment.ActualAnimationLayer.Position = new CGPoint(0, size.Height);

                    keyPath = new NSString("bounds");

                    var zero = new CGRect(0, size.Height, size.Width, 0);

                    var actual = new CGRect(0, 0, size.Width, size.Height);

                    widthValue = NSObject.FromObject(actual);
                    zeroValue = NSObject.FromObject(zero);

                }
            }
            else if (xAxisInverse)
            {
                // Inversed x-axis, not transposed: anchored at the right edge, the bounds grow
                // from zero width there, so the reveal runs right to left.
                segment.ActualAnimationLayer.AnchorPoint = new CGPoint(1, 0f);
                segment.ActualAnimationLayer.Position = new CGPoint(size.Width, 0);

                keyPath = new NSString("bounds");

                var zero = new CGRect(size.Width, 0, 0, size.Height);

                var actual = new CGRect(0, 0, size.Width, size.Height);

                widthValue = NSObject.FromObject(actual);
                zeroValue = NSObject.FromObject(zero);

            }

            var boundWidth = CABasicAnimation.FromKeyPath(keyPath);

            boundWidth.Duration = segment.AnimationDuration;
            boundWidth.From = zeroValue;
            boundWidth.To = widthValue;

            // Together with FillMode Both, the start value is held before the animation and the
            // end value after it, so the layer does not snap back to its model bounds.
            boundWidth.RemovedOnCompletion = false;
            boundWidth.FillMode = CAFillMode.Both;
            boundWidth.TimingFunction = CAMediaTimingFunction.FromName(CAMediaTimingFunction.EaseInEaseOut);

            return boundWidth;
        }
        #endregion

        #endregion

        #endregion
    }
}
