using System;

namespace BriteZo.iOS
{
    public enum BriteZoLegendIcon
    {
        Circle,
        None
    }
}
