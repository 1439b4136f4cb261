using CoreGraphics;
using CoreAnimation;
using Foundation;

namespace BriteZo.iOS
{
    /// <summary>
    /// Represents a chart layer for the x and y axis.
    /// </summary>
    /// <seealso cref="CALayer" />
    internal class ChartAxisRenderer : CALayer
    {
        #region Fields

        /// <summary>
        /// Defines the Chart instance in this renderer.
        /// </summary>
        internal readonly BriteZo Chart;
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the IOS.ChartAxisRenderer class.
        /// </summary>
        /// <param name="chart">The chart.</param>
        internal ChartAxisRenderer(BriteZo chart)
        {
            this.Chart = chart;
            // Sits below the annotation renderer at ZPosition 100.
            this.ZPosition = 10;
        }
        #endregion

        #region Method

        internal IAxisLayout AxisLayout { get; set; }
        /// <summary>
        /// Invalidates the visual of the Cartesian chart axis.
        /// </summary>
        internal void Invalidate()
        {
            this.SetNeedsDisplay();
        }

        public override void DrawInContext(CGContext context)
        {
            // Axes are drawn only for Cartesian charts.
            if (context == null || this.Chart == null || this.Chart.AreaType != ChartAreaType.Cartesian)
                return;

            context.SaveState();
            // Axes draw in coordinates relative to ChartClipRect's origin. The outer save and
            // restore undo this translation; the inner pair undoes any state an axis leaves
            // behind.
            context.ConcatCTM(CGAffineTransform.MakeTranslation(this.Chart.ChartClipRect.X, this.Chart.ChartClipRect.Y));
            context.SaveState();
            foreach (FTAxis axis in this.Chart.Axes)
            {
                axis.DrawInContext(context);
            }
            context.RestoreState();

            context.RestoreState();
        }
        #endregion
    }
}
