/*
 * Thirteen legend icons: SeriesType at zero, eleven shapes, then None last at twelve.
 */
using System;

namespace BriteZo.iOS
{
    public enum BriteZoLegendIcon
    {
        SeriesType,
        Rectangle,
        HorizontalLine,
        VerticalLine,
        Circle,
        Diamond,
        Pentagon,
        Triangle,
        InvertedTriangle,
        Cross,
        Plus,
        Hexagon,
        None
    }
}
