/*
 * One bar of a range-column series, spanning a low and a high value at one x position. SetData
 * receives [left, top, right, bottom, x] from the series, marks the segment empty when any edge is
 * NaN, and widens the series' X and Y ranges. OnLayout turns the data edges into screen values
 * X1/Y1/X2/Y2 and SegmentBounds. OnDraw orders those values, picks corner radii and draws the
 * rectangle. Touch hit-testing and SegmentBoundRect reuse the same values.
 */
using CoreGraphics;
using Foundation;
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using UIKit;

namespace BriteZo.iOS
{
	public class FTRangeColumnSegment : BriteZoSegment
	{
		#region Internal Properties

		internal double Left { get; set; }

		internal double Top { get; set; }

		internal double Right { get; set; }

		internal double Bottom { get; set; }

		internal double XValue { get; set; }

		internal float X1 { get; set; }

		internal float Y1 { get; set; }

		internal float X2 { get; set; }

		internal float Y2 { get; set; }

		internal ChartCornerRadius CornerRadius { get; set; }

		#endregion

		#region Internal Methods

		internal override void OnDraw(Drawing drawing)
		{
			if (Empty)
			{
				return;
			}
			UpdateMinMax();
			var cornerRadius = ChartCornerRadius.Empty();
			if (Series is FTRangeColumnSeries nonOutlier)
			{
				cornerRadius = nonOutlier.CornerRadius;
			}
			// Corners are remapped for orientation. A transposed bar rotates the corner set and
			// swaps left and right. An upright bar swaps top and bottom. Either swap happens only
			// when Top lies below the Y axis crossing value, or below 0 when that value is NaN;
			// for example, Top -5 with a NaN crossing value triggers the swap.
			if (!ChartCornerRadius.IsEmpty(cornerRadius))
			{
				if (Series.IsActualTransposed)
				{
					cornerRadius = new ChartCornerRadius(cornerRadius.BottomLeft, cornerRadius.TopLeft, cornerRadius.BottomRight, cornerRadius.TopRight);
					if (Top < (double.IsNaN(Series.ActualYAxis.ActualCrossingValue) ? 0 : Series.ActualYAxis.ActualCrossingValue))
					{
						var tempValue = cornerRadius.TopLeft;
						cornerRadius.TopLeft = cornerRadius.TopRight;
						cornerRadius.TopRight = tempValue;
						tempValue = cornerRadius.BottomLeft;
						cornerRadius.BottomLeft = cornerRadius.BottomRight;
						cornerRadius.BottomRight = tempValue;
					}
				}
				else if (Top < (double.IsNaN(Series.ActualYAxis.ActualCrossingValue) ? 0 : Series.ActualYAxis.ActualCrossingValue))
				{
					var tempValue = cornerRadius.TopLeft;
					cornerRadius.TopLeft = cornerRadius.BottomLeft;
					cornerRadius.BottomLeft = tempValue;
					tempValue = cornerRadius.TopRight;
					cornerRadius.TopRight = cornerRadius.BottomRight;
					cornerRadius.BottomRight = tempValue;
				}
			}
			CornerRadius = cornerRadius;
			// When animating, the bar is drawn in its own layer, from that layer's origin over the SegmentBounds size.
			if (EnableAnimation && Series.CanAnimate())
			{
				X1 = 0;
				X2 = SegmentBounds.Width;
				Y1 = 0;
				Y2 = SegmentBounds.Height;
			}
			drawing.DrawRect(X1, Y1, X2, Y2, Paint);
		}

		/// <summary>
		/// Orders the values so that X1 &lt;= X2 and Y1 &lt;= Y2 before drawing.
		/// </summary>
		private void UpdateMinMax()
		{

			if (X1 > X2)
			{
				var temp = X1;
				X1 = X2;
				X2 = temp;
			}
			if (Y1 <= Y2)
			{
				return;
			}
			var tempY = Y1;
			Y1 = Y2;
			Y2 = tempY;
		}

		public override void OnLayout()
		{
			var currentCoordinateStart = Series.ActualXAxis.VisibleRange.Start;
			var currentCoordinateEnd = Series.ActualXAxis.VisibleRange.End;
			// Values are reset first, so a segment outside the visible x range ends up with empty
			// bounds at the origin.
			Y2 = X2 = Y1 = X1 = 0;
			// With a single y path the bar is re-centred on the middle of the visible y range. For
			// range 0..10 the target is 5, so Top 8 and Bottom 4 (average 6) shift by -1 to 7 and
			// 3. Repeated layouts keep the average at the target.
			if (!Series.IsMultipleYPathRequired)
			{
				var yrange = Series.ActualYAxis.VisibleRange;
				var value = (yrange.End + yrange.Start) / 2;
				var averageYValues = (Top + Bottom) / 2;
				Top += value - averageYValues;
				Bottom += value - averageYValues;
			}
			// Only segments that overlap the visible x range are transformed to screen points.
			if (Left <= currentCoordinateEnd && Right >= currentCoordinateStart)
			{
				X1 = Series.TransformToVisibleX(Left, Top);
				Y1 = Series.TransformToVisibleY(Left, Top);
				X2 = Series.TransformToVisibleX(Right, Bottom);
				Y2 = Series.TransformToVisibleY(Right, Bottom);
			}
			SegmentBounds = new RectangleF(X1, Y1, X2 - X1, Y2 - Y1);
		}

		internal override void SetData(double[] values)
		{
			Left = values[0];
			Top = values[1];
			Right = values[2];
			Bottom = values[3];
			XValue = values[4];
			Empty = double.IsNaN(Left) || double.IsNaN(Top) || double.IsNaN(Right) || double.IsNaN(Bottom);
			UpdateAxisRange();

		}

		private void UpdateAxisRange()
		{
			// The X range grows by the single XValue, not by the left and right edges of the bar.
			var yValues = new[] { Top, Bottom };
			var yMinMax = ChartMath.MinMax(yValues);
			Series.XRange += new DoubleRange(XValue, XValue);
			Series.YRange += new DoubleRange(yMinMax[0], yMinMax[1]);
		}

		/// <summary>
		/// Method to fetch the index of the DataPoints at the touch point
		/// </summary>
		/// <param name="x">Float value specifies X co-ordinate of the touch point</param>
		/// <param name="y">Float value specifies Y co-ordinate of the touch point</param>
		internal override int GetDataPointIndex(float x, float y)
		{
			// Returns -1 when the touch point lies outside the bar's rectangle.
			return IsRectContains(X1, Y1, X2, Y2, x, y) ? Series.Segments.IndexOf(this) : -1;
		}

		internal override void SetGradientBoundRect()
		{
			// When animating, the gradient is placed at the origin rather than at the bar's screen
			// position.
			if (EnableAnimation && Series.CanAnimate())
			{
				GradientBounds = new RectangleF(0, 0, X2 - X1, Y2 - Y1);
			}
			else
			{
				GradientBounds = new RectangleF(X1, Y1, X2 - X1, Y2 - Y1);
			}

		}

		#endregion

		#region Public Properties

		public UIColor BorderColor
		{
		  get
			{
				return this.StrokeColor;
			}

		  set
			{
				StrokeColor = value;
			}
		}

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

		internal override RectangleF SegmentBoundRect()
		{
			// Runs layout first so the bounds reflect the current axis ranges.
			OnLayout();
			return SegmentBounds;
		}

		internal override void AddSegmentShapeLayer(CGRect frame, CGContext context)
		{
			base.AddSegmentShapeLayer(frame, context);
		}

		#endregion
	}
}
