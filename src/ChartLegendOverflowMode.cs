using System;

namespace BriteZo.iOS
{
    public enum ChartLegendOverflowMode
    {
        Wrap,
        Scroll
    }
}
