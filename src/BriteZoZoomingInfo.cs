namespace BriteZo.iOS
{
    /// <summary>
    /// Represents the zooming notify info class, which can cancel the zoom.
    /// </summary>
    public class BriteZoZoomingInfo : BriteZoZoomInfo
    {
        #region Properties

        public bool Cancel { get; set; }

        #endregion Properties
    }
}
