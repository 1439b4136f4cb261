/*
 * Declares the three PieGroupMode choices: Value, Percentage and Angle.
 */
using System;

namespace BriteZo.iOS
{
    public enum PieGroupMode
    {
        Value,
        Percentage,
        Angle
    }
}
