/*
 * Names eight date and time units, ordered from years down to seconds.
 */
using System;

namespace BriteZo.iOS
{
    public enum FTDateTimeRangeNavigatorIntervalType
    {
        Year,
        Quarter,
        Month,
        Week,
        Day,
        Hour,
        Minute,
        Second
    }
}
