using System;

namespace BriteZo.iOS
{
    public enum BriteZoCircularSeriesLabelPosition
    {
    }
}
