using System;
using CoreAnimation;
using CoreGraphics;

namespace BriteZo.iOS
{
    /// <summary>
    /// The layer above the plot on which the chart's behaviours (tooltip, trackball, selection) draw: each
    /// draw pass hands its context to every behaviour of the chart in turn.
    /// </summary>
    public class AdornmentLayer : CALayer
    {
        private readonly BriteZo chart;

        public AdornmentLayer(BriteZo chart)
        {
            this.chart = chart;
        }

        public override void DrawInContext(CGContext ctx)
        {
            if (chart?.Behaviors == null)
            {
                return;
            }

            foreach (BriteZoBehavior behavior in chart.Behaviors)
            {
                behavior.DrawInContext(ctx);
            }
        }
    }
}
