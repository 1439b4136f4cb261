using System;

namespace BriteZo.iOS
{
    public enum ChartSymbolType
    {
        Ellipse,
        Rectangle,
        Triangle,
        InvertedTriangle,
        Diamond,
        Pentagon,
        Hexagon,
        Cross,
        Plus
    }
}
