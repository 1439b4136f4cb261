/*
 * Eleven marker shapes, Ellipse first at zero, ending with HorizontalLine and VerticalLine.
 */
using System;

namespace BriteZo.iOS
{
    public enum BriteZoDataMarkerType
    {
        Ellipse,
        Square,
        Triangle,
        InvertedTriangle,
        Diamond,
        Pentagon,
        Hexagon,
        Cross,
        Plus,
        HorizontalLine,
        VerticalLine
    }
}
