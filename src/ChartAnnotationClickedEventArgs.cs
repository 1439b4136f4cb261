using System;
using CoreGraphics;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Provides the data for the <see cref="E:BriteZo.iOS.BriteZo.AnnotationClicked" /> event.
    /// </summary>
    public class ChartAnnotationClickedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the value/instance of selected ChartAnnotation.
        /// </summary>
        public ChartAnnotation Annotation { get; internal set; }

        /// <summary>
        /// Gets the value of X point.
        /// </summary>
        public float X { get; internal set; }

        /// <summary>
        /// Gets the value of Y point.
        /// </summary>
        public float Y { get; internal set; }
    }
}
