/*
 * Layer that draws vertical grid lines over the full layer height for the range navigator. Minor
 * lines go at LowerLabelPositions and major lines at UpperLabelPositions, each drawn with its own
 * scale style and only when that style shows grid lines. RangeNavigator must be set before the
 * layer draws.
 */
using CoreAnimation;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using System;
using UIKit;

namespace BriteZo.iOS
{
	internal class FTRangeNavigatorGridLineLayer : CALayer
	{
		private FTDateTimeRangeNavigator _rangeNavigator;
		internal FTDateTimeRangeNavigator RangeNavigator { get { return _rangeNavigator; } set { _rangeNavigator = value; } }
		
		public override void DrawInContext(CGContext ctx)
		{
			if (RangeNavigator.MinorScaleStyle.ShowGridLines)
				DrawLinesInContext(ctx, RangeNavigator.LowerLabelPositions, RangeNavigator.MinorScaleStyle);
			if (RangeNavigator.MajorScaleStyle.ShowGridLines)
				DrawLinesInContext(ctx, RangeNavigator.UpperLabelPositions, RangeNavigator.MajorScaleStyle);
		}

		private void DrawLinesInContext(CGContext context, NSMutableArray gridLinePositions, FTRangeNavigatorScaleStyle scaleStyle)
		{
			context.SetStrokeColor(scaleStyle.GridLineColor.CGColor);
			context.SetLineWidth(scaleStyle.GridLineWidth);
			for (nuint i = 0; i < gridLinePositions.Count; i++)
			{
				context.MoveTo(gridLinePositions.GetItem<NSNumber>(i).NFloatValue, 0);
				context.AddLineToPoint(gridLinePositions.GetItem<NSNumber>(i).NFloatValue, this.Frame.Size.Height);
				if (scaleStyle.GridLineDashes != null)
				{
					RangeNavigatorUtil.DrawLineDash(context, scaleStyle.GridLineDashes);
				}

			}
			// All lines of one style are stroked together, so they share one color and width.
			context.StrokePath();
		}
	}
}
