/*
 * Lists the three modes of an error bar: both, horizontal or vertical.
 */
using System;

namespace BriteZo.iOS
{
    public enum ErrorBarMode
    {
        Both,
        Horizontal,
        Vertical
    }
}
