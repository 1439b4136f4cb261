using System;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Small conversions that the axes and series share.
    /// </summary>
    internal static class ChartExtensionUtils
    {
        internal static void SetVisibility(this UIView view, bool visible)
        {
            view.Hidden = !visible;
        }

        internal static DateTime FromOADate(this double value)
        {
            return DateTime.FromOADate(value);
        }
    }
}
