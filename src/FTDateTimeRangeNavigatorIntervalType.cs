using System;

namespace BriteZo.iOS
{
    public enum FTDateTimeRangeNavigatorIntervalType
    {
    }
}
