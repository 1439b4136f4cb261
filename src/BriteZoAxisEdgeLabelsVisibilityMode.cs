/*
 * Two edge-label visibility modes, Visible at zero, AlwaysVisible at one.
 */
using System;

namespace BriteZo.iOS
{
    public enum BriteZoAxisEdgeLabelsVisibilityMode
    {
        Visible,
        AlwaysVisible
    }
}
