/*
 * Inside or Outside placement of an axis element, valued 0 and 1.
 */
using System;

namespace BriteZo.iOS
{
    public enum BriteZoAxisElementPosition
    {
        Inside,
        Outside
    }
}
