/*
 * Paints the selection overlay of a range navigator on top of its content container. It dims the
 * region left of the left thumb and right of the right thumb, draws a vertical line at each thumb
 * position, draws the two thumb shapes, and fills the selected range between them. All geometry
 * comes from RangeNavigator, whose thumb positions are offsets from the container's left edge.
 * While drawing each thumb, the layer writes an enlarged hit rectangle back to the navigator's
 * LeftThumbRect or RightThumbRect, so those values follow the last draw.
 */
using CoreAnimation;
using CoreGraphics;
using Foundation;
using UIKit;

namespace BriteZo.iOS;

public class FTRangeNavigatorThumbLayer : CALayer
{
    FTDateTimeRangeNavigator _rangeNavigator;
    internal FTDateTimeRangeNavigator RangeNavigator
    {
        get { return _rangeNavigator; }
        set { _rangeNavigator = value; }
    }

    public override void DrawInContext(CGContext ctx)
    {
        // Thumb positions are relative to the container, so its origin is added to every x and y
        // below. Example: container x 10, width 300, leftX 50 and rightX 200 give a left overlay
        // from 10 to 60, a right overlay from 210 to 310, and a selected fill from 60 to 210.
        double x = ((double)RangeNavigator.ContentContainer.Frame.Location.X);
        double y = ((double)RangeNavigator.ContentContainer.Frame.Location.Y);

        double leftX = ((double)RangeNavigator.LeftThumbPosition);
        double rightX = ((double)RangeNavigator.RightThumbPosition);

        double height = ((double)RangeNavigator.ContentContainer.Frame.Size.Height);
        double width = ((double)RangeNavigator.ContentContainer.Frame.Size.Width);

        CGRect leftRect = new CGRect(x, y, leftX, height);
        CGPoint leftFromPoint = new CGPoint(leftX + x, y);
        CGPoint leftToPoint = new CGPoint(leftX + x, height + y);
        DrawOverlayAndLine(ctx, leftRect, leftFromPoint, leftToPoint, RangeNavigator.LeftThumbStyle);

        CGPoint  leftThumbStartPoint = new CGPoint(leftX + x, y);
        CGPoint  leftThumbEndPoint = new CGPoint(leftX + x, height + y);
        DrawLeftThumbInContext(ctx, leftThumbStartPoint, leftThumbEndPoint);

        CGRect rightRect = new CGRect(rightX + x, y, width - rightX, height);
        CGPoint rightFromPoint = new CGPoint(rightX + x, y);
        CGPoint rightToPoint = new CGPoint(rightX + x, height + y);
        DrawOverlayAndLine(ctx, rightRect, rightFromPoint, rightToPoint, RangeNavigator.RightThumbStyle);

        CGPoint rightThumbStartPoint = new CGPoint( rightX + x, y);
        CGPoint rightThumbEndPoint = new CGPoint( rightX + x, height + y);
        DrawRightThumbInContext(ctx, rightThumbStartPoint, rightThumbEndPoint);

        // This fill is drawn last with no border, so it lies over the part of each thumb shape
        // that reaches into the selected range.
        CGRect selectedRect = new CGRect(leftX + x, y, rightX - leftX, height);
        RangeNavigatorUtil.DrawRectangle(ctx, selectedRect, RangeNavigator.SelectedOverlayColor, RangeNavigator.SelectedOverlayColor, 0);

    }
    void DrawOverlayAndLine(CGContext ctx, CGRect rect, CGPoint fromPoint, CGPoint toPoint, FTRangeNavigatorThumbStyle style)
    {
        // State is saved and restored so the stroke color, width and any dash pattern set here do
        // not carry over to the thumb drawing that follows.
        ctx.SaveState();
        RangeNavigatorUtil.DrawRectangle(ctx, rect, RangeNavigator.OverlayColor, RangeNavigator.OverlayColor, 0);
        ctx.SetStrokeColor(style.LineColor.CGColor);
        ctx.SetLineWidth((nfloat)style.LineWidth);
        ctx.MoveTo(fromPoint.X, fromPoint.Y);
        ctx.AddLineToPoint(toPoint.X, toPoint.Y);
        // Dashes are applied only when LineDashes is set; they take effect at StrokePath, so
        // setting them after the path is built still affects this line.
        if ((style.LineDashes != null))
        {
            RangeNavigatorUtil.DrawLineDash(ctx, style.LineDashes);
        }
        ctx.StrokePath();
        ctx.RestoreState();
    }
    static void DrawThumbInContext(CGContext ctx, CGRect rect, FTRangeNavigatorThumbStyle thumbStyle)
    {

        // Any shape value not listed falls through to the default shape, the same as Default.
        switch (thumbStyle.Shape)
        {
            case FTRangeNavigatorThumbShape.Default:
                RangeNavigatorUtil.DrawDefaultShape(ctx, rect, thumbStyle.BackgroundColor, thumbStyle.BorderColor, (nfloat)thumbStyle.BorderWidth);
                break;
            case FTRangeNavigatorThumbShape.Circle:
                RangeNavigatorUtil.DrawCircle(ctx, rect, thumbStyle.BackgroundColor, thumbStyle.BorderColor, (nfloat)thumbStyle.BorderWidth);
                break;
            case FTRangeNavigatorThumbShape.Square:
                RangeNavigatorUtil.DrawRectangle(ctx, rect, thumbStyle.BackgroundColor, thumbStyle.BorderColor, (nfloat)thumbStyle.BorderWidth);
                break;
            case FTRangeNavigatorThumbShape.Diamond:
                RangeNavigatorUtil.DrawDiamond(ctx, rect, thumbStyle.BackgroundColor, thumbStyle.BorderColor, (nfloat)thumbStyle.BorderWidth);
                break;
            case FTRangeNavigatorThumbShape.LeftArrow:
                RangeNavigatorUtil.DrawLeftArrow(ctx, rect, thumbStyle.BackgroundColor, thumbStyle.BorderColor, (nfloat)thumbStyle.BorderWidth);
                break;
            case FTRangeNavigatorThumbShape.RightArrow:
                RangeNavigatorUtil.DrawRightArrow(ctx, rect, thumbStyle.BackgroundColor, thumbStyle.BorderColor, (nfloat)thumbStyle.BorderWidth);
                break;
            default:
                RangeNavigatorUtil.DrawDefaultShape(ctx, rect, thumbStyle.BackgroundColor, thumbStyle.BorderColor, (nfloat)thumbStyle.BorderWidth);
                break;

        }

    }

    /// <summary>
    /// Centers the thumb on the line's x and on its vertical midpoint. Example: a width of 20 and
    /// height of 30 with a line from (60, 0) to (60, 100) give a thumb at (50, 35, 20, 30) and a
    /// hit frame of (46, 31, 28, 38), 4 points larger on each side. An override that skips
    /// SetLeftThumbFrame leaves the navigator's stored rect at its previous value.
    /// </summary>
    public virtual void DrawLeftThumbInContext(CGContext context, CGPoint startPoint, CGPoint endPoint)
    {
        var yPoint = ((double)((endPoint.Y + startPoint.Y) / 2));
        var leftThumbRect = new CGRect((double)(startPoint.X - RangeNavigator.LeftThumbStyle.Width / 2f), yPoint - (RangeNavigator.LeftThumbStyle.Height / 2d), RangeNavigator.LeftThumbStyle.Width, RangeNavigator.LeftThumbStyle.Height);
        DrawThumbInContext(context, leftThumbRect, RangeNavigator.LeftThumbStyle);
        SetLeftThumbFrame(new CGRect(leftThumbRect.Location.X - 4, leftThumbRect.Location.Y - 4, leftThumbRect.Size.Width + 8, leftThumbRect.Size.Height + 8));
    }
    /// <summary>
    /// Uses the same layout as the left thumb, but with RightThumbStyle, and updates
    /// RightThumbRect.
    /// </summary>
    public virtual void DrawRightThumbInContext(CGContext context, CGPoint startPoint, CGPoint endPoint)
    {
        var yPoint = ((double)((endPoint.Y + startPoint.Y) / 2));
        var rightThumbRect = new CGRect((double)(startPoint.X - RangeNavigator.RightThumbStyle.Width / 2f), yPoint - (RangeNavigator.RightThumbStyle.Height / 2d), RangeNavigator.RightThumbStyle.Width, RangeNavigator.RightThumbStyle.Height);
        DrawThumbInContext(context, rightThumbRect, RangeNavigator.RightThumbStyle);
        SetRightThumbFrame(new CGRect(rightThumbRect.Location.X - 4, rightThumbRect.Location.Y - 4, rightThumbRect.Size.Width + 8, rightThumbRect.Size.Height + 8));
    }
    /// <summary>
    /// Only stores the rect on the navigator; no drawing happens here.
    /// </summary>
    public void SetLeftThumbFrame(CGRect rect)
    {
        RangeNavigator.LeftThumbRect = rect;
    }
    public void SetRightThumbFrame(CGRect rect)
    {
        RangeNavigator.RightThumbRect = rect;
    }
}
