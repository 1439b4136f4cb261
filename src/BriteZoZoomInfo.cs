using Foundation;

namespace BriteZo.iOS
{
    /// <summary>
    /// Represents the zoom notify info class.
    /// </summary>
    public class BriteZoZoomInfo : NSObject
    {
        #region Properties

        public BriteZoZoomPanState State { get; internal set; }

        public FTAxis Axis { get; internal set; }

        public double CurrentZoomFactor { get; internal set; }

        public double CurrentZoomPosition { get; internal set; }

        public double PreviousZoomFactor { get; internal set; }

        public double PreviousZoomPosition { get; internal set; }

        #endregion Properties
    }
}
