/*
 * Two choices for the scale's position: Inside or Outside.
 */
using System;

namespace BriteZo.iOS
{
    public enum FTRangeNavigatorScalePosition
    {
        Inside,
        Outside
    }
}
