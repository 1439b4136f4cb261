using Foundation;

namespace BriteZo.iOS
{
    /// <summary>
    /// Represents the zoom notify info class.
    /// </summary>
    public class BriteZoZoomInfo : NSObject
    {
    }
}
