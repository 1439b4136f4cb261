/*
 * Shape layer that draws one chart segment: DrawInContext hands its context to the segment's own
 * DrawSegment, and nothing is drawn while no segment is set.
 */
using CoreAnimation;
using CoreGraphics;

namespace BriteZo.iOS
{
    internal class ChartSegmentAnimationLayer : CAShapeLayer
    {
        public ChartSegmentAnimationLayer(BriteZoSegment segment)
        {
            Segment = segment;
        }

        /// <summary>
        /// Get or set the segment
        /// </summary>
        internal BriteZoSegment Segment { get; set; }

        public override void DrawInContext(CGContext ctx)
        {
            if (Segment == null)
                return;
            Segment.DrawSegment(ctx);
        }
    }
}
