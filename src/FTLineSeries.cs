using System;
using System.Drawing;
using CoreAnimation;
using CoreGraphics;
using Foundation;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Line series: straight lines between neighbouring points, with one FTLineSegment per pair of
    /// neighbouring points.
    /// </summary>
    public class FTLineSeries : FTXyDataSeries
    {
        #region Fields

        // The dashes style object.
        NSArray dashes;

        #endregion

        #region Properties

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
                // Compares by reference and redraws only when a different array is assigned. With
                // no renderer yet, only the field is stored.
                if (dashes == value)
                    return;

                dashes = value;
                if (SeriesRenderer != null)
                    SeriesRenderer.SetNeedsDisplay();
            }
        }

        #endregion

        #region Methods

        #region Overridden methods

        /// <summary>
        /// Creates the line segments required for drawing the series.
        /// </summary>
        public override void CreateSegments()
        {
            var xValues = GetXValues();
            if (xValues == null)
                return;
            var yValues = YValues;

            // One point gives one segment whose end is NaN, because there is no next point to
            // join.
            if (DataCount == 1)
                CreateSegment(new double[] { xValues[0], yValues[0], double.NaN, double.NaN });
            else
            {
                // N points give N-1 segments, and segment i joins point i to point i+1. Existing
                // segments are reused through SetData, and only the missing ones are created.
                for (int i = 0; i < DataCount - 1; i++)
                {
                    if (i < Segments.Count)
                        Segments[i].SetData(new double[] { xValues[i], yValues[i], xValues[i + 1], yValues[i + 1] });
                    else
                        CreateSegment(new double[] { xValues[i], yValues[i], xValues[i + 1], yValues[i + 1] });
                }
            }

            CreateTrendlineSegments();
        }

        void CreateSegment(double[] values)
        {
            var segment = CreateSegment() as FTLineSegment;
            if (segment == null)
                return;

            // Series must be set before SetData, which reads Series.DataCount and writes the
            // series ranges.
            segment.Series = this;
            segment.SetData(values);
            Segments.Add(segment);
        }

        /// <summary>
        /// Creates the line segment object.
        /// </summary>
        /// <returns>Segment object of line segment</returns>
        protected override BriteZoSegment CreateSegment()
        {
            return new FTLineSegment();
        }

        protected internal override CAAnimation AnimationForSegment(BriteZoSegment segment)
        {
            return FTStackingLineSeries.RevealAnimation(this, segment, base.AnimationForSegment(segment));
        }

        /// <summary>
        /// Calculates the position of the data marker label.
        /// </summary>
        internal override PointF CalculateDataMarkerLabelPosition(DataMarkerLabel dataMarkerLabel, SizeF labelSize, PointF labelPoint, float padding, bool isCustomView)
        {
            return CalculateDataMarkerLabelPositionForContinuousSeries(dataMarkerLabel, labelSize, labelPoint, padding, isCustomView);
        }

        /// <summary>
        /// Returns false, as the line is one shape rather than one piece per data point.
        /// </summary>
        internal override bool IsIndividualSegment()
        {
            return false;
        }

        /// <summary>
        /// Hit-tests the lines next to the nearest data point. The first point checks only its
        /// outgoing line, the last point only its incoming line, and any other point both.
        /// </summary>
        public override bool SeriesContainsPoint(CGPoint point)
        {
            if (base.SeriesContainsPoint(point))
                return true;

            if (DataCount == 0)
                return false;

            var nearPoint = FindNearestChartPoint((float)point.X, (float)point.Y);
            if (nearPoint == null || ActualData == null)
                return false;

            // Set before the hit test, so the tooltip index changes even when the method returns
            // false.
            TooltipDataPointIndex = ActualData.IndexOf(nearPoint);
            if (TooltipDataPointIndex < 0 || double.IsNaN(YValues[TooltipDataPointIndex]) || Segments.Count == 0)
                return false;

            FTLineSegment prevLine = null, currentLine = null;
            if (TooltipDataPointIndex == 0)
                currentLine = Segments[0] as FTLineSegment;
            else if (TooltipDataPointIndex == DataCount - 1)
                prevLine = Segments[TooltipDataPointIndex - 1] as FTLineSegment;
            else
            {
                prevLine = Segments[TooltipDataPointIndex - 1] as FTLineSegment;
                currentLine = Segments[TooltipDataPointIndex] as FTLineSegment;
            }

            var path = new CGPath();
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

            // The outline is widened to at least DefaultSelectionStrokeWidth, so a very thin line
            // can still be touched.
            var strokedPath = path.CopyByStrokingPath(StrokeWidth > DefaultSelectionStrokeWidth ? StrokeWidth : DefaultSelectionStrokeWidth, CGLineCap.Square, CGLineJoin.Miter, 0);

            // The touch is turned into axis values and back into visible coordinates, which puts
            // it in the same space as the segment's X1..Y2.
            var xValue = Chart.PointToValue(ActualXAxis, new PointF((float)point.X, (float)point.Y));
            var yValue = Chart.PointToValue(ActualYAxis, new PointF((float)point.X, (float)point.Y));
            var touchPoint = new CGPoint(TransformToVisibleX(xValue, yValue), TransformToVisibleY(xValue, yValue));

            return strokedPath.ContainsPoint(touchPoint, false);
        }

        #endregion

        #endregion
    }
}
