/*
 * Two label placements, OnTicks at zero and BetweenTicks at one.
 */
using System;

namespace BriteZo.iOS
{
    public enum BriteZoLabelPlacement
    {
        OnTicks,
        BetweenTicks
    }
}
