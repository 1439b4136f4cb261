/*
 * A UIKit view that holds an axis layout for grid lines; its Draw override only calls the base
 * implementation, so nothing is drawn beyond what UIView itself does.
 */
using UIKit;
using CoreGraphics;
using Foundation;
using AVFoundation;
using CoreAnimation;
namespace BriteZo.iOS
{
    /// <summary>
    /// Represents GridLinesRenderer.
    /// </summary>
    internal class GridLinesRenderer : UIView
    {
        /// <summary>
        /// Gets / Sets the AxisLayout.
        /// </summary>
        internal IAxisLayout AxisLayout { get; set; }

        /// <summary>
        /// This method called to drawn the view.
        /// </summary>
        /// <param name="rect">The rect.</param>
        public override void Draw(CGRect rect)
        {
            base.Draw(rect);
        }
    }
}
