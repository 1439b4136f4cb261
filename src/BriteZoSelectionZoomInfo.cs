using CoreGraphics;
using Foundation;

namespace BriteZo.iOS
{
    /// <summary>
    /// Represents the selection zoom notify info class.
    /// </summary>
    public class BriteZoSelectionZoomInfo : NSObject
    {
        #region Properties

        public BriteZoZoomPanState State { get; internal set; }

        public CGRect SelectedRect { get; internal set; }

        #endregion Properties
    }
}
