/*
 * Turns paired X and Y values into one scatter segment per data point, then adds trendline
 * segments. Shape type, size and stroke color are held on the series. A change of shape or stroke
 * color is passed to the existing segments and then a redraw is requested, while a size change
 * schedules an area update. The series also places data marker connector lines around the shape's
 * half-width and half-height, and maps gradient percentages into segment bounds. Each animated
 * segment grows from nothing with a random duration.
 */
namespace BriteZo.iOS
{
	using System;
	using System.Drawing;

	using Foundation;
	using UIKit;

	using CoreAnimation;

	public class FTScatterSeries : FTXyDataSeries
	{
		/// <summary>
		/// Random number generator.
		/// </summary>
		static Random random = new Random();

		#region Fields
		private UIColor strokeColor = ChartColor.CreateEmtpy();
		private ChartScatterShapeType shapeType  = ChartScatterShapeType.Ellipse;
		/// <summary>
		/// These default sizes come from ChartUtils.OnPlatform. Half of each is later used as the
		/// shape's extent when placing connector lines.
		/// </summary>
		private float scatterHeight = ChartUtils.OnPlatform(8f, 4f, 8f);
		private float scatterWidth = ChartUtils.OnPlatform(8f, 4f, 8f);
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the stroke color applied to scatter segment boundary.
		/// </summary>
		/// <value>The scatter stroke color.</value>
		public UIColor StrokeColor
		{
			get
			{
				return this.strokeColor;
			}

			set
			{
				// Setting an equal value returns early, so no segment update or redraw happens.
				if (this.strokeColor == value)
				{
					return;
				}

				this.strokeColor = value;
				this.UpdateStrokeColor();
				this.InvalidateRender();
			}
		}

		/// <summary>
		/// Gets or sets the type of the shape to be rendered for the scatter series.
		/// </summary>
		/// <value>The type of the shape.</value>
		public ChartScatterShapeType ShapeType
		{
			get
			{
				return this.shapeType;
			}

			set
			{
				if (this.shapeType == value)
				{
					return;
				}

				this.shapeType = value;
				// Existing segments are updated here; segments created later take the shape in
				// CreateSegment(double, double). The legend is refreshed only when the series is
				// attached to a chart.
				foreach (BriteZoSegment segment in this.Segments)
				{
					(segment as FTScatterSegment).ShapeType = value;
				}

				if (this.Chart != null)
					(this.Chart as BriteZo).Legend.RefreshLegendItems();

				this.InvalidateRender();
			}
		}

		/// <summary>
		/// Gets or sets the height of the scatter shape.
		/// </summary>
		/// <value>The height of the scatter.</value>
		public float ScatterHeight
		{
			get
			{
				return this.scatterHeight;
			}

			set
			{
				if (this.scatterHeight == value)
				{
					return;
				}

				this.scatterHeight = value;
				// A size change schedules an area update rather than calling InvalidateRender
				// directly.
				this.ScheduleUpdateArea();
			}
		}

		/// <summary>
		/// Gets or sets the width of the scatter shape.
		/// </summary>
		/// <value>The width of the scatter.</value>
		public float ScatterWidth
		{
			get
			{
				return this.scatterWidth;
			}

			set
			{
				if (this.scatterWidth == value)
				{
					return;
				}

				this.scatterWidth = value;
				this.ScheduleUpdateArea();
			}
		}
		#endregion

		public FTScatterSeries() : base()
		{
			// Series are drawn at 0.6 opacity by default, and data markers do not take colors from
			// the series palette.
			Alpha = 0.6f;
			DataMarker.UseSeriesPalette = false;
		}


		#region Overrides

		/// <summary>
		/// Creates the segments.
		/// </summary>
		public override void CreateSegments()
		{
			// When there are no X values, nothing is created. Segment i is reused if it exists and
			// appended otherwise. For example, 3 segments and 5 points reset the first 3 and
			// append 2. Segments beyond DataCount are left untouched.
			var xValues = GetXValues();

			if (xValues is null)
			{
				return;
			}

			for (int i = 0; i < DataCount; i++)
			{
				if (i < Segments.Count)
				{
					Segments[i].SetData(xValues[i], YValues[i]);
				}
				else
				{
					CreateSegment(xValues[i], YValues[i]);
				}
			}
			
			CreateTrendlineSegments();
		}

		private void CreateSegment(double x, double y)
		{
			// The shape is copied from the series before the data is set, so a new segment matches
			// ShapeType.
			var segment = CreateSegment() as FTScatterSegment;

			if (segment == null)
			{
				return;
			}

			segment.ShapeType = ShapeType;

			segment.Series = this;
			segment.SetData(x, y);
			Segments.Add(segment);
		}

		protected override BriteZoSegment CreateSegment()
		{
			return new FTScatterSegment();
		}

		internal override void SetStrokeColor(BriteZoSegment segment)
		{
			segment.StrokeColor = StrokeColor;
		}

		internal override PointF CalculateDataMarkerLabelPosition(DataMarkerLabel dataMarkerLabel, SizeF labelSize, PointF labelPoint, float padding, bool isCustomView)
		{
			return CalculateDataMarkerLabelPositionForFixedSeries(dataMarkerLabel, labelSize, labelPoint, padding, isCustomView);
		}

		internal override PointF CalculateDataMarkerConnectorLinePoint(DataMarkerLabel dataMarkerLabel, PointF labelPoint, FTConnectorLineStyle connectorLineStyle)
		{
			var dataMarkerLabelStyle = DataMarker.LabelStyle;
			// The angle is converted to radians for Math.Cos and Math.Sin, and the connector
			// length is scaled by screen density.
			var connectorAngle = ChartMath.DegreeToRadian(connectorLineStyle.ActualConnectorRotationAngle);
			var connectorHeight = connectorLineStyle.ConnectorHeight * ChartBase.Density;

			dataMarkerLabel.LineStartPoint = labelPoint;

			// For Outer labels, the line starts at the shape's edge along the angle. For example,
			// width 8 and angle 0 move X by +4. Inner labels move outward only when half the label
			// height fits inside half the shape height. With height 8 and label height 4, the
			// offset is 2. Otherwise the line starts at the label point.
			if(dataMarkerLabelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Outer)
			{
				labelPoint.X += (float)(Math.Cos(connectorAngle) * (this.ScatterWidth / 2));
				labelPoint.Y -= (float)(Math.Sin(connectorAngle) * (this.ScatterHeight / 2));

				dataMarkerLabel.LineStartPoint = labelPoint;
			}
			else if (dataMarkerLabelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Inner)
			{
				var labelSize = dataMarkerLabelStyle.MeasureLabel(dataMarkerLabel.Label);
				if (this.ScatterHeight / 2 - labelSize.Height / 2 > 0)
				{
					labelPoint.X += (float)(Math.Cos(connectorAngle) * (this.ScatterWidth / 2 - (labelSize.Height / 2)));
					labelPoint.Y -= (float)(Math.Sin(connectorAngle) * (this.ScatterHeight / 2 - (labelSize.Height / 2)));

					dataMarkerLabel.LineStartPoint = labelPoint;
				}
			}

			// The end point is the start point plus the connector length along the angle. Y is
			// subtracted because screen Y grows downward.
			labelPoint.X += (float)Math.Cos(connectorAngle) * connectorHeight;
			labelPoint.Y -= (float)Math.Sin(connectorAngle) * connectorHeight;

			dataMarkerLabel.LineEndPoint = labelPoint;
						
			return labelPoint;
		}

		internal protected override CoreGraphics.CGPoint GetGradientStartPoint(BriteZoSegment segment)
		{
			if (segment is null)
				return new CoreGraphics.CGPoint(0f, 0f);

			var bounds = segment.GradientBounds;
			var point = segment.GradientColor.ActualStartPoint;
			// A NaN coordinate defaults to the left middle here, and to the right middle in
			// GetGradientEndPoint. For example, Left 10, Width 20 and xPerc 0.5 give X = 20.
			float xPerc = float.IsNaN(point.X) ? 0 : point.X;
			float yPerc = float.IsNaN(point.Y) ? 0.5f : point.Y;

			if (!IsActualTransposed)
			{
				return new CoreGraphics.CGPoint((bounds.Left + (bounds.Width * xPerc)), bounds.Top + (bounds.Height * yPerc));
			}
			// When transposed, the axes swap: X comes from Top and Height, and Y comes from Left
			// and Width.
			return new CoreGraphics.CGPoint(bounds.Top + (bounds.Height * yPerc), bounds.Left + (bounds.Width * xPerc));
		}

		internal protected override CoreGraphics.CGPoint GetGradientEndPoint(BriteZoSegment segment)
		{
			if (segment is null)
				return new CoreGraphics.CGPoint(0f, 0f);

			var bounds = segment.GradientBounds;
			var point = segment.GradientColor.ActualEndPoint;
			float xPerc = float.IsNaN(point.X) ? 1 : point.X;
			float yPerc = float.IsNaN(point.Y) ? 0.5f : point.Y;

			if (!IsActualTransposed)
			{
				return new CoreGraphics.CGPoint(bounds.Left + (bounds.Width * xPerc), bounds.Top + (bounds.Height * yPerc));
			}
			return new CoreGraphics.CGPoint(bounds.Top + (bounds.Height * yPerc), bounds.Left + (bounds.Width * xPerc));
		}

		/// <summary>
		/// These are aliases, so BorderColor and StrokeColor, and BorderWidth and StrokeWidth,
		/// always hold the same value.
		/// </summary>
		public UIColor BorderColor { get => StrokeColor; set => StrokeColor = value; }
		public System.Runtime.InteropServices.NFloat BorderWidth { get => StrokeWidth; set => StrokeWidth = (float)value; }

		/// <summary>
		/// Returns the random number between two doubles.
		/// </summary>
		/// <returns>The random number between.</returns>
		/// <param name="minValue">Minimum value.</param>
		/// <param name="maxValue">Max value.</param>
		private static double RandomNumberBetween(double minValue, double maxValue)
		{
			var next = random.NextDouble();

			// NextDouble is in [0, 1), so the result falls in [minValue, maxValue). For example,
			// min 1, max 3 and next 0.5 give 2.
			return minValue + (next * (maxValue - minValue));
		}

		protected internal override CAAnimation AnimationForSegment(BriteZoSegment segment)
		{
			if (segment is null)
				return null;

			var animation = base.AnimationForSegment(segment);

			// An animation from the base class is used when present. A segment with animation
			// disabled gets the base result, which may be null.
			if (!segment.EnableAnimation || animation != null)
			{
				return animation;
			}

			// Each dot scales up over a random time between half and all of AnimationDuration. The
			// group always lasts the full duration. FillMode Both and RemovedOnCompletion false
			// hold the scale at 0 before the animation starts and at 1 after it ends.
			var newDuration = RandomNumberBetween(segment.AnimationDuration / 2, segment.AnimationDuration);

			var animation1 = CABasicAnimation.FromKeyPath("transform.scale");
			animation1.TimingFunction = CAMediaTimingFunction.FromName(CAMediaTimingFunction.Linear);
			animation1.RemovedOnCompletion = false;
			animation1.FillMode = (string)CAFillMode.Both;
			animation1.SetFrom(NSNumber.FromFloat(0.0f));
			animation1.SetTo(NSNumber.FromFloat(1f));
			animation1.Duration = newDuration;

			var group = new CAAnimationGroup();
			group.Animations = new CAAnimation[] { animation1 };
			group.Duration = segment.AnimationDuration;
			group.TimingFunction = CAMediaTimingFunction.FromName(CAMediaTimingFunction.Linear);
			group.RemovedOnCompletion = false;
			group.FillMode = (string)CAFillMode.Both;

			return group;
		}
		#endregion
	}
}
