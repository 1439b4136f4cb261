/*
 * Axis label alignment with three values: Start, Center, End.
 */
using System;

namespace BriteZo.iOS
{
    public enum ChartAxisLabelAlignment
    {
        Start,
        Center,
        End
    }
}
