using System.ComponentModel;

namespace BriteZo.iOS
{
    /// <summary>
    /// Property change arguments that also carry whether the change needs the chart layout to be
    /// measured again.
    /// </summary>
    internal class ChartPropertyChangedEventArgs : PropertyChangedEventArgs
    {
        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether the changed property should trigger a re-measure request. 
        /// </summary>
        internal bool RequestLayout { get; set; }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ChartPropertyChangedEventArgs"/> class
        /// </summary>
        /// <param name="propertyName">Specifies the property name</param>
        /// <param name="requestLayout">Specifies whether to recalculate layout bounds of the chart</param>
        internal ChartPropertyChangedEventArgs(string propertyName, bool requestLayout)
               : base(propertyName)
        {
            RequestLayout = requestLayout;
        }
    }
}
