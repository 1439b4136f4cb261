/*
 * Lays out and draws a scatter series while thinning out points that would land on nearly the same
 * pixel. OnLayout turns the visible axis ranges into value-space tolerances, walks the data with a
 * pending previous point, and appends that point to fastScatterPlottingPoints only when the next
 * candidate is far enough from it in x or y. OnDraw then draws one marker shape per stored pixel
 * position. SetData stores the values and widens the series X and Y ranges through UpdateMinMax.
 * GetDataPointIndex reads the axis fields assigned in OnLayout, so layout must run before it is
 * called.
 */
using System.Collections.Generic;
using System.Drawing;
using CoreGraphics;
using Foundation;
using UIKit;

namespace BriteZo.iOS
{
    public class FTFastScatterSegment : BriteZoSegment
    {
        #region Fields

        private FTAxis xAxis;

        private FTAxis yAxis;

        /// <summary>
        /// Value and pixel position of the pending point: the last point accepted but not yet
        /// appended to fastScatterPlottingPoints.
        /// </summary>
        private double preXValue;

        private double preYValue;

        private float preXPos;

        private float preYPos;

        /// <summary>
        /// Marker rectangle of the point being drawn.
        /// </summary>
        private RectangleF actualRectF;

        /// <summary>
        /// Pixel centers of the markers to draw, rebuilt on each OnLayout.
        /// </summary>
        private List<CGPoint> fastScatterPlottingPoints;

        #endregion

        #region Internal properties

        internal List<double> XValues { get; set; }

        internal IList<double> YValues { get; set; }

        #endregion

        #region Internal methods

        internal override void OnDraw(Drawing drawing)
        {
            if (fastScatterPlottingPoints == null || fastScatterPlottingPoints.Count == 0)
            {
                return;
            }

            FTFastScatterSeries series = Series as FTFastScatterSeries;

            // The width and height should be multiplied with Density to get square in all devices.
            float width = (float)series.ScatterWidth * ChartBase.Density;
            float height = (float)series.ScatterHeight * ChartBase.Density;
            Paint.EnableAntiAliasing = series.EnableAntiAliasing;
            // The selection highlight applies only when selection is enabled and an index within
            // the data is selected; -1 means no selection.
            bool isSelectedDataPoint = Series.EnableDataPointSelection && Series.SelectedDataPointIndex > -1 && Series.SelectedDataPointIndex < XValues.Count;
            // All markers share one size, so an empty rectangle at the first point means none can
            // be drawn and the loop stops.
            for (int j = 0; j < fastScatterPlottingPoints.Count; j++)
            {
                Paint.IsSelected = false;
                RectangleF drawBounds = new RectangleF();
                drawBounds.X = (float)((float)fastScatterPlottingPoints[j].X - (width / 2));
                drawBounds.Y = (float)((float)fastScatterPlottingPoints[j].Y - (height / 2));
                drawBounds.Width = (float)width;
                drawBounds.Height = (float)height;
                actualRectF = drawBounds;
                if (actualRectF.IsEmpty)
                {
                    break;
                }

                if (isSelectedDataPoint)
                {
                    var selectedIndex = Series.SelectedDataPointIndex;
                    float selectePointX = Series.TransformToVisibleX(XValues[selectedIndex], YValues[selectedIndex]);
                    float selectePointY = Series.TransformToVisibleY(XValues[selectedIndex], YValues[selectedIndex]);
                    // A stored center is marked selected when it exactly equals the transformed
                    // position of the selected data point.
                    if ((float)selectePointX == fastScatterPlottingPoints[j].X && (float)selectePointY == fastScatterPlottingPoints[j].Y)
                    {
                        Paint.IsSelected = true;
                    }
                }

                drawing.DrawScatterType(series.ShapeType, actualRectF, Paint);
            }
        }

        public override void OnLayout()
        {
            if (XValues.Count == 0 || Series.DataCount == 0)
            {
                return;
            }

            var series = Series as FTFastScatterSeries;
            fastScatterPlottingPoints = new List<CGPoint>();
            xAxis = Series.ActualXAxis;
            yAxis = Series.ActualYAxis;
            double xAxisStart = xAxis.VisibleRange.Start;
            double xAxisEnd = xAxis.VisibleRange.End;
            double yAxisStart = yAxis.VisibleRange.Start;
            double yAxisEnd = yAxis.VisibleRange.End;
            var availableSizeForXAxis = xAxis.RenderedRect.Size;
            var availableSizeForYAxis = yAxis.RenderedRect.Size;

            // When transposed, the x axis runs vertically, so its pixel length is the height of
            // its rectangle, and the y axis length is the width of its rectangle.
            double width = Series.IsActualTransposed ? availableSizeForXAxis.Height : availableSizeForXAxis.Width;
            double height = Series.IsActualTransposed ? availableSizeForYAxis.Width : availableSizeForYAxis.Height;

            double deltaX = xAxis.VisibleRange.Delta;
            double deltaY = yAxis.VisibleRange.Delta;

            // The tolerance is the value span covered by PixelCount pixels: with PixelCount 1, a
            // visible delta of 100 and a width of 200, points less than 0.5 apart in x may be
            // skipped.
            double xAxisTolerance = (series.PixelCount * (deltaX > 0 ? deltaX : -(deltaX))) / width;
            double yAxisTolerance = (series.PixelCount * (deltaY > 0 ? deltaY : -(deltaY))) / height;

            int count = Series.DataCount;
            // The first data point starts as the pending point and is appended once a later point
            // is accepted.
            preXValue = XValues[0];
            preYValue = YValues[0];

            preXPos = Series.TransformToVisibleX(preXValue, preYValue);
            preYPos = Series.TransformToVisibleY(preXValue, preYValue);

            if (!Series.IsIndexed)
            {
                for (int index = 1; index < count; index++)
                {
                    double xValue = XValues[index];
                    double yValue = YValues[index];
                    // Handles a pair whose x values straddle the whole visible range, for example
                    // a previous x of 0 and a current x of 50 with a visible range of 10 to 20.
                    // The previous point is appended and the current one becomes pending without
                    // the tolerance check, so the points on both sides of the view are kept.
                    if (xAxisEnd <= xValue && xAxisStart >= XValues[index - 1])
                    {
                        float xPointPosition = Series.TransformToVisibleX(xValue, yValue);
                        float yPointPosition = Series.TransformToVisibleY(xValue, yValue);
                        preXPos = Series.TransformToVisibleX(XValues[index - 1], YValues[index - 1]);
                        preYPos = Series.TransformToVisibleY(XValues[index - 1], YValues[index - 1]);
                        fastScatterPlottingPoints.Add(new CGPoint(preXPos, preYPos));
                        preXPos = xPointPosition;
                        preYPos = yPointPosition;
                        preXValue = xValue;
                        preYValue = yValue;
                    }
                    else if ((xValue <= xAxisEnd && xValue >= xAxisStart) || (yValue >= yAxisStart && yValue <= yAxisEnd))
                    {
                        // Points inside the visible x range or the visible y range go through the
                        // tolerance check; points outside both are skipped.
                        UpdateFastScatterPoints(xAxisTolerance, yAxisTolerance, xValue, yValue);
                    }
                }
            }
            else
            {
                for (int index = 1; index < count; index++)
                {
                    double yValue = YValues[index];
                    // Indexed data uses the index as x and accepts one extra index beyond each end
                    // of the visible range.
                    if (index <= (xAxisEnd + 1) && index >= (xAxisStart - 1))
                    {
                        UpdateFastScatterPoints(xAxisTolerance, yAxisTolerance, index, yValue);
                    }
                }
            }

            // Accepted points are appended one step late, so the pending point is added here; if
            // all six of six points were accepted, five are in the list at this point and the
            // sixth is added.
            if (fastScatterPlottingPoints.Count != count)
            {
                fastScatterPlottingPoints.Add(new CGPoint(preXPos, preYPos));
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Appends the pending point and makes the candidate pending, unless the candidate lies
        /// within both tolerances of the pending value. A NaN difference never counts as close, so
        /// such a candidate always becomes the new pending point.
        /// </summary>
        private void UpdateFastScatterPoints(double xTolerance, double yTolerance, double xValue, double yValue)
        {
            double deltaX = preXValue - xValue;
            double deltaY = preYValue - yValue;

            if ((deltaX > 0 ? deltaX : -(deltaX)) < xTolerance)
            {
                if ((deltaY > 0 ? deltaY : -(deltaY)) < yTolerance && !double.IsNaN(deltaX) && !double.IsNaN(deltaY))
                {
                    return;
                }
            }

            float xPos = Series.TransformToVisibleX(xValue, yValue);
            float yPos = Series.TransformToVisibleY(xValue, yValue);
            // The old pending point is stored, not the candidate; the candidate waits for a later
            // point or the final append in OnLayout.
            fastScatterPlottingPoints.Add(new CGPoint(preXPos, preYPos));
            preXPos = xPos;
            preYPos = yPos;
            preXValue = xValue;
            preYValue = yValue;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Scans all points in order and returns the first index whose axis-converted position is
        /// near the touch, with StrokeWidth passed as the size to IsRectContains, or -1 when none
        /// is near. It uses the xAxis and yAxis fields that OnLayout assigns.
        /// </summary>
        internal override int GetDataPointIndex(float x, float y)
        {
            for (int i = 0; i < Series.DataCount; i++)
            {
                float xpos, ypos;
                // Transposed charts put y values on the horizontal pixel axis.
                if ((Series as FTCartesianSeries).IsActualTransposed)
                {
                    xpos = yAxis.ValueToPoint(YValues[i]);
                    ypos = xAxis.ValueToPoint(XValues[i]);
                }
                else
                {
                    xpos = xAxis.ValueToPoint(XValues[i]);
                    ypos = yAxis.ValueToPoint(YValues[i]);
                }

                if (BriteZoSegment.IsRectContains(xpos, ypos, x, y, Series.StrokeWidth))
                {
                    return i;
                }
            }

            return -1;
        }

        internal void SetData(List<double> xValues, IList<double> yValues)
        {
            XValues = xValues;
            YValues = yValues;
            UpdateMinMax();
        }

        /// <summary>
        /// Finds the extremes of DataCount values; NaN values fail every comparison and are
        /// ignored. In indexed mode x spans 0 to count - 1, so 5 points give an x range of 0 to 4.
        /// </summary>
        internal void UpdateMinMax()
        {
            double minX = double.MaxValue;
            double maxX = double.MinValue;
            double minY = double.MaxValue;
            double maxY = double.MinValue;

            int count = Series.DataCount;
            if (Series.IsIndexed)
            {
                minX = 0;
                maxX = count - 1;
                for (int i = 0; i < count; i++)
                {
                    double valY = YValues[i];
                    if (valY > maxY)
                    {
                        maxY = valY;
                    }

                    if (valY < minY)
                    {
                        minY = valY;
                    }
                }
            }
            else
            {
                for (int i = 0; i < count; i++)
                {
                    double valX = XValues[i];
                    double valY = YValues[i];
                    if (valX > maxX)
                    {
                        maxX = valX;
                    }

                    if (valX < minX)
                    {
                        minX = valX;
                    }

                    if (valY > maxY)
                    {
                        maxY = valY;
                    }

                    if (valY < minY)
                    {
                        minY = valY;
                    }
                }
            }

            // A sentinel still in place means no usable value was found, as with all-NaN y values,
            // and it becomes NaN.
            if (minX == double.MaxValue)
            {
                minX = double.NaN;
            }

            if (maxX == double.MinValue)
            {
                maxX = double.NaN;
            }

            if (minY == double.MaxValue)
            {
                minY = double.NaN;
            }

            if (maxY == double.MinValue)
            {
                maxY = double.NaN;
            }

            // The results are folded into the series ranges with DoubleRange's + operator.
            Series.XRange += new DoubleRange(minX, maxX);
            Series.YRange += new DoubleRange(minY, maxY);
        }

        /// <summary>
        /// The gradient bounds cover the full actual range of both axes in pixels, not only the
        /// extent of the data.
        /// </summary>
        internal override void SetGradientBoundRect()
        {
            FTAxis xAxis = Series.ActualXAxis;
            FTAxis yAxis = Series.ActualYAxis;
            DoubleRange valXRange = xAxis.ActualRange;
            DoubleRange valYRange = yAxis.ActualRange;
            float startX = xAxis.ValueToPoint(valXRange.Start);
            float endX = xAxis.ValueToPoint(valXRange.End);
            float endY = yAxis.ValueToPoint(valYRange.End);
            float startY = yAxis.ValueToPoint(valYRange.Start);
            // Without inversion, a range whose start maps to pixel 300 and end to 0 gives top 0
            // and height 300; the swap keeps that shape when an inversed axis maps them the other
            // way.
            if (yAxis.Inversed)
            {
                var temp = endY;
                endY = startY;
                startY = temp;
            }

            GradientBounds = new RectangleF(startX, endY, endX - startX, startY - endY);
        }

        #endregion
    }
}
