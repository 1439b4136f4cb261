/*
 * Turns one run of x, high and low values into screen points for a filled band between the high
 * and low lines, plus outline points for its edges. SetData copies the values and widens the
 * series ranges, OnLayout converts them to points, and either OnDraw or PathForSegment renders
 * them. OnLayout must run before drawing, because both draw paths read FillPoints and the stroke
 * lists it builds. The stroke lists are rebuilt only when the series has a stroke color and a
 * positive width, so they can be null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CoreAnimation;
using CoreGraphics;
using Foundation;
using UIKit;

namespace BriteZo.iOS;

/// <summary>
/// Represent the details of visible segment and holds one set of pre-computed segment values
/// </summary>
public class FTRangeAreaSegment : BriteZoSegment
{
    /// <summary>
    /// Gets XValues
    /// </summary>
    public double[] XValues { get; internal set; }

    /// <summary>
    /// Gets HighValues
    /// </summary>
    public double[] HighValues { get; internal set; }

    /// <summary>
    /// Gets LowValues
    /// </summary>
    public double[] LowValues { get; internal set; }

    /// <summary>
    /// Gets or sets FillPoints
    /// </summary>
    internal List<float> FillPoints { get; set; }

    /// <summary>
    /// Gets or sets EndStrokePoints
    /// </summary>
    internal List<float> EndStrokePoints { get; set; }

    /// <summary>
    /// Gets or sets StartStrokePoints
    /// </summary>
    internal List<float> StartStrokePoints { get; set; }

    /// <summary>
    /// Gets or sets Drawing
    /// </summary>
    internal Drawing DrawingContext { get; set; }

    /// <summary>
    /// Used to draw the range area segment
    /// </summary>
    /// <param name="drawing">Drawing instance</param>
    internal override void OnDraw(Drawing drawing)
    {
        // Keeps the drawing used for this pass on the segment.
        this.DrawingContext = drawing;
        // Draws the filled band, outlined by EndStrokePoints.
        drawing.DrawPath(this.FillPoints, this.EndStrokePoints, this.Paint);
        // A null fill list draws only the outline, here the low edge.
        drawing.DrawPath(null, this.StartStrokePoints, this.Paint);
    }

    /// <summary>
    /// Calculate the points of range area segment
    /// </summary>
    public override void OnLayout()
    {
        // A segment that never received data has nothing to lay out.
        if (this.XValues == null)
        {
            return;
        }

        FTRangeAreaSeries rangeArea = this.Series as FTRangeAreaSeries;
        // Fill points are rebuilt on every layout, even when no outline will be drawn.
        this.CalculateInteriorPoints();
        var strokeWidth = this.StrokeWidth;
        if (ChartColor.IsEmpty(rangeArea.StrokeColor) || strokeWidth <= 0)
        {
            return;
        }

        this.CalculateStrokePoints();
    }

    /// <summary>
    /// Builds a closed polygon as flat x,y pairs. For three points it goes low0, high0, high1,
    /// high2, low2, low1, low0, which is 7 points or 14 floats.
    /// </summary>
    private void CalculateInteriorPoints()
    {
        var count = this.HighValues.Count();
        this.FillPoints = new List<float>();
        var yCrossingOffset = this.Series.ActualYAxis.VisibleRange.Start;
        var xValue = this.XValues[0];
        // Starts from the first low value, despite the variable name.
        var highValue = this.LowValues[0];
        float firstPointX = this.Series.TransformToVisibleX(xValue, highValue);
        float firstPointY = this.Series.TransformToVisibleY(xValue, highValue);
        this.FillPoints.Add(firstPointX);
        this.FillPoints.Add(firstPointY);
        for (var j = 0; j < count; j += 1)
        {
            var x = this.XValues[j];
            var y = this.HighValues[j];
            this.FillPoints.Add(this.Series.TransformToVisibleX(x, y));
            this.FillPoints.Add(this.Series.TransformToVisibleY(x, y));
        }

        // Stops at index 1, because the start point appended below already covers index 0.
        for (var j = count - 1; j > 0; j -= 1)
        {
            var x = this.XValues[j];
            var y = this.LowValues[j];
            this.FillPoints.Add(this.Series.TransformToVisibleX(x, y));
            this.FillPoints.Add(this.Series.TransformToVisibleY(x, y));
        }

        this.FillPoints.Add(firstPointX);
        this.FillPoints.Add(firstPointY);
    }

    /// <summary>
    /// Builds two outline point lists. StartStrokePoints runs along the low values in reverse and
    /// ends at the first low point. EndStrokePoints runs along the high values and, for the last
    /// segment, continues back through the lows.
    /// </summary>
    private void CalculateStrokePoints()
    {
        var count = this.HighValues.Count();
        // Each outline x is moved by half the stroke width: right when the data x is 0, left
        // otherwise.
        var offset = this.StrokeWidth / 2;
        this.EndStrokePoints = new List<float>();
        this.StartStrokePoints = new List<float>();
        var lastSegment = this.Series.Segments.Last();
        var yCrossingOffset = this.Series.ActualYAxis.VisibleRange.Start;
        var index = this.Series.Segments.IndexOf(this);
        var totalSegmentCounts = this.Series.Segments.Count;
        var xValue = this.XValues[0];
        var
            highValue = this.LowValues[0];
        float firstPointX = this.Series.TransformToVisibleX(xValue, highValue);
        float firstPointY = this.Series.TransformToVisibleY(xValue, highValue);
        firstPointX = (float)(firstPointX + (xValue == 0 ? offset : -offset));
        this.EndStrokePoints.Add(firstPointX);
        this.EndStrokePoints.Add(firstPointY);
        for (var j = 0; j < count; j += 1)
        {
            var x = this.XValues[j];
            var y = this.HighValues[j];
            float value = this.Series.TransformToVisibleX(x, y);
            float yValue = this.Series.TransformToVisibleY(x, y);
            // In a later segment of a multi-segment series, the first high point replaces the
            // starting low point, so no vertical edge is drawn where segments join.
            if (totalSegmentCounts > 1 && j == 0 && index != 0)
            {
                this.EndStrokePoints[0] = value;
                this.EndStrokePoints[1] = yValue;
            }
            else
            {
                this.EndStrokePoints.Add((float)(value + (x == 0 ? offset : -offset)));
                this.EndStrokePoints.Add(yValue);
            }
        }

        // Unlike the fill loop, this loop includes index 0, so the low line reaches the first
        // point.
        for (var j = count - 1; j >= 0; j -= 1)
        {
            var x = this.XValues[j];
            var y = this.LowValues[j];
            float value = this.Series.TransformToVisibleX(x, y);
            float yValue = this.Series.TransformToVisibleY(x, y);
            value = (float)(value + (x == 0 ? offset : -offset));
            this.StartStrokePoints.Add(value);
            this.StartStrokePoints.Add(yValue);
            // With one segment, that segment is also the last, so every low point is appended and
            // EndStrokePoints traces the whole outline.
            if ((j == count - 1 && totalSegmentCounts == 1) || lastSegment == this)
            {
                this.EndStrokePoints.Add(value);
                this.EndStrokePoints.Add(yValue);
            }
        }

        this.StartStrokePoints.Add(firstPointX);
        this.StartStrokePoints.Add(firstPointY);
    }

    /// <summary>
    /// The three arrays are sized by the x count. LINQ Min and Max throw on an empty sequence, so
    /// at least one value is needed.
    /// </summary>
    internal void SetData(IList xVals, IList highVals, IList lowVals)
    {
        int size = xVals.Count;
        this.XValues = new double[size];
        this.HighValues = new double[size];
        this.LowValues = new double[size];
        xVals.CopyTo(this.XValues, 0);
        highVals.CopyTo(this.HighValues, 0);
        lowVals.CopyTo(this.LowValues, 0);
        var highMin = this.HighValues.Min();
        var lowMin = this.LowValues.Min();
        // The y range covers the smaller minimum and the larger maximum of the two lists. For
        // highs [5, 8] and lows [2, 3], it adds 2 to 8.
        var actualMin = highMin > lowMin ? lowMin : highMin;
        var highMax = this.HighValues.Max();
        var lowMax = this.LowValues.Max();
        var actualMax = highMax > lowMax ? highMax : lowMax;
        // These ranges are added to the series ranges, so each segment widens the series ranges
        // rather than replacing them.
        this.Series.XRange += new DoubleRange(this.XValues.Min(), this.XValues.Max());
        this.Series.YRange += new DoubleRange(actualMin, actualMax);
    }

    internal override int GetDataPointIndex(float x, float y)
    {
        // Reports no data point for any touch position.
        return -1;
    }

    /// <summary>
    /// Sets the gradient area from the pixel positions of both axes' ActualRange ends, so it covers
    /// the whole plot rather than only this segment.
    /// </summary>
    internal override void SetGradientBoundRect()
    {
        var xAxis = this.Series.ActualXAxis;
        var yAxis = this.Series.ActualYAxis;
        var xRange = xAxis.ActualRange;
        var yRange = yAxis.ActualRange;
        float xStart = xAxis.ValueToPoint(xRange.Start);
        float xEnd = xAxis.ValueToPoint(xRange.End);
        float yStart = yAxis.ValueToPoint(yRange.End);
        float yEnd = yAxis.ValueToPoint(yRange.Start);
        this.GradientBounds = new System.Drawing.RectangleF(xStart, yEnd, xEnd - xStart, yStart - yEnd);
    }

    /// <summary>
    /// Used to create and calculate the path for entire segment
    /// </summary>
    /// <returns>Returns the CGPath value which contains the points of visible segment</returns>
    internal override CGPath PathForSegment()
    {
        // Falls back to the base path when animation is off, there is no layer, or layout produced
        // no fill points.
        if (!this.EnableAnimation || this.ActualAnimationLayer == null || this.FillPoints.Count() <= 0)
        {
            return base.PathForSegment();
        }

        FTRangeAreaSeries rangeAreaSeries = (FTRangeAreaSeries)this.Series;
        var path = new CGPath();
        DrawAreaInPath(path, this.FillPoints);
        var gradientColor = this.Paint.Color;
        if (this.GradientColor != null)
        {
            // With a gradient, the layer opacity comes from Alpha and the fill color is a gradient
            // built over the series layer frame.
            this.ActualAnimationLayer.Opacity = this.Alpha;
            gradientColor = ChartColor.CreateGradientColor(this.GradientColor, rangeAreaSeries.LayerFrame, (CGRect)this.GradientBounds);
        }

        this.ActualAnimationLayer.FillColor = gradientColor.CGColor;
        // Without stroke points, only the fill path is returned and no outline layer is added.
        if (this.EndStrokePoints == null || this.EndStrokePoints.Count <= 1)
        {
            return path;
        }

        var strokePath = new CGPath();
        DrawAreaInPath(strokePath, this.StartStrokePoints);
        DrawAreaInPath(strokePath, this.EndStrokePoints);
        // The outline goes on its own shape layer with a clear fill, sized to the animation layer,
        // using the series stroke color and width.
        CAShapeLayer pathLayer = new CAShapeLayer();
        pathLayer.FillColor = UIColor.Clear.CGColor;
        pathLayer.Frame = this.ActualAnimationLayer.Bounds;
        pathLayer.Path = strokePath;
        pathLayer.StrokeColor = rangeAreaSeries.StrokeColor.CGColor;
        pathLayer.LineWidth = rangeAreaSeries.StrokeWidth;
        this.ActualAnimationLayer.AddSublayer(pathLayer);
        return path;
    }

    /// <summary>
    /// Moves to the first x,y pair and draws a line to each following pair. The loop bound keeps i
    /// + 1 inside the list, and the path is not explicitly closed.
    /// </summary>
    private static void DrawAreaInPath(CGPath path, List<float> drawPoints)
    {
        CGPoint point = new CGPoint(drawPoints[0], drawPoints[1]);
        path.MoveToPoint(point);
        for (int i = 2; i < drawPoints.Count - 1; i += 2)
        {
            CGPoint markerPoint = new CGPoint(drawPoints[i], drawPoints[i + 1]);
            path.AddLineToPoint(markerPoint);
        }
    }
}
