/*
 * Three box plot modes, numbered from zero in declaration order.
 */
using System;

namespace BriteZo.iOS
{
    public enum BoxPlotMode
    {
        Exclusive,
        Inclusive,
        Normal
    }
}
