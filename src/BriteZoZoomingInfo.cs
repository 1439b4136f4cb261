namespace BriteZo.iOS
{
    /// <summary>
    /// Represents the zooming notify info class.
    /// </summary>
    public class BriteZoZoomingInfo : BriteZoZoomInfo
    {
    }
}
