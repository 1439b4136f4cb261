using System;

namespace BriteZo.iOS
{
    public enum DoughnutCapStyle
    {
        BothFlat,
        BothCurve,
        StartCurve,
        EndCurve,
        Flat
    }
}
