using System;

namespace BriteZo.iOS
{
    public enum BriteZoLabelPlacement
    {
        BetweenTicks
    }
}
