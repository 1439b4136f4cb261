using System;

namespace BriteZo.iOS
{
    public class BriteZoTrendline
    {
    }
}
