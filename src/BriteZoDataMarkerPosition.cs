/*
 * Three marker positions, Top, Center and Bottom, numbered 0 to 2.
 */
using System;

namespace BriteZo.iOS
{
    public enum BriteZoDataMarkerPosition
    {
        Top,
        Center,
        Bottom
    }
}
