using System;

namespace BriteZo.iOS
{
    public enum ChartScatterShapeType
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
