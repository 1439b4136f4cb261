/*
 * Auto-scrolling mode with two values, Start and End.
 */
using System;

namespace BriteZo.iOS
{
    public enum ChartAutoScrollingMode
    {
        Start,
        End
    }
}
