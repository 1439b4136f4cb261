/*
 * Lays out and draws the error bars for every data point of an FTErrorBarSeries within one
 * segment. SetData comes first: it stores the value and error-end lists and widens the series X
 * and Y ranges by the data's extents. OnLayout then turns those lists into screen endpoints, with
 * horizontal bars at each Y value running between the horizontal start and end values, and
 * vertical bars at each X value between the vertical start and end values. OnDraw draws the bars
 * that the series Mode allows, plus caps at the ends its Direction allows, turning caps across the
 * bar when the series is Transposed.
 */
namespace BriteZo.iOS
{
    using System.Collections.Generic;
    using System.Drawing;

    public class FTErrorBarSegment : BriteZoSegment
	{
		/// <summary>
		/// Screen endpoints per data point, filled by OnLayout: Left and Top hold the start values,
		/// Right and Bottom the end values. They stay null until the first layout.
		/// </summary>
		private PointF[] LeftHorizontalLinePoint;

		private PointF[] RightHorizontalLinePoint;

		private PointF[] TopVerticalLinePoint;

		private PointF[] BottomVerticalLinePoint;

		internal List<double> XValues { get; set; }

		internal IList<double> YValues { get; set; }

		/// <summary>
		/// The start and end lists pair by index with XValues and YValues, and each needs at least
		/// Series.DataCount entries for OnLayout.
		/// </summary>
		internal List<double> HorizontalErrorValueStart { get; set; }

		internal List<double> HorizontalErrorValueEnd { get; set; }

		internal List<double> VerticalErrorValueStart { get; set; }

		internal List<double> VerticalErrorValueEnd { get; set; }

		internal override void OnDraw(Drawing drawing)
		{
			// Empty segments draw nothing.
			if (this.Empty)
			{
				return;
			}

			FTErrorBarSeries errorBarSeries = (FTErrorBarSeries)this.Series;
			ErrorBarLineStyle horizontalLineStyle = errorBarSeries.HorizontalLineStyle;
			ErrorBarLineStyle verticalLinestyle = errorBarSeries.VerticalLineStyle;
			ErrorBarCapLineStyle horizontalCapStyle = errorBarSeries.HorizontalCapLineStyle;
			ErrorBarCapLineStyle verticalCapStyle = errorBarSeries.VerticalCapLineStyle;

			// Each cap reaches CapLineSize on both sides of the bar end, so its full length is
			// twice that value.
			float horizontalCapLineSize = (float)horizontalCapStyle.CapLineSize;
			float verticalCapLineSize = (float)verticalCapStyle.CapLineSize;

            for (int i = 0; i < errorBarSeries.DataCount; i++)
			{
				// Horizontal bars are drawn in every Mode except Vertical, and only once OnLayout
				// has built the point arrays.
				if (errorBarSeries.Mode != ErrorBarMode.Vertical && this.LeftHorizontalLinePoint != null && this.RightHorizontalLinePoint != null)
				{
					// Draw horizontal line
					drawing.DrawLineWithCap((float)this.LeftHorizontalLinePoint[i].X, (float)this.LeftHorizontalLinePoint[i].Y, (float)this.RightHorizontalLinePoint[i].X, (float)this.RightHorizontalLinePoint[i].Y, horizontalLineStyle);

					// Draw horizontal cap
					if (errorBarSeries.HorizontalDirection != ErrorBarDirection.Plus && horizontalCapStyle.IsVisible())
					{
						// The start end is capped unless the direction is Plus. When Transposed
						// the cap runs along screen X, otherwise along screen Y; size 5 at
						// (100,50) spans (100,55) to (100,45).
						if (errorBarSeries.Transposed)
						{
							// Draw cap depending on the place of minus end of line
							drawing.DrawLineWithCap(
								(float)this.LeftHorizontalLinePoint[i].X - horizontalCapLineSize,
								(float)this.LeftHorizontalLinePoint[i].Y,
								(float)this.LeftHorizontalLinePoint[i].X + horizontalCapLineSize,
								(float)this.LeftHorizontalLinePoint[i].Y,
								(ErrorBarCapLineStyle)horizontalCapStyle);
						}
						else
						{
							// Draw cap depending on the place of minus end of line
							drawing.DrawLineWithCap(
								(float)this.LeftHorizontalLinePoint[i].X,
								(float)this.LeftHorizontalLinePoint[i].Y + horizontalCapLineSize,
								(float)this.LeftHorizontalLinePoint[i].X,
								(float)this.LeftHorizontalLinePoint[i].Y - horizontalCapLineSize,
								(ErrorBarCapLineStyle)horizontalCapStyle);
						}
					}

					// The end point is capped unless the direction is Minus, with the same
					// orientation rule as the start cap.
					if (errorBarSeries.HorizontalDirection != ErrorBarDirection.Minus && horizontalCapStyle.IsVisible())
					{
						if (errorBarSeries.Transposed)
						{
							// Draw cap depending on the place of plus end of line
							drawing.DrawLineWithCap(
								(float)this.RightHorizontalLinePoint[i].X - horizontalCapLineSize,
								(float)this.RightHorizontalLinePoint[i].Y,
								(float)this.RightHorizontalLinePoint[i].X + horizontalCapLineSize,
								(float)this.RightHorizontalLinePoint[i].Y,
								(ErrorBarCapLineStyle)horizontalCapStyle);
						}
						else
						{
							// Draw cap depending on the place of plus end of line
							drawing.DrawLineWithCap(
								(float)this.RightHorizontalLinePoint[i].X,
								(float)this.RightHorizontalLinePoint[i].Y + horizontalCapLineSize,
								(float)this.RightHorizontalLinePoint[i].X,
								(float)this.RightHorizontalLinePoint[i].Y - horizontalCapLineSize,
								(ErrorBarCapLineStyle)horizontalCapStyle);
						}
					}
				}

				// Vertical bars are drawn in every Mode except Horizontal.
				if (errorBarSeries.Mode != ErrorBarMode.Horizontal && this.TopVerticalLinePoint != null && this.BottomVerticalLinePoint != null)
				{
					drawing.DrawLineWithCap(
						(float)this.TopVerticalLinePoint[i].X,
						(float)this.TopVerticalLinePoint[i].Y,
						(float)this.BottomVerticalLinePoint[i].X,
						(float)this.BottomVerticalLinePoint[i].Y,
						(ErrorBarLineStyle)verticalLinestyle);

					// Draw vertical cap
					if (errorBarSeries.VerticalDirection != ErrorBarDirection.Minus && verticalCapStyle.IsVisible())
					{
						// The top (start value) is capped unless the direction is Minus; the cap
						// runs along screen Y when Transposed and along screen X otherwise.
						if (errorBarSeries.Transposed)
						{
							// Draw cap depending on the place of plus end of line
							drawing.DrawLineWithCap(
								(float)this.TopVerticalLinePoint[i].X,
								(float)this.TopVerticalLinePoint[i].Y + verticalCapLineSize,
								(float)this.TopVerticalLinePoint[i].X,
								(float)this.TopVerticalLinePoint[i].Y - verticalCapLineSize,
								(ErrorBarCapLineStyle)verticalCapStyle);
						}
						else
						{
							// Draw cap depending on the place of plus end of line
							drawing.DrawLineWithCap(
								(float)this.TopVerticalLinePoint[i].X - verticalCapLineSize,
								(float)this.TopVerticalLinePoint[i].Y,
								(float)this.TopVerticalLinePoint[i].X + verticalCapLineSize,
								(float)this.TopVerticalLinePoint[i].Y,
								(ErrorBarCapLineStyle)verticalCapStyle);
						}
					}

					if (errorBarSeries.VerticalDirection != ErrorBarDirection.Plus && verticalCapStyle.IsVisible())
					{
						// The bottom (end value) is capped unless the direction is Plus.
						if (errorBarSeries.Transposed)
						{
							// Draw cap depending on the place of minus end of line
							drawing.DrawLineWithCap(
								(float)this.BottomVerticalLinePoint[i].X,
								(float)this.BottomVerticalLinePoint[i].Y + verticalCapLineSize,
								(float)this.BottomVerticalLinePoint[i].X,
								(float)this.BottomVerticalLinePoint[i].Y - verticalCapLineSize,
								(ErrorBarCapLineStyle)verticalCapStyle);
						}
						else
						{
							// Draw cap depending on the place of minus end of line
							drawing.DrawLineWithCap(
								(float)this.BottomVerticalLinePoint[i].X - verticalCapLineSize,
								(float)this.BottomVerticalLinePoint[i].Y,
								(float)this.BottomVerticalLinePoint[i].X + verticalCapLineSize,
								(float)this.BottomVerticalLinePoint[i].Y,
								(ErrorBarCapLineStyle)verticalCapStyle);
						}
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds all four arrays at Series.DataCount on each pass. Horizontal ends pair each
		/// horizontal error value with the point's Y, and vertical ends pair the point's X with
		/// each vertical error value, before both go through TransformToVisibleX/Y.
		/// </summary>
		public override void OnLayout()
		{
			int count = this.Series.DataCount;
			this.LeftHorizontalLinePoint = new PointF[count];
			this.RightHorizontalLinePoint = new PointF[count];
			this.TopVerticalLinePoint = new PointF[count];
			this.BottomVerticalLinePoint = new PointF[count];

			for (int i = 0; i < count; i++)
			{
				this.LeftHorizontalLinePoint[i].X = (float)Series.TransformToVisibleX(HorizontalErrorValueStart[i], YValues[i]);
				this.LeftHorizontalLinePoint[i].Y = (float)Series.TransformToVisibleY(HorizontalErrorValueStart[i], YValues[i]);
				this.RightHorizontalLinePoint[i].X = (float)Series.TransformToVisibleX(HorizontalErrorValueEnd[i], YValues[i]);
				this.RightHorizontalLinePoint[i].Y = (float)Series.TransformToVisibleY(HorizontalErrorValueEnd[i], YValues[i]);
				this.TopVerticalLinePoint[i].X = (float)Series.TransformToVisibleX(XValues[i], VerticalErrorValueStart[i]);
				this.TopVerticalLinePoint[i].Y = (float)Series.TransformToVisibleY(XValues[i], VerticalErrorValueStart[i]);
				this.BottomVerticalLinePoint[i].X = (float)Series.TransformToVisibleX(XValues[i], VerticalErrorValueEnd[i]);
				this.BottomVerticalLinePoint[i].Y = (float)Series.TransformToVisibleY(XValues[i], VerticalErrorValueEnd[i]);
			}
		}

		internal void SetData(
			List<double> xValues,
			IList<double> yValues,
			List<double> horErrorValueStart,
			List<double> horErrorValueEnd,
			List<double> verErrorValueStart,
			List<double> verErrorValueEnd)
		{
			this.XValues = xValues;
			this.YValues = yValues;
			this.HorizontalErrorValueStart = horErrorValueStart;
			this.HorizontalErrorValueEnd = horErrorValueEnd;
			this.VerticalErrorValueStart = verErrorValueStart;
			this.VerticalErrorValueEnd = verErrorValueEnd;

			// Extents start inverted so the first point sets both min and max; X values 3, 1, 4
			// give the range 1 to 4.
			double actualXMin = double.MaxValue, actualXMax = double.MinValue;
			double actualYMin = double.MaxValue, actualYMax = double.MinValue;

			for (int i = 0; i < this.Series.DataCount; i++)
			{
				double x = XValues[i];
				double y = YValues[i];

				// Store the minimum and maximum of actualValues

				if (x > actualXMax)
				{
					actualXMax = x;
				}

				if (x < actualXMin)
				{
					actualXMin = x;
				}

				if (y > actualYMax)
				{
					actualYMax = y;
				}

				if (y < actualYMin)
				{
					actualYMin = y;
				}
			}

			// += merges these extents into the existing series ranges rather than replacing them;
			// only the X and Y values are included, not the error end values.
			this.Series.XRange += new DoubleRange(actualXMin, actualXMax);
			this.Series.YRange += new DoubleRange(actualYMin, actualYMax);
		}
    }
}
