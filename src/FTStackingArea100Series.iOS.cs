/*
 * Declares a stacking area series that adds nothing to FTStackingAreaSeries.
 */
using CoreAnimation;
using CoreGraphics;
using UIKit;

namespace BriteZo.iOS
{
    public class FTStackingArea100Series : FTStackingAreaSeries
    {
    }
}
