using System;

namespace BriteZo.iOS
{
    public enum DoughnutCapStyle
    {
    }
}
