/*
 * Positions and draws an elliptical chart annotation. UpdateAnnotation turns the anchor values
 * into a screen rectangle stored in AnnotationRect; Draw renders an ellipse inside that rectangle,
 * and IsRectContains hit-tests against it. With two points the rectangle spans both; with one
 * point its size comes from Width and Height. Changing either size reruns UpdateAnnotation and
 * invalidates the renderer, so AnnotationRect stays current for drawing and hit testing.
 */
using System;
using System.Drawing;
using CoreGraphics;
using Foundation;
using UIKit;

namespace BriteZo.iOS
{
    public class EllipseAnnotation : ShapeAnnotation
    {
        private float width = 10f;

        public float Width
        {
            get
            {
                return width;
            }
            set
            {
                // Assigning the same value does nothing, so no layout or redraw is triggered.
                if (width == value)
                {
                    return;
                }

                width = value;
                UpdateAnnotation();
                InvalidateRenderer();
            }
        }

        private float height = 10f;

        public float Height
        {
            get
            {
                return height;
            }
            set
            {
                if (height == value)
                {
                    return;
                }

                height = value;
                UpdateAnnotation();
                InvalidateRenderer();
            }
        }

        internal override void UpdateAnnotation()
        {
            BriteZo chart = Chart as BriteZo;

            // Nothing is computed unless the annotation belongs to a BriteZo chart, has an X1 and
            // a numeric Y1, and is visible. In that case AnnotationRect keeps its previous value.
            if (chart == null || X1 == null || double.IsNaN(Y1) || !ChartUtils.IsVisible(this))
            {
                return;
            }

            double x1Val = ChartUtils.ObjectToDouble(X1);
            double y1Val = Y1;
            FTAxis xAxis = GetXAxis();
            FTAxis yAxis = GetYAxis();

            if (CoordinateUnit == ChartCoordinateUnit.Values)
            {
                if (xAxis == null || yAxis == null)
                {
                    return;
                }

                // When the x axis is vertical the roles swap: the x value maps to the screen y,
                // and Y1 maps to the screen x.
                if (!xAxis.IsVertical)
                {
                    x1Val = chart.ValueToPoint(xAxis, x1Val);
                    y1Val = chart.ValueToPoint(yAxis, y1Val);
                }
                else
                {
                    y1Val = chart.ValueToPoint(xAxis, x1Val);
                    x1Val = chart.ValueToPoint(yAxis, Y1);
                }
            }

            if (X2 != null && !double.IsNaN(Y2))
            {
                double x2Val = ChartUtils.ObjectToDouble(X2);
                double y2Val = Y2;

                if (CoordinateUnit == ChartCoordinateUnit.Values)
                {
                    if (!xAxis.IsVertical)
                    {
                        x2Val = chart.ValueToPoint(xAxis, x2Val);
                        y2Val = chart.ValueToPoint(yAxis, y2Val);
                    }
                    else
                    {
                        y2Val = chart.ValueToPoint(xAxis, x2Val);
                        x2Val = chart.ValueToPoint(yAxis, Y2);
                    }
                }

                // The origin is the smaller coordinate of each pair and the size is the absolute
                // difference, so the points can come in any order. (80,20) and (30,60) give origin
                // (30,20) and size 50x40.
                double centerX = x2Val > x1Val ? x1Val : x2Val;
                double centerY = y2Val > y1Val ? y1Val : y2Val;
                double w = x2Val > x1Val ? x2Val - x1Val : x1Val - x2Val;
                double h = y2Val > y1Val ? y2Val - y1Val : y1Val - y2Val;
                double xOffset = ChartUtils.OnPlatform(0, w / 2, 0);
                double yOffset = ChartUtils.OnPlatform(0, h / 2, 0);
                this.AnnotationRect = new RectangleF((float)(centerX + xOffset), (float)(centerY + yOffset), (float)w, (float)h);
            }
            else
            {
                float scale = 1f;
                // The OnPlatform offsets are added to the anchor. With -Width/2 and -Height/2 the
                // ellipse is centered on the anchor; for example, Width 10 at x 50 gives X 45.
                // scale is fixed at 1.
                double w = ChartUtils.OnPlatform(-(double)this.Width / 2, 0, -(double)width / 2) * scale;
                double h = ChartUtils.OnPlatform(-(double)this.Height / 2, 0, -(double)this.Height / 2) * scale;
                this.AnnotationRect = new RectangleF((float)(x1Val + w), (float)(y1Val + h), this.Width * scale, this.Height * scale);
            }

            // Label placement is skipped when Text is null.
            if (this.Text == null && string.IsNullOrEmpty(this.Text))
            {
                return;
            }

            this.ArrangeLabelPostion((float)x1Val, (float)y1Val);
        }

        protected internal override void Draw(CGContext context)
        {
            if (AnnotationRect == RectangleF.Empty)
            {
                return;
            }

            // Points the shared static drawing context at this context before drawing. The clip
            // set next is undone by RestoreContext at the end.
            ChartAnnotation.DrawingContext.Context = context;
            ClipContext(context);

            // DrawEllipse receives the center of AnnotationRect and its full width and height.
            ChartAnnotation.DrawingContext.DrawEllipse((float)((double)(AnnotationRect.X) + ChartUtils.OnPlatform(AnnotationRect.Width / 2, 0, AnnotationRect.Width / 2)), (float)((double)(AnnotationRect.Y) + ChartUtils.OnPlatform(AnnotationRect.Height / 2, 0, AnnotationRect.Height / 2)),
                (float)(this.AnnotationRect.Width), (float)(this.AnnotationRect.Height), this.FillColor, this.StrokeColor, (float)this.StrokeWidth, this.StrokeDashArray);

            if (this.Text != null || !string.IsNullOrEmpty(this.Text))
            {
                base.Draw(context);
            }

            this.RestoreContext(context);
        }

        internal override bool IsRectContains(float x, float y)
        {
            // Uses the ellipse inequality ((x-cx)/a)^2 + ((y-cy)/b)^2 <= 1, where a and b are the
            // half sizes. For a rect at (0,0) of size 20x10, the point (20,5) gives 1 and counts
            // as inside; (0,0) gives 2 and is outside.
            return ((Math.Pow(x - (AnnotationRect.X + (AnnotationRect.Width / 2)), 2) / Math.Pow(AnnotationRect.Width / 2, 2)) + ((Math.Pow(y - (AnnotationRect.Y + (AnnotationRect.Height / 2)), 2) / Math.Pow(AnnotationRect.Height / 2, 2)))) <= 1;
        }
    }
}
