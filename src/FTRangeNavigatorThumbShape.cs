using System;

namespace BriteZo.iOS
{
    public enum FTRangeNavigatorThumbShape
    {
    }
}
