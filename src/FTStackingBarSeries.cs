/*
 * Builds one bar segment per data point for a stacked series and places its data markers, labels,
 * connector lines and entry animation. IsActualTransposed returns the inverse of the inherited
 * Transposed flag, so the swapped coordinate branches run by default and the normal ones only when
 * Transposed is set. CreateSegments reads x values and the bottom/top values from
 * CalculateStackingValues, then offsets each x by the side-by-side slot in SbsInfo. It either
 * refreshes the FTBarSegment already at that index or appends a new one. Width and Spacing feed
 * that slot layout, and DataMarkerPosition decides where markers sit within each stacked piece.
 */
#nullable disable
namespace BriteZo.iOS
{ 
using System;
using System.Collections.Generic;
using CoreAnimation;
using CoreGraphics;
using Foundation;

    public class FTStackingBarSeries : FTStackingSeries
    {
        /// <summary>
        /// Starts empty; assigning a new value only re-renders and does not rebuild the
        /// side-by-side layout.
        /// </summary>
        ChartCornerRadius cornerRadius = ChartCornerRadius.Empty();

        /// <summary>
        /// Defaults to 0.8 and reaches the side-by-side layout through GetActualWidth; a change
        /// triggers UpdateSbsSeries.
        /// </summary>
        double width = 0.8;

        /// <summary>
        /// Defaults to 0 and reaches the side-by-side layout through GetActualSpacing.
        /// </summary>
        double spacing;

        /// <summary>
        /// Defaults to the enum's first value; any value other than Bottom or Center places markers
        /// at the top of the stacked piece.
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
                // Assigning the current value again returns early, so no layout pass is scheduled.
                if (this.spacing == value)
                {
                    return;
                }

                this.spacing = value;
                // The slot offsets in SbsInfo depend on spacing, so they are recomputed before
                // CreateSegments uses them again.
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
                // There is no equality check, so every assignment re-renders, even when the value
                // is the same.
                this.cornerRadius = value;
                this.InvalidateRender();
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
                // Only marker and label placement depends on this value, so an area update is
                // scheduled instead of a side-by-side relayout.
                this.ScheduleUpdateArea();
            }
        }

        #endregion

        #region ProtectedProperties

        /// <summary>
        /// With Transposed false this returns true, so CalculateDataPointPosition, label placement
        /// and AnimationForSegment take their swapped (bar) branches.
        /// </summary>
        internal override bool IsActualTransposed => !this.Transposed;

        internal override bool IsSideBySide => true;

        internal override bool IsStacked => true;

        #endregion

        #region ProtectedMethods

        /// <summary>
        /// The side-by-side layout reads the public Spacing and Width through these two overrides.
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
        /// Each segment receives [slot start, slot end, top, bottom, x]. For example, x = 2 with
        /// SbsInfo Start -0.4 and End 0.4 yields a bar spanning 1.6 to 2.4 between its stacked
        /// bottom and top. Segments are reused by position, and new ones are appended only past the
        /// current count.
        /// </summary>
        public override void CreateSegments()
        {
            List<double> xValues = this.GetXValues();
            // A null list means there is nothing to plot, so no segments are touched.
            if (xValues == null)
            {
                return;
            }

            // Stacking values are computed lazily on the first pass that finds them missing.
            if (this.BottomValues == null)
            {
                this.CalculateStackingValues();
            }

            // If stacking still produced no bottom values, the method stops before indexing them.
            if (this.BottomValues == null)
            {
                return;
            }

            IList<double> bottomValues = this.BottomValues;
            IList<double> topValues = this.TopValues;

            // Use DistinctValuesIndexes for X - axis when XChartAxis is FTCategoryAxis 
            if (this.ActualXAxis is FTCategoryAxis && !this.IsGrouping)
            {
                // groupIndex counts the points visited across all distinct-x groups and indexes
                // both Segments and the top/bottom lists. Those lists therefore follow this
                // traversal order, while xValueIndex is used only to look up the x value.
                int groupIndex = 0;
                for (int i = 0; i < this.DistinctValuesIndexes.Count; i++)
                {
                    for (int p = 0; p < this.DistinctValuesIndexes[i].Count; p++)
                    {
                        // Positions at or beyond xValues.Count are skipped and do not advance
                        // groupIndex.
                        if (p < xValues.Count)
                        {
                            var xValueIndex = this.DistinctValuesIndexes[i][p];
                            var xValue = xValues[xValueIndex];

                            // Reusing segment while data updating/resfreshing.
                            if (groupIndex < this.Segments.Count && this.Segments[groupIndex] is FTBarSegment)
                            {
                                // The type check means a segment of another kind at this index is
                                // not reused; a new bar is created instead.
                                FTBarSegment segment = (FTBarSegment)this.Segments[groupIndex];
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
                // In every other case there is one segment per data point, and i indexes the x
                // values, top, bottom and Segments alike.
                for (int i = 0; i < this.DataCount; i++)
                {
                    double xValue = xValues[i];

                    if (i < this.Segments.Count && this.Segments[i] is FTBarSegment)
                    {
                        FTBarSegment segment = (FTBarSegment)this.Segments[i];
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
        }

        /// <summary>
        /// If the factory does not return an FTBarSegment, nothing is added. Otherwise the segment
        /// is linked to this series, filled with data and appended.
        /// </summary>
        private void CreateSegment(double[] values)
        {
            FTBarSegment segment = this.CreateSegment() as FTBarSegment;
            if (segment == null)
            {
                return;
            }

            segment.Series = this;
            segment.SetData(values);
            this.Segments.Add(segment);
        }

        /// <summary>
        /// Factory used by the helper above; it always produces a bar segment.
        /// </summary>
        protected override BriteZoSegment CreateSegment()
        {
            return new FTBarSegment();
        }

        /// <summary>
        /// Every segment uses the series-level stroke color, with no per-point override.
        /// </summary>
        internal override void SetStrokeColor(BriteZoSegment segment)
        {
            segment.StrokeColor = this.StrokeColor;
        }

        /// <summary>
        /// A missing TopValues or BottomValues list counts as 0. For example, bottom 10 and top 25
        /// give 10 for Bottom, 10 + 15 / 2 = 17.5 for Center and 25 otherwise.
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
        /// The data x moves to the centre of its slot: x + (Start + End) / 2. For example, x = 3
        /// with Start -0.4 and End 0.2 spans 2.6 to 3.2, so newX = 2.9. When transposed, the
        /// outputs swap: y receives the x-axis point of newX and x receives the y-axis point of
        /// newY.
        /// </summary>
        internal override void CalculateDataPointPosition(int index, ref double x, ref double y)
        {
            var start = this.SbsInfo.Start + x;
            var end = this.SbsInfo.End + x;
            var newX = start + ((end - start) / 2);
            var newY = y;

            // A NaN y is left as NaN, so the caller can still tell that the point is empty.
            if (this.ActualYAxis != null && !double.IsNaN(newY))
            {
                y = this.IsActualTransposed ? this.ActualXAxis.ValueToPoint(newX) : this.ActualYAxis.ValueToPoint(newY);
            }

            // x stays in data units when either axis is missing or x is NaN.
            if (this.ActualXAxis == null || this.ActualYAxis == null || double.IsNaN(x))
            {
                return;
            }

            x = this.IsActualTransposed ? this.ActualYAxis.ValueToPoint(newY) : this.ActualXAxis.ValueToPoint(newX);
        }

        internal override System.Drawing.PointF CalculateDataMarkerLabelPosition(DataMarkerLabel dataMarkerLabel, System.Drawing.SizeF labelSize, System.Drawing.PointF labelPoint, float padding, bool isCustomView)
        {
            // A transposed layout uses the bar label rules and the normal layout uses the column
            // rules, both with this series' marker position.
            return this.IsActualTransposed ?
                 this.CalculateDataMarkerLabelPositionForBarSeries(dataMarkerLabel, labelSize, labelPoint, padding, isCustomView, this.DataMarkerPosition) :
                this.CalculateDataMarkerLabelPositionForColumnSeries(dataMarkerLabel, labelSize, labelPoint, padding, isCustomView, this.DataMarkerPosition);
        }

        internal override System.Drawing.PointF CalculateDataMarkerConnectorLinePoint(DataMarkerLabel dataMarkerLabel, System.Drawing.PointF labelPoint, FTConnectorLineStyle connectorLineStyle)
        {
            // The line starts at the label point. The end point is then the same point moved by
            // ConnectorHeight scaled by screen density along the rotation angle.
            dataMarkerLabel.LineStartPoint = labelPoint;
            var ctrRotationAngle = ChartMath.DegreeToRadian(connectorLineStyle.ActualConnectorRotationAngle);
            // Zero counts as positive for the direction choice.
            bool isPositiveValue = this.YValues[dataMarkerLabel.Index] >= 0;
            // Auto is treated the same as Inner.
            bool isInnerPosition = this.DataMarker.LabelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Inner || this.DataMarker.LabelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Auto;
            float length = connectorLineStyle.ConnectorHeight * ChartBase.Density;

            float cosValue = (float)Math.Cos(ctrRotationAngle) * length;
            labelPoint.Y += (float)Math.Sin(ctrRotationAngle) * length;
            // The sine part always adds to Y, while the sign of the cosine part depends on marker
            // position, inner or outer placement and the sign of the value. For example, at angle
            // 0 with length 10, a positive inner label at a non-Bottom position moves 10 to the
            // left.
            labelPoint.X += this.DataMarkerPosition == BriteZoDataMarkerPosition.Bottom ? (isInnerPosition ? (isPositiveValue ? cosValue : -cosValue) : isPositiveValue ? -cosValue : cosValue) : (isInnerPosition ? (isPositiveValue ? -cosValue : cosValue) : isPositiveValue ? cosValue : -cosValue);
            dataMarkerLabel.LineEndPoint = labelPoint;
            return labelPoint;
        }

        /// <summary>
        /// For the percent subclass the range is clamped to at most -100..100; for example,
        /// -120..130 becomes -100..100, while 5..60 stays unchanged. The base update then runs with
        /// the result.
        /// </summary>
        internal override void UpdateRange()
        {
            // The percent behaviour is chosen by the runtime type, so any FTStackingBar100Series
            // instance gets the clamp.
            bool isPercentSeries = this is FTStackingBar100Series;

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
        /// An animation from the base class wins. This method builds its own only when the segment
        /// has animation enabled and the base returned null. The group runs a scale from 0 to 1 and
        /// a move from the crossing line to the bar's far edge together.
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

            // If either axis is missing, the move starts at 0.
            double crossingValue = 0;
            if (axis != null && valueAxis != null)
            {
                // A NaN crossing value falls back to data value 0, which is then converted to a
                // screen position on the value axis.
                crossingValue = valueAxis.ValueToPoint(double.IsNaN(axis.ActualCrossingValue) ? 0 : axis.ActualCrossingValue);
            }

            string keyPath = "position.y";
            string transformKey = "transform.scale.y";

            // Animation start and end values are depended on transpose axis polar axis;
            // for transpose axis polar axis, interchange scale and position key value. It scale to x value and pos in y. 
            CGRect bounds = segment.SegmentBounds;
            // When transposed, the bar grows along x. The target is the right edge X + |Width|, or
            // X when Width is negative; for example, X = 20 and Width 50 give 70, and Width -50
            // gives 20. The layer starts at zero x-scale, anchored at its right-centre.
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
                // In the normal layout the bar grows along y toward the bottom edge Y + |Height|,
                // or Y when Height is negative. The layer starts at zero y-scale, anchored at its
                // bottom-centre.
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

            // Both children are linear, the group adds ease-in-out over the same duration, and
            // RemovedOnCompletion false with FillMode Both holds the final frame.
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
