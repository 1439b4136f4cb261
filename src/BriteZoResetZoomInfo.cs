using Foundation;

namespace BriteZo.iOS
{
    /// <summary>
    /// Represents reset zoom notify info class.
    /// </summary>
    public class BriteZoResetZoomInfo : NSObject
    {
        #region Properties

        /// <summary>
        /// Gets the reset zoom axis instance.
        /// </summary>
        public FTAxis Axis { get; internal set; }

        /// <summary>
        /// Gets the previous zoom factor.
        /// </summary>
        public double PreviousZoomFactor { get; internal set; }

        /// <summary>
        /// Gets the previous zoom position.
        /// </summary>
        public double PreviousZoomPosition { get; internal set; }

        #endregion Properties
    }
}
