/*
 * Hosts one annotation's drawing on a transparent view. Draw sets the static drawing context to
 * this view's own instance and hands the current graphics context to the annotation's Draw.
 * HitTest passes touches on empty areas to the views beneath.
 */
using CoreGraphics;
using CoreText;
using Foundation;
using UIKit;

namespace BriteZo.iOS
{
    ///<exclude/>
    public class ChartAnnotationView : UIView
    {
        public ChartAnnotation Annotation { get; internal set; }

        Drawing drawing = new DrawingContext();
        public ChartAnnotationView()
        {
            this.BackgroundColor = UIColor.Clear;
            this.BringSubviewToFront(this);
        }

        public override void Draw(CGRect rect)
        {
            if (this.Annotation == null)
                return;
            if (Annotation.Chart == null)
                return;
            CGContext ctx = UIGraphics.GetCurrentContext();
            // Nothing is drawn unless the annotation still points to this view, so a view the
            // annotation has replaced paints nothing.
            if (this.Annotation.AnnotationView != this)
                return;
            ChartAnnotation.SetDrawingContext(drawing);
            this.Annotation.Draw(ctx);
        }

        public override UIView HitTest(CGPoint point, UIEvent uievent)
        {
            var view = base.HitTest(point, uievent);
            if (view == this)
            {
                view = null;
            }
            return view;
        }
    }
}
