/*
 * Draws one candlestick from open, high, low and close values, with a body between open and close
 * and wicks out to high and low. SetData stores the values and the bull and fill flags, and marks
 * the segment empty on any NaN. OnLayout first reorders the values so that high and low enclose
 * the body. It then maps them to screen points and bounds, which OnDraw and GetDataPointIndex
 * read. When the series animates, OnDraw converts those points into the animation layer's
 * coordinates before drawing.
 */
using System;
using System.Drawing;
using CoreGraphics;
using BriteZo.iOS;

namespace BriteZo.iOS
{
    /// <summary>
    /// Represents class that defines segment using candle points.
    /// </summary>
    public class FTCandleSegment : FTFinancialSegment
    {
        #region Internal Methods

        /// <summary>
        /// Called when [draw].
        /// </summary>
        /// <param name="drawing">The canvas.</param>
        internal override void OnDraw(Drawing drawing)
        {
            // Empty is set in SetData when any price is NaN.
            if (this.Empty)
                return;

            if (!Series.CanAnimate())
            {
                // In a transposed chart the wicks run horizontally at LowPointY, from each body
                // edge out to the low and high positions.
                if (Series.IsActualTransposed)
                {
                    drawing.DrawCandleStroke(OpenPointX, LowPointY, CenterLow, LowPointY, Paint);
                    drawing.DrawCandleStroke(ClosePointX, LowPointY, CenterHigh, LowPointY, Paint);
                }
                else
                {
                    // The upper wick goes from high down to the body top, and the lower wick from
                    // the body bottom down to low. OnLayout ensures OpenPointY is the smaller Y.
                    drawing.DrawCandleStroke(CenterHigh, HighPointY, CenterLow, OpenPointY, Paint);
                    drawing.DrawCandleStroke(CenterHigh, ClosePointY, CenterLow, LowPointY, Paint);
                }
                drawing.DrawRect(OpenPointX, OpenPointY, ClosePointX, ClosePointY, IsFill, Paint);
            }
            else
            {
                // While the series animates, segments that do not animate themselves draw nothing.
                if (!EnableAnimation)
                    return;

                var centerHigh = new CGPoint(CenterHigh, HighPointY);
                var centerLow = new CGPoint(CenterLow, LowPointY);
                var open = new CGPoint(OpenPointX, OpenPointY);
                // open1 pairs the body's left X with ClosePointY, giving the body bottom for the
                // lower wick.
                var open1 = new CGPoint(OpenPointX, ClosePointY);
                var close1 = new CGPoint(ClosePointX, ClosePointY);

                // Layout points are in the series renderer's coordinates, so they are converted
                // into this segment's animation layer before drawing there.
                var transformedCenterHigh = ActualAnimationLayer.ConvertPointFromLayer(centerHigh, Series.SeriesRenderer);
                var transformedCenterLow = ActualAnimationLayer.ConvertPointFromLayer(centerLow, Series.SeriesRenderer);
                var transformedOpen = ActualAnimationLayer.ConvertPointFromLayer(open, Series.SeriesRenderer);
                var transformedOpen1 = ActualAnimationLayer.ConvertPointFromLayer(open1, Series.SeriesRenderer);
                var transformedClose1 = ActualAnimationLayer.ConvertPointFromLayer(close1, Series.SeriesRenderer);

                drawing.DrawCandleStroke((float)transformedCenterHigh.X, (float)transformedOpen.Y, (float)transformedCenterLow.X, (float)transformedCenterHigh.Y, Paint);
                drawing.DrawCandleStroke((float)transformedCenterHigh.X, (float)transformedOpen1.Y, (float)transformedCenterLow.X, (float)transformedCenterLow.Y, Paint);
                drawing.DrawRect((float)transformedOpen.X, (float)transformedOpen.Y, (float)transformedClose1.X, (float)transformedClose1.Y, IsFill, Paint);
            }
        }

        /// <summary>
        /// Called when [layout].
        /// </summary>
        public override void OnLayout()
        {
            double high = this.High;
            // High and Low are swapped when they are inverted, and the segment's stored values are
            // overwritten.
            if (High < Low) 
            {
                High = Low;
                Low = high;
            }
            // High is raised to the larger of Open and Close if it is below that value.
            // For example, open 10, high 9, low 5 and close 11 give high 11.
            High = Math.Max(High, Math.Max(Open, Close));
            double close = Close;
            if (Low > High)
            {
                High = Low;
                Low = close;
            }
            // Low is lowered in the same way, to the smaller of Open and Close.
            Low = Math.Min(Low, Math.Min(Open, Close));
         
            // CenterPointX equals CenterLow and is used as the wick's X in hit testing.
            CenterPointX = CenterLow = Series.TransformToVisibleX(CenterX, Low);
            CenterHigh = Series.TransformToVisibleX(CenterX, High);
            OpenPointX = Series.TransformToVisibleX(StartX, Open);
            ClosePointX = Series.TransformToVisibleX(EndX, Close);
            HighPointY = Series.TransformToVisibleY(CenterX, High);
            LowPointY = Series.TransformToVisibleY(CenterX, Low);
            OpenPointY = Series.TransformToVisibleY(StartX, Open);
            ClosePointY = Series.TransformToVisibleY(EndX, Close);

            // After these swaps OpenPointY is the top of the body and OpenPointX its left edge,
            // whatever the direction of the candle.
            if (OpenPointY > ClosePointY)
            {
                float temp = ClosePointY;
                ClosePointY = OpenPointY;
                OpenPointY = temp;
            }

            if (ClosePointX < OpenPointX)
            {
                float temp = OpenPointX;
                OpenPointX = ClosePointX;
                ClosePointX = temp;
            }

            float StrokeWidth = Series.StrokeWidth;
            if (Series.IsActualTransposed)
            {
                // Bounds are padded by half the stroke width on each side so the whole stroke lies
                // inside them.
                this.SegmentBounds = new RectangleF(CenterLow - StrokeWidth / 2.0f, OpenPointY - StrokeWidth / 2.0f,
                                 CenterHigh - CenterLow + StrokeWidth, ClosePointY - OpenPointY + StrokeWidth);
            }
            else
            {
                this.SegmentBounds = new RectangleF(OpenPointX - StrokeWidth / 2.0f, HighPointY - StrokeWidth / 2.0f,
                                 ClosePointX - OpenPointX + StrokeWidth, LowPointY - HighPointY + StrokeWidth);
            }
        }

        internal void SetData(double[] values, bool isBull, bool isFill)
        {
            this.StartX = values[0];
            this.CenterX = values[1];
            this.EndX = values[2];
            this.Open = values[3];
            this.High = values[4];
            this.Low = values[5];
            this.Close = values[6];
            // values[7] is not read here.
            this.XValue = values[8];
            this.IsBull = isBull;
            this.IsFill = isFill;
            this.Empty = double.IsNaN(Open) || double.IsNaN(Low) || double.IsNaN(Close) || double.IsNaN(High);
            UpdateMinMax();
        }

        internal override int GetDataPointIndex(float x, float y)
        {
            var minPoint = OpenPointY;
            var maxPoint = ClosePointY;
            var minValue = OpenPointX;
            var maxValue = ClosePointX;
            if (minPoint > maxPoint)
            {
                minPoint = ClosePointY;
                maxPoint = OpenPointY;
            }

            if (minValue > maxValue)
            {
                maxValue = OpenPointX;
                minValue = ClosePointX;
            }
            // A hit counts on the wick line widened by the stroke width, or anywhere inside the
            // body rectangle.
            if ((Series.IsActualTransposed ? BriteZoSegment.IsRectContains(CenterLow, LowPointY, CenterHigh, LowPointY, x, y, Series.StrokeWidth) : BriteZoSegment.IsRectContains(CenterPointX, HighPointY, CenterPointX, LowPointY, x, y, Series.StrokeWidth)) |
                BriteZoSegment.IsRectContains(minValue, minPoint, maxValue, maxPoint, x, y))
                return Series.Segments.IndexOf(this);
            return -1;
        }

        internal override RectangleF SegmentBoundRect()
        {
            OnLayout();
            return SegmentBounds;
        }

        #endregion
    }
}
