using CoreGraphics;
using System;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// A transparent overlay view that draws data markers and labels for one series, or for every
    /// visible series that points to it.
    /// </summary>
    internal class SeriesDataMarkerRenderer : UIView 
    {
        private readonly FTSeries series;

        ////Drawing object to draw marker
        private Drawing drawing;

        /// <summary>
        /// Gets or sets the value of chart
        /// </summary>
        internal ChartBase Chart { get; set; }
        public SeriesDataMarkerRenderer(ChartBase conChart, FTSeries conSeries)
        {
            this.Chart = conChart;
            this.series = conSeries;
            // The background is clear so the series drawn beneath stays visible around the
            // markers.
            this.BackgroundColor = UIColor.Clear;            
            this.drawing = new DrawingContext();
        }

        public SeriesDataMarkerRenderer()
        {
            this.BackgroundColor = UIColor.Clear;
            this.drawing = new DrawingContext();
            series = null;
        }

        /// <summary>
        /// Draws the data markers of the series.
        /// </summary>
        /// <param name="rect">The domain of chart</param>
        public override void Draw(CGRect rect)
        {
            // A view tied to one series draws only that series, and only while marker animation
            // has not been stopped.
            if (this.series != null && !this.series.NeedToStopMarkerAnimation)
            {
                this.DrawDataMarker(this.series);
                return;
            }

            if (this.Chart == null || this.Chart.VisibleSeries.Count <= 0)
            {
                return;
            }

            foreach (var ftSeries in this.Chart.VisibleSeries)
            {
                // A shared renderer draws only the series that reference it, so markers are not
                // drawn twice.
                if (ftSeries != null && ftSeries.SeriesDataMarkerRenderer == this && !ftSeries.NeedToStopMarkerAnimation)
                {
                    this.DrawDataMarker(ftSeries);
                }
            }
        }

        /// <summary>
        /// Draw the data marker of the series
        /// </summary>
        /// <param name="ftSeries">FT Series</param>
        private void DrawDataMarker(FTSeries ftSeries)
        {
            var ctx = drawing as DrawingContext;
            if (ctx == null)
            {
                return;
            }

            // The current UIKit context is valid only inside Draw, so it is fetched again on every
            // call.
            ctx.Context = UIGraphics.GetCurrentContext();
            ftSeries.DrawMarkerAndLabel(ctx);
        }

        /// <summary>
        /// Gets the hit testing of SeriesRenderer
        /// </summary>
        /// <param name="point">Carries the point details</param>
        /// <param name="uievent">Carries the UIEvent</param>
        /// <returns>UiView</returns>        
        public override UIView HitTest(CGPoint point, UIEvent uievent)
        {
            UIView result = base.HitTest(point, uievent);
            // Touches that land on this view itself are passed through to the views below. Only
            // hits on its subviews are returned.
            if (result == this)
            {
                result = null;
            }

            return result;
        }
    }
}
