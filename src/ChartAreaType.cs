/*
 * Kind of chart area: none, cartesian or polar.
 */
using System;

namespace BriteZo.iOS
{
    public enum ChartAreaType
    {
        None,
        Cartesian,
        Polar
    }
}
