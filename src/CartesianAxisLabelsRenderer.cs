using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using CoreGraphics;
using Foundation;
using UIKit;

namespace BriteZo.iOS;

/// <summary>
/// Measures and draws the labels of one cartesian axis. Measure gives the band across the axis
/// that the widest (or tallest) label needs; Draw centres each label on its value, lays the
/// rectangles out in LabelLayout for hit tests and hides labels that would overlap.
/// </summary>
internal class CartesianAxisLabelsRenderer : ILayoutCalculator
{
    private SizeF desiredSize;

    private double left;

    private double top;

    private FTAxis chartAxis;

    /// <summary>
    /// Sizes of the visible labels from the last measure, margins included, before rotation.
    /// </summary>
    private List<SizeF> labelSizes = new List<SizeF>();

    public CartesianAxisLabelsRenderer(FTAxis axis)
    {
        chartAxis = axis;
        LabelLayout = new AxisLabelLayout();
    }

    /// <summary>
    /// Distance of the label band from the axis line side, set by the axis renderer before each
    /// draw.
    /// </summary>
    internal NFloat Offset { get; set; }

    /// <summary>
    /// Label rectangles of the last draw, in axis coordinates, one per visible label.
    /// </summary>
    internal AxisLabelLayout LabelLayout { get; private set; }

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
    /// Vertical axes need the widest label, horizontal axes the tallest; rotated labels count by
    /// their rotated bounds. With no labels the band is empty.
    /// </summary>
    public SizeF Measure(SizeF availableSize)
    {
        labelSizes.Clear();
        var angle = chartAxis.LabelRotationAngle;
        LabelLayout.NeedToRotate = angle % 360 != 0;

        float maxWidth = 0;
        float maxHeight = 0;
        foreach (var label in chartAxis.VisibleLabels)
        {
            var size = GetLabelSize(label);
            labelSizes.Add(size);
            var bounds = LabelLayout.NeedToRotate ? (SizeF)ChartUtils.GetRotatedSize(size, angle) : size;
            maxWidth = Math.Max(maxWidth, bounds.Width);
            maxHeight = Math.Max(maxHeight, bounds.Height);
        }

        // A fixed LabelExtent replaces the measured thickness.
        var extent = chartAxis.LabelExtent;
        if (extent > 0)
        {
            maxWidth = extent;
            maxHeight = extent;
        }

        desiredSize = chartAxis.IsVertical
            ? new SizeF(maxWidth, availableSize.Height)
            : new SizeF(availableSize.Width, maxHeight);
        return desiredSize;
    }

    /// <summary>
    /// Draws the labels in axis coordinates (the caller has moved the context to the axis
    /// rect).
    /// </summary>
    internal void Draw(CGContext ctx)
    {
        var labels = chartAxis.VisibleLabels;
        LabelLayout.LabelsRect.Clear();
        if (ctx == null || labels == null || labels.Count == 0)
        {
            return;
        }

        if (labelSizes.Count != labels.Count)
        {
            Measure(chartAxis.IsVertical ? new SizeF(0, chartAxis.ArrangeRect.Height) : new SizeF(chartAxis.ArrangeRect.Width, 0));
        }

        var angle = chartAxis.LabelRotationAngle;
        RectangleF? previous = null;
        for (int i = 0; i < labels.Count; i++)
        {
            var label = labels[i];
            var size = labelSizes[i];
            var bounds = LabelLayout.NeedToRotate ? (SizeF)ChartUtils.GetRotatedSize(size, angle) : size;
            var rect = GetLabelRect(label, size, bounds);
            LabelLayout.LabelsRect.Add(rect);

            label.RotateOriginX = rect.X + rect.Width / 2;
            label.RotateOriginY = rect.Y + rect.Height / 2;

            // Hide drops a label whose bounds run into the last label kept.
            var hitBounds = GetBoundsAlongAxis(rect, size, bounds);
            if (chartAxis.LabelsIntersectAction == BriteZoAxisLabelsIntersectAction.Hide && previous.HasValue && hitBounds.IntersectsWith(previous.Value))
            {
                label.IsVisible = false;
                continue;
            }

            label.IsVisible = true;
            previous = hitBounds;
            DrawLabel(ctx, label, rect, angle);
        }
    }

    private FTAxisLabelStyle GetStyle(FTAxis.ChartAxisLabel label)
    {
        return label.LabelStyle ?? chartAxis.LabelStyle;
    }

    /// <summary>
    /// Text size from the style plus its margins and twice its border width.
    /// </summary>
    private SizeF GetLabelSize(FTAxis.ChartAxisLabel label)
    {
        var style = GetStyle(label);
        var text = label.LabelContent?.ToString() ?? string.Empty;
        var textSize = chartAxis.LabelStyle.GetLabelSize(text, style);
        var margin = style.Margin;
        var border = style.StrokeWidth * 2;
        return new SizeF(
            (float)(textSize.Width + margin.Left + margin.Right + border),
            (float)(textSize.Height + margin.Top + margin.Bottom + border));
    }

    /// <summary>
    /// The unrotated label rect, centred on the label value along the axis and placed in the
    /// label band across it. Outside labels sit Offset away from the axis line; inside labels
    /// fill the band the axis renderer gave them.
    /// </summary>
    private RectangleF GetLabelRect(FTAxis.ChartAxisLabel label, SizeF size, SizeF bounds)
    {
        var point = chartAxis.ValueToPoint(label.Position);
        var isInside = chartAxis.LabelStyle.LabelsPosition == BriteZoAxisElementPosition.Inside;
        var offset = (float)Offset;
        var axisSize = chartAxis.DesiredSize;
        if (chartAxis.IsVertical)
        {
            var y = point - size.Height / 2;
            float x;
            if (!chartAxis.OpposedPosition)
            {
                // Left axis: the axis line is at the right edge, so labels end next to it.
                x = isInside
                    ? (float)GetLeft() + (bounds.Width - size.Width) / 2
                    : axisSize.Width - offset - bounds.Width + (bounds.Width - size.Width) / 2;
            }
            else
            {
                x = isInside
                    ? (float)GetLeft() + desiredSize.Width - bounds.Width + (bounds.Width - size.Width) / 2
                    : offset + (bounds.Width - size.Width) / 2;
            }

            return new RectangleF(x, y, size.Width, size.Height);
        }

        var left = point - size.Width / 2;
        float labelTop;
        if (!chartAxis.OpposedPosition)
        {
            // Bottom axis: the axis line is at the top edge, so labels start below it.
            labelTop = isInside
                ? (float)GetTop() + desiredSize.Height - bounds.Height + (bounds.Height - size.Height) / 2
                : offset + (bounds.Height - size.Height) / 2;
        }
        else
        {
            labelTop = isInside
                ? (float)GetTop() + (bounds.Height - size.Height) / 2
                : axisSize.Height - offset - bounds.Height + (bounds.Height - size.Height) / 2;
        }

        return new RectangleF(left, labelTop, size.Width, size.Height);
    }

    /// <summary>
    /// Bounds used for the overlap test: the rotated box around the label centre.
    /// </summary>
    private static RectangleF GetBoundsAlongAxis(RectangleF rect, SizeF size, SizeF bounds)
    {
        var centerX = rect.X + rect.Width / 2;
        var centerY = rect.Y + rect.Height / 2;
        return new RectangleF(centerX - bounds.Width / 2, centerY - bounds.Height / 2, bounds.Width, bounds.Height);
    }

    private void DrawLabel(CGContext ctx, FTAxis.ChartAxisLabel label, RectangleF rect, float angle)
    {
        var style = GetStyle(label);
        var text = label.LabelContent?.ToString() ?? string.Empty;
        ctx.SaveState();
        if (LabelLayout.NeedToRotate)
        {
            ctx.TranslateCTM(label.RotateOriginX, label.RotateOriginY);
            ctx.RotateCTM((NFloat)(angle * Math.PI / 180));
            ctx.TranslateCTM(-label.RotateOriginX, -label.RotateOriginY);
        }

        var labelRect = (CGRect)rect;
        if (style.BackgroundColor != null || style.StrokeColor != null)
        {
            var drawing = new DrawingContext(ctx);
            var background = style.BackgroundColor ?? UIColor.Clear;
            var border = style.StrokeColor ?? UIColor.Clear;
            var inset = style.StrokeWidth / 2;
            var borderRect = new CGRect(labelRect.X + inset, labelRect.Y + inset, labelRect.Width - style.StrokeWidth, labelRect.Height - style.StrokeWidth);
            drawing.DrawRoundedRect(borderRect, background, border, style.StrokeWidth, null, style.CornerRadius, null);
        }

        var margin = style.Margin;
        var textRect = new CGRect(
            labelRect.X + margin.Left + style.StrokeWidth,
            labelRect.Y + margin.Top + style.StrokeWidth,
            labelRect.Width - margin.Left - margin.Right - style.StrokeWidth * 2,
            labelRect.Height - margin.Top - margin.Bottom - style.StrokeWidth * 2);
        var attributes = new UIStringAttributes()
        {
            ForegroundColor = style.TextColor ?? UIColor.Black,
            Font = style.Font
        };
        var nsText = new NSString(text);
        if (double.IsNaN(style.MaxWidth))
        {
            nsText.DrawString(textRect.Location, attributes);
        }
        else
        {
            var paragraphStyle = new NSMutableParagraphStyle();
            paragraphStyle.LineBreakMode = ChartUtils.LineBreakMode(style.TextWrapMode);
            paragraphStyle.Alignment = ChartUtils.TextAlignment(style.WrappedLabelAlignment);
            attributes.ParagraphStyle = paragraphStyle;
            nsText.DrawString(textRect, attributes);
        }

        ctx.RestoreState();
    }

    /// <summary>
    /// Where the labels were drawn, for hit tests on the axis.
    /// </summary>
    internal class AxisLabelLayout
    {
        internal List<RectangleF> LabelsRect { get; } = new List<RectangleF>();

        internal bool NeedToRotate { get; set; }
    }
}
