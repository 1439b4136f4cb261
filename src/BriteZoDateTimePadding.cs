/*
 * Eight date-time padding modes, from Auto at zero to Additional at seven.
 */
using System;

namespace BriteZo.iOS
{
    public enum BriteZoDateTimePadding
    {
        Auto,
        None,
        Round,
        RoundStart,
        RoundEnd,
        PrependInterval,
        AppendInterval,
        Additional
    }
}
