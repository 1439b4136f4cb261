using System;
using System.Drawing;
using CoreGraphics;
using Foundation;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// A straight line from (X1, Y1) to (X2, Y2), in axis values or in pixels by CoordinateUnit, with its
    /// text placed along it by the label style's alignments. The horizontal and vertical line annotations
    /// derive from it and add a label on their axis.
    /// </summary>
    public class LineAnnotation : ShapeAnnotation
    {
        /// <summary>
        /// The line's ends in the chart's coordinates, set by UpdateAnnotation.
        /// </summary>
        internal float XPosition1 { get; set; }

        internal float XPosition2 { get; set; }

        internal float YPosition1 { get; set; }

        internal float YPosition2 { get; set; }

        /// <summary>
        /// The angle of the line in degrees (0 along X, 90 down the screen), which its text follows.
        /// </summary>
        internal float Angle { get; set; }

        internal override void UpdateAnnotation()
        {
            BriteZo chart = Chart as BriteZo;
            if (chart == null || X1 == null || double.IsNaN(Y1) || X2 == null || double.IsNaN(Y2) || !ChartUtils.IsVisible(this))
            {
                return;
            }

            double x1 = ChartUtils.ObjectToDouble(X1), x2 = ChartUtils.ObjectToDouble(X2), y1 = Y1, y2 = Y2;
            FTAxis xAxis = GetXAxis();
            FTAxis yAxis = GetYAxis();
            if (CoordinateUnit == ChartCoordinateUnit.Axis)
            {
                if (xAxis == null || yAxis == null)
                {
                    return;
                }

                bool vertical = xAxis.IsVertical;
                double px1 = chart.ValueToPoint(vertical ? yAxis : xAxis, vertical ? y1 : x1);
                double px2 = chart.ValueToPoint(vertical ? yAxis : xAxis, vertical ? y2 : x2);
                double py1 = chart.ValueToPoint(vertical ? xAxis : yAxis, vertical ? x1 : y1);
                double py2 = chart.ValueToPoint(vertical ? xAxis : yAxis, vertical ? x2 : y2);
                (x1, x2, y1, y2) = (px1, px2, py1, py2);
            }

            XPosition1 = (float)x1;
            XPosition2 = (float)x2;
            YPosition1 = (float)y1;
            YPosition2 = (float)y2;
            CalculatePosition(false, xAxis);
            if (!string.IsNullOrEmpty(Text))
            {
                ArrangeLabelPostion(XPosition1, YPosition1);
            }
        }

        /// <summary>
        /// Sets the rectangle the line spans (where its text is aligned) and the line's angle; a vertical
        /// line of the horizontal and vertical annotations turns its text upright.
        /// </summary>
        internal void CalculatePosition(bool isVertical, FTAxis axis)
        {
            AnnotationRect = RectangleF.FromLTRB(Math.Min(XPosition1, XPosition2), Math.Min(YPosition1, YPosition2), Math.Max(XPosition1, XPosition2), Math.Max(YPosition1, YPosition2));
            Angle = isVertical ? -90 : (float)ChartMath.RadianToDegree(Math.Atan2(YPosition2 - YPosition1, XPosition2 - XPosition1));
        }

        internal override void SetTextAlignment(RectangleF rect)
        {
            SetHorizontalAnnotationTextAlignment(rect);
        }

        /// <summary>
        /// Places the text of a line running along X: Start, Center and End of the horizontal alignment put it
        /// at the line's left end, middle or right end; of the vertical alignment above, on or below it.
        /// </summary>
        internal void SetHorizontalAnnotationTextAlignment(RectangleF rect)
        {
            float width = LabelRect.Width, height = LabelRect.Height, margin = LabelStyle.StrokeWidth / 2;
            float x = Align(LabelStyle.HorizontalLabelAlignment, rect.Left, rect.Right, width, margin);
            float y = Align(LabelStyle.VerticalLabelAlignment, rect.Top + rect.Height / 2, rect.Top + rect.Height / 2, height, margin);
            LabelRect = new RectangleF(x - width / 2, y - height / 2, width, height);
        }

        /// <summary>
        /// Places the text of a line running along Y: the horizontal alignment picks the bottom end, middle or
        /// top end; the vertical alignment puts it left of, on or right of the line.
        /// </summary>
        internal void SetVerticalAnnotationTextAlignment(RectangleF rect)
        {
            float width = LabelRect.Width, height = LabelRect.Height, margin = LabelStyle.StrokeWidth / 2;
            float y = Align(LabelStyle.HorizontalLabelAlignment, rect.Bottom, rect.Top, -width, -margin);
            float x = Align(LabelStyle.VerticalLabelAlignment, rect.Left + rect.Width / 2, rect.Left + rect.Width / 2, height, margin);
            LabelRect = new RectangleF(x - width / 2, y - height / 2, width, height);
        }

        /// <summary>
        /// Draws a wrapped axis label inside the style's margins at the point.
        /// </summary>
        internal void DrawLabel(double pointY, double pointX, FTAxisLabelStyle style, string label)
        {
            SizeF size = style.GetLabelSize(label, style);
            var attributes = new UIStringAttributes { Font = style.Font, ForegroundColor = style.TextColor ?? ChartUtils.ContrastColor(style.BackgroundColor) };
            new NSString(label).DrawString(new CGRect(pointX + (double)style.Margin.Left, pointY + (double)style.Margin.Top, size.Width, size.Height), attributes);
        }

        /// <summary>
        /// Draws the rounded or wrapped background of an axis label at the point, sized to the wrapped text
        /// and the style's margins.
        /// </summary>
        internal void DrawAnnotationAxisLabelBackground(DrawingContext drawing, string label, float x, float y, FTAxisLabelStyle style)
        {
            SizeF size = style.GetLabelSize(label, style);
            var rect = new CGRect(x, y, size.Width + style.Margin.Left + style.Margin.Right, size.Height + style.Margin.Top + style.Margin.Bottom);
            drawing.DrawRoundedRect(rect, style.BackgroundColor ?? UIColor.Clear, style.BorderColor ?? UIColor.Clear, style.StrokeWidth, null, style.CornerRadius);
        }

        /// <summary>
        /// Draws the line in the stroke colour, width and dashes, then its text.
        /// </summary>
        protected internal override void Draw(CGContext context)
        {
            if (context == null || float.IsNaN(XPosition1) || float.IsNaN(YPosition1))
            {
                return;
            }

            ClipContext(context);
            context.SaveState();
            context.SetStrokeColor((StrokeColor ?? UIColor.Black).CGColor);
            context.SetLineWidth(StrokeWidth);
            context.SetLineDash(0, ChartUtils.NSArrayTonfloat(StrokeDashArray));
            context.MoveTo(XPosition1, YPosition1);
            context.AddLineToPoint(XPosition2, YPosition2);
            context.StrokePath();
            context.RestoreState();
            RestoreContext(context);
            if (!string.IsNullOrEmpty(Text))
            {
                base.Draw(context);
            }
        }

        /// <summary>
        /// The centre along one direction: Start before the first end, Center midway, End past the second.
        /// </summary>
        private static float Align(ChartAnnotationAlignment alignment, float start, float end, float size, float margin)
        {
            switch (alignment)
            {
                case ChartAnnotationAlignment.Start:
                    return start - size / 2 - margin;
                case ChartAnnotationAlignment.End:
                    return end + size / 2 + margin;
                default:
                    return (start + end) / 2;
            }
        }
    }
}
