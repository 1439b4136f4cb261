/*
 * Six thumb shapes for the range navigator, including Default.
 */
using System;

namespace BriteZo.iOS
{
    public enum FTRangeNavigatorThumbShape
    {
        Default,
        Circle,
        Square,
        Diamond,
        LeftArrow,
        RightArrow
    }
}
