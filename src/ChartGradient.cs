using System;
using CoreGraphics;

namespace BriteZo.iOS
{
    /// <summary>
    /// A gradient ready for drawing: the stop colours and their offsets (0 to 1), in stop order,
    /// as parallel arrays.
    /// </summary>
    public class ChartGradient
    {
        internal ChartGradient(CGColor[] colors, nfloat[] offsets)
        {
            Colors = colors;
            Offsets = offsets;
        }

        internal CGColor[] Colors { get; }

        internal nfloat[] Offsets { get; }
    }
}
