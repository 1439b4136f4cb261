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
            var context = CGContext.CreateRecording(new CGRect(0, 0, 100, 100));

            RangeNavigatorUtil.DrawDiamond(context, new CGRect(10, 20, 20, 40), UIColor.Green, UIColor.Black, 2);

            var path = context.Commands.Single(c => c.Kind == "FillStrokePath");
            Assert.Equal(new CGRect(10, 20, 20, 40), path.Rect);
            Assert.Contains(new CGPoint(30, 40), path.Points);
            Assert.Contains(new CGPoint(20, 60), path.Points);
            Assert.Equal(UIColor.Green.CGColor.ToString(), path.FillColor.ToString());
            Assert.Equal(2, (double)path.LineWidth);
        }
    }
}
