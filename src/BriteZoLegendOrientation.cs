using System;

namespace BriteZo.iOS
{
    public enum BriteZoLegendOrientation
    {
        Auto,
        Horizontal,
        Vertical,
        /// <summary>The same as <see cref="Auto"/>: follows the dock position.</summary>
        Automatic = Auto
    }
}
