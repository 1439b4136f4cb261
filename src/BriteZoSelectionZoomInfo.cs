using Foundation;

namespace BriteZo.iOS
{
    /// <summary>
    /// Represents the selection zoom notify info class.
    /// </summary>
    public class BriteZoSelectionZoomInfo : NSObject
    {
    }
}
