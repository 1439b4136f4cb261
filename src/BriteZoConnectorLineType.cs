/*
 * Two connector line kinds, Line at zero and StraightLine at one.
 */
using System;

namespace BriteZo.iOS
{
    public enum BriteZoConnectorLineType
    {
        Line,
        StraightLine
    }
}
