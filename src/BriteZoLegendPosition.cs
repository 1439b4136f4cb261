/*
 * Five legend positions: Top, Bottom, Left, Right, then Float at four.
 */
using System;

namespace BriteZo.iOS
{
    public enum BriteZoLegendPosition
    {
        Top,
        Bottom,
        Left,
        Right,
        Float
    }
}
