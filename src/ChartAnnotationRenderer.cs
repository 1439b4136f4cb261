/*
 * Hosts annotations on a transparent overlay view above the chart (ZPosition 100). Draw paints
 * directly only annotations that have no view of their own and that ChartUtils.IsVisible accepts.
 * LayoutSubviews sizes each annotation view to this overlay's bounds or the series clip rect.
 * SetNeedsDisplay passes a redraw request on to every annotation view. HitTest lets touches on
 * empty overlay areas fall through to the chart.
 */
using System;
using CoreGraphics;
using CoreAnimation;
using UIKit;
using Foundation;

namespace BriteZo.iOS
{
    internal class ChartAnnotationRenderer : UIView
    {
        internal ChartBase Chart { get; set; }

        Drawing drawing = new DrawingContext();
        public ChartAnnotationRenderer(ChartBase chart)
        {
            this.BackgroundColor = UIColor.Clear;
            this.Layer.ZPosition = 100;
            Chart = chart;
        }


        public override void Draw(CGRect rect)
        {
            if (Chart == null)
                return;

            if (Chart.Annotations == null)
                return;

            CGContext ctx = UIGraphics.GetCurrentContext();

            {
                foreach (ChartAnnotation annotation in Chart.Annotations)
                {
                    if (annotation.AnnotationView == null && ChartUtils.IsVisible(annotation))
                    {
                        // DrawTextBackground reads the static DrawingContext, and
                        // ChartAnnotationView sets its own there, so it is reset to this
                        // renderer's drawing before each annotation draws.
                        ChartAnnotation.SetDrawingContext(drawing);
                        annotation.Draw(ctx);
                    }
                }
            }
        }

        public override void LayoutSubviews()
        {
            base.LayoutSubviews();
            if (Chart == null)
                return;
            if (Chart.Annotations == null || Chart.Annotations.Count <= 0)
                return;

            foreach (ChartAnnotation annotation in Chart.Annotations)
            {
                var annotationView = annotation.AnnotationView;

                if (annotationView != null)
                {
                    if (annotation is ViewAnnotation)
                    {
                        // A ViewAnnotation in Axis units is framed to the series clip rect, the
                        // same frame the CoordinateUnit setter applies. In Pixels units it gets
                        // the full overlay bounds.
                        annotationView.Frame = (annotation.CoordinateUnit == ChartCoordinateUnit.Axis) ? (CGRect)Chart.ActualSeriesClipRect : this.Bounds;
                    }
                    else
                    {
                        annotationView.Frame = this.Bounds;
                    }

                    annotationView.ClipsToBounds = true;
                    annotationView.SetNeedsLayout();
                    annotationView.SetNeedsDisplay();
                }
            }
        }

        public override void SetNeedsDisplay()
        {
            base.SetNeedsDisplay();

            // base.SetNeedsDisplay has already run, so the overlay still redraws when there is no
            // chart or no annotations.
            if (Chart == null)
                return;

            if (Chart.Annotations == null || Chart.Annotations.Count <= 0)
                return;

            foreach (ChartAnnotation annotation in Chart.Annotations)
            {
                if (annotation.AnnotationView != null)
                {
                    annotation.AnnotationView.SetNeedsDisplay();
                }
            }
        }

        public override UIView HitTest(CGPoint point, UIEvent uievent)
        {
            var view = base.HitTest(point, uievent);
            if(view == this)
            {
                // Returning null when the hit lands on the overlay itself lets the touch reach the
                // chart below, while annotation subviews still receive their own touches.
                view = null;
            }
            return view;
        }


    }
}
