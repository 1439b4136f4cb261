/*
 * Lists the five curve forms a trendline can fit.
 */
using System;

namespace BriteZo.iOS
{
    public enum FTTrendlineType
    {
        Linear,
        Exponential,
        Power,
        Logarithmic,
        Polynomial
    }
}
