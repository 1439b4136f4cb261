using Foundation;


namespace BriteZo.iOS
{
    /// <summary>
    /// Represents pan info class.
    /// </summary>
    public class BriteZoPanInfo : NSObject
    {
        #region Properties

        /// <summary>
        /// Gets the pan state.
        /// </summary>
        public BriteZoZoomPanState State { get; internal set; }

        /// <summary>
        /// Gets the pan axis instance.
        /// </summary>
        public FTAxis Axis { get; internal set; }

        /// <summary>
        /// Gets the current zoom position.
        /// </summary>
        public double CurrentZoomPosition { get; internal set; }

        /// <summary>
        /// Gets the previous zoom position.
        /// </summary>
        public double PreviousZoomPosition { get; internal set; }

        #endregion Properties
    }
}
