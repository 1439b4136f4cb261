/*
 * Range-column series that lays out one FTRangeColumnSegment per data point between its low and
 * high values, side by side with other column-like series. CreateSegments reads x, low and high
 * values and offsets each x by the side-by-side slot in SbsInfo. It then either refreshes an
 * existing segment or creates a new one. Width and Spacing reach that slot through GetActualWidth
 * and GetActualSpacing, and segments read CornerRadius when drawing. AnimationForSegment supplies
 * a grow-from-zero animation when the base class gives none.
 */
using CoreAnimation;
using CoreGraphics;
using Foundation;
using System;
using System.Runtime.InteropServices;
using UIKit;

namespace BriteZo.iOS
{
	public class FTRangeColumnSeries : FTRangeSeries
	{
		#region Private Fields

		private UIColor strokeColor = ChartColor.CreateEmtpy();

		private ChartCornerRadius cornerRadius = ChartCornerRadius.Empty();

		private double spacing;

		/// <summary>
		/// Default bar width, returned by GetActualWidth.
		/// </summary>
		private double width = 0.8;

		#endregion

		#region Public Properties

		/// <summary>
		/// Specifies the border color
		/// </summary>
		public UIColor StrokeColor
		{
			get
			{
				return this.strokeColor;
			}
			set
			{
				if (this.strokeColor == value)
				{
					return;
				}
				this.strokeColor = value;
				this.UpdateStrokeColor();
				InvalidateRender();
			}
		}

		/// <summary>
		/// Specifies the corner radius of the segments
		/// </summary>
		public ChartCornerRadius CornerRadius
		{
			get
			{
				return this.cornerRadius;
			}
			set
			{
				// There is no equality check, so every assignment triggers a redraw.
				this.cornerRadius = value;
				InvalidateRender();
			}
		}

		/// <summary>
		/// Specifies the spacing between each segment
		/// </summary>
		public double Spacing
		{
			get
			{
				return this.spacing;
			}

			set
			{
				if (this.spacing == value)
				{
					return;
				}

				this.spacing = value;
				// Spacing and width change the side-by-side slot, so the side-by-side layout is
				// recomputed rather than only redrawn.
				this.UpdateSbsSeries();
			}
		}

		/// <summary>
		/// Specifies the width of the segments
		/// </summary>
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

		#region Private Properties
		internal override bool IsSideBySide
		{
			get
			{
				return true;
			}
		}

		#endregion

		#region Internal Methods

		internal override double GetActualSpacing()
		{
			return Spacing;
		}

		internal override double GetActualWidth()
		{
			return Width;
		}

		internal override void SetStrokeColor(BriteZoSegment segment)
		{
			segment.StrokeColor = StrokeColor;
		}

		public override void CreateSegments()
		{
			var xValues = GetXValues();
			if (xValues == null)
			{
				return;
			}
			for (int index = 0; index < DataCount; index++)
			{
				double xValue = xValues[index];
				// Without both Low and High names, an empty list yields 0 for that edge; high
				// becomes the segment's top and low its bottom.
				double yValue1 = IsMultipleYPathRequired || this.LowValues.Count != 0 ? this.LowValues[index] : 0;
				double yValue2 = (IsMultipleYPathRequired || (this.HighValues.Count != 0)) ? this.HighValues[index] : 0;
				// Existing segments are reused by index, and only the extra points get new
				// segments.
				if (index < this.Segments.Count)
				{
					this.Segments[index].SetData(new double[] { xValue + SbsInfo.Start, yValue2, xValue + SbsInfo.End, yValue1, xValues[index] });
				}
				else
				{
					this.CreateSegment(new double[] { xValue + SbsInfo.Start, yValue2, xValue + SbsInfo.End, yValue1, xValues[index] });
				}
			}
			this.CreateTrendlineSegments();
		}

		private void CreateSegment(double[] values)
		{
			var segment = (FTRangeColumnSegment)this.CreateSegment();
			segment.Series = this;
			segment.SetData(values);
			this.Segments.Add(segment);
		}

		/// <summary>
		/// Shifts a single value so it sits around the middle of the visible y range. For range
		/// 0..10 and value 8, the middle is 5 and the average is 4, so the result is 8 + 1 = 9. Low
		/// values are used when High is null.
		/// </summary>
		internal double GetRangeColumnSingleYValue(int index)
		{
			var offset = 0;
			var yRange = ActualYAxis.VisibleRange;
			var value = (yRange.End + yRange.Start) / 2;
			var xValueByPosition = High == null ? LowValues[index] : HighValues[index];
			var averageYValue = (xValueByPosition + offset) / 2;
			return xValueByPosition + (value - averageYValue);
		}

		internal override bool IsMultipleYPathRequired
		{
			get
			{
				// True only when both High and Low are non-empty.
				return !string.IsNullOrEmpty(High) && !string.IsNullOrEmpty(Low);
			}
		}

		/// <summary>
		/// Moves a data point to the centre of its side-by-side slot and converts it to screen
		/// coordinates; for example, x 2 with slot -0.4..0.4 gives midX 2. midY is captured before
		/// y is overwritten because the transposed x uses it. The axes swap roles when transposed.
		/// </summary>
		internal override void CalculateDataPointPosition(int index, ref double x, ref double y)
		{
			var subX = SbsInfo.Start + x;
			var newX = SbsInfo.End + x;
			var midX = subX + ((newX - subX) / 2);
			var midY = y;
			if (ActualYAxis != null && ActualXAxis != null && !double.IsNaN(midY))
			{
				y = IsActualTransposed ? ActualXAxis.ValueToPoint(midX) : ActualYAxis.ValueToPoint(midY);
			}

			if (ActualXAxis == null || ActualYAxis == null || double.IsNaN(x))
			{
				return;
			}
			x = IsActualTransposed ? ActualYAxis.ValueToPoint(midY) : ActualXAxis.ValueToPoint(midX);
		}

		protected override BriteZoSegment CreateSegment()
		{
			return new FTRangeColumnSegment();
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Specifies the border color
		/// </summary>
		public UIColor BorderColor
		{
		  get
			{
				return StrokeColor;
			}

		  set
			{
				StrokeColor = value;
			}
		}

		/// <summary>
		/// Specifies the border width
		/// </summary>
		public NFloat BorderWidth
		{
		  get
			{
				return (NFloat)StrokeWidth;
			}

		  set
			{
				StrokeWidth = (float)value;
			}
		}
		#endregion

		#region Public Methods

		protected internal override CAAnimation AnimationForSegment(BriteZoSegment segment)
		{
			return GrowAnimation(this, segment, base.AnimationForSegment(segment));
		}

		/// <summary>
		/// The grow of a column or bar, which column, bar, histogram, waterfall and financial series share:
		/// the segment's layer scales from 0 to 1 along the value direction. A base-class animation is kept.
		/// </summary>
		internal static CAAnimation GrowAnimation(FTSeries series, BriteZoSegment segment, CAAnimation animation)
		{
			if (segment == null)
			{
				return null;
			}
			// A null segment, a disabled segment or a base-class animation returns early, so this
			// scale animation is only a fallback.
			if (!segment.EnableAnimation || animation != null)
			{
				return animation;
			}
			// Bars grow along their value direction: y scale normally, x scale when transposed.
			var type = "transform.scale.y";
			if (series.IsActualTransposed)
			{
				type = "transform.scale.x";
			}
			var transformAnimation = CABasicAnimation.FromKeyPath(type);
			transformAnimation.TimingFunction = CAMediaTimingFunction.FromName(CAMediaTimingFunction.Linear);
			transformAnimation.From = NSNumber.FromDouble(0.0f);
			transformAnimation.To = NSNumber.FromDouble(1.0f);
			transformAnimation.Duration = segment.AnimationDuration;
			transformAnimation.FillMode = (string)CAFillMode.Both;

			// RemovedOnCompletion false, together with FillMode both, keeps the final scale of 1
			// after the animation ends.
			var group = new CAAnimationGroup()
			{
				Animations = new CAAnimation[] { transformAnimation },
				TimingFunction = CAMediaTimingFunction.FromName(CAMediaTimingFunction.EaseInEaseOut),
				RemovedOnCompletion = false,
				FillMode = (string)CAFillMode.Both,
				Duration = segment.AnimationDuration
			};
			return group;
		}

		#endregion
	}
}
