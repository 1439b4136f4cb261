/*
 * Four data marker label positions, Auto first with value zero.
 */
using System;

namespace BriteZo.iOS
{
    public enum BriteZoDataMarkerLabelPosition
    {
        Auto,
        Inner,
        Center,
        Outer
    }
}
