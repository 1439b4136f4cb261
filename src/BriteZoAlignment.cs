/*
 * Three alignments; the trackball moves axis labels back half their size for Near, not at all for
 * Center, forward for Far.
 */
using System;

namespace BriteZo.iOS
{
    public enum BriteZoAlignment
    {
        Near,
        Center,
        Far
    }
}
