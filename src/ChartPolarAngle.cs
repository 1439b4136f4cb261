using System;

namespace BriteZo.iOS
{
    public enum ChartPolarAngle
    {
        Rotate0,
        Rotate90,
        Rotate180,
        Rotate270
    }
}
