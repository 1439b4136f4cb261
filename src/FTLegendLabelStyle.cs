using System;

namespace BriteZo.iOS
{
    /// <summary>
    /// Label style of legend items; the legend sets its colour and font.
    /// </summary>
    public class FTLegendLabelStyle : FTLabelStyle
    {
    }
}
