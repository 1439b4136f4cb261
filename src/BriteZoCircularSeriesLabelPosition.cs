/*
 * Five label positions for circular series, numbered 0 to 4.
 */
using System;

namespace BriteZo.iOS
{
    public enum BriteZoCircularSeriesLabelPosition
    {
        Inside,
        Outside,
        OutsideExtended,
        Inner,
        None
    }
}
