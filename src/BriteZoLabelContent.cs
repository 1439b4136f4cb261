/*
 * Three label content choices, YValue at zero, then XValue and Percentage.
 */
using System;

namespace BriteZo.iOS
{
    public enum BriteZoLabelContent
    {
        YValue,
        XValue,
        Percentage
    }
}
