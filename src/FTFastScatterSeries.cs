/*
 * Plots every point of the series through a single FTFastScatterSegment, which CreateSegments
 * fills with the complete X and Y value lists. Marker shape, size, stroke colour and anti-aliasing
 * are kept in fields, and their setters trigger a re-render, an area update or a plain redraw,
 * depending on what changed. The gradient methods place normalised gradient coordinates inside the
 * segment's gradient bounds and swap the axes when the chart is transposed. When the base class
 * supplies no animation, AnimationForSegment builds a linear opacity fade. DataPointIndexAtPoint
 * scans the Y values in order and returns the first index whose marker-sized rectangle holds the
 * touch.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using UIKit;
using CoreGraphics;
using CoreAnimation;
using Foundation;

namespace BriteZo.iOS
{
    /// <summary>
    /// Represents the fast scatter series for the specified chart.
    /// </summary>
    public class FTFastScatterSeries : FTXyDataSeries
    {
        #region Fields
        UIColor strokeColor = ChartColor.CreateEmtpy();
        ChartScatterShapeType shapeType = ChartScatterShapeType.Ellipse;
        /// <summary>
        /// ChartUtils.OnPlatform picks the default height from the three listed values, and
        /// ScatterWidth uses the same choice, so markers start square.
        /// </summary>
        double scatterHeight = ChartUtils.OnPlatform(8d, 4d, 8d);
        double scatterWidth =  ChartUtils.OnPlatform(8d, 4d, 8d);
        bool enableAntiAliasing = true;
        #endregion

        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="FTFastScatterSeries"/> class.
        /// </summary>
        public FTFastScatterSeries()
        {
            // The series starts at 0.6 alpha instead of fully opaque.
            this.Alpha = 0.6f;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the Stroke color of the series.
        /// </summary>
        /// <value>The color of the stroke.</value>
        public UIColor StrokeColor
        {
            get
            {
                return strokeColor;
            }
            set
            {
                // Assigning an equal colour skips both the segment update and the render
                // invalidation.
                if (this.strokeColor != value)
                {
                    this.strokeColor = value;
                    // The segment colour is updated before the render is invalidated, so the next
                    // render picks up the new stroke.
                    UpdateStrokeColor();
                    InvalidateRender();
                }
            }
        }

        /// <summary>
        /// Gets or sets the ShapeType to get rendered. 
        /// </summary>
        public ChartScatterShapeType ShapeType
        {
            get
            {
                return this.shapeType;
            }

            set
            {
                if (this.shapeType != value)
                {
                    this.shapeType = value;
                    // The legend is rebuilt only once the series has a chart, and the cast expects
                    // that chart to be a BriteZo.
                    if (Chart != null)
                        (Chart as BriteZo).Legend.RefreshLegendItems();
                    InvalidateRender();
                }
            }
        }

        /// <summary>
        /// Gets or sets the ScatterHeight of the drawing shape.
        /// </summary>
        public double ScatterHeight
        {
            get
            {
                return this.scatterHeight;
            }

            set
            {
                if (this.scatterHeight != value)
                {
                    this.scatterHeight = value;
                    // Marker size feeds the hit rectangles in DataPointIndexAtPoint, so a size
                    // change schedules an area update rather than only a repaint.
                    ScheduleUpdateArea();
                }
            }
        }

        /// <summary>
        /// Gets or sets the ScatterWidth of the shape.
        /// </summary>
        public double ScatterWidth
        {
            get
            {
                return this.scatterWidth;
            }

            set
            {
                if (this.scatterWidth != value)
                {
                    this.scatterWidth = value;
                    ScheduleUpdateArea();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether enable anti aliasing to get enabled.
        /// </summary>
        public bool EnableAntiAliasing
        {
            get
            {
                return this.enableAntiAliasing;
            }

            set
            {
                if (this.enableAntiAliasing != value)
                {
                    this.enableAntiAliasing = value;
                    // Anti-aliasing needs only a redraw of the existing renderer, and the
                    // null-conditional skips this when no renderer exists yet.
                    this.SeriesRenderer?.SetNeedsDisplay();
                }
            }
        }
        #endregion
        #region FTDataSeries Members
        /// <summary>
        /// Create Series Segment.
        /// </summary>
        public override void CreateSegments()
        {            
            var xValues = GetXValues();

            // With no X values, neither the scatter segment nor any trendline segment is created.
            if (xValues == null || xValues.Count == 0)
            {
                return;
            }
            // All points share one segment, which matches IsIndividualSegment returning false.
            var scatterSegment = (CreateSegment() as FTFastScatterSegment);
            if (scatterSegment != null)
            {
                scatterSegment.Series = this;
                this.Segments.Add(scatterSegment);
                // Series is assigned before SetData, so the segment can reach its series while it
                // loads the values.
                scatterSegment.SetData(xValues, YValues);
            }
            CreateTrendlineSegments();
        }
        #endregion

        #region Override Methods
       
        protected override BriteZoSegment CreateSegment()
        {
            return new FTFastScatterSegment();
        }

        internal override void SetStrokeColor(BriteZoSegment segment)
        {
            // Every segment receives the series-level stroke colour.
            segment.StrokeColor = this.StrokeColor;
        }
#pragma warning disable 1591

        internal override PointF CalculateDataMarkerLabelPosition(DataMarkerLabel dataMarkerLabel, SizeF labelSize, PointF labelPoint, float padding, bool isCustomView)
        {
            // Label placement is delegated to the logic shared by fixed series.
            return this.CalculateDataMarkerLabelPositionForFixedSeries(dataMarkerLabel, labelSize, labelPoint, padding, isCustomView);
        }

        protected internal override CGPoint GetGradientStartPoint(BriteZoSegment segment)
        {
            if (segment == null)
                return new CGPoint(0, 0);

            // Example: bounds (Left 10, Top 20, Width 100, Height 50) and a NaN start point give x
            // 0 and y 0.5, so the result is (10, 45); when transposed, the result is (45, 10).
            var bounds = (RectangleF)segment.GradientBounds;
            var gradientPoint = segment.GradientColor.ActualStartPoint;

            // Use optional coordinates for gradient points with default values (x=0, y=0.5).
            var x = NFloat.IsNaN(gradientPoint.X) ? 0 : gradientPoint.X;
            var y = NFloat.IsNaN(gradientPoint.Y) ? 0.5f : gradientPoint.Y;
            if (!IsActualTransposed)
            {
                return new CGPoint((bounds.Left + ((NFloat)bounds.Width * x)), (bounds.Top + ((NFloat)bounds.Height * y)));
            }
            else
            {
                return new CGPoint((bounds.Top + ((NFloat)bounds.Height * y)), (bounds.Left + ((NFloat)bounds.Width * x)));
            }
        }

        /// <summary>
        /// With the same bounds (10, 20, 100, 50) and a NaN end point, x becomes 1 and y 0.5,
        /// giving (110, 45), so the default gradient runs horizontally across the middle.
        /// </summary>
        protected internal override CGPoint GetGradientEndPoint(BriteZoSegment segment)
        {
            if (segment == null)
                return new CGPoint(0, 0);

            var bounds = (RectangleF)segment.GradientBounds;
            var gradientPoint = segment.GradientColor.ActualEndPoint;

            // Use optional coordinates for gradient points with default values (x=1, y=0.5).
            var x = NFloat.IsNaN(gradientPoint.X) ? 1 : gradientPoint.X;
            var y = NFloat.IsNaN(gradientPoint.Y) ? 0.5f : gradientPoint.Y;
            // Transposed charts swap the roles: the vertical fraction becomes the X coordinate and
            // the horizontal fraction becomes the Y coordinate.
            if (!IsActualTransposed)
            {
                return new CGPoint((bounds.Left + ((NFloat)bounds.Width * x)), (bounds.Top + ((NFloat)bounds.Height * y)));
            }
            else
            {
                return new CGPoint((bounds.Top + ((NFloat)bounds.Height * y)), (bounds.Left + ((NFloat)bounds.Width * x)));
            }
        }

        internal override bool IsIndividualSegment()
        {
            // False tells the base series that points are not split into one segment each.
            return false;
        }

        protected internal override CAAnimation AnimationForSegment(BriteZoSegment segment)
        {
            if (segment == null)
                return null;

            var animation = base.AnimationForSegment(segment);

            // A base-class animation always takes priority, and the fade is built only when the
            // segment has animation enabled and the base returned null.
            if (!segment.EnableAnimation || animation != null)
                return animation;

            var animationDuration = segment.AnimationDuration;

            // Opacity rises linearly from 0 to 1 over the segment's AnimationDuration.
            // RemovedOnCompletion false and FillMode Both hold opacity at 0 before the start and
            // at 1 after the end, instead of snapping back to the layer's model value.
            var animation1 = CABasicAnimation.FromKeyPath("opacity");
            animation1.TimingFunction = CAMediaTimingFunction.FromName(CAMediaTimingFunction.Linear);
            animation1.RemovedOnCompletion = false;
            animation1.FillMode = CAFillMode.Both;
            animation1.SetFrom(NSNumber.FromFloat(0));
            animation1.SetTo(NSNumber.FromFloat(1));
            animation1.Duration = animationDuration;

            // The fade is wrapped in a group with the same duration, timing and fill settings.
            var animationGroup = new CAAnimationGroup();
            animationGroup.Animations = new CAAnimation[] { animation1 };
            animationGroup.Duration = segment.AnimationDuration;
            animationGroup.TimingFunction = CAMediaTimingFunction.FromName(CAMediaTimingFunction.Linear);
            animationGroup.RemovedOnCompletion = false;
            animationGroup.FillMode = CAFillMode.Both;

            return animationGroup;
        }

        /// <summary>
        /// Example: with LayerFrame at (40, 30), a touch at (100, 80) becomes (60, 50). A point
        /// mapped to (60, 52) with 8 by 8 markers gives the rect (56, 48, 8, 8), which contains the
        /// touch, so that index is returned.
        /// </summary>
        public override int DataPointIndexAtPoint(CGPoint hitPoint)
        {
            // Layer.Bounds are always the Layer origins is (0,0). So making hitPoint relatively
            // to the Layer origins.
            var framePoint = LayerFrame.Location;
            hitPoint.X -= framePoint.X;
            hitPoint.Y -= framePoint.Y;

            var xValues = GetXValues();
            // The loop is bounded by YValues.Count and reads xValues at the same index when the
            // series is not indexed, so the X list must be at least as long.
            for (var i = 0; i < YValues.Count; i++)
            {
                var yValue = YValues[i];
                if (double.IsNaN(yValue))
                    continue;

                // Indexed series use the point's position as its X value.
                var xValue = (!IsIndexed) ? xValues[i] : i;
                var rect = new CGRect(TransformToVisibleX(xValue, yValue) - scatterWidth / 2, TransformToVisibleY(xValue, yValue) - scatterHeight / 2, scatterWidth, scatterHeight);
                // The first match wins, so where markers overlap the lowest index is returned.
                if (rect.Contains(hitPoint))
                {
                    // The origin is added back to confirm that the touch also lies inside the
                    // series layer frame.
                    if (LayerFrame.Contains(new CGPoint(hitPoint.X + framePoint.X, hitPoint.Y + framePoint.Y)))
                        return i;
                }
            }

            // When nothing matches, DataCount + 1 is returned, an index past every data point.
            return DataCount + 1;
        }
#pragma warning restore 1591
        #endregion
    }
}
