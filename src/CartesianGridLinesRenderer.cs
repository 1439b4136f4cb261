/*
 * Draws an axis's major and minor grid lines across the chart's series area. DrawGridLines is the
 * entry point. It shifts the context by the gap between the series clip rectangle and the chart
 * clip rectangle, so that coordinate 0 is the series area's corner. It then draws lines for a
 * vertical or a horizontal axis. Each line's position comes from ValueToPoint and is skipped when
 * it falls outside the series area, and a matching range style can replace the axis's grid-line
 * style.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using CoreGraphics;
using BriteZo.iOS;

namespace BriteZo.iOS;

internal class CartesianGridLinesRenderer : IAxisLayout
{
    internal readonly ChartBase Chart;

    internal CartesianGridLinesRenderer(ChartBase britezo)
    {
        Chart = britezo;
    }

    /// <summary>
    /// Returns the offered size unchanged, so the grid claims all the space it is given.
    /// </summary>
    public SizeF Measure(SizeF availableSize)
    {
        return availableSize;
    }

    /// <summary>
    /// Minor grid lines appear only when major ones are shown too. The drawing must be a
    /// DrawingContext and the chart an BriteZo, otherwise the as-casts give null and the member
    /// access throws.
    /// </summary>
    internal static void DrawGridLines(FTAxis axis, Drawing drawing)
    {
        if (!axis.ShowMajorGridLines)
        {
            return;
        }

        var ctx = (drawing as DrawingContext).Context;
        var britezo=axis.Chart as BriteZo;
        // Save/RestoreState around the translation keeps the shift from affecting later drawing.
        // Example: a series clip at (50, 20) inside a chart clip at (10, 10) shifts the drawing by
        // (40, 10).
        ctx.SaveState();
        ctx.ConcatCTM(CGAffineTransform.MakeTranslation(britezo.ActualSeriesClipRect.X -britezo.ChartClipRect.X,
            britezo.ActualSeriesClipRect.Y - britezo.ChartClipRect.Y));
        var rangeAxis = axis as FTRangeAxisBase;
        if (axis.IsVertical)
        {
            DrawVerticalAxisMajorGridLines(axis, ctx);
            if (rangeAxis != null && rangeAxis.ShowMinorGridLines)
            {
                DrawVerticalAxisMinorGridLines(axis, ctx);
            }
        }
        else
        {
            DrawHorizontalAxisMajorGridLines(axis, ctx);
            if (rangeAxis != null && rangeAxis.ShowMinorGridLines)
            {
                DrawHorizontalAxisMinorGridLines(axis, ctx);
            }
        }

        ctx.RestoreState();
    }

    /// <summary>
    /// A vertical axis produces horizontal lines. Each tick value maps to a y that is kept only
    /// within [0, series height] inclusive, and the line spans the full series width. The first
    /// range style whose inclusive range holds the value and that sets a major grid style replaces
    /// the axis default.
    /// </summary>
    private static void DrawVerticalAxisMajorGridLines(FTAxis axis, CGContext ctx)
    {
        var width = axis.Chart.ActualSeriesClipRect.Width;
        foreach (double value in axis.TickPositions)
        {
            var point = (NFloat)axis.ValueToPoint(value);
            if (point >= 0 && !(point > axis.Chart.ActualSeriesClipRect.Height))
            {
                FTAxisGridLineStyle axisGridLineStyle = axis.MajorGridLineStyle;
                var rs = axis.RangeStyles;
                if (rs != null && rs.Count > 0)
                {
                    foreach (var item in rs)
                    {
                        var range = item.Range;
                        if (range.Start <= value && range.End >= value && item.MajorGridLineStyle != null)
                        {
                            axisGridLineStyle = item.MajorGridLineStyle;
                            break;
                        }
                    }
                }

                DrawVerticalGridLines(ctx, axisGridLineStyle, point, (NFloat)width);
            }
        }
    }

    /// <summary>
    /// Works like the major version but walks the minor tick points and minor styles. It returns at
    /// once for axes that are not range axes.
    /// </summary>
    private static void DrawVerticalAxisMinorGridLines(FTAxis axis, CGContext ctx)
    {
        if (axis is not FTRangeAxisBase rangeAxis)
        {
            return;
        }

        var width = axis.Chart.ActualSeriesClipRect.Width;
        foreach (var value in rangeAxis.SmallTickPoints)
        {
            var point = (NFloat)axis.ValueToPoint(value);
            if (point >= 0 && !(point > axis.Chart.ActualSeriesClipRect.Height))
            {
                var axisGridLineStyle = rangeAxis.MinorGridLineStyle;
                var rs = axis.RangeStyles;
                if (rs != null && rs.Count > 0)
                {
                    foreach (var item in rs)
                    {
                        var range = item.Range;
                        if (range.Start <= value && range.End >= value && item.MinorGridLineStyle != null)
                        {
                            axisGridLineStyle = item.MinorGridLineStyle;
                            break;
                        }
                    }
                }

                DrawVerticalGridLines(ctx, axisGridLineStyle, point, width);
            }
        }
    }

    /// <summary>
    /// Strokes one line from x 0 to x weight at y top. A dash pattern is set only when the style
    /// lists dashes, and Save/RestoreState keeps the colour, width and dash from reaching the next
    /// line.
    /// </summary>
    private static void DrawVerticalGridLines(CGContext context, FTAxisGridLineStyle lineStyle, NFloat top,
        NFloat weight)
    {
        context.SaveState();
        context.SetStrokeColor(lineStyle.StrokeColor.CGColor);
        context.SetLineWidth(lineStyle.StrokeWidth);
        if (lineStyle.Dashes != null && lineStyle.Dashes.Count > 0)
        {
            context.SetLineDash(0, ChartUtils.NSArrayTonfloat(lineStyle.Dashes));
        }

        context.MoveTo(0, top);
        context.AddLineToPoint(weight, top);
        context.StrokePath();
        context.RestoreState();
    }

    /// <summary>
    /// Strokes one line at x left from y 0 to y height, with the same style and dash handling as
    /// the routine above.
    /// </summary>
    private static void DrawHorizontalGridLines(CGContext context, FTAxisGridLineStyle lineStyle, NFloat left,
        NFloat height)
    {
        context.SaveState();
        context.SetStrokeColor(lineStyle.StrokeColor.CGColor);
        context.SetLineWidth(lineStyle.StrokeWidth);
        if (lineStyle.Dashes != null && lineStyle.Dashes.Count > 0)
        {
            context.SetLineDash(0, ChartUtils.NSArrayTonfloat(lineStyle.Dashes));
        }

        context.MoveTo(left, 0);
        context.AddLineToPoint(left, height);
        context.StrokePath();
        context.RestoreState();
    }

    /// <summary>
    /// A horizontal axis produces vertical lines. Each tick's x is kept only within [0, series
    /// width], and the line spans the full series height, styled by the first matching range style
    /// or by the axis default.
    /// </summary>
    private static void DrawHorizontalAxisMajorGridLines(FTAxis axis, CGContext ctx)
    {
        var height = axis.Chart.ActualSeriesClipRect.Height;
        foreach (double value in axis.TickPositions)
        {
            var point = (NFloat)axis.ValueToPoint(value);
            if (point >= 0 && !(point > axis.Chart.ActualSeriesClipRect.Width))
            {
                FTAxisGridLineStyle axisGridLineStyle = axis.MajorGridLineStyle;
                var rs = axis.RangeStyles;
                if (rs != null && rs.Count > 0)
                {
                    foreach (var item in rs)
                    {
                        var range = item.Range;
                        if (range.Start <= value && range.End >= value && item.MajorGridLineStyle != null)
                        {
                            axisGridLineStyle = item.MajorGridLineStyle;
                            break;
                        }
                    }
                }

                DrawHorizontalGridLines(ctx, axisGridLineStyle, point, (NFloat)height);
            }
        }
    }

    /// <summary>
    /// Works like the horizontal major routine over the minor tick points, and skips axes that are
    /// not range axes.
    /// </summary>
    private static void DrawHorizontalAxisMinorGridLines(FTAxis axis, CGContext ctx)
    {
        if (axis is not FTRangeAxisBase rangeAxis)
        {
            return;
        }

        var height = axis.Chart.ActualSeriesClipRect.Height;
        foreach (var value in rangeAxis.SmallTickPoints)
        {
            var point = (NFloat)axis.ValueToPoint(value);
            if (point >= 0 && !(point > axis.Chart.ActualSeriesClipRect.Width))
            {
                var axisGridLineStyle = rangeAxis.MinorGridLineStyle;
                var rs = axis.RangeStyles;
                if (rs != null && rs.Count > 0)
                {
                    foreach (var item in rs)
                    {
                        var range = item.Range;
                        if (range.Start <= value && range.End >= value && item.MinorGridLineStyle != null)
                        {
                            axisGridLineStyle = item.MinorGridLineStyle;
                            break;
                        }
                    }
                }

                DrawHorizontalGridLines(ctx, axisGridLineStyle, point, height);
            }
        }
    }
}
