/*
 * Six palette choices, None first at zero, Custom last at five.
 */
using System;

namespace BriteZo.iOS
{
    public enum BriteZoColorPalette
    {
        None,
        Metro,
        TomatoSpectrum,
        Pineapple,
        Natural,
        Custom
    }
}
