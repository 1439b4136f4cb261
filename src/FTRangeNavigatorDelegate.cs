/*
 * Callback base for the date range navigator. RangeChanged does nothing by default and the label
 * hooks return their arrays unchanged, so overrides can react to range changes or edit the labels.
 */
using Foundation;
using ObjCRuntime;
using UIKit;

namespace BriteZo.iOS
{
	public abstract class FTRangeNavigatorDelegate
	{
		public virtual void RangeChanged(FTDateTimeRangeNavigator rangeNavigator, NSDate startDate, NSDate endDate)
		{
		}

		public virtual NSMutableArray DidCreateMinorScaleLabels(FTDateTimeRangeNavigator rangeNavigator, NSMutableArray minorScaleLabels)
		{
			return minorScaleLabels;
		}

		public virtual NSMutableArray DidCreateMajorScaleLabels(FTDateTimeRangeNavigator rangeNavigator, NSMutableArray majorScaleLabels)
		{
			return majorScaleLabels;
		}
	}
}
