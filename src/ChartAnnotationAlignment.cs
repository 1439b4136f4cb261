/*
 * Annotation alignment values: Start, Center or End.
 */
using System;

namespace BriteZo.iOS
{
    public enum ChartAnnotationAlignment
    {
        Start,
        Center,
        End
    }
}
