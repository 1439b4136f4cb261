using System;

namespace BriteZo.iOS
{
    public class FTLegendLabelStyle
    {
    }
}
