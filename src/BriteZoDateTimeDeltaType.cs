/*
 * Eight delta units, Auto at zero, then Years down to Milliseconds.
 */
using System;

namespace BriteZo.iOS
{
    public enum BriteZoDateTimeDeltaType
    {
        Auto,
        Years,
        Months,
        Days,
        Hours,
        Minutes,
        Seconds,
        Milliseconds
    }
}
