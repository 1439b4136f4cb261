/*
 * Lists five ways of sizing an error bar, from fixed to custom.
 */
using System;

namespace BriteZo.iOS
{
    public enum ErrorBarType
    {
        Fixed,
        Percentage,
        StandardDeviation,
        StandardErrors,
        Custom
    }
}
