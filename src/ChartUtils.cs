using System;

namespace BriteZo.iOS
{
    internal static class ChartUtils
    {
    }
}
