/*
 * Places and draws a text annotation label. UpdateAnnotation turns X1/Y1 into screen coordinates,
 * ArrangeLabelPostion measures the text at that point, and SetTextAlignment shifts the measured
 * rectangle by the style's alignment into LabelRect, which Draw paints and IsRectContains
 * hit-tests. Changes to Text, to LabelStyle or to layout-related style properties rerun that chain
 * and invalidate the renderer, while color-only style changes just invalidate it.
 */
using CoreGraphics;
using System;
using System.Drawing;
using System.ComponentModel;
using BriteZo.iOS;

namespace BriteZo.iOS
{
    public class TextAnnotation : ChartAnnotation
    {
        private string text;
        private ChartAnnotationLabelStyle labelStyle;

        /// <summary>
        /// Stays empty until a layout succeeds, and Draw skips the annotation while it is empty.
        /// </summary>
        internal RectangleF LabelRect { get; set; } = RectangleF.Empty;

        public TextAnnotation()
        {
            LabelStyle = new ChartAnnotationLabelStyle();
            // Subscribing here lets edits to the style trigger relayout or redraw through
            // LabelStyle_PropertyChanged.
            LabelStyle.PropertyChanged += new PropertyChangedEventHandler(LabelStyle_PropertyChanged);
        }

        public string Text
        {
            get
            {
                return text;
            }

            set
            {
                // Unchanged text skips both relayout and invalidation.
                if (text == value) return;
                text = value;
                UpdateAnnotation();
                InvalidateRenderer();
            }
        }

        public ChartAnnotationLabelStyle LabelStyle
        {
            get
            {
                return this.labelStyle;
            }

            internal set
            {
                if (labelStyle == value) return;
                labelStyle = value;
                UpdateAnnotation();
                InvalidateRenderer();
            }
        }

        /// <summary>
        /// Exits without touching LabelRect, so an earlier rectangle is kept, when any of these
        /// hold: there is no BriteZo chart, X1 is null, Y1 is NaN, the annotation is hidden, or
        /// Text is null or empty. With Axis units the values are converted to chart points; with
        /// any other unit they are used as given.
        /// </summary>
        internal override void UpdateAnnotation()
        {
            BriteZo chart = this.Chart as BriteZo;
            if (chart == null || X1 == null || double.IsNaN(Y1) || !ChartUtils.IsVisible(this))
                return;

            double xval = ChartUtils.ObjectToDouble(this.X1);
            double yval = Y1;
            var xAxis = this.GetXAxis();
            var yAxis = this.GetYAxis();

            if (this.CoordinateUnit == ChartCoordinateUnit.Axis)
            {
                if (xAxis == null || yAxis == null)
                    return;

                // When the X axis is vertical, X1 maps to screen Y and Y1 maps to screen X, so the
                // two results trade places.
                if (!xAxis.IsVertical)
                {
                    xval = chart.ValueToPoint(xAxis, xval);
                    yval = chart.ValueToPoint(yAxis, yval);
                }
                else
                {
                    yval = chart.ValueToPoint(xAxis, xval);
                    xval = chart.ValueToPoint(yAxis, Y1);
                }
            }

            if (string.IsNullOrEmpty(Text))
                return;

            ArrangeLabelPostion((float)xval, (float)yval);
        }

        /// <summary>
        /// The given point is the label's anchor; the rectangle is first placed there with its
        /// measured size and then re-centred by SetTextAlignment.
        /// </summary>
        internal void ArrangeLabelPostion(float xPosition, float yPosition)
        {
            if (LabelStyle == null)
                return;

            SizeF size = LabelStyle.MeasureLabel(Text);
            LabelRect = new RectangleF(new PointF(xPosition, yPosition), size);
            SetTextAlignment();
        }

        /// <summary>
        /// Treats (X, Y) as the anchor and ends with a rectangle centred on the adjusted point.
        /// Start moves it up or left by half its size plus half the stroke width, End moves it down
        /// or right, and any other alignment keeps it centred on the anchor. Example: anchor (100,
        /// 50), size 40×20, stroke 2, Start on both axes gives top = 50 − 11 = 39 and left = 100 −
        /// 21 = 79. The final rect is (59, 29, 40, 20), so the label ends 1 point above and to the
        /// left of the anchor.
        /// </summary>
        internal virtual void SetTextAlignment()
        {
            float strokeHalfThickness = this.LabelStyle.StrokeWidth / 2;
            float height = this.LabelRect.Height;
            float width = this.LabelRect.Width;
            float left = this.LabelRect.X;
            float top = this.LabelRect.Y;
            float arrowY = 0;
            float arrowX = 0;

            switch (this.LabelStyle.VerticalLabelAlignment)
            {
                case ChartAnnotationAlignment.Start:
                    top = (float)(top - (strokeHalfThickness + (double)height / 2)) + arrowY;
                    break;
                case ChartAnnotationAlignment.End:
                    top = (float)(top + (strokeHalfThickness + (double)height / 2)) + arrowY;
                    break;
            }
            switch (this.LabelStyle.HorizontalLabelAlignment)
            {
                case ChartAnnotationAlignment.Start:
                    left = (left - (width / 2) - strokeHalfThickness) + arrowX;
                    break;
                case ChartAnnotationAlignment.End:
                    left = (float)(left + (strokeHalfThickness + width / 2)) + arrowX;
                    break;
            }

            float rectTop = top - height / 2;
            LabelRect = new RectangleF(left - width / 2, rectTop, width, height);
        }

        /// <summary>
        /// Color changes only repaint. Margin, font, alignment, formatter and border width can
        /// change size or placement, so they rerun layout first. Other property names are ignored,
        /// as is every change made before the annotation has a chart.
        /// </summary>
        private void LabelStyle_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.Chart == null) return;

            if (e.PropertyName == "BackgroundColor"
                || e.PropertyName == "BorderColor" || e.PropertyName == "Color")
            {
                InvalidateRenderer();
            }
            else if (e.PropertyName == "Margin" || e.PropertyName == "Font"
                    || e.PropertyName == "VerticalLabelAlignment" || e.PropertyName == "HorizontalLabelAlignment"
                    || e.PropertyName == "LabelFormatter" || e.PropertyName == "BorderWidth")
            {
                UpdateAnnotation();
                InvalidateRenderer();
            }
        }

        /// <summary>
        /// The background is drawn before the text so the text sits on top; ClipContext and
        /// RestoreContext bracket both steps.
        /// </summary>
        protected internal override void Draw(CGContext context)
        {
            if (LabelRect == RectangleF.Empty) return;

            ClipContext(context);

            DrawLabelBackground(context, LabelRect);
            DrawLabel(context, Text, LabelRect.X, LabelRect.Y);

            RestoreContext(context);
        }

        protected virtual void DrawLabel(CGContext context, string label, double pointX, double pointY)
        {
            DrawText(context, label, pointX, pointY, this.LabelStyle);
        }

        protected virtual void DrawLabelBackground(CGContext context, RectangleF rect)
        {
            DrawTextBackground(context, rect, Text, this.LabelStyle);
        }

        /// <summary>
        /// The hit test uses the laid-out label rectangle, so it reflects alignment and is empty
        /// before layout.
        /// </summary>
        internal override bool IsRectContains(float x, float y)
        {
            return LabelRect.Contains(x, y);
        }
    }
}
