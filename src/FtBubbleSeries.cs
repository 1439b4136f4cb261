/*
 * Turns bound x, y and size values into bubble segments whose radius grows with the absolute size,
 * from MinimumRadius up to MaximumRadius scaled by screen density. GeneratePoints reads the Y and
 * Size binding paths into YValues and SizeValues. CreateSegments then computes each radius and
 * hands x, y, size and radius to the segments. Setters that change geometry clear SegmentsCreated
 * and schedule an update, while stroke changes only repaint. The series also places label
 * connector lines at the bubble edge, maps gradient points into each segment's bounds and builds a
 * staggered grow-in animation.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ObjCRuntime;
using CoreGraphics;
using CoreAnimation;
using UIKit;
using Foundation;
using BriteZo.iOS;

namespace BriteZo.iOS
{
    /// <summary>
    /// Represents specific type of DataValueCollection and contains scatter points as DataValueCollection.
    /// </summary>
    public class FTBubbleSeries : FTXyDataSeries
    {

        #region Fields

        /// <summary>
        /// Default radii in points come from ChartUtils.OnPlatform, and CreateSegments multiplies
        /// them by ChartBase.Density.
        /// </summary>
        private nfloat minimumRadius = ChartUtils.OnPlatform(10, 20, 10);

        private nfloat maximumRadius = ChartUtils.OnPlatform(30, 40, 30);

        private UIColor strokeColor = ChartColor.CreateEmtpy();

        private string size = "Size";

        private bool showZeroSizeBubbles = true;

        /// <summary>
        /// Shared by all bubble series to pick animation durations.
        /// </summary>
        private static readonly Random Random = new Random();

        #endregion

        #region Properties

        /// <summary>
        ///  Gets or sets the minimum radius of bubble segments in the data points.
        /// </summary>
        public nfloat MinimumRadius
        {
            get { return this.minimumRadius; }
            set 
            {
                if (minimumRadius == value)
                    return;

                minimumRadius = value;            
                // A radius change needs new segment radii, so segments are marked stale and
                // rebuilt on the scheduled update.
                SegmentsCreated = false;
                ScheduleUpdateArea();
            }
        }

        /// <summary>
        ///  Gets or sets the maximum radius of bubble segments in the data points.
        /// </summary>
        public nfloat MaximumRadius
        {
            get { return this.maximumRadius; }
            set 
            {
                if (maximumRadius == value)
                    return;

                maximumRadius = value;
                SegmentsCreated = false;
                ScheduleUpdateArea();
            }
        }

        /// <summary>
        /// Gets or sets the stroke color of the segment.
        /// </summary>
        public UIColor StrokeColor
        {
            get { return this.strokeColor; }
            set
            {
                if (this.strokeColor == value)
                    return;          

                this.strokeColor = value;
                // Only colors change here, so segments are recolored and redrawn without being
                // recreated.
                this.UpdateStrokeColor();
                this.InvalidateRender();                             
            }
        }

        internal List<double> SizeValues { get; set; }

        /// <summary>
        /// Gets or sets the path name to get size value from the data source object in the case of data binding. This is a dependency property.
        /// </summary>
        public string Size
        {
            get { return this.size; }
            set
            {
                if (this.size == value)
                    return;

                this.size = value;
                // A new path requires the size values to be reloaded from the data source.
                this.OnBindingPathChanged();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show bubbles with size equal to zero. This is a dependency property.
        /// </summary>
        /// <value>
        ///   <c>true</c> if to show zero size bubbles; otherwise, <c>false</c>.
        ///   The default value is true.
        /// </value>
        public bool ShowZeroSizeBubbles
        {
            get { return showZeroSizeBubbles; }
            set
            {
                if (showZeroSizeBubbles == value)
                    return;

                showZeroSizeBubbles = value;
                // When this is false, zero-size bubbles get radius 0 in CreateSegments, so the
                // segments must be rebuilt.
                SegmentsCreated = false;
                ScheduleUpdateArea();
            }
        }

        /// <summary>
        /// Gets a value indicating whether to enable to multiple YValue stacked series
        /// </summary>
        internal override bool IsMultipleYPathRequired { get { return true; } }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="FTBubbleSeries" /> class.
        /// </summary>
        public FTBubbleSeries()
            : base()
        {
            SizeValues = new List<double>();
        }
        #endregion

        #region Override Method

        /// <summary>
        /// Creates the segments.
        /// </summary>
        public override void CreateSegments()
        {
            if (DataCount == 0)
                return;

            // While Date or DateTime type for x axis, xvalues is not double type
            var x = GetXValues();

            // Without size values no radius can be computed, so no segments are made.
            if (XValues == null || SizeValues.Count == 0)
                return;

            // max is the largest absolute size, and it is the divisor
            // for every radius.
            var max = Math.Abs(SizeValues[0]);
            for (int i = 0; i < SizeValues.Count; i++)
            {
                if (Math.Abs(SizeValues[i]) > max)
                    max = Math.Abs(SizeValues[i]);
            }

            // This is the radius span in pixels: MinimumRadius 10, MaximumRadius 30 and Density 2
            // give 40.
            nfloat diffrences = MaximumRadius * (nfloat)ChartBase.Density - MinimumRadius * (nfloat)ChartBase.Density;
            for (int i = 0; i < DataCount; i++)
            {
                var size = SizeValues[i];
                // Take sizes [5, 10, 20], so max is 20. Size 10 yields relative 40 × 0.5 = 20 and
                // radius 20 + 20 = 40. When every size is 0, 0/0 is NaN and the bubble falls back
                // to the minimum radius.
                var relative = diffrences * (Math.Abs(size) / max);
                var radius = (double)(MinimumRadius * (nfloat)ChartBase.Density) + (double.IsNaN(relative) ? 0 : relative);
                if(!ShowZeroSizeBubbles && size == 0)
                    radius = 0;
                // Existing segments are reused by index and given new data, and new segments are
                // appended only for extra points.
                if (i < this.Segments.Count)
                {
                    this.Segments[i].SetData(new double[] { x[i], this.YValues[i], size, radius });
                }
                else
                {
                    FTBubbleSegment segment = this.CreateSegment() as FTBubbleSegment;
                    segment.Series = this;
                    segment.SetData(new double[] { x[i], this.YValues[i], size, radius });
                    this.Segments.Add(segment);
                }
            }
            CreateTrendlineSegments();
        }	

        /// <summary>
        /// Creates new chart segment
        /// </summary>
        /// <returns>ChartSegment object</returns>
        protected override BriteZoSegment CreateSegment()
        {
            return new FTBubbleSegment();
        }

        internal override void SetStrokeColor(BriteZoSegment segment)
        {
            // Every segment takes the series stroke color, so StrokeColor changes reach all
            // bubbles.
            segment.StrokeColor = this.StrokeColor;
        }

        internal override void OnDataSourceChanged(object oldValue, object newValue)
        {
            // Both lists are cleared before GeneratePoints refills them. It pairs YBindingPath
            // with YValues and Size with SizeValues by position.
            YValues.Clear();
            SizeValues.Clear();
            GeneratePoints(new string[] { YBindingPath, Size }, new IList<double>[] { YValues, SizeValues });
        }

        internal override void GenerateDataPoints()
        {
            GeneratePoints(new string[] { YBindingPath, Size }, new IList<double>[] { YValues, SizeValues });
        }

        protected override void OnBindingPathChanged()
        {
            // SizeValues is cleared here alongside ResetData before the values are reloaded and
            // the segments rebuilt.
            ResetData();
            SizeValues.Clear();
            GeneratePoints(new string[] { YBindingPath, Size }, new IList<double>[] { YValues, SizeValues });
            SegmentsCreated = false;
            ScheduleUpdateArea();
        }

        // In scatter series y value range get from either positive or negative, So No need to get new y value here
        internal override PointF CalculateDataMarkerLabelPosition(DataMarkerLabel dataMarkerLabel, SizeF labelSize, PointF labelPoint, float padding, bool isCustomView)
        {
            return CalculateDataMarkerLabelPositionForFixedSeries(dataMarkerLabel, labelSize, labelPoint, padding, isCustomView);
        }

        internal override PointF CalculateDataMarkerConnectorLinePoint(DataMarkerLabel dataMarkerLabel, PointF labelPoint, FTConnectorLineStyle connectorLineStyle)
        {
            var dataMarker = DataMarker.LabelStyle;
            // The connector runs out from the bubble along this angle. Y is subtracted because
            // screen Y grows downward.
            float angle = ChartMath.DegreeToRadian(connectorLineStyle.ActualConnectorRotationAngle);
            var height = connectorLineStyle.ConnectorHeight * (float)ChartBase.Density;
            var segment = Segments[dataMarkerLabel.Index] as FTBubbleSegment;
            if (segment != null)
            {
                var offset = segment.Radius;

                dataMarkerLabel.LineStartPoint = labelPoint;
                // Outer labels start the connector on the circle edge, one Radius from the given
                // point.
                if (dataMarker.LabelPosition == BriteZoDataMarkerLabelPosition.Outer)
                {
                    labelPoint.X += (float)Math.Cos(angle) * offset;
                    labelPoint.Y -= (float)Math.Sin(angle) * offset;
                    dataMarkerLabel.LineStartPoint = labelPoint;
                }
                else if (dataMarker.LabelPosition == BriteZoDataMarkerLabelPosition.Inner)
                {
                    var size = dataMarker.MeasureLabel(dataMarkerLabel.Label);
                    // Inner labels move in by the radius less half the label height, and only when
                    // that is positive. A label taller than the bubble's diameter keeps its start
                    // point.
                    if (offset - size.Height / 2d > 0)
                    {
                        labelPoint.X += (float)(Math.Cos(angle) * (offset - size.Height / 2d));
                        labelPoint.Y -= (float)(Math.Sin(angle) * (offset - size.Height / 2d));
                        dataMarkerLabel.LineStartPoint = labelPoint;
                    }
                }
            }
            // The end point lies ConnectorHeight × Density further along the same angle. With
            // angle 90°, Radius 20, height 10 and Density 2, an outer label's start is 20 points
            // and its end 40 points above the given point.
            labelPoint.X += (float)Math.Cos(angle) * height;
            labelPoint.Y -= (float)Math.Sin(angle) * height;
            dataMarkerLabel.LineEndPoint = labelPoint;
            return labelPoint;
        }

        protected internal override CGPoint GetGradientStartPoint(BriteZoSegment segment)
        {
            if (segment == null)
                return new CGPoint(0, 0);
            var rect = segment.GradientBounds;
            var point = segment.GradientColor.ActualStartPoint;
            // A NaN start coordinate defaults to (0, 0.5), the left middle of the gradient bounds.
            // Bounds (10, 20, 100, 40) then give (10, 40).
            var pointX = (nfloat)(nfloat.IsNaN((nfloat)point.X) ? 0.0 : point.X);
            var pointY = (nfloat)(nfloat.IsNaN((nfloat)point.Y) ? 0.5 : point.Y);

            // In a transposed series the fractions are applied with the axes exchanged, so a
            // default left-to-right gradient runs top to bottom.
            return IsActualTransposed
                ? new CGPoint(rect.Top + rect.Height * pointY, rect.Left + rect.Width * pointX)
                : new CGPoint(rect.Left + rect.Width * pointX, rect.Top + rect.Height * pointY);
        }

        protected internal override CGPoint GetGradientEndPoint(BriteZoSegment segment)
        {
            if (segment == null)
                return new CGPoint(0, 0);
            var rect = segment.GradientBounds;
            var point = segment.GradientColor.ActualEndPoint;
            // The end defaults to (1, 0.5), so with both defaults the gradient runs horizontally
            // through the middle.
            var pointX = (nfloat)(nfloat.IsNaN((nfloat)point.X) ? 1.0 : point.X);
            var pointY = (nfloat)(nfloat.IsNaN((nfloat)point.Y) ? 0.5 : point.Y);

            return IsActualTransposed
                ? new CGPoint(rect.Top + rect.Height * pointY, rect.Left + rect.Width * pointX)
                : new CGPoint(rect.Left + rect.Width * pointX, rect.Top + rect.Height * pointY);
        }

        public UIColor BorderColor { get => StrokeColor; set => StrokeColor = value; }
      
        public nfloat BorderWidth
        {
            get => StrokeWidth;
            set => StrokeWidth = (float)value;
        }

        private static double RandomNumberBetween(double minValue,double maxValue)
        {
            // Returns a uniform value from minValue up to, but not including, maxValue.
            var next = Random.NextDouble();
            return minValue + (next * (maxValue - minValue));
        }

        protected internal override CAAnimation AnimationForSegment(BriteZoSegment segment)
        {
            if (segment == null)
                return null;
            CAAnimation animation = base.AnimationForSegment(segment);
            // A base-class animation takes precedence, and disabled segments get the base result
            // unchanged.
            if (!segment.EnableAnimation || animation != null)
                return animation;

            //For bubble/circle, set all the related animation properties, excluding general animation properties set in base class.
            var durations = RandomNumberBetween(segment.AnimationDuration / 2, segment.AnimationDuration);
            CABasicAnimation basicAnimation = CABasicAnimation.FromKeyPath("transform.scale");
            basicAnimation.TimingFunction = CAMediaTimingFunction.FromName(CAMediaTimingFunction.Linear);
            // Keeping the animation and filling both ends holds scale 0 before it starts and scale
            // 1 after it ends.
            basicAnimation.RemovedOnCompletion = false;
            basicAnimation.FillMode = CAFillMode.Both;
            basicAnimation.SetFrom(NSNumber.FromFloat(0.0f));
            basicAnimation.SetTo(NSNumber.FromFloat(1.0f));
            // Each bubble grows over a random duration between half and all of AnimationDuration,
            // so bubbles reach full size at different times.
            basicAnimation.Duration = durations;

            var animationGroup = new CAAnimationGroup();
            animationGroup.Animations = new CAAnimation[] { basicAnimation };
            // The group lasts the full duration, so every bubble's group ends together even though
            // their scale animations differ.
            animationGroup.Duration = segment.AnimationDuration;
            animationGroup.TimingFunction = CAMediaTimingFunction.FromName(CAMediaTimingFunction.Linear);
            animationGroup.RemovedOnCompletion = false;
            animationGroup.FillMode = CAFillMode.Both;
            return animationGroup;
        }

        #endregion
    }
}
