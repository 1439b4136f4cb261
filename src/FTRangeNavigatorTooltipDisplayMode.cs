/*
 * Whether the range navigator tooltip shows on demand or always.
 */
using System;

namespace BriteZo.iOS
{
    public enum FTRangeNavigatorTooltipDisplayMode
    {
        OnDemand,
        Always
    }
}
