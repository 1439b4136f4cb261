using System;

namespace BriteZo.iOS
{
    public enum ChartTextWrapMode
    {
        WordWrap
    }
}
