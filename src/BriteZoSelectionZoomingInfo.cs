namespace BriteZo.iOS
{
    /// <summary>
    /// Represents the selection zooming notify info class.
    /// </summary>
    public class BriteZoSelectionZoomingInfo : BriteZoSelectionZoomInfo
    {
    }
}
