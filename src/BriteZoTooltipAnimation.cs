/*
 * Two tooltip animations, Pop at zero and Fade at one.
 */
using System;

namespace BriteZo.iOS
{
    public enum BriteZoTooltipAnimation
    {
        Pop,
        Fade
    }
}
