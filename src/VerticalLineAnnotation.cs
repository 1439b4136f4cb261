/*
 * Computes and draws a line annotation at one x value, with an optional boxed label for that value
 * placed beside the x-axis. UpdateAnnotation turns X1, Y1 and Y2 into pixel positions, or takes
 * them as pixels when CoordinateUnit is Pixels, and stores them in the inherited position
 * properties. When ShowAxisLabel is on and coordinates are axis values, it also formats X1 for the
 * axis type, measures the text and stores AxisLabel, AxisLabelPoint and AxislabelRect. Draw later
 * paints that stored label and background before the base line, so the label is only as current as
 * the last UpdateAnnotation call. Setting ShowAxisLabel or AxisLabelStyle, or changing certain
 * style properties, runs UpdateAnnotation again and repaints.
 */
using System;
using System.Text;
using UIKit;
using CoreGraphics;
using Foundation;
using System.ComponentModel;
using System.Drawing;

namespace BriteZo.iOS;

public class VerticalLineAnnotation: LineAnnotation 
{
    private bool showAxisLabel;

    private FTAxisLabelStyle axisLabelStyle;
    
    /// <summary>
    /// Measured label size; it includes the margins when MaxWidth is set. OnAxisLabelAlignment also
    /// reads it to shift the label by half its width.
    /// </summary>
    private SizeF labelSize;

    /// <summary>
    /// Starts true and is false only while the x-axis is vertical, which makes the line run
    /// horizontally. It picks where the axis label goes and which text-alignment helper is used.
    /// </summary>
    private bool isVertical = true;


    /// <summary>
    /// Text formatted from X1 by UpdateAnnotation. Draw skips the axis label while this is empty.
    /// </summary>
    internal string AxisLabel { get; set; } = string.Empty;


    /// <summary>
    /// Background box of the axis label: its origin is AxisLabelPoint and its size is labelSize.
    /// </summary>
    internal RectangleF AxislabelRect { get; set; } = RectangleF.Empty;


    internal PointF AxisLabelPoint { get; set; } = PointF.Empty;

    /// <summary>
    /// Defaults: label alignment Start, a 5-point margin on every side and a fixed background
    /// color. TextColor is left null, so DrawAxisLabel picks a color that contrasts with the
    /// background.
    /// </summary>
    public VerticalLineAnnotation()
    {
        LabelStyle.HorizontalLabelAlignment = ChartAnnotationAlignment.Start;
        AxisLabelStyle = new FTAxisLabelStyle();
        labelSize = new SizeF();
        AxisLabelStyle.TextColor = null;
        AxisLabelStyle.Margin = new UIEdgeInsets(5, 5, 5, 5);
        AxisLabelStyle.BackgroundColor = ChartColor.CreateColor(16, 123, 160, 255);
    }

    public FTAxisLabelStyle AxisLabelStyle
    {
        get => axisLabelStyle;
        // Unsubscribes from the old style before subscribing to the new one, so edits to a
        // replaced style no longer relayout this annotation. The label is then recomputed and
        // repainted.
        internal set
        {
            if (axisLabelStyle == value)
            {
                return;
            }

            if (AxisLabelStyle != null)
            {
                AxisLabelStyle.PropertyChanged -= AxisLabelStyle_PropertyChanged;
            }

            axisLabelStyle = value;
            AxisLabelStyle.PropertyChanged += AxisLabelStyle_PropertyChanged;

            UpdateAnnotation();
            InvalidateRenderer();
        }
    }

    public bool ShowAxisLabel
    {
        get => showAxisLabel;
        set
        {
            if (showAxisLabel == value)
            {
                return;
            }

            showAxisLabel = value;
            UpdateAnnotation();
            InvalidateRenderer();
        }
    }

    internal override void UpdateAnnotation()
    {
        // Without a chart, an X1 value or visibility, nothing is recomputed and the earlier
        // positions stay.
        if (Chart is not BriteZo currentChart ||
            X1 == null ||
            !ChartUtils.IsVisible(this))
        {
            return;
        }

        var xAxis = GetXAxis();
        var yAxis = GetYAxis();

        var clipRect = currentChart.ActualSeriesClipRect;

        // Both ends start from the same X1, so in value mode the line has one x position and only
        // the y ends differ.
        var xPos = ChartUtils.ObjectToDouble(X1);
        var xPos2 = ChartUtils.ObjectToDouble(X1);
        var yPos = Y1;
        var yPos2 = Y2;
        var opposed = false;
        if (CoordinateUnit == ChartCoordinateUnit.Values)
        {
            if (xAxis == null || yAxis == null)
            {
                return;
            }

            opposed = xAxis.OpposedPosition;
            if (!xAxis.IsVertical)
            {
                isVertical = true;
                xPos = currentChart.ValueToPoint(xAxis, xPos);
                xPos2 = currentChart.ValueToPoint(xAxis, xPos2);
                // A NaN Y1 or Y2 extends the line to the plot edge. With clip top 20 and bottom
                // 300, not opposed and both NaN, yPos becomes 300 and yPos2 becomes 20.
                yPos = double.IsNaN(Y1) ? (opposed ? clipRect.Top: clipRect.Bottom)
                    : currentChart.ValueToPoint(yAxis, yPos);
                yPos2 = double.IsNaN(Y2) ? (opposed ? clipRect.Bottom: clipRect.Top)
                    : currentChart.ValueToPoint(yAxis, yPos2);
            }
            else
            {
                // With a vertical x-axis the roles swap: X1 maps to the pixel y, and Y1/Y2 map to
                // pixel x, falling back to the left and right plot edges.
                isVertical = false;
                yPos = currentChart.ValueToPoint(xAxis, xPos);
                yPos2 = currentChart.ValueToPoint(xAxis, xPos2);
                xPos = double.IsNaN(Y1) ? (opposed ? clipRect.Right : clipRect.Left)
                    : currentChart.ValueToPoint(yAxis, Y1);
                xPos2 = double.IsNaN(Y2) ? (opposed ? clipRect.Left : clipRect.Right)
                    : currentChart.ValueToPoint(yAxis, Y2);
            }
        }
        else
        {
            // In pixel mode X1, Y1 and Y2 are used as pixels unchanged. A NaN Y leaves the
            // annotation unplaced.
            if (double.IsNaN(yPos) || double.IsNaN(yPos2))
            {
                return;
            }
        }

        XPosition1 = (float)xPos;
        XPosition2 = (float)xPos2;
        YPosition1 = (float)yPos;
        YPosition2 = (float)yPos2;

        CalculatePosition(isVertical, xAxis);

        if (!string.IsNullOrEmpty(Text))
        {
            ArrangeLabelPostion(XPosition1, YPosition1);
        }

        // The axis label needs value coordinates, because its text and position both come from the
        // axis.
        if (!ShowAxisLabel || CoordinateUnit != ChartCoordinateUnit.Values || AxisLabelStyle is null)
        {
            return;
        }

        if (xAxis is FTCategoryAxis)
        {
            // X1 is rounded to a category index, for example 2.6 becomes 3. An index past the
            // series data count returns early and leaves the previous AxisLabel and rectangle as
            // they were.
            var catValue = (int)Math.Round(ChartUtils.ObjectToDouble(X1));
            var series = ((FTCategoryAxis) xAxis).ActualSeries;
            if (series == null || catValue >= series.DataCount)
            {
                return;
            }

            var labelValue = ChartUtils.GetString(catValue, ((FTCategoryAxis) xAxis).Chart, AxisLabelStyle.LabelFormatter, ((FTCategoryAxis) xAxis).ActualSeries);
            // If the formatter yields null, the raw X1 text is used.
            AxisLabel = labelValue == null
                ? $"{X1}"
                : labelValue.ToString();
        }
        else
        {
            // The raw X1 text is the fallback. Date-time axes cast X1 to DateTime, date-time
            // category axes cast it to an int index, and other axes format it as a number when a
            // formatter is set.
            AxisLabel = X1.ToString();
            if (xAxis is FTDateTimeAxis)
            {
                var dateFormatter = (NSDateFormatter) AxisLabelStyle.LabelFormatter;
                AxisLabel = dateFormatter != null
                    ? (string) FTAxis.GetFormattedAxisLabel(dateFormatter, (DateTime) X1)
                    : AxisLabel;
            }
            else if (xAxis is FTDateTimeCategoryAxis)
            {
                AxisLabel = ((FTDateTimeCategoryAxis) xAxis).GetLabelContent(
                    (int) ChartUtils.ObjectToDouble(X1),
                    (NSDateFormatter) AxisLabelStyle.LabelFormatter).ToString();
            }
            else
            {
                var numberFormatter = (NSNumberFormatter) AxisLabelStyle.LabelFormatter;
                AxisLabel = numberFormatter != null
                    ? numberFormatter.StringFromNumber(ChartUtils.ObjectToDouble(X1))
                    : AxisLabel;
            }
        }

        // Half the stroke width, used to keep the label clear of its own border.
        var width = (AxisLabelStyle.StrokeWidth / 2f);
        var style = AxisLabelStyle;
        // With MaxWidth set, the text size comes from GetLabelSize and the margins are added here.
        // For example, 40×12 text with the default 5-point margins gives 50×22.
        if (style is not null && !double.IsNaN(style.MaxWidth))
        {
            var top = (float) style.Margin.Top;
            var bottom = (float) style.Margin.Bottom;
            var right = (float) style.Margin.Right;
            var left = (float) style.Margin.Left;

            labelSize = style.GetLabelSize(AxisLabel, style);
            labelSize = new SizeF(labelSize.Width + right+left,
                labelSize.Height + top+bottom);
        }
        else
        {
            labelSize = AxisLabelStyle.MeasureLabel(AxisLabel);
        }

        float actualWidth = labelSize.Width;
        float actualHeight = labelSize.Height;
        float xLabel = XPosition1;

        if (isVertical)
        {
            float yValue;
            if (!opposed)
            {
                // When the axis is not opposed, the label is placed from the x-axis arrange
                // rectangle. When it is opposed, it goes above the axis element's top, raised by
                // its height and by half the label height.
                yValue = (float) (currentChart.ChartClipRect.Y + xAxis.ArrangeRect.Y + width);
            }
            else
            {
                yValue = (float)(currentChart.ChartClipRect.Y + xAxis.AxisElementRenderer.GetTop() - xAxis.AxisElementRenderer.GetDesiredSize().Height - (actualHeight / 2)) - width;
            }
            
            // Centers the label on the line. For a line at x 100 and a label 50 wide this gives
            // 75, which OnAxisLabelAlignment moves to 50 for Start or to 100 for End.
            float xValue = xLabel - (actualWidth / 2);

            float yPos1;
            if (opposed)
            {
                // When the enum value of TickPosition, or of the axis LabelsPosition, is 0, the
                // height of that axis part is also stepped over: upward when opposed, downward
                // otherwise.
                yPos1 = yValue - ((int) xAxis.TickPosition == 0 ? xAxis.AxisElementRenderer.GetDesiredSize().Height : 0);
                if (xAxis.LabelStyle != null)
                {
                    yPos1 -= (int) xAxis.LabelStyle.LabelsPosition == 0 ? xAxis.AxisLabelsRenderer.GetDesiredSize().Height : 0;
                } 
                
                if (style != null)
                {
                    yPos1 += (int) style.LabelsPosition == 0 ? actualHeight : 0;
                    // When this style's LabelsPosition is 0, both the label and the line's first
                    // end move by the label height in the same direction.
                    YPosition1 = YPosition1 + ((int) style.LabelsPosition == 0 ? actualHeight : 0);
                }
            }
            else
            {
                yPos1 = yValue + ((int) xAxis.TickPosition == 0 ? xAxis.AxisElementRenderer.GetDesiredSize().Height : 0);
                if (xAxis.LabelStyle != null)
                {
                    yPos1 += (int) xAxis.LabelStyle.LabelsPosition == 0 ? xAxis.AxisLabelsRenderer.GetDesiredSize().Height : 0;
                }
                
                if (style != null)
                {
                    yPos1 -= (int) style.LabelsPosition == 0 ? actualHeight : 0;
                    YPosition1 = YPosition1 - ((int) style.LabelsPosition == 0 ? actualHeight : 0);
                }
            }

            AxisLabelPoint = new PointF(xValue + OnAxisLabelAlignment(), yPos1);
        }
        else
        {
            // For a horizontal line the label sits just left of the plot, or at its right edge
            // when opposed, and is centered on the line. With YPosition1 120 and height 22, its
            // top is 109.
            AxisLabelPoint = new PointF(opposed ? clipRect.Right : (clipRect.Left - actualWidth), (YPosition1 - actualHeight / 2));
        }

        AxislabelRect = new RectangleF(AxisLabelPoint, labelSize);
    }

    /// <summary>
    /// Vertical and horizontal lines use different text-alignment helpers, chosen by the isVertical
    /// flag set in UpdateAnnotation.
    /// </summary>
    internal override void SetTextAlignment(RectangleF rect)
    {
        if (isVertical)
        {
            SetVerticalAnnotationTextAlignment(rect);
        }
        else
        {
            SetHorizontalAnnotationTextAlignment(rect);
        }
    }

    /// <summary>
    /// Returns a horizontal offset: minus half the label width for Start, plus half for End, and 0
    /// for other alignments or when there is no style.
    /// </summary>
    internal float OnAxisLabelAlignment()
    {
        float value = 0;
        if (AxisLabelStyle != null)
        {
            switch (AxisLabelStyle.LabelAlignment)
            {
                case ChartAxisLabelAlignment.Start:
                    value -= (labelSize.Width / 2);
                    break;
                case ChartAxisLabelAlignment.End:
                    value += (labelSize.Width / 2);
                    break;
            }
        }

        return value;
    }

    /// <summary>
    /// Color changes only repaint. Changes that affect size, text or position recompute the label
    /// first. Other property names, or having no chart, are ignored.
    /// </summary>
    public void AxisLabelStyle_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (Chart == null)
        {
            return;
        }

        if (e.PropertyName == "BackgroundColor" || 
            e.PropertyName == "BorderColor" ||
            e.PropertyName == "Color")
        {
            InvalidateRenderer();
        }
        else if (e.PropertyName == "Margin" ||
                 e.PropertyName == "Font" ||
                 e.PropertyName == "LabelFormatter" ||
                 e.PropertyName == "BorderWidth" ||
                 e.PropertyName == "LabelsPosition" ||
                 e.PropertyName == "CornerRadius" ||
                 e.PropertyName == "MaxWidth" ||
                 e.PropertyName == "WrappedLabelAlignment" ||
                 e.PropertyName == "LabelAlignment")
        {
            UpdateAnnotation();
            InvalidateRenderer();
        }
    }

    internal protected override void Draw(CGContext context)
    {
        // In pixel mode, X1 and both Y values must be set before anything is drawn.
        if(CoordinateUnit == ChartCoordinateUnit.Pixels && (X1 == null || double.IsNaN(Y1) || double.IsNaN(Y2)))
        {
            return;
        }

        if (ShowAxisLabel && CoordinateUnit == ChartCoordinateUnit.Values)
        {
            if (!string.IsNullOrEmpty(AxisLabel))
            {
                var clipRect = Chart.ActualSeriesClipRect;
                // The axis label is drawn only while XPosition1 lies within the plot's horizontal
                // range. The base line is drawn after it, on top.
                if (clipRect.Left <= XPosition1 && clipRect.Right >= XPosition1)
                {
                    DrawAxisLabelBackground(context, AxislabelRect);
                    DrawAxisLabel(context, AxisLabel, AxisLabelPoint.X, AxisLabelPoint.Y);
                }
            }
        }

        base.Draw(context);
    }

    protected virtual void DrawAxisLabel(CGContext context, string label, double pointX, double pointY)
    {
        var labelStyle = AxisLabelStyle;
        // A null TextColor falls back to a color that contrasts with the background.
        var labelColor = AxisLabelStyle.TextColor ?? ChartUtils.ContrastColor(AxisLabelStyle.BackgroundColor);
        var str = new NSString(label);
        if (labelStyle is not null)
        {
            // Rounded corners or a MaxWidth send the label through DrawLabel. Otherwise the text
            // is drawn once, inset by the left and top margins.
            if (labelStyle.CornerRadius != ChartCornerRadius.Empty() || !double.IsNaN(labelStyle.MaxWidth))
            {
                DrawLabel(pointY, pointX, labelStyle, label);
                return;
            }
        }

        str.DrawString(new CGPoint((float) pointX + (float) AxisLabelStyle.Margin.Left, (float) pointY + (float) AxisLabelStyle.Margin.Top),
            new UIStringAttributes()
            {
                ForegroundColor = labelColor,
                Font = AxisLabelStyle.Font
            });
            return;
    }

    protected virtual void DrawAxisLabelBackground(CGContext context, RectangleF rect)
    {
        var labelStyle = AxisLabelStyle;
        var backgroundColor = AxisLabelStyle.BackgroundColor;
        var borderColor = AxisLabelStyle.BorderColor;
        // With neither a background nor a border color, no box is drawn. If only one is set, the
        // other becomes clear.
        if (backgroundColor == null && borderColor == null)
        {
            return;
        }

        var bgColor = backgroundColor ?? UIColor.Clear;
        var stroke = borderColor ?? UIColor.Clear;
        
        // The shared drawing context is pointed at this context before either drawing path uses
        // it.
        ChartAnnotation.DrawingContext.Context = context;
         if (labelStyle is not null)
         {
            // Rounded corners or a MaxWidth use the dedicated background drawer. Otherwise a plain
            // rectangle is drawn using the style's stroke width.
            if (labelStyle.CornerRadius != ChartCornerRadius.Empty() || !double.IsNaN(labelStyle.MaxWidth))
             {
                 DrawAnnotationAxisLabelBackground(ChartAnnotation.DrawingContext, AxisLabel, rect.X, rect.Y, labelStyle);
                return;
             } 
         }

        ChartAnnotation.DrawingContext.DrawRectangle(rect, bgColor, stroke, (nfloat) AxisLabelStyle.StrokeWidth,
            null);
        return;
    }
}
