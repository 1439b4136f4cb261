/*
 * Holds one open-high-low-close bar. SetData copies the raw values from an array and widens the
 * series X and Y ranges. OnLayout puts High and Low back in order and converts the prices to
 * visible coordinates and SegmentBounds. OnDraw draws three lines from those coordinates: a centre
 * line from high to low, an open tick and a close tick. GetDataPointIndex hit-tests the same three
 * lines, and SegmentBoundRect re-runs layout before it returns the bounds. SetData needs Series to
 * be set, and OnDraw and GetDataPointIndex depend on OnLayout having run first.
 */
using CoreGraphics;
using System.Drawing;
using System;

namespace BriteZo.iOS
{
    /// <summary>
    /// Represents a segment of a financial series that contains the information about each data point of the series.
    /// </summary>
    public class FTFinancialSegment: BriteZoSegment
    {
        #region Properties

        /// <summary>
        /// Gets the X-coordinate of the point in visible coordinate system which corresponds to the center of the low value.
        /// </summary>
        public float CenterPointX { get; internal set; }

        /// <summary>
        /// Gets the X-coordinate of the point in visible coordinate system which corresponds to the open value.
        /// </summary>
        public float OpenPointX { get; internal set; }

        /// <summary>
        /// Gets the X-coordinate of the point which corresponds to the close value.
        /// </summary>
        public float ClosePointX { get; internal set; }

        /// <summary>
        /// Gets the Y-coordinate of the point which corresponds to the high value.
        /// </summary>
        public float HighPointY { get; internal set; }

        /// <summary>
        ///  Gets the Y-coordinate of the segment which corresponds to the low value.
        /// </summary>
        public float LowPointY { get; internal set; }

        /// <summary>
        /// Gets the Y-coordinate of the segment which corresponds to the open value.
        /// </summary>
        public float OpenPointY { get; internal set; }

        /// <summary>
        /// Gets the Y-coordinate of the segment which corresponds to the close value.
        /// </summary>
        public float ClosePointY { get; internal set; }

        #endregion

        #region Internal Properties

        /// <summary>
        /// StartX, CenterX and EndX are the X values for the open tick end, the centre line and the
        /// close tick end, taken from SetData positions 0, 1 and 2.
        /// </summary>
        internal double StartX { get; set; }

        internal double CenterX { get; set; }

        internal double EndX { get; set; }

        internal double High { get; set; }

        internal double Low { get; set; }

        internal double Open { get; set; }

        internal double Close { get; set; }
        /// <summary>
        /// XValue comes from position 8 of the data array and is the only X value added to the
        /// series X range.
        /// </summary>
        internal double XValue { get; set; }

        internal bool IsBull { get; set; }

        internal bool IsFill { get; set; }

        /// <summary>
        /// CenterLow and CenterHigh are computed separately because TransformToVisibleX also takes
        /// the price, so the two ends of the centre line can have different visible X values.
        /// </summary>
        internal float CenterLow { get; set; }

        internal float CenterHigh { get; set; }

        #endregion

        #region Internal Methods

        internal override void OnDraw(Drawing drawing)
        {
            // Nothing is drawn when the stroke width is not positive or when any of the four
            // prices is NaN.
            if (StrokeWidth <= 0 || double.IsNaN(this.Open) || double.IsNaN(this.High) || double.IsNaN(this.Low) || double.IsNaN(this.Close))
                return;

            // While the series animates, the points are converted from the series renderer into
            // the animation layer's coordinates. The method then returns before SegmentBounds is
            // updated.
            if (this.Series.CanAnimate())
            {
                if (!EnableAnimation)
                    return;

                var highPoint = new CGPoint(CenterHigh, HighPointY);
                var lowPoint = new CGPoint(CenterLow, LowPointY);
                var openPoint = new CGPoint(OpenPointX, OpenPointY);
                var closePoint = new CGPoint(ClosePointX, OpenPointY);
                var highToLowPoint = new CGPoint(OpenPointX, ClosePointY);
                var lowToClosePoint = new CGPoint(ClosePointX, ClosePointY);

                var convertedhighPoint = ActualAnimationLayer.ConvertPointFromLayer(highPoint, Series.SeriesRenderer);
                var convertedlowPoint = ActualAnimationLayer.ConvertPointFromLayer(lowPoint, Series.SeriesRenderer);
                var convertedopenPoint = ActualAnimationLayer.ConvertPointFromLayer(openPoint, Series.SeriesRenderer);
                var convertedclosePoint = ActualAnimationLayer.ConvertPointFromLayer(closePoint, Series.SeriesRenderer);
                var convertedhighToLowPoint = ActualAnimationLayer.ConvertPointFromLayer(highToLowPoint, Series.SeriesRenderer);
                var convertedlowToClosePoint = ActualAnimationLayer.ConvertPointFromLayer(lowToClosePoint, Series.SeriesRenderer);


                drawing.DrawLine((float)convertedhighPoint.X, (float)convertedhighPoint.Y, (float)convertedlowPoint.X, (float)convertedlowPoint.Y, Paint);
                drawing.DrawLine((float)convertedopenPoint.X, (float)convertedopenPoint.Y, (float)convertedhighPoint.X, (float)convertedopenPoint.Y, Paint);
                drawing.DrawLine((float)convertedlowPoint.X, (float)convertedlowToClosePoint.Y, (float)convertedlowToClosePoint.X, (float)convertedlowToClosePoint.Y, Paint);
                return;
            }

            // The static path draws in series coordinates, starting with the centre line from high
            // to low.
            drawing.DrawLine(CenterHigh, HighPointY, CenterLow, LowPointY, Paint);
            // In transposed charts the price runs along X, so the open and close ticks are drawn
            // vertically between the tick Y and HighPointY.
            if (Series.IsActualTransposed)
            {
                drawing.DrawLine(OpenPointX, OpenPointY, OpenPointX, HighPointY, Paint);
                drawing.DrawLine(ClosePointX, HighPointY, ClosePointX, ClosePointY, Paint);
            }
            else
            {
                drawing.DrawLine(OpenPointX, OpenPointY, CenterHigh, OpenPointY, Paint);
                drawing.DrawLine(CenterLow, ClosePointY, ClosePointX, ClosePointY, Paint);
            }
            if (Series.IsActualTransposed)
            {

                // The non-transposed bounds here use Math.Abs, so width and height stay
                // non-negative even if the close is left of the open or the axis is inverted.
                SegmentBounds = new RectangleF(CenterLow, OpenPointY, (CenterHigh - CenterLow), (LowPointY - OpenPointY));
            }
            else
            {
                SegmentBounds = new RectangleF(OpenPointX, HighPointY, Math.Abs(ClosePointX - OpenPointX), Math.Abs(LowPointY - HighPointY));
            }
        }

        /// <summary>
        /// Example: High 5, Low 8, Open 6, Close 9. The swap gives High 8 and Low 5, Close raises
        /// High to 9, and Open changes nothing, so the bar spans 5 to 9. The stored values are
        /// changed in place.
        /// </summary>
        public override void OnLayout()
        {
            //setting high as highest
            double temp = High;
            if (High < Low)
            {
                High = Low;
                Low = temp;

            }

            if (High < Close)
            {
                High = Close;
            }


            if (High < Open)
            {
                High = Open;
            }
            double temp1 = Close;
            if (Low > High)
            {
                High = Low;
                Low = temp1;
            }

            if (Low > Open)
                Low = Open;
            if (Low > Close)
                Low = Close;

            // CenterPointX is the same visible X as the low end of the centre line.
            CenterPointX = CenterLow = Series.TransformToVisibleX(CenterX, Low);
            CenterHigh = Series.TransformToVisibleX(CenterX, High);
            OpenPointX = Series.TransformToVisibleX(StartX, Open);
            ClosePointX = Series.TransformToVisibleX(EndX, Close);
            HighPointY = Series.TransformToVisibleY(CenterX, High);
            LowPointY = Series.TransformToVisibleY(CenterX, Low);
            OpenPointY = Series.TransformToVisibleY(StartX, Open);
            ClosePointY = Series.TransformToVisibleY(EndX, Close);
            if (Series.IsActualTransposed)
            {

                SegmentBounds = new RectangleF(CenterLow, OpenPointY, (CenterHigh - CenterLow), (LowPointY - OpenPointY));
            }
            else
            {
                // Example: open X 40, close X 60, high Y 10 and low Y 90 give the rect (40, 10,
                // 20, 80). Unlike OnDraw, no Math.Abs is applied here.
                SegmentBounds = new RectangleF(OpenPointX, HighPointY, (ClosePointX - OpenPointX), (LowPointY - HighPointY));
            }
        }


        /// <summary>
        /// Array layout: 0 start X, 1 centre X, 2 end X, 3 open, 4 high, 5 low, 6 close, 8 X value.
        /// UpdateMinMax reads Series, so the segment must be attached to its series first.
        /// </summary>
        internal override void SetData(double[] values, bool isBull, bool isFill)
        {
            StartX = values[0];
            CenterX = values[1];
            EndX = values[2];
            Open = values[3];
            High = values[4];
            Low = values[5];
            Close = values[6];
            XValue = values[8];
            IsBull = isBull;
            UpdateMinMax();
        }



        internal void UpdateMinMax()
        {
            // The Y range takes the minimum and maximum of all four prices, so it is correct
            // before OnLayout reorders High and Low.
            var yMinMax = ChartMath.MinMax(new[] { High, Low, Open, Close });
            // The X value is added as a zero-width range and combined with the existing series
            // range.
            Series.XRange += new DoubleRange(XValue, XValue);
            Series.YRange += new DoubleRange(yMinMax[0], yMinMax[1]);
        }

        internal override int GetDataPointIndex(float x, float y)
        {
            // Each of the three drawn lines is tested, using the series stroke width as the
            // tolerance around the line.
            var isHighToLow = BriteZoSegment.IsRectContains(CenterHigh, HighPointY, CenterLow, LowPointY, x, y, Series.StrokeWidth) ? true : false;
            var isOpenToHigh = Series.IsActualTransposed
                ? BriteZoSegment.IsRectContains(OpenPointX, OpenPointY, OpenPointX, HighPointY, x, y, Series.StrokeWidth)
                : BriteZoSegment.IsRectContains(OpenPointX, OpenPointY, CenterHigh, OpenPointY, x, y, Series.StrokeWidth);
            var isLowToClose = Series.IsActualTransposed
                ? BriteZoSegment.IsRectContains(ClosePointX, HighPointY, ClosePointX, ClosePointY, x, y, Series.StrokeWidth)
                : BriteZoSegment.IsRectContains(CenterLow, ClosePointY, ClosePointX, ClosePointY, x, y, Series.StrokeWidth);
            if (isHighToLow || isOpenToHigh || isLowToClose)
            {
                // A hit returns this segment's position in Series.Segments, and a miss returns -1.
                return Series.Segments.IndexOf(this);
            }
            return -1;

        }

        internal override RectangleF SegmentBoundRect()
        {
            // Layout runs first so the bounds match the current values and axes, and this also
            // re-applies the High and Low ordering.
            OnLayout();
            return SegmentBounds;
        }

        #endregion
    }
}
