/*
 * Names the two places a legend can take: outside or inside.
 */
using System;

namespace BriteZo.iOS
{
    public enum LegendPosition
    {
        Outside,
        Inside
    }
}
