/*
 * Paints the date-scale strip of a range navigator as a row of cells, one per label. Each cell
 * spans the x positions stored at indexes i and i+1 of LabelPositions and gets a tick on its left
 * edge. A cell uses the selected style when its date interval, taken from LabelDates at i and i+1,
 * overlaps the navigator's view range, and the plain style from ScaleStyle otherwise. Labels,
 * LabelPositions and LabelDates are parallel arrays the caller fills before drawing, so the
 * position and date lists need one more entry than the cells drawn. Disposing the layer disposes
 * every label it holds.
 */
using CoreAnimation;
using CoreGraphics;
using Foundation;
using UIKit;

namespace BriteZo.iOS;

internal class FTRangeNavigatorLabelLayer : CALayer
{
    /// <summary>
    /// Parallel arrays indexed by cell; _labelPositions and _labelDates hold boundaries, so entry
    /// i+1 closes cell i.
    /// </summary>
    NSMutableArray _labels;
    NSMutableArray _labelPositions;
    FTRangeNavigatorScaleStyle _scaleStyle;
    FTDateTimeRangeNavigator _rangeNavigator;
    NSMutableArray _labelDates;
    internal FTDateTimeRangeNavigator RangeNavigator
    {
        get { return _rangeNavigator; }
        set { _rangeNavigator = value; }
    }
    internal FTRangeNavigatorScaleStyle ScaleStyle
    {
        get { return _scaleStyle; }
        set { _scaleStyle = value; }
    }
    internal NSMutableArray LabelPositions
    {
        get { return _labelPositions; }
        set { _labelPositions = value; }
    }
    internal NSMutableArray Labels
    {
        get { return _labels; }
        set { _labels = value; }
    }
    internal NSMutableArray LabelDates
    {
        get { return _labelDates; }
        set { _labelDates = value; }
    }
    public override void DrawInContext(CGContext ctx)
    {
        for (nuint i = 0; i < _labels?.Count; i++)
        {
            // Only indexes that have a following boundary are drawn, so a label without an i+1
            // position is skipped.
            if (i < LabelPositions?.Count - 1)
            {
                var label = _labels?.GetItem<FTRangeNavigatorLabel>(i);
                var text = new NSString(label?.Text);
                // Hidden labels get neither a cell nor a tick.
                if (label.IsVisible)
                {
                    //We use NSNumbers to store the label position since we are not able to insert structs into a NSMutableArray
                    var start = LabelPositions.GetItem<NSNumber>(i).DoubleValue;
                    var end = LabelPositions.GetItem<NSNumber>(i + 1).DoubleValue;

                    //Labels don't change in size when selected but the font changes. Take the wider font to be sure that both labels will fit into the rect
                    var fixedWidth = text.GetSizeUsingAttributes(new UIStringAttributes() { Font = ScaleStyle.LabelFont }).Width;
                    var fixedSelectedWidth = text.GetSizeUsingAttributes(new UIStringAttributes() { Font = ScaleStyle.SelectedLabelFont }).Width;

                    // The text is measured in both fonts so the fit test below gives the same
                    // answer whether or not the cell is selected.
                    var maxWidth = fixedWidth > fixedSelectedWidth ? fixedWidth : fixedSelectedWidth;
                    
                    CGRect labelRect = new CGRect();
                    // This is an overlap test on half-open intervals. The cell is selected when
                    // the view start or view end falls inside [date i, date i+1), or when the
                    // cell's start date falls inside [view start, view end). Example: a cell
                    // covering days 10 to 20 with a view from day 15 to 40 passes the first test.
                    if (IsDateBetween(RangeNavigator?.ViewRangeStart, LabelDates?.GetItem<NSDate>(i), LabelDates?.GetItem<NSDate>(i + 1)) ||
                        IsDateBetween(RangeNavigator?.ViewRangeEnd, LabelDates?.GetItem<NSDate>(i), LabelDates?.GetItem<NSDate>(i + 1)) ||
                        IsDateBetween(LabelDates?.GetItem<NSDate>(i), RangeNavigator?.ViewRangeStart, RangeNavigator?.ViewRangeEnd))
                    {
                        labelRect = new CGRect(start, 0, end - start, Frame.Size.Height);

                        RangeNavigatorUtil.DrawRectangle(ctx, labelRect, ScaleStyle?.SelectedLabelBackgroundColor, ScaleStyle?.SelectedLabelBorderColor, (nfloat)ScaleStyle?.SelectedLabelBorderWidth);
                        DrawTextInContext(ctx, start, end, ScaleStyle?.SelectedLabelFont, text, ScaleStyle.SelectedLabelMargin, maxWidth, ScaleStyle?.SelectedLabelTextColor, ScaleStyle.SelectedLabelTextAlignment);
                    }
                    else
                    {
                        labelRect = new CGRect(start, 0, end - start, Frame.Size.Height);

                        RangeNavigatorUtil.DrawRectangle(ctx, labelRect, ScaleStyle?.LabelBackgroundColor, ScaleStyle?.LabelBorderColor, (nfloat)ScaleStyle?.LabelBorderWidth);
                        DrawTextInContext(ctx, start, end, ScaleStyle?.LabelFont, text, ScaleStyle.LabelMargin, maxWidth, ScaleStyle?.LabelTextColor, ScaleStyle.LabelTextAlignment);
                    }

                    // The tick marks the cell's left boundary, so the final boundary position
                    // never gets a tick.
                    var tickStartPoint = new CGPoint(x: start, y: 0);
                    var tickEndPoint = new CGPoint(x: start, y: Frame.Size.Height);
                    DrawTicks(ctx, tickStartPoint, tickEndPoint, ScaleStyle?.TickColor, (float)ScaleStyle?.TickWidth);
                }
            }
        }
    }
    /// <summary>
    /// Places text horizontally inside [start, end] by alignment and vertically at margin.Top.
    /// Example with start 0, end 50, width 20 and margins of 4: Right gives x 26, Left gives x 4,
    /// and Center gives 25 − 10 + 4 − 4 = 15.
    /// </summary>
    static void DrawTextInContext(CGContext context, double start, double end, UIFont font, NSString text, UIEdgeInsets margin, double textWidth, UIColor textColor, UITextAlignment textAlignment)
    {
        double x;
        switch (textAlignment)
        {
            case UITextAlignment.Right:
                x = end - textWidth - margin.Right;
                break;
            case UITextAlignment.Left:
                x = start + margin.Left;
                break;
            default:
                x = (end + start) / 2 - textWidth / 2 + margin.Left - margin.Right;
                break;
        }

        // Text is drawn only when its width is strictly smaller than the cell; margins are left
        // out of this test, so text can touch the cell edges.
        if ((textWidth) < (end - start))
        {
            // NSString.DrawString draws into UIKit's current context, so the Core Graphics context
            // is pushed for the call and popped afterwards.
            UIGraphics.PushContext(context);
            text.DrawString(new CGPoint(x, margin.Top), new UIStringAttributes() { Font = font, ForegroundColor = textColor });
            UIGraphics.PopContext();
        }
    }

    static void DrawTicks(CGContext context, CGPoint fromPoint, CGPoint toPoint, UIColor lineColor, float lineWidth)
    {
        context.SetStrokeColor(lineColor.CGColor);
        context.SetLineWidth(lineWidth);
        context.MoveTo(fromPoint.X, fromPoint.Y);
        context.AddLineToPoint(toPoint.X, toPoint.Y);
        context.StrokePath();
    }
    /// <summary>
    /// The start is inclusive and the end exclusive: Descending or Same means date is at or after
    /// viewRangeStart, and a Compare value of -1 (Ascending) means date is before viewRangeEnd.
    /// </summary>
    static bool IsDateBetween(NSDate date, NSDate viewRangeStart, NSDate viewRangeEnd)
    {
        return (date.Compare(viewRangeStart) == NSComparisonResult.Descending || date.Compare(viewRangeStart) == NSComparisonResult.Same) && (long)date.Compare(viewRangeEnd) == -1;
    }
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        // Each label is disposed before the array is emptied and the reference dropped, so a later
        // DrawInContext sees a null Labels and its loop draws nothing.
        if (Labels != null)
        {
            for (nuint i = 0; i < Labels.Count; i++)
            {
                Labels.GetItem<FTRangeNavigatorLabel>(i).Dispose();
            }
            Labels.RemoveAllObjects();
            Labels = null;
        }
    }
}
