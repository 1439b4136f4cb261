/*
 * Places a caller-supplied UIView at a chart point. UpdateAnnotation turns X1 and Y1 into pixels
 * in value mode, swapping the axes when the x-axis is vertical, and adds the view to
 * AnnotationView when it is not already there. It then sets the view's frame from its current size
 * and the two alignments. IsRectContains hit-tests against that same frame, and RemoveView and
 * Dispose detach the view.
 */
using System;
using UIKit;
using CoreGraphics;
using Foundation;
using System.Drawing;

namespace BriteZo.iOS;

public class ViewAnnotation: ChartAnnotation
{
    private ChartAnnotationAlignment verticalAlignment = ChartAnnotationAlignment.Center;
    private ChartAnnotationAlignment horizontalAlignment = ChartAnnotationAlignment.Center;
    private UIView view;
    /// <summary>
    /// The last frame given to View. Hit testing uses it.
    /// </summary>
    private RectangleF customViewFrame;

    /// <summary>
    /// Pixel anchor point computed by the last successful UpdateAnnotation.
    /// </summary>
    private double xPos, yPos;

    public ViewAnnotation()
    {
    }

    public UIView View
    {
        get => view;
        // Only recomputes the frame and does not invalidate the renderer. Setting null makes
        // UpdateAnnotation return early.
        set
        {
            if (view == value)
            {
                return;
            }

            if (view != null && view.Superview == AnnotationView)
            {
                view.RemoveFromSuperview();
            }

            view = value;
            UpdateAnnotation();
        }
    }

    public ChartAnnotationAlignment VerticalAlignment
    {
        get => verticalAlignment;
        set
        {
            if (verticalAlignment == value)
            {
                return;
            }

            verticalAlignment = value;
            UpdateAnnotation();
            InvalidateRenderer();
        }
    }

    public ChartAnnotationAlignment HorizontalAlignment
    {
        get => horizontalAlignment;
        set
        {
            if (horizontalAlignment == value)
            {
                return;
            }

            horizontalAlignment = value;
            UpdateAnnotation();
            InvalidateRenderer();
        }
    }

    internal override void UpdateAnnotation()
    {
        // Any missing input leaves the view at its previous frame.
        if (Chart is not BriteZo currentChart ||
            View == null ||
            X1 == null ||
            double.IsNaN(Y1) ||
            !ChartUtils.IsVisible(this))
        {
            return;
        }

        xPos = ChartUtils.ObjectToDouble(X1);
        yPos = Y1;
        var xAxis = GetXAxis();
        var yAxis = GetYAxis();

        if (CoordinateUnit == ChartCoordinateUnit.Values)
        {
            if (xAxis == null || yAxis == null)
            {
                return;
            }

            if (!xAxis.IsVertical)
            {
                xPos = xAxis.ValueToPoint(xPos);
                yPos = yAxis.ValueToPoint(yPos);
            }
            else
            {
                yPos = xAxis.ValueToPoint(xPos);
                xPos = yAxis.ValueToPoint(Y1);
            }
        }

        if (double.IsNaN(xPos) || double.IsNaN(yPos))
        {
            return;
        }

        // Adds the view only when it is not already a child, so repeated updates do not re-add it.
        if (AnnotationView != null && View.Superview != AnnotationView)
        {
            AnnotationView.AddSubview(View);
        }
        
        // The frame keeps the view's current size, so the view should be sized before it is
        // assigned or updated.
        customViewFrame = MeasureView((float) xPos, (float) yPos, View);
        SetViewAlignment();
    }

    private static RectangleF MeasureView(float xPos, float yPos, UIView customView)
    {
        var rect = RectangleF.Empty;

        rect = new RectangleF((float) xPos, (float) yPos,
            (float) customView.Frame.Width, (float) customView.Frame.Height);

        return rect;
    }

    /// <summary>
    /// Start puts the view above or left of the point so that it ends there, and Center centers it.
    /// Any other value leaves its origin at the point. For a point (100,80) and a 40×20 view
    /// centered both ways, the frame origin is (80,70).
    /// </summary>
    private void SetViewAlignment()
    {
        switch (VerticalAlignment)
        {
            case ChartAnnotationAlignment.Start:
                customViewFrame.Y -= customViewFrame.Height;
                break;
            case ChartAnnotationAlignment.Center:
                customViewFrame.Y -= customViewFrame.Height / 2;
                break;
        }

        switch (HorizontalAlignment)
        {
            case ChartAnnotationAlignment.Start:
                customViewFrame.X -= customViewFrame.Width;
                break;
            case ChartAnnotationAlignment.Center:
                customViewFrame.X -= customViewFrame.Width / 2;
                break;
        }

        View.Frame = customViewFrame;
    }

    /// <summary>
    /// Setting View to null runs UpdateAnnotation, which returns early because there is no view.
    /// </summary>
    internal void RemoveView()
    {
        if (View == null)
        {
            return;
        }

        View.RemoveFromSuperview();
        View = null;
    }

    internal protected override ChartAnnotationView GetView()
    {
        return new ChartAnnotationView();
    }

    /// <summary>
    /// Also disposes the view, so a disposed annotation's view must not be reused.
    /// </summary>
    internal override void Dispose()
    {
        base.Dispose();
        if (View == null)
        {
            return;
        }

        View.RemoveFromSuperview();

        View.Dispose();
        View = null;
    }

    internal override bool IsRectContains(float x, float y)
    {
        return customViewFrame.Contains(x - (float)(AnnotationView?.Frame.X ?? 0), y - (float)(AnnotationView?.Frame.Y ?? 0));
    }
}
