using System;

namespace BriteZo.iOS
{
    public enum BriteZoDataMarkerType
    {
    }
}
