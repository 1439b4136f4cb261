/*
 * Stores one series' X and Y values as a single polyline segment, reports their bounds to the
 * series ranges, and thins them to screen points for drawing. SetData triggers UpdateMinMax.
 * OnLayout must run before OnDraw or PathForSegment, because it fills the plottingValues list
 * those methods read. It keeps a point only when it has moved at least PixelCount pixels on either
 * axis from the last kept point and lies near the visible range. Drawing then prepends the first
 * data point and joins the kept points, either directly or as an animation layer path.
 */
using CoreGraphics;
using UIKit;
using CoreAnimation;
using Foundation;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace BriteZo.iOS
{
    public class FTFastLineSegment : BriteZoSegment
    {
        #region Private properties
        /// <summary>
        /// Rebuilt by each draw or path call: the first data point followed by the points OnLayout
        /// kept.
        /// </summary>
        CGPoint[] cgpoints;
        /// <summary>
        /// Screen points produced by OnLayout; null until it has run.
        /// </summary>
        List<CGPoint> plottingValues;

        #endregion
        #region Internal Properties
        internal List<double> XValues { get; set; }
        internal IList<double> YValues { get; set; }
        #endregion

        #region Internal methods
        internal void SetData(List<double> xValues, IList<double> yValues)
        {
            XValues = xValues;
            YValues = yValues;
            UpdateMinMax();
        }

        /// <summary>
        /// Scans once for X and Y bounds and merges them into the series ranges; with no Y values
        /// it returns before touching the ranges.
        /// </summary>
        internal void UpdateMinMax()
        {
            var minx = double.MaxValue;
            var maxx = double.MinValue;
            var miny = double.MaxValue;
            var maxy = double.MinValue;

            int count = YValues.Count;
            if (count == 0)
            {
                return;
            }

            // Indexed series plot by position, so X spans 0 to count - 1 (five points give 0..4)
            // and XValues is not read.
            if (this.Series.IsIndexed)
            {
                minx = 0;
                maxx = count - 1;

                for (int i = 0; i < count; i++)
                {
                    var y = YValues[i];
                    if (y > maxy)
                    {
                        maxy = y;
                    }

                    if (y < miny)
                    {
                        miny = y;
                    }
                }
            }
            else
            {
                for (int i = 0; i < count; i++)
                {
                    var x = XValues[i];
                    var y = YValues[i];

                    if (x > maxx)
                    {
                        maxx = x;
                    }

                    if (x < minx)
                    {
                        minx = x;
                    }

                    if (y > maxy)
                    {
                        maxy = y;
                    }

                    if (y < miny)
                    {
                        miny = y;
                    }
                }
            }

            // A bound still at its starting sentinel was never set, for instance when every value
            // is NaN, because comparisons with NaN are false; NaN is reported instead of the
            // sentinel.
            if (minx == double.MaxValue)
            {
                minx = double.NaN;
            }

            if (maxx == double.MinValue)
            {
                maxx = double.NaN;
            }

            if (miny == double.MaxValue)
            {
                miny = double.NaN;
            }

            if (maxy == double.MinValue)
            {
                maxy = double.NaN;
            }

            // Merged with the series' ranges through DoubleRange addition rather than replacing
            // them.
            this.Series.XRange += new DoubleRange(minx, maxx);
            this.Series.YRange += new DoubleRange(miny, maxy);
        }
        /// <summary>
        /// Gradient bounds are the axes' full actual range in pixels, widened by StrokeWidth on
        /// every side; e.g. left 10, right 210 and stroke 2 give x 8 and width 204.
        /// </summary>
        internal override void SetGradientBoundRect()
        {

            var yaxis = Series.ActualYAxis;
            var xaxis = Series.ActualXAxis;
            var x = xaxis;
            var y = yaxis;

            var visibleXRange = x.ActualRange;
            var visibleYRange = y.ActualRange;

            var left = xaxis.ValueToPoint(visibleXRange.Start);
            var right = xaxis.ValueToPoint(visibleXRange.End);

            var top = yaxis.ValueToPoint(visibleYRange.End);
            var bottom = yaxis.ValueToPoint(visibleYRange.Start);

            // On an inversed Y axis the end maps below the start, so top and bottom are swapped to
            // keep the height positive.
            if (yaxis.Inversed)
            {
                var temp = top;
                top = bottom;
                bottom = (float)temp;
            }

            GradientBounds = new RectangleF(left - StrokeWidth, top - StrokeWidth, (float)((double)right - left + StrokeWidth * 2d), (float)((double)bottom - top + StrokeWidth * 2d));
        }
        internal override CGPath PathForSegment()
        {
            // No path is built unless animation is enabled and a layer exists to receive it.
            if (!EnableAnimation)
                return null;

            if (ActualAnimationLayer == null)
                return null;
            var fastLineSeries = this.Series as FTFastLineSeries;
            // The extra slot puts the first data point at the start; OnLayout begins its distance
            // comparison from this same point, so the point is placed here explicitly.
            cgpoints = new CGPoint[plottingValues.Count + 1];
            cgpoints[0] = new CGPoint(fastLineSeries.TransformToVisibleX(XValues[0],YValues[0]), fastLineSeries.TransformToVisibleY(XValues[0], YValues[0]));

            var pointIndex = 1;

            for (var pointCounter = 0; pointCounter < plottingValues.Count; pointCounter++)
            {
                cgpoints[pointIndex] = plottingValues[pointCounter];
                pointIndex++;
            }

            var path = new CGPath();
            path.AddLines(CGAffineTransform.MakeIdentity(), cgpoints);

            var color = Paint.Color;
            // With a gradient, the stroke colour becomes a gradient built from GradientBounds
            // within the series layer frame, and the layer opacity takes Alpha.
            if (GradientColor != null)
            {
                ActualAnimationLayer.Opacity = Alpha;
                color = ChartColor.CreateGradientColor(GradientColor, fastLineSeries.LayerFrame, GradientBounds);
            }

            this.ActualAnimationLayer.StrokeColor = color.CGColor;
            this.ActualAnimationLayer.LineWidth = (nfloat)fastLineSeries.StrokeWidth;

            if (fastLineSeries.Dashes != null)
            {
                // The dash items are copied into an NSNumber array because LineDashPattern takes
                // NSNumber values.
                NSNumber[] dashValue = new NSNumber[fastLineSeries.Dashes.Count];
                for (nuint k = 0; k < fastLineSeries.Dashes.Count; k++)
                {
                    NSNumber items = fastLineSeries.Dashes.GetItem<NSNumber>(k);
                    dashValue[k] = items;
                }

                this.ActualAnimationLayer.LineDashPattern = dashValue;
            }

            // Clear fill keeps the open polyline from being filled as a shape.
            this.ActualAnimationLayer.FillColor = UIColor.Clear.CGColor;
            return path;
        }
        internal override void OnDraw(Drawing drawing)
        {
            var fastLineSeries = this.Series as FTFastLineSeries;
            // Rebuilt on every draw from the latest OnLayout result, with the first data point
            // prepended as in PathForSegment.
            cgpoints = new CGPoint[plottingValues.Count + 1];
            cgpoints[0] = new CGPoint(fastLineSeries.TransformToVisibleX(XValues[0], YValues[0]), fastLineSeries.TransformToVisibleY(XValues[0], YValues[0]));

            var pointIndex = 1;

            for (var pointCounter = 0; pointCounter < plottingValues.Count; pointCounter++)
            {
                cgpoints[pointIndex] = plottingValues[pointCounter];
                pointIndex++;
            }

            var context = drawing as DrawingContext;
            context.DrawLines(cgpoints, Paint, ChartUtils.NSArrayTonfloat(Paint.Dashes), fastLineSeries.EnableAntiAliasing);
        }
        #endregion
        #region Override methods
        public override void OnLayout()
        {
            // With no X values nothing is laid out, and plottingValues keeps its previous
            // contents.
            int pointCount = XValues.Count;
            if (pointCount == 0)
            {
                return;
            }

            var fastLineSeries = this.Series as FTFastLineSeries;
            var xAxis = fastLineSeries.ActualXAxis;
            var yAxis = fastLineSeries.ActualYAxis;

            var x0 = xAxis.VisibleRange.Start;
            var x1 = xAxis.VisibleRange.End;
            var y0 = yAxis.VisibleRange.Start;
            var y1 = yAxis.VisibleRange.End;

            var xSize = xAxis.RenderedRect.Size;
            var ySize = yAxis.RenderedRect.Size;
            // Transposed series lay the X axis vertically, so the pixel length comes from the
            // other side of each rendered rect.
            var axisWidth = this.Series.IsActualTransposed ? xSize.Height : xSize.Width;
            var axisHeight = this.Series.IsActualTransposed ? ySize.Width : ySize.Height;

            // Converts PixelCount pixels into data units per axis, e.g. a visible X delta of 100
            // over 500 px with PixelCount 1 gives 0.2; Abs keeps the thresholds positive.
            double xRange = Math.Abs(xAxis.VisibleRange.Delta * fastLineSeries.PixelCount / axisWidth);
            double yRange = Math.Abs(yAxis.VisibleRange.Delta * fastLineSeries.PixelCount / axisHeight);
            // priX and priY track the last kept point, so distances are measured from it and not
            // from the previous data point.
            var priX = XValues[0];
            var priY = YValues[0];

            this.plottingValues = new List<CGPoint>();
            var pointIndex = 0;

            while (pointIndex < pointCount)
            {
                var x = XValues[pointIndex];
                var y = YValues[pointIndex];

                var nextX = double.NaN;
                var nextY = double.NaN;

                // The last point has no successor, so nextX and nextY stay NaN and every
                // comparison with them is false.
                if (pointIndex != pointCount - 1)
                {
                    nextX = XValues[pointIndex + 1];
                    nextY = YValues[pointIndex + 1];
                }

                pointIndex++;

                // A point far enough from the last kept one is kept if the last kept, current or
                // next point lies inside the visible range on either axis, so lines entering or
                // leaving the view still connect.
                if (Math.Abs(priX - x) >= xRange || Math.Abs(priY - y) >= yRange)
                {
                    if ((priX <= x1 && priX >= x0) || priY <= y1 && priY >= y0 || (x <= x1 && x >= x0) || (y <= y1 && y >= y0) || (nextX <= x1 && nextX >= x0) || nextY >= y0 && nextY <= y1)
                    {
                        plottingValues.Add(new CGPoint(fastLineSeries.TransformToVisibleX(x, y), fastLineSeries.TransformToVisibleY(x, y)));
                        priX = x;
                        priY = y;
                    }

                }
                else
                {
                    // A point too close to the last kept one is dropped unless the visible start
                    // lies between it and the next point; then both are added so the line still
                    // reaches the view edge, and priX and priY move to the current point, not the
                    // next.
                    if ((x0 >= x && x0 <= nextX) || (y0 >= y && y0 <= nextY))
                    {
                        var transformX = fastLineSeries.TransformToVisibleX(x, y);
                        var transformY = fastLineSeries.TransformToVisibleY(x, y);

                        var point = new CGPoint(transformX, transformY);
                        plottingValues.Add(point);
                        priX = x;
                        priY = y;
                        point = new CGPoint(fastLineSeries.TransformToVisibleX(nextX, nextY), fastLineSeries.TransformToVisibleY(nextX, nextY));
                        plottingValues.Add(point);
                    }
                }
            }
        }
        #endregion

    }
}
