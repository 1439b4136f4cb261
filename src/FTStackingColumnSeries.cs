/*
 * Builds one column segment per data point for a stacked series, places its data markers, labels
 * and connector lines, and creates its entry animation. CreateSegments reads x values and the
 * bottom/top values from CalculateStackingValues, then offsets each x by the side-by-side slot in
 * SbsInfo. It refreshes the FTColumnSegment at the same index or appends a new one, and finally
 * builds trendline segments. IsActualTransposed is inherited here rather than inverted, so the
 * column (unswapped) branches are the usual path. Width and Spacing drive the slot layout, and
 * DataMarkerPosition sets marker height within each piece.
 */
#nullable disable
namespace BriteZo.iOS
{
using System;
using System.Collections.Generic;
using CoreAnimation;
using CoreGraphics;
using Foundation;

    public class FTStackingColumnSeries : FTStackingSeries
    {
        /// <summary>
        /// Starts empty; a new value causes a re-render but no relayout.
        /// </summary>
        ChartCornerRadius cornerRadius = ChartCornerRadius.Empty();

        /// <summary>
        /// Defaults to 0.8 and reaches the side-by-side layout via GetActualWidth.
        /// </summary>
        double width = 0.8;

        /// <summary>
        /// Defaults to 0 and reaches the side-by-side layout via GetActualSpacing.
        /// </summary>
        double spacing;

        /// <summary>
        /// Defaults to the enum's first value; values other than Bottom and Center put markers at
        /// the piece's top.
        /// </summary>
        BriteZoDataMarkerPosition dataMarkerPosition;

        #region PublicProperties

        public double Spacing
        {
            get
            {
                return this.spacing;
            }
            set
            {
                // Skips relayout when the same value is assigned again.
                if (this.spacing == value)
                {
                    return;
                }

                this.spacing = value;
                // SbsInfo offsets depend on spacing, so the slot layout is rebuilt.
                this.UpdateSbsSeries();
            }
        }

        public ChartCornerRadius CornerRadius
        {
            get
            {
                return this.cornerRadius;
            }
            set
            {
                // Every assignment re-renders, because there is no equality guard.
                this.cornerRadius = value;
                this.InvalidateRender();
            }
        }

        public BriteZoDataMarkerPosition DataMarkerPosition
        {
            get
            {
                return this.dataMarkerPosition;
            }
            set
            {
                if (this.dataMarkerPosition == value)
                {
                    return;
                }

                this.dataMarkerPosition = value;
                // Only marker placement changes, so an area update is scheduled rather than a slot
                // relayout.
                this.ScheduleUpdateArea();
            }
        }

        public double Width
        {
            get
            {
                return this.width;
            }
            set
            {
                if (this.width == value)
                {
                    return;
                }

                this.width = value;
                this.UpdateSbsSeries();
            }
        }

        #endregion

        #region ProtectedProperties

        internal override bool IsStacked => true;

        internal override bool IsSideBySide => true;

        /// <summary>
        /// These two overrides expose the public Spacing and Width to the side-by-side layout.
        /// </summary>
        internal override double GetActualSpacing()
        {
            return this.Spacing;
        }

        internal override double GetActualWidth()
        {
            return this.Width;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Each segment gets [slot start, slot end, top, bottom, x]. For example, x = 5 with Start
        /// -0.3 and End 0.3 spans 4.7 to 5.3. Existing segments are refreshed by position, new ones
        /// are appended and trendlines are built last.
        /// </summary>
        public override void CreateSegments()
        {
            List<double> xValues = this.GetXValues();
            // With no x values the method returns before the trendline step as well.
            if (xValues == null)
            {
                return;
            }

            // Stacking values are calculated only when they are missing.
            if (this.BottomValues == null)
            {
                this.CalculateStackingValues();
            }

            // Still null after calculation means nothing can be stacked, so the method returns.
            if (this.BottomValues == null)
            {
                return;
            }

            IList<double> bottomValues = this.BottomValues;
            IList<double> topValues = this.TopValues;

            // Use DistinctValuesIndexes for X - axis when XChartAxis is FTCategoryAxis 
            if (this.ActualXAxis is FTCategoryAxis && !this.IsGrouping)
            {
                // The running counter indexes Segments and the top/bottom lists in traversal order
                // across the distinct-x groups, while xValueIndex selects only the x value.
                int groupIndex = 0;
                for (int i = 0; i < this.DistinctValuesIndexes.Count; i++)
                {
                    for (int p = 0; p < this.DistinctValuesIndexes[i].Count; p++)
                    {
                        // Positions not below xValues.Count are skipped without advancing
                        // groupIndex.
                        if (p < xValues.Count)
                        {
                            var xValueIndex = this.DistinctValuesIndexes[i][p];
                            var xValue = xValues[xValueIndex];

                            // Reusing segment while data updating/resfreshing.
                            if (groupIndex < this.Segments.Count && this.Segments[groupIndex] is FTColumnSegment)
                            {
                                // A segment of another type at this index is not reused; a new
                                // column is created in its place.
                                FTColumnSegment segment = (FTColumnSegment)this.Segments[groupIndex];
                                segment.SetData(new[]
                                {
                                        xValue + this.SbsInfo.Start,
                                        xValue + this.SbsInfo.End,
                                        topValues[groupIndex],
                                        bottomValues[groupIndex],
                                        xValue
                                });
                            }
                            else
                            {
                                this.CreateSegment(new[] 
                                { 
                                    xValue + this.SbsInfo.Start,
                                    xValue + this.SbsInfo.End,
                                    topValues[groupIndex],
                                    bottomValues[groupIndex],
                                    xValue
                                });
                            }

                            groupIndex++;
                        }
                    }
                }
            }
            else
            {
                // One segment per data point, in data order, with i shared by the x values, values
                // and Segments.
                for (int i = 0; i < this.DataCount; i++)
                {
                    double xValue = xValues[i];

                    if (i < this.Segments.Count && this.Segments[i] is FTColumnSegment)
                    {
                        FTColumnSegment segment = (FTColumnSegment)this.Segments[i];
                        segment.SetData(new[]
                        {
                            xValue + this.SbsInfo.Start,
                            xValue + this.SbsInfo.End,
                            topValues[i],
                            bottomValues[i],
                            xValue
                        });
                    }
                    else
                    {
                        this.CreateSegment(new[] 
                        { 
                            xValue + this.SbsInfo.Start,
                            xValue + this.SbsInfo.End,
                            topValues[i],
                            bottomValues[i],
                            xValue
                        });
                    }
                } 
            }

            // Runs after all column segments exist, and only on the path that did not return
            // early.
            this.CreateTrendlineSegments();
        }

        /// <summary>
        /// A factory result that is not an FTColumnSegment is dropped silently. Otherwise the
        /// segment is linked to this series, given its data and appended.
        /// </summary>
        private void CreateSegment(double[] values)
        {
            FTColumnSegment segment = this.CreateSegment() as FTColumnSegment;
            if (segment == null)
            {
                return;
            }

            segment.Series = this;
            segment.SetData(values);
            this.Segments.Add(segment);
        }
        
        /// <summary>
        /// Factory used by the helper above; it always returns a column segment.
        /// </summary>
        protected override BriteZoSegment CreateSegment()
        {
            return new FTColumnSegment();
        }

        /// <summary>
        /// Columns take the series stroke color directly.
        /// </summary>
        internal override void SetStrokeColor(BriteZoSegment segment)
        {
            segment.StrokeColor = this.StrokeColor;
        }

        /// <summary>
        /// Missing top or bottom lists are read as 0. For example, bottom -4 and top 6 give -4 for
        /// Bottom, -4 + 10 / 2 = 1 for Center and 6 otherwise.
        /// </summary>
        internal override double GetDataMarkerPositionAtIndex(int index)
        {
            // Return NaN if the value is emptyPoint series.
            if (double.IsNaN(this.YValues[index]))
            {
                return double.NaN;
            }

            double topValue = (this.TopValues != null) ? this.TopValues[index] : 0;
            double bottomValue = (this.BottomValues != null) ? this.BottomValues[index] : 0;

            if (this.DataMarkerPosition == BriteZoDataMarkerPosition.Bottom)
            {
                return bottomValue;
            }
            else if (this.DataMarkerPosition == BriteZoDataMarkerPosition.Center)
            {
                return bottomValue + (topValue - bottomValue) / 2;
            }

            return topValue;
        }

        /// <summary>
        /// Centres x in its slot as x + (Start + End) / 2 and then maps the result to screen
        /// points. For example, x = 1 with Start -0.25 and End 0.25 stays 1. If IsActualTransposed
        /// is true, the axis roles for x and y swap.
        /// </summary>
        internal override void CalculateDataPointPosition(int index, ref double x, ref double y)
        {
            var start = this.SbsInfo.Start + x;
            var end = this.SbsInfo.End + x;
            var newX = start + ((end - start) / 2);
            var newY = y;

            // A NaN y is passed through unchanged.
            if (this.ActualYAxis != null && !double.IsNaN(newY))
            {
                y = this.IsActualTransposed ? this.ActualXAxis.ValueToPoint(newX) : this.ActualYAxis.ValueToPoint(newY);
            }

            // Without both axes, or with a NaN x, x keeps its data value.
            if (this.ActualXAxis == null || this.ActualYAxis == null || double.IsNaN(x))
            {
                return;
            }

            x = this.IsActualTransposed ? this.ActualYAxis.ValueToPoint(newY) : this.ActualXAxis.ValueToPoint(newX);
        }

        internal override System.Drawing.PointF CalculateDataMarkerLabelPosition(DataMarkerLabel dataMarkerLabel, System.Drawing.SizeF labelSize, System.Drawing.PointF labelPoint, float padding, bool isCustomView)
        {
            // Label placement follows the bar rules when transposed and the column rules
            // otherwise.
            return this.IsActualTransposed ?
                this.CalculateDataMarkerLabelPositionForBarSeries(dataMarkerLabel, labelSize, labelPoint, padding, isCustomView, this.DataMarkerPosition) :
                this.CalculateDataMarkerLabelPositionForColumnSeries(dataMarkerLabel, labelSize, labelPoint, padding, isCustomView, this.DataMarkerPosition);
        }

        internal override System.Drawing.PointF CalculateDataMarkerConnectorLinePoint(DataMarkerLabel dataMarkerLabel, System.Drawing.PointF labelPoint, FTConnectorLineStyle connectorLineStyle)
        {
            // The line runs from the label point to that point moved by the density-scaled
            // ConnectorHeight along the rotation angle.
            dataMarkerLabel.LineStartPoint = labelPoint;
            var ctrRotationAngle = ChartMath.DegreeToRadian(connectorLineStyle.ActualConnectorRotationAngle);
            // A value of zero is treated as positive.
            bool isPositiveValue = this.YValues[dataMarkerLabel.Index] >= 0;
            // Auto counts as an inner placement.
            bool isInnerPosition = this.DataMarker.LabelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Inner || this.DataMarker.LabelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Auto;
            float length = connectorLineStyle.ConnectorHeight * ChartBase.Density;

            float sinvalue = (float)Math.Sin(ctrRotationAngle) * length;
            labelPoint.X += (float)Math.Cos(ctrRotationAngle) * length;
            // The cosine part always adds to X; the sign of the sine part depends on marker
            // position, inner or outer placement and the value's sign. For example, at 90 degrees
            // with length 10, a positive inner label at a non-Bottom position gets Y += 10.
            labelPoint.Y += this.DataMarkerPosition == BriteZoDataMarkerPosition.Bottom ? (isInnerPosition ? (isPositiveValue ? -sinvalue : sinvalue) : isPositiveValue ? sinvalue : -sinvalue) : (isInnerPosition ? (isPositiveValue ? sinvalue : -sinvalue) : isPositiveValue ? -sinvalue : sinvalue);
            dataMarkerLabel.LineEndPoint = labelPoint;
            return labelPoint;
        }

        /// <summary>
        /// The percent subclass clamps the range to at most -100..100, so -150..80 becomes
        /// -100..80. Other series keep their range unchanged before the base update runs.
        /// </summary>
        internal override void UpdateRange() 
        {
            // Chosen by runtime type, so every FTStackingColumn100Series instance is clamped.
            bool isPercentSeries = this is FTStackingColumn100Series;

            var yStart = this.YRange.Start;
            var yEnd = this.YRange.End;

            if (isPercentSeries)
            {
                yStart = yStart <= -100 ? -100 : yStart;
                yEnd = yEnd >= 100 ? 100 : yEnd;
            }

            this.YRange = new DoubleRange(yStart, yEnd);
            base.UpdateRange();
        }

        #endregion

        #region PublicMethods

        /// <summary>
        /// The base animation is used when one exists or when animation is disabled. Otherwise the
        /// column scales from 0 to 1 while its position moves from the crossing line to its far
        /// edge.
        /// </summary>
        protected internal override CAAnimation AnimationForSegment(BriteZoSegment segment)
        {
            if (segment == null)
            {
                return null;
            }

            var animation = base.AnimationForSegment(segment);
            if (!segment.EnableAnimation || animation != null)
            {
                return animation;
            }

            FTAxis axis = this.ActualXAxis;
            FTAxis valueAxis = this.ActualYAxis;

            // With either axis missing, the move starts at 0.
            double crossingValue = 0;
            if (axis != null && valueAxis != null)
            {
                // NaN is replaced by 0 before converting to a screen position on the value axis.
                crossingValue = valueAxis.ValueToPoint(double.IsNaN(axis.ActualCrossingValue) ? 0 : axis.ActualCrossingValue);
            }

            string keyPath = "position.y";
            string transformKey = "transform.scale.y";

            // Animation start and end values depends on transpose axis and polar axis;
            // for transpose axis and polar axis, interchange scale and position key value. It scale to x value and pos in y. 
            CGRect bounds =  segment.SegmentBounds;
            // When transposed, growth is along x toward X + |Width|, or X when Width is negative,
            // from a zero x-scale anchored at the right-centre.
            double targetValue;
            if (this.IsActualTransposed)
            {
                keyPath = "position.x";
                transformKey = "transform.scale.x";
                targetValue = bounds.X + Math.Abs(bounds.Width);

                if (bounds.Width < 0)
                {
                    targetValue = bounds.X;
                }

                segment.ActualAnimationLayer.AffineTransform = CGAffineTransform.MakeScale(0, 1);
                segment.ActualAnimationLayer.AnchorPoint = new CGPoint(1, .5f);
            }
            else
            {
                // For example, Y = 40 and Height 30 give a target of 70, while Height -30 gives
                // 40. The layer starts at zero y-scale, anchored at its bottom-centre.
                targetValue = bounds.Y + Math.Abs(bounds.Height);
                if (bounds.Height < 0)
                {
                    targetValue = bounds.Y;
                }

                segment.ActualAnimationLayer.AffineTransform = CGAffineTransform.MakeScale(1, 0);
                segment.ActualAnimationLayer.AnchorPoint = new CGPoint(0.5f, 1);
            }

            var moveAnimation = CABasicAnimation.FromKeyPath(keyPath);
            moveAnimation.TimingFunction = CAMediaTimingFunction.FromName((CAMediaTimingFunction.Linear));
            moveAnimation.From = NSNumber.FromDouble(crossingValue);
            moveAnimation.To = NSNumber.FromDouble(targetValue);
            moveAnimation.Duration = segment.AnimationDuration;
            moveAnimation.FillMode = CAFillMode.Both.ToString();

            var transformAnimation = CABasicAnimation.FromKeyPath(transformKey);
            transformAnimation.TimingFunction = CAMediaTimingFunction.FromName((CAMediaTimingFunction.Linear));
            transformAnimation.From = NSNumber.FromDouble(0);
            transformAnimation.To = NSNumber.FromDouble(1);
            transformAnimation.Duration = segment.AnimationDuration;
            transformAnimation.FillMode = CAFillMode.Both.ToString();

            // The linear children run inside an ease-in-out group; because it is not removed on
            // completion and fills both ways, the final frame is held.
            CAAnimationGroup group = new CAAnimationGroup()
            {
                Animations = new CAAnimation[] { transformAnimation, moveAnimation },
                TimingFunction = CAMediaTimingFunction.FromName((CAMediaTimingFunction.EaseInEaseOut)),
                RemovedOnCompletion = false,
                FillMode = CAFillMode.Both.ToString(),
                Duration = segment.AnimationDuration,
            };
            return group;
        }

        #endregion
    }
}
