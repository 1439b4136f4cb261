namespace BriteZo.iOS
{
    /// <summary>
    /// How a numerical axis widens the range of its data.
    /// </summary>
    public enum BriteZoNumericalPadding
    {
        /// <summary>
        /// Rounds the ends out to whole intervals.
        /// </summary>
        Auto,

        /// <summary>
        /// Keeps the data range as it is.
        /// </summary>
        None
    }
}
