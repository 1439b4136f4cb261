/*
 * Four element positions, Left, Top, Right and Bottom, numbered 0 to 3.
 */
using System;

namespace BriteZo.iOS
{
    public enum BriteZoElementPosition
    {
        Left,
        Top,
        Right,
        Bottom
    }
}
