/*
 * Draws a pie series as a ring. The inner radius is DoughnutCoefficient times half the side of a
 * square plot area centred on the series centre, and an optional CenterView is kept as a chart
 * subview centred inside that ring. Setters that change layout clear SegmentsCreated and schedule
 * an area update, while the track colour setters also push their values to segments that already
 * exist. Invalidate recomputes the bounds and inner radius and, in stacked mode, one concentric
 * ring per non-NaN Y value; the stacked label, marker and angle helpers then read those ring
 * radii. Segments are created as FTDoughnutSegment, which the casts throughout rely on.
 */
using System;
using System.Drawing;
using CoreAnimation;
using CoreGraphics;
using Foundation;
using UIKit;

namespace BriteZo.iOS
{
	public class FTDoughnutSeries : FTPieSeries
	{
		#region Private Fields

		/// <summary>
		/// Caller-supplied view hosted by the chart and re-centred on every Invalidate; it is
		/// attached and detached only through AddCenterView and RemoveCenterView.
		/// </summary>
		private UIView centerView;

		private double trackBorderWidth = 0;

		/// <summary>
		/// Cached by Invalidate from GetInnerRadius, then read by CalculateSegmentRadius and by the
		/// Inner label radius.
		/// </summary>
		private float innerRadius;

		/// <summary>
		/// Fraction of each stacked ring slot left empty as a gap; the setter keeps it within 0 to
		/// 1.
		/// </summary>
		private double spacing = 0;

		private bool isStackedDoughnut;

		private DoughnutCapStyle capStyle;

		#endregion

		#region Public Properties

		/// <summary>
		/// <para>
		/// Represents a Boolean value that determines whether the doughnut charts should be stacked.
		/// </para>
		/// <para>
		/// If this property is set to true, the doughnut charts are stacked depending upon the YValues. 
		/// </para>
		/// </summary>
		public bool IsStackedDoughnut
		{
			get
			{
				return isStackedDoughnut;
			}

			set
			{
				if (value == isStackedDoughnut)
				{
					return;
				}

				isStackedDoughnut = value;
				// Clearing SegmentsCreated makes the segments get rebuilt on the next update
				// instead of reusing the current ones.
				SegmentsCreated = false;
				ScheduleUpdateArea();
			}
		}

		/// <summary>
		/// Gets or sets the Cap type for the DoughnutSeries
		/// </summary>
		public DoughnutCapStyle CapStyle 
		{
			get
			{
				return capStyle;
			}
			set
			{
				if(value==capStyle)
				{
					return;
				}

				capStyle = value;
				// Only an update is scheduled here; existing segments are kept, unlike the
				// IsStackedDoughnut, Spacing and MaximumValue setters.
				ScheduleUpdateArea();
			}
		}

		/// <summary>
		/// Gets or sets a value that changes the spacing between the doughnut series.
		/// </summary>
		public double Spacing 
		{
			get { return spacing; }
			set 
			{
				if (value == spacing) {
					return;
				}
	          		// Clamped to 0..1, e.g. 1.5 becomes 1.0 and -0.2 becomes 0.0; the equality
	          		// check compares the unclamped value, so setting 1.5 again still reaches this
	          		// line.
	          		spacing = value > 1.0 ? 1.0 : value < 0.0 ? 0.0 : value;

					SegmentsCreated = false;
					ScheduleUpdateArea();
	   		}
		}

		/// <summary>
		/// <para>
		/// Gets or sets the maximum range value circular bar.  
		/// </para>
		/// </summary>
		public double MaximumValue 
		{
			get 
			{
				return maximumValue;
			}
			set 
			{
				if(value == maximumValue)
				{
					return;
				}

				maximumValue = value;
				SegmentsCreated = false;
				ScheduleUpdateArea();
			}
		}

		/// <summary>
		/// Gets or sets the color that is used to fill the track of an segment.
		/// </summary>
		public UIColor TrackColor
		{
			get
			{
				return trackColor;
			}

			set 
			{
				if (value == trackColor) {
					return;
				}
				trackColor = value;
				// Segments carry their own track settings, so existing ones are updated here
				// rather than waiting for new segments.
				UpdateTrackColor();
				ScheduleUpdateArea();
			}
		}

		/// <summary>
		/// Gets or sets the color used to draw the border of the track.
		/// </summary>
		public UIColor TrackBorderColor
		{
			get { return trackBorderColor; }
			set 
			{
				if (value == trackBorderColor) {
					return;
				}
				trackBorderColor = value;
				UpdateTrackColor();
				ScheduleUpdateArea();
			}
		}

		/// <summary>
		/// Gets or sets the thickness of the track border
		/// </summary>
		public double TrackBorderWidth
		{
			get { return trackBorderWidth; }
			set 
			{
				if (value == trackBorderWidth) {
					return;
				}
				trackBorderWidth = value;
				UpdateTrackColor();
				ScheduleUpdateArea();
			}
		}

		/// <summary>
		/// Default track is mid grey with its alpha set to 0.10.
		/// </summary>
		private UIColor trackColor = ChartUtils.ColorWithAlpha(ChartColor.CreateColor (128, 128, 128, 1.0f), 0.10f);

		private UIColor trackBorderColor = ChartColor.CreateEmtpy();

		/// <summary>
		/// Default fraction of half the plot square used as the inner radius.
		/// </summary>
		private double doughnutCoefficient = 0.4;

		private double maximumValue = double.NaN;

		/// <summary>
		/// <para>
		/// Gets or sets a value that represents the percentage of the inner radius 
		/// when compared with the radius.
		/// </para>
		/// <para>
		/// The range of value is from 0 to 1.
		/// </para>
		/// </summary>
		public double DoughnutCoefficient
		{
			get { return doughnutCoefficient; }
			set 
			{
				if (value == doughnutCoefficient) {
					return;
				}

				// Clamped to 0..1: 0 leaves no hole and 1 makes the inner radius half the square
				// side. Segments are not rebuilt; Invalidate reads the new value.
				doughnutCoefficient = value > 1.0 ? 1.0 : value < 0.0 ? 0.0 : value;
                ScheduleUpdateArea();
            }
		}

		/// <summary>
		/// <para>
		/// Gets a value that defines the inner radius of the doughnut chart.
		/// </para>
		/// </summary>
		public float InnerRadius
		{
			get
			{
				return innerRadius;
			}
			// Assigned by Invalidate rather than by callers outside the assembly.
			internal set
			{
				innerRadius = value;
			}
		}

		/// <summary>
		/// Gets or sets view to show in the center of the doughnut series.
		/// This property is introduced to support for any view inside the doughnut series.
		/// </summary>
		public UIView CenterView
		{
			get
			{
				return centerView;
			}

			set
			{
				if (value == centerView)
				{
					return;
				}
					
				// This runs while centerView still holds the old view, so RemoveCenterView
				// detaches the old one; it returns early when there is none.
				if(centerView != null || value == null)
				{
					RemoveCenterView ();
				}
				centerView = value;
				// Without a chart the view is added later by OnAttachedToChart.
				if(Chart!= null && value != null)
				{
					AddCenterView();
				}
			}
		}

		/// <summary>
		/// Thickness of one stacked ring slot, set by CalculateSegmentRadius.
		/// </summary>
		internal float RimSize { get; set; }

		internal float GapRadius { get; set; }

        #endregion

        #region Constructor

        public FTDoughnutSeries()
        {
            ColorModel.Palette = BriteZoColorPalette.Metro;
           	// NaN marks RimSize as not yet computed; only stacked layout assigns it.
           	RimSize = float.NaN;
        }

		#endregion

		#region Internal Methods

		/// <summary>
		/// Updates the track color and border color for all the segments in the doughnut series
		/// </summary>
		private void UpdateTrackColor()
		{
			if (Segments == null)
			{
				return;
			}
				
			// The as-cast assumes every segment is an FTDoughnutSegment, which CreateSegment
			// provides.
			foreach(BriteZoSegment segment in Segments)
			{
				FTDoughnutSegment doughnutSegment = segment as FTDoughnutSegment;
				doughnutSegment.TrackColor = TrackColor;
				doughnutSegment.TrackBorderColor = TrackBorderColor;
				doughnutSegment.TrackBorderWidth = TrackBorderWidth;
			}
		}

        internal override void Invalidate()
        {
			base.Invalidate();
			var actualBounds = GetActualBound ();

			if(CenterView != null)
			{
				// Re-adds the view if it was detached, then centres it on the bounds: bounds X 80
				// and width 240, clip X 10 and view width 60 give x = 120 + 80 + 10 - 30 = 180.
				AddCenterView ();
				var x = (float)(actualBounds.Width / 2 + actualBounds.X + Chart.ActualSeriesClipRect.X - (float)CenterView.Frame.Width/2);
				var y = (float)(actualBounds.Height / 2 + actualBounds.Y + Chart.ActualSeriesClipRect.Top - (float)CenterView.Frame.Height / 2);

				CenterView.Frame = new CGRect((nfloat)x, (nfloat)y, CenterView.Frame.Width, CenterView.Frame.Height);
			}

			// Must be set before CalculateSegmentRadius and the Inner label radius, which both
			// read the field.
			InnerRadius = GetInnerRadius();

			if (IsStackedDoughnut)
			{
				CalculateSegmentRadius(actualBounds);
			}
			
			if (DataMarkerPosition == BriteZoCircularSeriesLabelPosition.Inner)
			{
				// Places labels midway through the ring: bound width 240 and inner radius 48 give
				// Radius = (120 + 48) / 2 = 84.
				Radius = (actualBounds.Width/2 + innerRadius) / 2;
			}
		}

		/// <summary>
		/// Splits the band outside the inner radius into one slot per non-NaN Y value, stacked
		/// outward by SegmentIndex. Width 240, inner radius 48, three values and Spacing 0.25 give
		/// halfSize 72, RimSize 24 and ring thickness 18, so segment 1 spans radius 72 to 90 with a
		/// 6-pixel gap before segment 2.
		/// </summary>
		void CalculateSegmentRadius (RectangleF actualBounds)
		{
			var halfSize = actualBounds.Width / 2 - InnerRadius;
			var usefulYValues = 0;
			foreach (var value in ActualYValues)
			{
				if (!double.IsNaN(value))
				{
					usefulYValues++;
				}
			}

			RimSize = halfSize  / usefulYValues;
			var outerRadius = RimSize * (float)(1 - Spacing);
			foreach (BriteZoSegment segment in Segments)
			{
				FTDoughnutSegment doughnutSegment = (FTDoughnutSegment)segment;
				doughnutSegment.InnerRingRadius = InnerRadius + RimSize * doughnutSegment.SegmentIndex;
				doughnutSegment.OuterRingRadius = doughnutSegment.InnerRingRadius + outerRadius;
			}
		}

		/// <summary>
		/// Attaching adds any CenterView that was set before the chart existed.
		/// </summary>
		protected internal override void OnAttachedToChart()
		{
			base.OnAttachedToChart();
			AddCenterView();
		}

		protected internal override void OnDetachedFromChart()
		{
			base.OnDetachedFromChart();
			RemoveCenterView();
		}

		protected override BriteZoSegment CreateSegment()
		{
			return new FTDoughnutSegment();
		}

		/// <summary>
		/// Square of side min(clip width, clip height) × CircularCoefficient centred on Center;
		/// clip 400×300, coefficient 0.8 and Center (200,150) give side 240 at (80,30).
		/// </summary>
		private RectangleF GetActualBound()
		{
			var minSide = Math.Min (Chart.ActualSeriesClipRect.Width, Chart.ActualSeriesClipRect.Height) * CircularCoefficient;
			var x = (Center.X * 2 - minSide) / 2.0f;
			var y = (Center.Y * 2 - minSide) / 2.0f;
			var width = minSide;
			var height = minSide;
			return new RectangleF ((float)x ,(float)y , (float)width , (float)height);
		}

		/// <summary>
		/// DoughnutCoefficient times half the square side, e.g. 0.4 × 120 = 48.
		/// </summary>
		internal float GetInnerRadius()
		{
			var bounds = GetActualBound ();
			return (float)DoughnutCoefficient * (Math.Min (bounds.Width , bounds.Height) / 2);
		}

		private void RemoveCenterView()
		{
			if(CenterView == null)
			{
				return;
			}

			CenterView.RemoveFromSuperview();
		}

		private void AddCenterView()
		{
			// The Superview check stops the view being added twice, since Invalidate calls this on
			// every pass.
			if (CenterView == null || CenterView.Superview != null)
			{
				return;
			}

	        Chart?.AddSubview(CenterView);
		}

		/// <summary>
		/// Stacked doughnuts place labels on their own ring; otherwise the base pie placement
		/// applies.
		/// </summary>
		internal override PointF CalculateDataMarkerLabelPosition(DataMarkerLabel dataMarkerLabel, SizeF labelSize, PointF labelPoint, float padding, bool isCustomView)
		{
			if (IsStackedDoughnut)
			{
				return MultiCircleMarkerPosition(dataMarkerLabel, labelSize, labelPoint);
			} 
			else
			{
				return base.CalculateDataMarkerLabelPosition(dataMarkerLabel, labelSize, labelPoint, padding, isCustomView);
			}
		}

		/// <summary>
		/// Puts a label on the middle radius of its segment's ring, taking the X angle from the
		/// label width and the Y angle from the label height. If the segment is not a doughnut
		/// segment the incoming point is kept. OffsetX and OffsetY are scaled by ChartBase.Density
		/// before being added.
		/// </summary>
		private PointF MultiCircleMarkerPosition(DataMarkerLabel dataMarkerLabel, SizeF labelSize, PointF labelPoint)
		{
			var index = dataMarkerLabel.Index;
			var labelStyle = dataMarkerLabel.ActualLabelStyle;

			var x = labelPoint.X ;
			var y = labelPoint.Y;
			var center = GetCenter ();

			var angleHorizontal = GetMultiDoughnutAngle(index, labelSize.Width);
			var angleVertical = GetMultiDoughnutAngle(index, labelSize.Height);

			var doughnutSegment = Segments[index] as FTDoughnutSegment;

			if (doughnutSegment != null)
			{
				var radius = (float)((doughnutSegment.InnerRingRadius +  doughnutSegment.OuterRingRadius)/2);
				x = center.X + (float)Math.Cos(angleHorizontal) * radius;
				y = center.Y + (float)Math.Sin(angleVertical) * radius;
			}

			return new PointF(x + (float)labelStyle.OffsetX * ChartBase.Density,
				y + (float)labelStyle.OffsetY * ChartBase.Density);
		}

		/// <summary>
		/// In stacked mode, draws each non-empty label's marker on its ring's mid radius and then
		/// places the text label or custom view; other modes use the base drawing.
		/// </summary>
		internal override void DrawMarkerAndLabel(DrawingContext drawingCtx)
		{
			if (!IsStackedDoughnut)
			{
				base.DrawMarkerAndLabel(drawingCtx);
				return;
			}
				
			foreach (var dataMarkerLabel in DataMarkerLabels)
			{
			    if (DataMarker != null && !dataMarkerLabel.IsEmpty)
			    {
			        var positionX = (float)dataMarkerLabel.XPosition;
			        var positionY = (float)dataMarkerLabel.YPosition;
			        var markerX = positionX;
			        var markerY = positionY;

			        var index = dataMarkerLabel.Index;
			        var isCustomView = dataMarkerLabel.View != null;
			        var showConnectorLine = DataMarker.ConnectorLineStyle.ConnectorHeight > 0 && DataMarker.ShowLabel;

			        var labelPos = new PointF(markerX, markerY);

			        SizeF labelSize;

			        if (isCustomView)
			        {
			            labelSize = GetCustomViewSize(dataMarkerLabel.View);
						// Shifted left and up by half the view size so the view is centred on the
						// stored label point.
						labelPos.X -= labelSize.Width * 0.5f;
			            labelPos.Y -= labelSize.Height * 0.5f;
			        }
			        else
			        {
			            labelSize = dataMarkerLabel.ActualLabelStyle.MeasureLabel(dataMarkerLabel.Label);
			        }

			        if (DataMarker.ShowMarker)
			        {
			            DataMarker.Index = dataMarkerLabel.Index;
			            UpdateDataMarkerColor(dataMarkerLabel);
			            var doughNutSeries = this as FTDoughnutSeries;

			            if (doughNutSeries != null && doughNutSeries.IsStackedDoughnut)
			            {
			                var center = GetCenter();
			                var doughnutSegment = Segments[index] as FTDoughnutSegment;
			                // The marker moves from the label's stored position onto the ring's
			                // mid radius, at an angle built from the segment's start and end
			                // angles.
			                var angle = (doughnutSegment.StartAngle + doughnutSegment.EndAngle) * ChartUtils.DegToRadVal;
			                var radius = (float)((doughnutSegment.InnerRingRadius + doughnutSegment.OuterRingRadius) / 2);
			                positionX = center.X + (float)Math.Cos(angle) * radius;
			                positionY = center.Y + (float)Math.Sin(angle) * radius;
			            }
			            DataMarker.DrawMarker(drawingCtx.Context, positionX, positionY);
			        }               

			        if (DataMarker.ShowLabel)
			        {
			            // No padding is applied when a connector line will be drawn.
			            var padding = showConnectorLine ? 0 : DataMarker.LabelStyle.GetLabelPadding();
			            labelPos = CalculateDataMarkerLabelPosition(dataMarkerLabel, labelSize, labelPos, padding, isCustomView);
			            if (isCustomView)
			            {
			                var view = dataMarkerLabel.View;
			                view.Frame = new CGRect(labelPos.X, labelPos.Y, dataMarkerLabel.View.Frame.Size.Width, dataMarkerLabel.View.Frame.Size.Height);
			                // Custom views become subviews of the data marker renderer instead of
			                // being drawn into the context.
			                this.SeriesDataMarkerRenderer.AddSubview(dataMarkerLabel.View);
			            }
			            else
			            {
			                UpdateDataMarkerLabelBackground(dataMarkerLabel);
			                dataMarkerLabel.DrawLabel(drawingCtx, index, labelPos.X, labelPos.Y);
			            }
			        }
			    }
			}
		}

		/// <summary>
		/// Returns a label angle in radians for a stacked segment: Outside starts from StartAngle
		/// and OutsideExtended from StartAngle + EndAngle, each shifted by SetLabelPosition, while
		/// other positions use the default case. A non-doughnut segment yields 0.
		/// </summary>
		private double GetMultiDoughnutAngle(int index, float labelSize)
		{
			var segment = Segments[index] as FTDoughnutSegment;
			var angle = 0.0;
			if (segment != null)
			{
				switch (DataMarkerPosition)
				{
					case BriteZoCircularSeriesLabelPosition.Outside:
						angle = SetLabelPosition(segment.StartAngle, segment, labelSize, true);
						break;
					case BriteZoCircularSeriesLabelPosition.OutsideExtended:
						angle = SetLabelPosition(segment.StartAngle + segment.EndAngle, segment, labelSize, false);
						break;
					default:
						angle = segment.StartAngle + segment.EndAngle / 2;
						break;
				}
			}
			return angle * ChartUtils.DegToRadVal;
		}

		/// <summary>
		/// Shifts an angle in degrees by a deviation derived from the ring's mid radius and half
		/// the label size. sign is +1 from the start angle and -1 otherwise; Inner adds sign ×
		/// deviation, Outer subtracts it, and any other LabelPosition leaves the angle unchanged.
		/// </summary>
		private double SetLabelPosition(double angle, FTDoughnutSegment segment, float labelSize, bool isStartPostition)
		{
			var autoPosition = DataMarker.LabelStyle.LabelPosition;
			var sign = isStartPostition ? 1 : -1;
			var deviation = ChartUtils.CalculateAngleDeviation((float) ((segment.InnerRingRadius + segment.OuterRingRadius) / 2), labelSize / 2, 360);

			switch (autoPosition)
			{
				case BriteZoDataMarkerLabelPosition.Inner:
					angle += sign * deviation;
					break;
				case BriteZoDataMarkerLabelPosition.Outer:
					angle -= sign * deviation;
					break;
			}
			return angle;
		}

		protected internal override CAAnimation AnimationForSegment(BriteZoSegment segment)
		{
			if(segment == null)
			{
				return null;
			}

			var animation = base.AnimationForSegment(segment);
			// The custom animation is built only when the base class supplies none and the segment
			// has animation enabled.
			if (!segment.EnableAnimation || animation != null)
			{
				return animation;
			}

			// Animates the segment's animationRatio key from 0 to 1 with ease-out; FillMode Both
			// holds the start value before the animation begins and the end value after it ends.
			var animationRatio = CABasicAnimation.FromKeyPath("animationRatio");
			animationRatio.Duration = segment.AnimationDuration;
			animationRatio.From = NSNumber.FromFloat(0);
			animationRatio.To = NSNumber.FromFloat(1.0f);
			animationRatio.FillMode = CAFillMode.Both;
			animationRatio.TimingFunction = CAMediaTimingFunction.FromName (CAMediaTimingFunction.EaseOut);
			return  animationRatio;
		}

		#endregion
	}
}
