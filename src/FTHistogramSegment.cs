using System.Collections.Generic;

namespace BriteZo.iOS
{
    /// <summary>
    /// A histogram bin: a column over the bin's range whose height is the number of values in it.
    /// </summary>
    public class FTHistogramSegment : FTColumnSegment
    {
        /// <summary>
        /// The middle of the bin, where its label and tooltip point.
        /// </summary>
        internal double XPosition { get; set; }

        /// <summary>
        /// The number of values in the bin.
        /// </summary>
        internal double YData { get; set; }

        /// <summary>
        /// The items whose values fall in the bin.
        /// </summary>
        internal List<object> Data { get; set; }
    }
}
