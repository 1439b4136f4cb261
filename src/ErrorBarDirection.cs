/*
 * Lists the three directions an error bar can take: both, plus or minus.
 */
using System;

namespace BriteZo.iOS
{
    public enum ErrorBarDirection
    {
        Both,
        Plus,
        Minus
    }
}
