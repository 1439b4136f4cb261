/*
 * Renders a range navigator whose left thumb is a green diamond with a border of 2, then finds the
 * one green fill-and-stroke path the host records. The test checks that the path's bounding rect
 * is the thumb rect inset by 4 on every side, that it passes through the midpoints of the right
 * and bottom edges, and that its line width is the border width.
 */
using System.Linq;
using BriteZo.iOS;
using CoreGraphics;
using UIKit;
using Xunit;

namespace BriteZo.iOS.Tests
{
    public class RangeNavigatorThumbShapeTests
    {
        [Fact]
        public void DiamondThumbIsFilledAndStrokedThroughTheMidpointsOfItsRect()
        {
            var navigator = new FTDateTimeRangeNavigator { Frame = new CGRect(0, 0, 400, 120) };
            navigator.LeftThumbStyle.Shape = FTRangeNavigatorThumbShape.Diamond;
            navigator.LeftThumbStyle.BackgroundColor = UIColor.Green;
            navigator.LeftThumbStyle.BorderWidth = 2;

            // Single fails if no green fill-and-stroke command is recorded, or more than one, so
            // the whole diamond must come from one command.
            var path = UIHost.Render(navigator).Commands.Single(c => c.Kind == "FillStrokePath" && c.FillColor.ToString() == UIColor.Green.CGColor.ToString());

            var thumb = navigator.LeftThumbRect;
            // Moving each edge in by 4 shrinks the width and height by 8 each.
            var rect = new CGRect(thumb.X + 4, thumb.Y + 4, thumb.Width - 8, thumb.Height - 8);
            Assert.Equal(rect, path.Rect);
            Assert.Contains(new CGPoint(rect.Right, rect.GetMidY()), path.Points);
            Assert.Contains(new CGPoint(rect.GetMidX(), rect.Bottom), path.Points);
            Assert.Equal(2, (double)path.LineWidth);
        }
    }
}
