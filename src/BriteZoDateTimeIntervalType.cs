/*
 * Eight interval units, Auto at zero, then Years down to Milliseconds.
 */
using System;

namespace BriteZo.iOS
{
    public enum BriteZoDateTimeIntervalType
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
