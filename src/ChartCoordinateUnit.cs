using System;

namespace BriteZo.iOS
{
    public enum ChartCoordinateUnit
    {
        Axis,
        Pixels,
        /// <summary>Axis values: the same unit as <see cref="Axis"/>.</summary>
        Values = Axis
    }
}
