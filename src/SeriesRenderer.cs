/*
 * A Core Animation layer that draws chart series. When built for one series it draws only that
 * series. Otherwise it draws each visible series of its chart whose SeriesRenderer is this layer.
 * After drawing, a series that cannot animate has IsLoading cleared.
 */
using CoreAnimation;
using CoreGraphics;
using System;

namespace BriteZo.iOS
{
    public class SeriesRenderer : CALayer
    {
        private readonly FTSeries series;
        internal ChartBase Chart { get; set; }
        internal SeriesDataMarkerRenderer SeriesDataMarkerRenderer
        { get; set; }

        /// <summary>
        /// Wraps an existing native layer handle and leaves chart and series unset.
        /// </summary>
        public SeriesRenderer(IntPtr pointer)
            : base(pointer)
        { 
        }
        internal SeriesRenderer(ChartBase chart, FTSeries chartSeries)
        {
            this.Chart = chart;
            this.series = chartSeries;
        }

        public SeriesRenderer()
        {
            this.SeriesDataMarkerRenderer = new SeriesDataMarkerRenderer();
        }

        public override void LayoutSublayers()
        {
            base.LayoutSublayers();
        }

        public override void DrawInContext(CGContext ctx)
        {
            base.DrawInContext(ctx);
            if (series != null)
            {
                DrawSeries(this.series, ctx);
                return;
            }

            if (this.Chart == null || this.Chart.VisibleSeries.Count <= 0)
            {
                return;
            }

            foreach (var chartseries in this.Chart.VisibleSeries)
            {
                // Only series assigned to this layer are drawn, so several series can share one
                // layer.
                if (chartseries.SeriesRenderer == this)
                {
                    this.DrawSeries(chartseries, ctx);
                }
            }
        }

        private void DrawSeries(FTSeries chartseries, CGContext ctx)
        {
            chartseries.DrawLayer(this, ctx);
            // A series that can animate keeps its IsLoading value unchanged here.
            if (chartseries.CanAnimate())
            {
                return;
            }

            chartseries.IsLoading = false;
            
        }
    }
}
