/*
 * Declares the four SplineType choices: Natural, Monotonic, Cardinal and Clamped.
 */
using System;

namespace BriteZo.iOS
{
    public enum SplineType
    {
        Natural,
        Monotonic,
        Cardinal,
        Clamped
    }
}
