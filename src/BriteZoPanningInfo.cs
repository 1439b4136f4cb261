namespace BriteZo.iOS
{
    /// <summary>
    /// Represents panning info class.
    /// </summary>
    public class BriteZoPanningInfo : BriteZoPanInfo
    {
        #region Properties

        /// <summary>
        /// Gets or sets if the panning should be cancelled.
        /// </summary>
        public bool Cancel { get; set; }

        #endregion Properties
    }
}
