/*
 * Provides a transparent overlay view that sizes each series' own marker layer. On layout, a
 * visible series' layer gets the overlay's full bounds and a hidden one gets an empty frame.
 * Touches that land on the overlay itself pass through to the views behind it.
 */
using CoreGraphics;
using UIKit;


namespace BriteZo.iOS
{
    internal class DataMarkerRenderer : UIView
    {
        #region Properties

        internal BriteZo Chart { get; private set; }

        #endregion

        #region Constructor

        public DataMarkerRenderer(ChartBase conChart)
        {
            // The cast yields null for any ChartBase that is not an BriteZo, and LayoutSubviews
            // then does nothing.
            Chart = conChart as BriteZo;
            BackgroundColor = UIColor.Clear;
        }

        #endregion

        #region Override methods

        public override void LayoutSubviews()
        {
            base.LayoutSubviews();

            if (this.Chart == null || this.Chart.Series == null)
            {
                return;
            }

            foreach (var item in this.Chart.Series)
            {
                if (item.SeriesDataMarkerRenderer != null)
                {
                    // Hidden series get CGRect.Empty rather than being removed, so their layer and
                    // any label views stay attached but occupy no area.
                    item.SeriesDataMarkerRenderer.Frame = item.Visible ? Bounds : CGRect.Empty;
                }
            }
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Requests both a layout pass, which resizes the series layers, and a redraw.
        /// </summary>
        internal void NeedsLayoutAndDisplay()
        {
            this.SetNeedsLayout();

            this.SetNeedsDisplay();
        }

        #endregion

        #region Private methods

        public override UIView HitTest(CGPoint point, UIEvent uievent)
        {
            var view = base.HitTest(point, uievent);

            // Returning null when the hit lands on the overlay itself lets the touch reach views
            // behind it, while subviews such as custom label views still receive touches.
            if (view == this)
            {
                view = null;
            }

            return view;
        }

        #endregion
    }
}
