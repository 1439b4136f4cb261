/*
 * A single label intersect action, Hide, whose value is zero.
 */
using System;

namespace BriteZo.iOS
{
    public enum BriteZoAxisLabelsIntersectAction
    {
        Hide
    }
}
