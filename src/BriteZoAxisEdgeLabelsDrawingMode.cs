/*
 * A single edge-label drawing mode, Center, whose value is zero.
 */
using System;

namespace BriteZo.iOS
{
    public enum BriteZoAxisEdgeLabelsDrawingMode
    {
        Center
    }
}
