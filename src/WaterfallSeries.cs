using System;

namespace BriteZo.iOS
{
    public class WaterfallSeries
    {
    }
}
