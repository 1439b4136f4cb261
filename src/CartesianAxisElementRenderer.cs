/*
 * Draws one chart axis onto a Core Graphics context: its axis line, its major tick marks and, when
 * required, its minor tick marks. During layout, Measure stores the axis thickness, which is the
 * larger of the major and minor tick sizes plus the line's stroke width. The caller sets
 * AxisLinePosition, MajorTickOffset and MinorTickOffset before Draw runs. Draw places the line by
 * orientation, by opposed position and, for vertical polar axes, by the polar start angle, then
 * passes control to the horizontal or vertical tick routines. Those routines map each tick value
 * through the axis's ValueToPoint, and a matching range style can override a tick's length, colour
 * and width.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using CoreGraphics;
using BriteZo.iOS;

namespace BriteZo.iOS;

internal class CartesianAxisElementRenderer : ILayoutCalculator
{
    /// <summary>
    /// Last result of Measure; it stays empty until Measure runs. The minor ticks of a vertical
    /// polar axis at start angle 0 or 180 begin at half of its height.
    /// </summary>
    private SizeF desiredSize;

    private double left;

    private double top;

    private FTAxis chartAxis;

    /// <summary>
    /// Cross-axis coordinate of the axis line. Draw shifts it by half the stroke width: plus for
    /// opposed vertical and non-opposed horizontal axes, minus otherwise.
    /// </summary>
    internal NFloat AxisLinePosition { get; set; }

    /// <summary>
    /// Cross-axis coordinate where major ticks begin; each tick spans from here to here plus its
    /// tick size.
    /// </summary>
    internal NFloat MajorTickOffset { get; set; }

    /// <summary>
    /// Cross-axis coordinate where minor ticks begin, used the same way as MajorTickOffset.
    /// </summary>
    internal NFloat MinorTickOffset { get; set; }

    public CartesianAxisElementRenderer(FTAxis axis)
    {
        chartAxis = axis;
    }

    public double GetLeft()
    {
        return left;
    }

    public void SetLeft(double _left)
    {
        left = _left;
    }

    public double GetTop()
    {
        return top;
    }

    public void SetTop(double _top)
    {
        top = _top;
    }

    public SizeF GetDesiredSize()
    {
        return desiredSize;
    }

    /// <summary>
    /// The minor tick size counts only when minor ticks are required, and reading it casts the axis
    /// to FTRangeAxisBase, which throws if the axis is another type. Example: major size 6, minor
    /// size 4 and stroke 1 give a thickness of 7. The result is (thickness, availableSize.Width)
    /// for a vertical axis and (availableSize.Height, thickness) for a horizontal one.
    /// </summary>
    public SizeF Measure(SizeF availableSize)
    {
        var tickSize = 0f;
        if (chartAxis.SmallTickRequired)
        {
            tickSize = ((FTRangeAxisBase)chartAxis).MinorTickStyle.TickSize;
        }

        SizeF sizeF;
        if (chartAxis.IsVertical)
        {
            sizeF = new SizeF(Math.Max(chartAxis.MajorTickStyle.TickSize, tickSize) + chartAxis.LineStyle.StrokeWidth,
                availableSize.Width);
        }
        else
        {
            sizeF = new SizeF(availableSize.Height,
                Math.Max(chartAxis.MajorTickStyle.TickSize, tickSize) + chartAxis.LineStyle.StrokeWidth);
        }

        desiredSize = sizeF;
        return sizeF;
    }

    internal void Draw(CGContext ctx)
    {
        // With no axis there is nothing to draw, so the method returns before touching any axis
        // member.
        if (chartAxis == null)
        {
            return;
        }

        // The line length comes from the axis's own DesiredSize, not from this renderer's measured
        // size.
        var renderSize = (CGSize)chartAxis.DesiredSize;
        // A NaN offset means none. Otherwise the offset is scaled by ChartBase.Density and trimmed
        // from both ends. Example: offset 5 at density 2 makes a 300-high vertical line run from
        // 10 to 290.
        var axisLineOffset = double.IsNaN(chartAxis.AxisLineOffset) ? 0d : chartAxis.AxisLineOffset * ChartBase.Density;
        var axisLinePositon = AxisLinePosition;
        var lineWidth = chartAxis.LineStyle.StrokeWidth;
        NFloat[] floatDashes = ChartUtils.NSArrayTonfloat(chartAxis.LineStyle.Dashes);
        if (chartAxis.IsVertical)
        {
            CGPoint start;
            CGPoint end;
            if (chartAxis.OpposedPosition)
            {
                start = new CGPoint(axisLinePositon + lineWidth / 2, axisLineOffset);
                end = new CGPoint(axisLinePositon + lineWidth / 2, renderSize.Height - axisLineOffset);
            }
            else if (chartAxis.Chart.AreaType == ChartAreaType.Polar)
            {
                if (chartAxis.PolarStartAngle == 0)
                {
                    start = new CGPoint(axisLinePositon - lineWidth / 2, renderSize.Height - axisLineOffset);
                    end = new CGPoint(renderSize.Height + renderSize.Width - axisLineOffset, renderSize.Height - axisLineOffset);
                }
                else if (chartAxis.PolarStartAngle == 90)
                {
                    start = new CGPoint(axisLinePositon - lineWidth / 2, renderSize.Height - axisLineOffset);
                    end = new CGPoint(axisLinePositon - lineWidth / 2, (renderSize.Height - axisLineOffset) * 2);
                }
                else if (chartAxis.PolarStartAngle == 180)
                {
                    start = new CGPoint(axisLinePositon - lineWidth / 2, renderSize.Height - axisLineOffset);
                    end = new CGPoint(-(renderSize.Height - renderSize.Width - axisLineOffset), renderSize.Height - axisLineOffset);
                }
                else
                {
                    start = new CGPoint(axisLinePositon - lineWidth / 2, axisLineOffset);
                    end = new CGPoint(axisLinePositon - lineWidth / 2, renderSize.Height - axisLineOffset);
                }
            }
            else
            {
                start = new CGPoint(axisLinePositon - lineWidth / 2, axisLineOffset);
                end = new CGPoint(axisLinePositon - lineWidth / 2, renderSize.Height - axisLineOffset);
            }

            DrawingContext.DrawLine(ctx, start.X, start.Y, end.X, end.Y, chartAxis.LineStyle.StrokeColor,
                lineWidth, floatDashes);
            DrawVeritcalElements(ctx);
        }
        else
        {
            CGPoint start;
            CGPoint end;
            // An opposed horizontal line sits half a stroke above AxisLinePosition and a normal
            // one half a stroke below, so the stroke edge touches the position.
            if (chartAxis.OpposedPosition)
            {
                start = new CGPoint(axisLineOffset, axisLinePositon - lineWidth / 2);
                end = new CGPoint(renderSize.Width - axisLineOffset, axisLinePositon - lineWidth / 2);
            }
            else
            {
                start = new CGPoint(axisLineOffset, axisLinePositon + lineWidth / 2);
                end = new CGPoint(renderSize.Width - axisLineOffset, axisLinePositon + lineWidth / 2);
            }

            DrawingContext.DrawLine(ctx, start.X, start.Y, end.X, end.Y, chartAxis.LineStyle.StrokeColor,
                lineWidth, floatDashes);
            DrawHorizontalElements(ctx);
        }
    }

    /// <summary>
    /// The major stroke is set before the major ticks are drawn, then switched to the minor style
    /// for minor ticks on range axes. The outer Save/RestoreState keeps these settings from
    /// reaching later drawing.
    /// </summary>
    private void DrawHorizontalElements(CGContext ctx)
    {
        var style = chartAxis.MajorTickStyle;
        ctx.SaveState();
        ctx.SetStrokeColor(style.StrokeColor.CGColor);
        ctx.SetLineWidth(style.StrokeWidth);
        DrawHorizontalTickLines(ctx, MajorTickOffset, MajorTickOffset + style.TickSize, chartAxis.TickPositions, true);
        if (chartAxis is FTRangeAxisBase range && chartAxis.SmallTickRequired)
        {
            var smallTickStyle = (chartAxis as FTRangeAxisBase).MinorTickStyle;
            ctx.SetStrokeColor(smallTickStyle.StrokeColor.CGColor);
            ctx.SetLineWidth(smallTickStyle.StrokeWidth);
            DrawHorizontalTickLines(ctx, MinorTickOffset, MinorTickOffset + smallTickStyle.TickSize,
                range.SmallTickPoints, false);
        }

        ctx.RestoreState();
    }

    /// <summary>
    /// Draws one vertical stroke per tick value at x = ValueToPoint(value), from topStart to
    /// topEnd. Example: MajorTickOffset 2 and tick size 6 give a stroke from y 2 to y 8.
    /// </summary>
    private void DrawHorizontalTickLines(CGContext ctx, NFloat topStart, NFloat topEnd, IList<double> tickPostions,
        bool isMajor)
    {
        var tickStyle = chartAxis.MajorTickStyle;
        if (!isMajor)
        {
            tickStyle = ((chartAxis as FTRangeAxisBase)?.MinorTickStyle);
        }

        var initTopStart = topStart;
        var initTopEnd = topEnd;
        // The start and end are reset for every tick so that a range-style override on one tick
        // does not carry over to the next.
        foreach (double value in tickPostions)
        {
            var point = (NFloat)chartAxis.ValueToPoint(value);
            topStart = initTopStart;
            topEnd = initTopEnd;
            // The per-tick Save/RestoreState limits any range-style colour and width to this
            // single tick.
            ctx.SaveState();
            var rs = chartAxis.RangeStyles;
            // The first range style whose inclusive [Start, End] holds the value and that defines
            // a style of the needed kind sets this tick's length, colour and width. If none
            // matches, the stroke the caller set stays in effect. The default tickStyle is applied
            // only when there are no range styles.
            if (rs != null && rs.Count > 0)
            {
                foreach (var item in rs)
                {
                    var range = item.Range;
                    tickStyle = isMajor ? item.MajorTickStyle : item.MinorTickStyle;
                    if (range.Start <= value && range.End >= value && tickStyle != null)
                    {
                        if (isMajor)
                        {
                            topEnd = MajorTickOffset + tickStyle.TickSize;
                            topStart = MajorTickOffset;
                        }
                        else
                        {
                            topEnd = MinorTickOffset + tickStyle.TickSize;
                            topStart = MinorTickOffset;
                        }

                        ctx.SetStrokeColor(tickStyle.StrokeColor.CGColor);
                        ctx.SetLineWidth(tickStyle.StrokeWidth);
                        break;
                    }
                }
            }
            else
            {
                ctx.SetStrokeColor(tickStyle.StrokeColor.CGColor);
                ctx.SetLineWidth(tickStyle.StrokeWidth);
            }

            ctx.MoveTo(point, topStart);
            ctx.AddLineToPoint(point, topEnd);
            ctx.StrokePath();
            ctx.RestoreState();
        }
    }

    /// <summary>
    /// In a polar chart at start angle 0 or 180, major ticks run from the axis DesiredSize height
    /// out by one tick size. In every other case they run from MajorTickOffset + size back to
    /// MajorTickOffset, so the start is the outer end.
    /// </summary>
    private void DrawVeritcalElements(CGContext ctx)
    {
        var style = chartAxis.MajorTickStyle;
        ctx.SaveState();
        ctx.SetStrokeColor(style.StrokeColor.CGColor);
        ctx.SetLineWidth(style.StrokeWidth);
        if (chartAxis.Chart.AreaType == ChartAreaType.Polar)
        {
            if (chartAxis.PolarStartAngle == 0 || chartAxis.PolarStartAngle == 180)
            {
                DrawVeritcalTickLines(ctx, chartAxis.DesiredSize.Height, chartAxis.DesiredSize.Height + style.TickSize,
                    chartAxis.TickPositions, true);
            }
            else
            {
                DrawVeritcalTickLines(ctx, MajorTickOffset + style.TickSize, MajorTickOffset, chartAxis.TickPositions,
                    true);
            }
        }
        else
        {
            DrawVeritcalTickLines(ctx, MajorTickOffset + style.TickSize, MajorTickOffset, chartAxis.TickPositions,
                true);
        }

        if (chartAxis is FTRangeAxisBase && chartAxis.SmallTickRequired)
        {
            var smallTickStyle = (chartAxis as FTRangeAxisBase).MinorTickStyle;
            ctx.SetStrokeColor(smallTickStyle.StrokeColor.CGColor);
            ctx.SetLineWidth(smallTickStyle.StrokeWidth);
            // Minor ticks in the polar 0/180 case start at half the height measured by this
            // renderer, not at MinorTickOffset.
            if (chartAxis.Chart.AreaType == ChartAreaType.Polar && (chartAxis.PolarStartAngle == 0 ||
                                                                  chartAxis.PolarStartAngle == 180))
            {
                DrawVeritcalTickLines(ctx, desiredSize.Height / 2,
                    desiredSize.Height / 2 + smallTickStyle.TickSize,
                    (chartAxis as FTRangeAxisBase).SmallTickPoints, false);
            }
            else
            {
                DrawVeritcalTickLines(ctx, MinorTickOffset + smallTickStyle.TickSize, MinorTickOffset,
                    (chartAxis as FTRangeAxisBase).SmallTickPoints, false);
            }
        }

        ctx.RestoreState();
    }

    /// <summary>
    /// Polar axes at 90 or 270 draw horizontal strokes at a computed y. Other polar angles draw
    /// vertical strokes at a computed x. Non-polar axes use the same range-style override as the
    /// horizontal routine. The polar paths ignore range styles and keep the caller's stroke.
    /// </summary>
    private void DrawVeritcalTickLines(CGContext ctx, NFloat leftStart, NFloat leftEnd, IList<double> tickPostions,
        bool isMajor)
    {
        var majorTickStyle = chartAxis.MajorTickStyle;
        var minorTickStyle = (chartAxis as FTRangeAxisBase)?.MinorTickStyle;
        var tickStyle = isMajor ? majorTickStyle : minorTickStyle;
        var intileLeftStart = leftStart;
        var initLeftEnd = leftEnd;
        foreach (double value in tickPostions)
        {
            ctx.SaveState();
            if (chartAxis.Chart.AreaType == ChartAreaType.Polar)
            {
                if (chartAxis.PolarStartAngle == 270 || chartAxis.PolarStartAngle == 90)
                {
                    var x = chartAxis.PolarStartAngle == 270
                        ? value
                        : -value;
                    NFloat point;
                    // Angle 90 maps the value by hand: offset = (start − value) / delta, flipped
                    // when the axis is inversed, then scaled across the rendered rect and shifted
                    // by the gap between the rendered and arranged rects. Example: start 0, delta
                    // 10, value 3, height 200 and no shift give ratio −0.3, so the point is 200 ×
                    // 1.3 = 260.
                    if (chartAxis.PolarStartAngle == 90)
                    {
                        var vMin = chartAxis.VisibleRange.Start;
                        var vDelta = chartAxis.VisibleRange.Delta;
                        var offset = (float)((-value + vMin) / vDelta);
                        var ratio = chartAxis.Inversed ? 1 - offset : offset;
                        var dx = (float)(chartAxis.RenderedRect.Left - chartAxis.ArrangeRect.Left);
                        var dy = (float)(chartAxis.RenderedRect.Top - chartAxis.ArrangeRect.Top);
                        if (!chartAxis.IsVertical)
                        {
                            point = chartAxis.RenderedRect.Width * ratio + dx;
                        }
                        else
                        {
                            point = chartAxis.RenderedRect.Height * (1 - ratio) + dy;
                        }
                    }
                    else
                    {
                        // Angle 270 maps the value directly through ValueToPoint.
                        point = (NFloat)chartAxis.ValueToPoint(x);
                    }

                    ctx.MoveTo(leftStart, point);
                    ctx.AddLineToPoint(leftEnd, point);
                }
                else
                {
                    var point = (NFloat)chartAxis.ValueToPoint(value);
                    // The mapped point is negated unless the angle is 0, then moved out by
                    // MajorTickOffset plus the major tick size. This uses the major size even for
                    // minor ticks.
                    var basePoint = (chartAxis.PolarStartAngle == 0 ? point : -point) + MajorTickOffset +
                                    majorTickStyle.TickSize;
                    ctx.MoveTo(basePoint, leftStart);
                    ctx.AddLineToPoint(basePoint, leftEnd);
                }
            }
            else
            {
                var point = (NFloat)chartAxis.ValueToPoint(value);
                // The start and end are reset per tick for the same reason as in the horizontal
                // routine. Example: MajorTickOffset 2 and size 6 give a stroke from x 8 back to x
                // 2.
                leftStart = intileLeftStart;
                leftEnd = initLeftEnd;
                var rs = chartAxis.RangeStyles;
                if (rs != null && rs.Count > 0)
                {
                    foreach (var item in rs)
                    {
                        var range = item.Range;
                        tickStyle = isMajor ? item.MajorTickStyle : item.MinorTickStyle;
                        if (range.Start <= value && range.End >= value && tickStyle != null)
                        {
                            if (isMajor)
                            {
                                leftStart = MajorTickOffset + tickStyle.TickSize;
                                leftEnd = MajorTickOffset;
                            }
                            else
                            {
                                leftStart = MinorTickOffset + tickStyle.TickSize;
                                leftEnd = MinorTickOffset;
                            }

                            ctx.SetStrokeColor(tickStyle.StrokeColor.CGColor);
                            ctx.SetLineWidth(tickStyle.StrokeWidth);
                            break;
                        }
                    }
                }
                else
                {
                    ctx.SetStrokeColor(tickStyle.StrokeColor.CGColor);
                    ctx.SetLineWidth(tickStyle.StrokeWidth);
                }

                ctx.MoveTo(leftStart, point);
                ctx.AddLineToPoint(leftEnd, point);
            }

            ctx.StrokePath();
            ctx.RestoreState();
        }
    }
}
