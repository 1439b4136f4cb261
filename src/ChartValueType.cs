using System;

namespace BriteZo.iOS
{
    public enum ChartValueType
    {
        Double,
        DateTime,
        String,
        TimeSpan,
        Logarithmic
    }
}
