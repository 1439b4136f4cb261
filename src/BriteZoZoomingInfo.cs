using System;

namespace BriteZo.iOS
{
    public class BriteZoZoomingInfo
    {
    }
}
