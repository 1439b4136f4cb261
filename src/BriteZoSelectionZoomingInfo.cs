namespace BriteZo.iOS
{
    /// <summary>
    /// Represents the selection zooming notify info class, which can cancel the zoom.
    /// </summary>
    public class BriteZoSelectionZoomingInfo : BriteZoSelectionZoomInfo
    {
        #region Properties

        public bool Cancel { get; set; }

        #endregion Properties
    }
}
