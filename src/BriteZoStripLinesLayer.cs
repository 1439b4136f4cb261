/*
 * A layer that is added to the chart's own layer and sized to its frame draws strip lines. On each
 * redraw it asks every axis of the chart to draw its strip lines into the context, unless the
 * chart has no area type.
 */
using CoreAnimation;
using UIKit;
using Foundation;
using CoreGraphics;

namespace BriteZo.iOS
{
	#region BriteZo Private Layer Classes

	internal class BriteZoStripLinesLayer : CALayer
	{
		internal readonly BriteZo Chart;

		public BriteZoStripLinesLayer(BriteZo chart)
		{
			Chart = chart;

			ChartUtils.AddLayer(Chart.Layer, this);
			ChartUtils.StopAnimationAndSetFrameForLayer(this, Chart.Layer.Frame);
		}

		#region Override methods

		public override void DrawInContext(CGContext ctx)
		{
			base.DrawInContext(ctx);

			if (Chart == null || Chart.AreaType == ChartAreaType.None)
				return;

			foreach (var axis in Chart.Axes)
				axis.DrawStripLinesInContext(ctx);
		}

		#endregion
	}

	#endregion
}
