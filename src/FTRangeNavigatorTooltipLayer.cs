/*
 * Draws the start and end date labels of the range selector beside its two drag handles. Each draw
 * first runs MeasureTooltipFrames, which formats the view range's start and end dates, sizes each
 * label from its text, font and margins, and chooses for each label which side of its handle it
 * sits on and whether one label drops below the other. The results are kept in the rect, text and
 * side fields, which DrawInContext hands to the two virtual draw methods. Both of those share one
 * static routine that paints the background with a pointer and then the text, so measuring must
 * come before drawing in every pass.
 */
using CoreAnimation;
using CoreGraphics;
using System.Runtime.CompilerServices;
using Foundation;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Represents a custom CALayer class to draw left and right tooltip in view range navigator.
    /// </summary>
    public class FTRangeNavigatorTooltipLayer : CALayer
    {
        #region Fields

        /// <summary>
        /// Member variable declaration for the property <see cref="RangeNavigator"/>.
        /// </summary>
        private FTDateTimeRangeNavigator _rangeNavigator;

        /// <summary>
        /// True when the end label no longer fits right of the right handle and has been flipped to
        /// sit left of it; reset to false at the start of each measurement.
        /// </summary>
        bool _isRightTooltipOnLeft;

        /// <summary>
        /// True while the start label sits left of the left handle, its usual place; set false when
        /// that would cross the left margin.
        /// </summary>
        bool _isLeftTooltipOnLeft;

        /// <summary>
        /// Defines the left tooltip rect.
        /// </summary>
        CGRect _leftTooltipRect;

        /// <summary>
        /// Defines the right tooltip rect.
        /// </summary>
        CGRect _rightTooltipRect;

        /// <summary>
        /// Start date text formatted during measurement, so the drawn text matches the text that
        /// was sized.
        /// </summary>
        NSString _leftTooltipText;

        /// <summary>
        /// End date text formatted during measurement from ViewRangeEnd.
        /// </summary>
        NSString _rightTooltipText;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the value of RangeNavigator.
        /// </summary>
		internal FTDateTimeRangeNavigator RangeNavigator
        {
            // Must be assigned before the layer draws, because measuring and drawing read
            // positions, margins, dates and styles from it.
            get => _rangeNavigator;
            set => _rangeNavigator = value;
        }
        #endregion

        /// <inheritdoc/>
        public override void DrawInContext(CGContext ctx)
        {
            // Measuring first fills the rects, texts and side flags that the two draw calls below
            // read; drawing without it would use the previous pass's layout.
            MeasureTooltipFrames();
            DrawLeftTooltipInContext(ctx, _leftTooltipText, _rangeNavigator.LeftThumbPosition, _leftTooltipRect);
            DrawRightTooltipInContext(ctx, _rightTooltipText, _rangeNavigator.RightThumbPosition, _rightTooltipRect);
        }
        #region MeasureTooltipFrames
        /// <summary>
        /// For a label on the left of its handle, the pointer is placed at the rect's top right
        /// corner and the box moves left by the corner radius; otherwise the pointer is at the top
        /// left and the box moves right. Example: rect X 100, width 40, on the left, gives pointer
        /// (140, Y) and box X 94; on the right it gives pointer (100, Y) and box X 106.
        /// </summary>
        static void DrawTooptipInContext(CGContext ctx, CGRect rect, string text, FTRangeNavigatorTooltipStyle style, bool isOnLeft)
        {
            //define tooltip pointer length
            float tooltipPointerLength = 2f;
            // The corner radius is also the horizontal shift applied to the box, so the rounded
            // corner stays clear of the pointer point.
            float tooltipCornerRadius = 6f;
            //Initialize pointer position.
            BriteZoElementPosition position = BriteZoElementPosition.Left;
            CGPoint pointerPoint = new CGPoint();
            //By default the tooltip is on left.
            if (isOnLeft)
            {
                position = BriteZoElementPosition.Left;
                pointerPoint = new CGPoint(rect.Location.X + rect.Size.Width, rect.Location.Y);
                rect = new CGRect(rect.Location.X - tooltipCornerRadius, rect.Location.Y, rect.Size.Width, rect.Size.Height);
            }
            //if the isRight tooltip on left is true then tooltip is on the right.
            else
            {
                position = BriteZoElementPosition.Right;
                pointerPoint = new CGPoint(rect.Location.X, rect.Location.Y);
                rect = new CGRect(rect.Location.X + tooltipCornerRadius, rect.Location.Y, rect.Size.Width, rect.Size.Height);
            }
            //Draw left and right tooltip.
            //Initialize UIgraphics with context.
            UIGraphics.PushContext(ctx);
            //Draw label background.
            DrawingContext.DrawLabelBackground(rect, pointerPoint, style.BackgroundColor, style.BorderColor, style.BorderWidth, position, tooltipCornerRadius, tooltipPointerLength);
            // The context is popped before the text is drawn because DrawTextInContext pushes the
            // same context again itself.
            UIGraphics.PopContext();
            // Draws the label text.
            DrawTextInContext(ctx, new CGPoint(rect.Location.X + style.Margin.Left, rect.Location.Y + style.Margin.Top), text, style);
        }

        static void DrawTextInContext(CGContext ctx, CGPoint point, string text, FTRangeNavigatorTooltipStyle labelStyle)
        {
            // The text is converted to NSString so the UIKit DrawString method can draw it with
            // the style's font and text color.
            NSString displayText = (NSString)text;
            // Pushing the Core Graphics context makes it current, so the UIKit string drawing
            // below lands in this layer's context.
            UIGraphics.PushContext(ctx);
            CGPoint drawPoint = point;
            displayText.DrawString(drawPoint, new UIStringAttributes { Font = labelStyle.Font, ForegroundColor = labelStyle.TextColor });
            UIGraphics.PopContext();
        }

        void MeasureTooltipFrames()
        {
            bool moveRight = false;
            // Default layout: the start label sits left of the left handle and the end label right
            // of the right handle; the checks below flip either one only when it would leave the
            // drawable area.
            _isLeftTooltipOnLeft = true;
            _isRightTooltipOnLeft = false;
            // Both formatters take the navigator's locale on every measurement, so a locale change
            // shows up in the next draw.
            _rangeNavigator.LeftTooltipStyle.LabelFormatter.Locale = RangeNavigator.Locale;
            _rangeNavigator.RightTooltipStyle.LabelFormatter.Locale = RangeNavigator.Locale;
            var sizeLeft = new NSString(_rangeNavigator.LeftTooltipStyle.LabelFormatter.ToString(_rangeNavigator.ViewRangeStart)).GetSizeUsingAttributes(new UIStringAttributes { Font = _rangeNavigator.LeftTooltipStyle.Font });
            UIEdgeInsets marginLeft = _rangeNavigator.LeftTooltipStyle.Margin;
            // Label size is text size plus margins; with the default margins of 2 on the left and
            // right and 0 on the top and bottom, a 50 by 12 text gives a 54 by 12 label.
            var leftHeight = sizeLeft.Height + marginLeft.Bottom + marginLeft.Top;
            var leftWidth = sizeLeft.Width + marginLeft.Left + marginLeft.Right;
            var sizeRight = new NSString(_rangeNavigator.RightTooltipStyle.LabelFormatter.ToString(_rangeNavigator.ViewRangeEnd)).GetSizeUsingAttributes(new UIStringAttributes { Font = _rangeNavigator.RightTooltipStyle.Font });
            UIEdgeInsets marginRight = _rangeNavigator.RightTooltipStyle.Margin;
            var rightHeight = sizeRight.Height + marginRight.Bottom + marginRight.Top;
            var rightWidth = sizeRight.Width + marginRight.Left + marginRight.Right;
            // The start label's right edge is placed at the left handle.
            var leftpos = _rangeNavigator.LeftThumbPosition - leftWidth;
            var rightpos = _rangeNavigator.RightThumbPosition;
            var topPos = _rangeNavigator.ContentContainer.Bounds.Location.Y;
            var yPos = topPos;
            // Example: left handle at 50, label width 60, left margin 10 gives leftpos -10, which
            // is below 10, so the label flips to start at 50, right of the handle.
            if (leftpos < _rangeNavigator.MarginLeft)
            {
                _isLeftTooltipOnLeft = false;
                leftpos = _rangeNavigator.LeftThumbPosition;
            }
            // The end label flips to end at the right handle when its right edge would pass the
            // frame width minus the right margin; moveRight records that flip for the overlap
            // step.
            if ((rightpos + rightWidth) > Frame.Size.Width - _rangeNavigator.MarginRight)
            {
                moveRight = true;
                _isRightTooltipOnLeft = true;
                rightpos = _rangeNavigator.RightThumbPosition - rightWidth;
            }
            // When the labels touch or overlap, one of them drops below the other by the other's
            // height plus 2. If the end label flipped, the start label moves down (yPos);
            // otherwise the end label moves down (topPos). Example: start label at 50 with width
            // 60 and end label at 90 gives 110 >= 90, so without a flip the end label drops by the
            // start label's height plus 2.
            if ((leftpos + leftWidth) >= rightpos)
            {
                if (moveRight)
                {
                    yPos = _rangeNavigator.ContentContainer.Bounds.Location.Y + rightHeight + 2;
                }
                else
                {
                    topPos = _rangeNavigator.ContentContainer.Bounds.Location.Y + leftHeight + 2;
                }
            }
            // The start label uses yPos and the end label uses topPos; both equal the content
            // container's top unless the overlap step lowered one of them.
            _leftTooltipRect = new CGRect(leftpos, yPos, leftWidth, leftHeight);
            _rightTooltipRect = new CGRect(rightpos, topPos, rightWidth, rightHeight);
            // The dates are formatted again with the same formatters, so the stored text equals
            // the text measured above.
            _leftTooltipText = new NSString(_rangeNavigator.LeftTooltipStyle.LabelFormatter.ToString(_rangeNavigator.ViewRangeStart));
            _rightTooltipText = new NSString(_rangeNavigator.RightTooltipStyle.LabelFormatter.ToString(_rangeNavigator.ViewRangeEnd));
        }
        #endregion

        #region DrawLeftAndRightTooltips
        /// <summary>
        /// Draws a left tooltip based on the axis thumb position.
        /// </summary>
        /// <param name="context">The Context to draw the graphics.</param>
        /// <param name="text">Indicates the text to draw within the tooltip.</param>
        /// <param name="position">Indicates the position of X coordinate for tooltip.</param>
        /// <param name="rect">Indicates the frame value of tooltip layer.</param>
        public virtual void DrawLeftTooltipInContext(CGContext context, string text, double position, CGRect rect)
        {
            // Draws with the side chosen by the last measurement; an override that skips this call
            // must draw the start label itself.
            DrawTooptipInContext(context, rect, text, _rangeNavigator.LeftTooltipStyle, _isLeftTooltipOnLeft);
        }

        /// <summary>
        /// Draws a right tooltip based on the axis thumb position.
        /// </summary>
        /// <param name="context">The Context to draw the graphics.</param>
        /// <param name="text">Indicates the text to draw within the tooltip.</param>
        /// <param name="position">Indicates the position of X coordinate for tooltip.</param>
        /// <param name="rect">Indicates the frame value of tooltip layer.</param>
        public virtual void DrawRightTooltipInContext(CGContext context, string text, double position, CGRect rect)
        {
            // Same routine as the left label, fed the end label's style and side flag.
            DrawTooptipInContext(context, rect, text, _rangeNavigator.RightTooltipStyle, _isRightTooltipOnLeft);
        }
        #endregion
    }
}
