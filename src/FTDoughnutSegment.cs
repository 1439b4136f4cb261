/*
 * Draws and hit-tests one segment of a doughnut chart, either as a slice of a single ring or, in
 * stacked mode, as its own concentric ring over a faint track. SetData stores the segment's start
 * angle and sweep. OnLayout and OnDraw then call UpdatePosition, which derives the outer square
 * (actualBounds), the hole square (currentBounds), the inner radius and the tooltip point from the
 * series center and the clip rectangle. OnDraw scales the angles by the series animation value,
 * trims them for curved caps and hands them to the Drawing object, while CreatePieSliceWithAngle
 * builds a matching CGPath from radian angles. GetDataPointIndex relies on the bounds and radii
 * left by the last UpdatePosition call.
 */
using CoreAnimation;
using CoreGraphics;
using Foundation;
using UIKit;
using static BriteZo.iOS.ChartUtils;
using System;
using System.Drawing;
using System.Linq;

namespace BriteZo.iOS
{
    public class FTDoughnutSegment : FTPieSegment
    {
        /// <summary>
        /// Private copy of the start angle, set only in SetData; tooltip placement and hit-testing
        /// read it without the animation scaling that OnDraw applies.
        /// </summary>
        private double startAngle;
        /// <summary>
        /// Holds the sweep rather than an absolute end: callers add it to the start, or half of it
        /// for the mid angle, so start 30 with value 100 spans 30 to 130.
        /// </summary>
        private double endAngle;
        /// <summary>
        /// Square of side minSid around the series center, possibly shifted by explosion; its half
        /// width is the outer radius.
        /// </summary>
        private RectangleF actualBounds;
        /// <summary>
        /// After UpdatePosition, a square of side 2 × InnerRadius on actualBounds' center, so its
        /// half width is the hole radius.
        /// </summary>
        private RectangleF currentBounds;
        /// <summary>
        /// Radius used for the tooltip and the outer hit-test edge: the series radius, or
        /// OuterRingRadius in stacked mode.
        /// </summary>
        private double segmentRadius;

        internal float InnerRadius { get; set; } // The inner radius of the doughnut segment.
        internal float StartCurveAngleLeft { get; set; } // The starting angle of the left curve of the doughnut segment.
        internal float EndCurveAngleRight { get; set; } // The ending angle of the right curve of the doughnut segment.
        internal int SegmentIndex { get; set; } // The index of the doughnut segment.
        internal float InnerRingRadius { get; set; } // The inner ring radius of the doughnut segment.
        internal float OuterRingRadius { get; set; } // The outer ring radius of the doughnut segment.
        internal bool IsEndAngleExceed { get; set; } // Specifies whether the end angle of the doughnut segment exceeds a certain limit.
        internal UIColor TrackColor { get; set; } // The color of the track for the doughnut segment.
        internal UIColor TrackBorderColor { get; set; } // The border color of the track for the doughnut segment.
        internal double TrackBorderWidth { get; set; } // The width of the track border for the doughnut segment.
        internal float TrackColorAlpha { get; set; } // The alpha (transparency) value of the track color for the doughnut segment.
        internal float StartCurveAngleRight { get; set; } // The starting angle of the right curve of the doughnut segment.
        internal float EndCurveAngleLeft { get; set; } // The ending angle of the left curve of the doughnut segment.

        public FTDoughnutSegment()
        {
            // Bounds stay empty until the first UpdatePosition call.
            actualBounds = new RectangleF(0, 0, 0, 0);
            currentBounds = actualBounds;
            // Alpha applied to the paint color for the stacked track whenever TrackColor is empty.
            TrackColorAlpha = 0.1f;
        }

        /// <summary>
        /// Sets the data for the segment.
        /// </summary>
        /// <param name="segmentStartAngle">The starting angle of the segment.</param>
        /// <param name="segmentEndAngle">The ending angle of the segment.</param>
        /// <param name="segmentYValue">The Y value of the segment.</param>
        internal override void SetData(float segmentStartAngle, float segmentEndAngle, float segmentYValue)
        {
            startAngle = segmentStartAngle;
            endAngle = segmentEndAngle;
            // The base properties get the same values; OnDraw and UpdatePosition read these, while
            // the hit test and tooltip read the private fields.
            StartAngle = segmentStartAngle;
            EndAngle = segmentEndAngle;
            YValue = segmentYValue;
        }

        /// <summary>
        /// Called when the chart segment is laid out.
        /// </summary>
        public override void OnLayout()
        {
            base.OnLayout();
            // A NaN value has no geometry, so bounds and tooltip keep their previous values.
            if (double.IsNaN(YValue))
                return;
            UpdatePosition();
        }

        /// <summary>
        /// Performs the drawing operations for the segment.
        /// </summary>
        /// <param name="drawing">The drawing object used for rendering.</param>
        internal override void OnDraw(Drawing drawing)
        {
            if (double.IsNaN(YValue) || !(Series is FTDoughnutSeries))
                return;

            FTDoughnutSeries doughnutSeries = (FTDoughnutSeries)Series;
            // Trace: series start 0, segment start 90 and AnimationValue 0.5 give 45; the sweep is
            // scaled alone, so EndAngle 120 becomes 60, and at 1 both reach full size.
            float segmentStartAngle = (float)(doughnutSeries.StartAngle + (StartAngle - doughnutSeries.StartAngle) * doughnutSeries.AnimationValue);
            float segmentEndAngle = (float)EndAngle * doughnutSeries.AnimationValue;
            if (double.IsNaN(segmentEndAngle))
                return;
            // Recomputed on every draw because the explode offset follows the animated mid angle.
            UpdatePosition();

            if (doughnutSeries.IsStackedDoughnut)
                DrawMultiCircleDoughnut(drawing, doughnutSeries, Paint, segmentStartAngle, segmentEndAngle);
            else
            {
                // currentBounds covers only the hole, so this is outer radius minus hole radius:
                // widths 200 and 120 give a rim of 40, which DrawSingleDoughnut reads back for the
                // caps.
                doughnutSeries.RimSize = (float)(actualBounds.Width / 2 - currentBounds.Width / 2);
                DrawSingleDoughnut(drawing, doughnutSeries, Paint, segmentStartAngle, segmentEndAngle);
            }
        }

        private void DrawSingleDoughnut(Drawing drawing, FTDoughnutSeries doughnutSeries, ChartSegmentPaint paint, float segmentStartAngle, float segmentEndAngle)
        {
            DoughnutCapStyle capStyle = doughnutSeries.CapStyle;
            float tooltipRadius;
            float tooltipX;
            float tooltipY;
            // Flat caps need no curve angles, so the path comes straight from both bounds; the
            // extra point lies on the circle of currentBounds at the unscaled StartAngle.
            if (capStyle == DoughnutCapStyle.Flat)
            {
                tooltipRadius = Math.Min(currentBounds.Width, currentBounds.Height) / 2;
                tooltipX = (float)(currentBounds.X + currentBounds.Width / 2 + tooltipRadius * Math.Cos(StartAngle * ChartMath.DegressToPI));
                tooltipY = (float)(currentBounds.Y + currentBounds.Width / 2 + tooltipRadius * Math.Sin(StartAngle * ChartMath.DegressToPI));
                drawing.DrawDoughnutPath(actualBounds, currentBounds, Paint, segmentStartAngle, segmentEndAngle, tooltipX, tooltipY);
                return;
            }

            if (double.IsNaN(segmentStartAngle) || double.IsNaN(segmentEndAngle))
                return;
            // The center of actualBounds, X plus half the width.
            float ringCenterX = (float)((2 * actualBounds.X + actualBounds.Width) / 2);
            float ringCenterY = (float)((2 * actualBounds.Y + actualBounds.Width) / 2);
            float actualRimSize = doughnutSeries.RimSize;
            // Absolute end of the arc, since segmentEndAngle is a sweep.
            float parentSegmentEndAngle = segmentStartAngle + segmentEndAngle;
            float ringOuterCircleRadius = currentBounds.Width / 2;
            float ringInnerCircleRadius = actualBounds.Width / 2;
            float ringRadius = (ringOuterCircleRadius + ringInnerCircleRadius) / 2;
            // Angular amount by which each curved end is pulled in, derived from the mid-ring
            // radius and half the rim width.
            float angleDeviation = CalculateAngleDeviation(ringRadius, actualRimSize / 2);
            // With IsEndAngleExceed set, a sweep that rounds to a full turn leaves no ends to
            // round, so both caps become flat.
            if (IsEndAngleExceed && Math.Round(parentSegmentEndAngle - segmentStartAngle) == ChartMath.FullDegree)
                capStyle = DoughnutCapStyle.BothFlat;
            else
            {
                if (capStyle == DoughnutCapStyle.StartCurve || capStyle == DoughnutCapStyle.BothCurve)
                {
                    // Skipped for a zero sweep. Moving the start forward and shrinking the sweep
                    // by the same amount keeps the end fixed: start 30, sweep 100, deviation 5
                    // give 35 and 95, end still 130.
                    if (segmentStartAngle != parentSegmentEndAngle)
                    {
                        segmentStartAngle += angleDeviation;
                        segmentEndAngle -= angleDeviation;
                    }
                    // Must run after the shift so the stored cap angles match the moved start.
                    CalculateAngleForCurvePoint(ringInnerCircleRadius, ringOuterCircleRadius, segmentStartAngle, new PointF(ringCenterX, ringCenterY), ringRadius, true);
                }
                if (capStyle == DoughnutCapStyle.EndCurve || capStyle == DoughnutCapStyle.BothCurve)
                {
                    // Continuing the BothCurve trace: sweep 95 becomes 90 and the end 125, so the
                    // arc runs 35 to 125 with room for a cap at each end.
                    if (segmentStartAngle != parentSegmentEndAngle)
                    {
                        segmentEndAngle -= angleDeviation;
                        parentSegmentEndAngle -= angleDeviation;
                    }
                    CalculateAngleForCurvePoint(ringInnerCircleRadius, ringOuterCircleRadius, parentSegmentEndAngle, new PointF(ringCenterX, ringCenterY), ringRadius);
                }
            }
            // Empty color: only the value arc is drawn with the paint, no background fill.
            drawing.DrawDoughnutWithCap(new PointF(ringCenterX, ringCenterY), ringOuterCircleRadius, ringInnerCircleRadius, ChartColor.CreateEmtpy(), capStyle, segmentStartAngle, segmentEndAngle, paint);
        }

        /// <summary>
        /// Stacked mode draws the segment as its own ring between InnerRingRadius and
        /// OuterRingRadius: first a track across the series' AngleDifference, then the value arc
        /// over it.
        /// </summary>
        private void DrawMultiCircleDoughnut(Drawing drawing, FTDoughnutSeries doughnutSeries, ChartSegmentPaint paint, float segmentStartAngle, float segmentEndAngle)
        {
            if (double.IsNaN(segmentStartAngle) || double.IsNaN(segmentEndAngle))
                return;
            float ringCenterX = (float)((2 * actualBounds.X + actualBounds.Width) / 2);
            float ringCenterY = (float)((2 * actualBounds.Y + actualBounds.Width) / 2);
            float angleDifference = (float)doughnutSeries.AngleDifference;
            UIColor color = paint.Color;
            // Explicit TrackColor if set, else the paint color at TrackColorAlpha.
            UIColor interioColor = !ChartColor.IsEmpty(TrackColor) ? TrackColor : ChartUtils.ColorWithAlpha(color, TrackColorAlpha);
            // Ring thickness after Spacing: rim 20 with Spacing 0.25 leaves 15.
            float actualRimSize = doughnutSeries.RimSize * (float)(1 - doughnutSeries.Spacing);
            float parentSegmentEndAngle = segmentStartAngle + segmentEndAngle;
            DoughnutCapStyle capStyle = doughnutSeries.CapStyle;
            drawing.DrawDoughnutWithCap(new PointF(ringCenterX, ringCenterY), InnerRingRadius, OuterRingRadius, interioColor, capStyle, segmentStartAngle, angleDifference, paint);
            // When the series can animate, this method stops after the track and draws no value
            // arc.
            if (Series.CanAnimate())
                return;
            // The cap trimming below follows DrawSingleDoughnut but uses this ring's own radii.
            float ringRadius = (InnerRingRadius + OuterRingRadius) / 2;
            float angleDeviation = CalculateAngleDeviation(ringRadius, actualRimSize / 2);
            if (IsEndAngleExceed && Math.Round(parentSegmentEndAngle - segmentStartAngle) == ChartMath.FullDegree)
                capStyle = DoughnutCapStyle.BothFlat;
            else
            {
                if (capStyle == DoughnutCapStyle.StartCurve || capStyle == DoughnutCapStyle.BothCurve)
                {
                    if (segmentStartAngle != parentSegmentEndAngle)
                    {
                        segmentStartAngle += angleDeviation;
                        segmentEndAngle -= angleDeviation;
                    }
                    CalculateAngleForCurvePoint(OuterRingRadius, InnerRingRadius, segmentStartAngle, new PointF(ringCenterX, ringCenterY), ringRadius, true);
                }
                if (capStyle == DoughnutCapStyle.EndCurve || capStyle == DoughnutCapStyle.BothCurve)
                {
                    if (segmentStartAngle != parentSegmentEndAngle)
                    {
                        segmentEndAngle -= angleDeviation;
                        parentSegmentEndAngle -= angleDeviation;
                    }
                    CalculateAngleForCurvePoint(OuterRingRadius, InnerRingRadius, parentSegmentEndAngle, new PointF(ringCenterX, ringCenterY), ringRadius);
                }
            }
            drawing.DrawDoughnutWithCap(new PointF(ringCenterX, ringCenterY), InnerRingRadius, OuterRingRadius, ChartColor.CreateEmtpy(), capStyle, segmentStartAngle, segmentEndAngle, paint);
        }

        /// <summary>
        /// Takes the points at the given angle on both ring edges and on the mid circle, then
        /// stores the angle CalculateAngleForPoints gives for each edge point paired with the mid
        /// point; CreateDoughnutCapPath uses these as the ends of the half-circle cap centered on
        /// the mid point.
        /// </summary>
        private void CalculateAngleForCurvePoint(float outerRingRadius, float innerRingRadius, float angle, PointF ringCenter, float ringRadius, bool isStartCurve = false)
        {
            PointF leftArcCenter = CalculateArcPoints(outerRingRadius, angle, ringCenter.X, ringCenter.Y);
            PointF rightArcCenter = CalculateArcPoints(innerRingRadius, angle, ringCenter.X, ringCenter.Y);
            PointF curveCenter = CalculateArcPoints(ringRadius, angle, ringCenter.X, ringCenter.Y);
            // Start caps fill the StartCurve pair and end caps the EndCurve pair, so each curved
            // end needs its own call before a cap path is built.
            if (isStartCurve)
            {
                StartCurveAngleRight = CalculateAngleForPoints(leftArcCenter, curveCenter);
                StartCurveAngleLeft = CalculateAngleForPoints(rightArcCenter, curveCenter);
            }
            else
            {
                EndCurveAngleLeft = CalculateAngleForPoints(rightArcCenter, curveCenter);
                EndCurveAngleRight = CalculateAngleForPoints(leftArcCenter, curveCenter);
            }
        }

        /// <summary>
        /// Rebuilds the geometry from the series center and the chart's clip rectangle; OnLayout
        /// and OnDraw call it before anything reads the bounds.
        /// </summary>
        private void UpdatePosition()
        {
            if (!(Series is FTDoughnutSeries))
                return;
            FTDoughnutSeries series = (FTDoughnutSeries)Series;
            PointF center = series.Center;
            RectangleF seriesClipRect = Chart.ActualSeriesClipRect;
            // Trace: a 300×200 clip with CircularCoefficient 0.8 gives minSid 160, and a center of
            // (150,100) puts actualBounds at (70,20,160,160).
            double minSid = Math.Min(seriesClipRect.Width, seriesClipRect.Height) * series.CircularCoefficient;
            actualBounds = new RectangleF((float)(center.X * 2 - minSid) / 2, (float)(center.Y * 2 - minSid) / 2, (float)minSid, (float)minSid);
            currentBounds = new RectangleF(actualBounds.Left, actualBounds.Top, actualBounds.Width, actualBounds.Height);
            // Exploded when this segment's index matches ExplodeIndex or when ExplodeAll is set.
            if (series.ExplodeIndex == Series.Segments.IndexOf(this) || series.ExplodeAll)
            {
                // Mid angle in radians of the animated slice, the animated start plus half the
                // animated sweep; ExplodeBounds moves the square along it and both bounds follow.
                double midAngle = (2 * (series.StartAngle + (StartAngle - series.StartAngle) * series.AnimationValue) * ChartMath.DegressToPI +
                                            EndAngle * series.AnimationValue * ChartMath.DegressToPI) / 2;
                actualBounds = series.ExplodeBounds(actualBounds, midAngle);
                currentBounds = actualBounds;
            }
            // DoughnutCoefficient 0.6 on a 160 square gives an inner radius of 48, and
            // currentBounds shrinks to a 96 square on the same center.
            InnerRadius = (float)series.DoughnutCoefficient * (Math.Min(actualBounds.Width, actualBounds.Height) / 2);
            currentBounds = new RectangleF(currentBounds.X + currentBounds.Width / 2 - InnerRadius, currentBounds.Y + currentBounds.Height / 2 - InnerRadius, 2 * InnerRadius, 2 * InnerRadius);
            // Half of minSid regardless of explosion, 80 in the trace.
            series.Radius = (float)minSid / 2;
            segmentRadius = series.Radius;    // radius of doughnut
            // In stacked mode OuterRingRadius must already hold this ring's outer edge, since it
            // becomes the tooltip and hit-test radius.
            if (series.IsStackedDoughnut)
                segmentRadius = OuterRingRadius;
            SetTooltipPosition(center, seriesClipRect);
        }

        /// <summary>
        /// Places the tooltip on the outer edge at the unscaled mid angle, offset by the clip
        /// rectangle's origin; start 0, sweep 90 and radius 80 give about (56.6, 56.6) from the
        /// center.
        /// </summary>
        private void SetTooltipPosition(PointF center, RectangleF seriesClipRect)
        {
            FTDoughnutSeries doughnutSeries = Series as FTDoughnutSeries;
            float midAngle = (float)((startAngle + endAngle / 2) * ChartMath.DegressToPI);
            TooltipX = center.X + (float)(Math.Cos(midAngle) * segmentRadius) + seriesClipRect.Left;
            TooltipY = center.Y + (float)(Math.Sin(midAngle) * segmentRadius) + seriesClipRect.Top;
            // Exploded segments push the tooltip further out along the same direction by
            // ExplodeRadius times screen density.
            if (doughnutSeries.ExplodeIndex == Series.Segments.IndexOf(this) || doughnutSeries.ExplodeAll)
            {
                TooltipX += (float)(doughnutSeries.ExplodeRadius * ChartBase.Density * Math.Cos(midAngle));
                TooltipY += (float)(doughnutSeries.ExplodeRadius * ChartBase.Density * Math.Sin(midAngle));
            }
        }

        /// <summary>
        /// Returns this segment's position in Series.Segments when the point falls inside its ring
        /// and angular span, else -1.
        /// </summary>
        internal override int GetDataPointIndex(float x, float y)
        {
            if (!IsPointInPieSegment(segmentRadius, x, y))
                return -1;

            return Series.Segments.IndexOf(this);
        }

        private bool IsPointInPieSegment(double radius, double x, double y)
        {
            // Measured from currentBounds' center, which UpdatePosition keeps on the ring center.
            double dx = x - (currentBounds.Left + currentBounds.Right) / 2;
            double dy = y - (currentBounds.Top + currentBounds.Bottom) / 2;
            double angle = ChartMath.RadianToDegree(Math.Atan2(dy, dx));
            // Atan2 yields -180 to 180 degrees, so negatives move into 0 to 360 to match the
            // segment angles.
            if (angle < 0)
                angle += ChartMath.FullDegree;
            double sq = dx * dx + dy * dy;
            // Absolute end of the segment, as the stored end is a sweep.
            double segmentAngle = Math.Abs(startAngle) + Math.Abs(endAngle);
            FTDoughnutSeries series = Series as FTDoughnutSeries;
            if (series.StartAngle < series.EndAngle)
            {
                // Lets a segment crossing the full turn match points after zero: series start 270,
                // segment start 330 and sweep 60 give 390, and a touch at 10 becomes 370, inside
                // 330 to 390.
                if (series.StartAngle > 0 && segmentAngle > ChartMath.FullDegree && angle < series.StartAngle)
                    angle += ChartMath.FullDegree;
            }
            else
            {
                // For a series whose start is above its end, a touch past the segment start moves
                // up a full turn when the sweep is positive and the sum stays under a full turn.
                if (endAngle > 0 && segmentAngle < ChartMath.FullDegree && angle > startAngle)
                    angle += ChartMath.FullDegree;
            }
            float innerRange = InnerRadius;
            double outerRange = radius;
            // Stacked rings test against their own radii instead of the hole and outer radius.
            if (series.IsStackedDoughnut)
            {
                innerRange = InnerRingRadius;
                outerRange = OuterRingRadius;
            }
            // Squared distances avoid a square root: radii 48 and 80 accept distance 60, as 3600
            // lies between 2304 and 6400; both edges count as inside.
            if (sq >= innerRange * innerRange && sq <= outerRange * outerRange)
            {
                // The angular bounds below are strict, so a point exactly on a segment edge is not
                // a hit.
                if (series.StartAngle > series.EndAngle)
                {
                    if (startAngle > angle && angle > segmentAngle)
                        return true;
                }
                else
                {
                    if (Math.Abs(startAngle) < angle && angle < segmentAngle)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds a shape layer for the segment to the specified frame with the given context.
        /// </summary>
        /// <param name="frame">The frame where the segment should be added.</param>
        /// <param name="ctx">The context used for drawing.</param>
        internal override void AddSegmentShapeLayer(CGRect frame, CGContext ctx)
        {
            // Stacked segments draw through DrawSegment into the context before the base class
            // handles the layer.
            if ((Series as FTDoughnutSeries).IsStackedDoughnut)
                DrawSegment(ctx);
            base.AddSegmentShapeLayer(frame, ctx);
        }

        /// <summary>
        /// Creates a CGPath for the pie slice with the specified start and end angles.
        /// </summary>
        /// <param name="start">The starting angle.</param>
        /// <param name="end">The ending angle.</param>
        /// <returns>A CGPath representing the pie slice.</returns>
        internal CGPath CreatePieSliceWithAngle(double start, double end)
        {
            // Builds the ring geometry of UpdatePosition again, but sized from the series layer
            // frame, with start and end as absolute angles in radians.
            FTDoughnutSeries series = Series as FTDoughnutSeries;
            CGPoint center = (CGPoint)series.Center;
            CGSize size = (CGSize)series.LayerFrame.Size;
            double minSid = Math.Min((float)size.Width, (float)size.Height) * series.CircularCoefficient;
            CGRect circRect = new CGRect((size.Width - minSid) / 2, (size.Height - minSid) / 2, minSid, minSid);
            // Hole radius, DoughnutCoefficient times half the square side.
            nfloat innerRingRadius = (nfloat)(series.DoughnutCoefficient * Math.Min(circRect.Width, circRect.Height) / 2);
            nfloat ringInnerCircleRadius = innerRingRadius;
            double ringOuterCircleRadius = minSid / 2;
            DoughnutCapStyle capStyle = series.CapStyle;
            if (series.IsStackedDoughnut)
            {
                int circleCount = series.YValues.Count;
                // Trace: minSid 200 and DoughnutCoefficient 0.4 give a hole of 40 and outer 100;
                // three Y values split 60 into rims of 20, Spacing 0.25 leaves 15, and
                // SegmentIndex 1 gives a ring from 60 to 75.
                double rimWidth = (minSid / 2.0 - (double)innerRingRadius) / circleCount;
                // Writes RimSize back to the series, which the draw methods read later.
                series.RimSize = (float)rimWidth;
                float actualRimSize = series.RimSize * (float)(1 - series.Spacing);
                ringInnerCircleRadius = innerRingRadius + series.RimSize * SegmentIndex;
                ringOuterCircleRadius = ringInnerCircleRadius + actualRimSize;
            }
            if (capStyle == DoughnutCapStyle.Flat)
                return CreateDoughnutPath(center, start, end, ringInnerCircleRadius, ringOuterCircleRadius);
            else
                return CreateDoughnutCapPath(center, start, end, ringInnerCircleRadius, ringOuterCircleRadius, capStyle);
        }

        /// <summary>
        /// Annular sector: it starts on the inner circle, the outer arc adds the radial line to its
        /// start, and the inner arc runs back before ClosePath.
        /// </summary>
        private CGPath CreateDoughnutPath(CGPoint center, double start, double end, nfloat innerRingRadius, double outerRingRadius)
        {
            UIBezierPath pathRef = UIBezierPath.Create();
            pathRef.MoveTo(new CGPoint(center.X + innerRingRadius * Math.Cos(start), center.Y + innerRingRadius * Math.Sin(start)));
            pathRef.AddArc(center, (nfloat)outerRingRadius, (nfloat)start, (nfloat)end, true);
            pathRef.AddArc(center, innerRingRadius, (nfloat)end, (nfloat)start, false);
            pathRef.ClosePath();
            return pathRef.CGPath;
        }

        /// <summary>
        /// Converts to degrees to share the curve math, then traces the outline with half-circle
        /// caps of radius half the ring width, centered on the mid circle.
        /// </summary>
        private CGPath CreateDoughnutCapPath(CGPoint center, double start, double end, nfloat innerRingRadius, double outerRingRadius, DoughnutCapStyle capStyle)
        {
            float ringRadius = (float)(innerRingRadius + outerRingRadius) / 2;
            float ringWidth = (float)(outerRingRadius - innerRingRadius);
            float angleDeviation = CalculateAngleDeviation(ringRadius, ringWidth / 2);
            double startAngle = ChartMath.RadianToDegree(start);
            double endAngle = ChartMath.RadianToDegree(end);
            if (capStyle == DoughnutCapStyle.StartCurve || capStyle == DoughnutCapStyle.BothCurve)
            {
                // Only forward spans get the start pulled in.
                if (startAngle != endAngle && endAngle > startAngle)
                    startAngle += angleDeviation;
                CalculateAngleForCurvePoint((float)outerRingRadius, (float)innerRingRadius, (float)startAngle, new PointF((float)center.X, (float)center.Y), ringRadius, true);
            }
            if (capStyle == DoughnutCapStyle.EndCurve || capStyle == DoughnutCapStyle.BothCurve)
            {
                // The end is trimmed only for a forward span wider than half the ring width value.
                if (endAngle != startAngle && endAngle > startAngle && endAngle - startAngle > ringWidth / 2)
                    endAngle -= angleDeviation;
                CalculateAngleForCurvePoint((float)outerRingRadius, (float)innerRingRadius, (float)endAngle, new PointF((float)center.X, (float)center.Y), ringRadius);
            }
            CGPath path = new CGPath();
            bool anticlockWise = startAngle <= endAngle;
            // The first point uses the untrimmed start, so a line joins it to the cap or outer
            // arc.
            CGPoint point = new CGPoint(center.X + innerRingRadius * Math.Cos(start), center.Y + innerRingRadius * Math.Sin(start));
            path.MoveToPoint(point);  // Moves to the starting point 
            // Cap arcs are added only for forward spans; reversed spans get plain ends.
            if (startAngle <= endAngle)
            {
                if (capStyle == DoughnutCapStyle.StartCurve || capStyle == DoughnutCapStyle.BothCurve)
                {
                    PointF leftCenter = CalculateArcPoints(ringRadius, (float)startAngle, (float)center.X, (float)center.Y);
                    path.AddArc(leftCenter.X, leftCenter.Y, ringWidth / 2, StartCurveAngleLeft, StartCurveAngleRight, !anticlockWise);
                }
            }
            // CGPath.AddArc draws a straight line from the current point to each arc's start,
            // which joins caps and edges.
            path.AddArc(center.X, center.Y, (nfloat)outerRingRadius, (nfloat)ChartMath.DegreeToRadian((float)startAngle), (nfloat)ChartMath.DegreeToRadian((float)endAngle), !anticlockWise);
            if (startAngle <= endAngle)
            {
                if (capStyle == DoughnutCapStyle.EndCurve || capStyle == DoughnutCapStyle.BothCurve)
                {
                    PointF rightCenter = CalculateArcPoints(ringRadius, (float)endAngle, (float)center.X, (float)center.Y);
                    path.AddArc(rightCenter.X, rightCenter.Y, ringWidth / 2, EndCurveAngleRight, EndCurveAngleLeft, !anticlockWise);
                }
            }
            // The inner arc runs back in the opposite direction to meet the starting point.
            path.AddArc(center.X, center.Y, (nfloat)innerRingRadius, (nfloat)ChartMath.DegreeToRadian((float)endAngle), (nfloat)ChartMath.DegreeToRadian((float)startAngle), anticlockWise);
            return path;
        }

        /// <summary>
        /// Draws a radial gradient within the segment of the doughnut chart.
        /// </summary>
        /// <param name="context">The CGContext object used for drawing.</param>
        internal void DrawRadialGradient(CGContext context)
        {
            // Both gradient circles sit on the ring center, so the colors spread from InnerRadius
            // out to Radius; UpdatePosition must have set currentBounds and InnerRadius first.
            context.DrawRadialGradient(new CGGradient(CGColorSpace.CreateDeviceRGB(), Gradient.Colors, Gradient.Offsets), new CGPoint(currentBounds.Left + currentBounds.Width / 2, currentBounds.Top + currentBounds.Height / 2), (nfloat)InnerRadius,
                new CGPoint(currentBounds.Left + currentBounds.Width / 2, currentBounds.Top + currentBounds.Height / 2), (nfloat)Radius, CGGradientDrawingOptions.None);
        }
    }
}
