/*
 * Holds explicit range overrides for an axis as NSDate or NSNumber values and merges them with the
 * axis's computed ranges. GetActualRange starts from Axis.ActualRange and replaces only the ends
 * that have an override. GetVisibleRange does the same from Axis.VisibleRange but returns
 * DoubleRange.Empty when neither visible bound is set. Dates become OLE Automation day numbers, so
 * they share one numeric scale with plain numbers.
 */
using Foundation;

namespace BriteZo.iOS
{
    public class FTAxisRangeInfo
    {
        internal FTAxis Axis { get; set; }

        public FTAxisRangeInfo(FTAxis axis)
        {
            // With null, Axis stays unset; both range methods read Axis before anything else, so
            // they need an axis.
            if (axis == null)
            {
                return;
            }

            Axis = axis;
        }

        public NSObject ActualMinimum { get; set; }

        public NSObject ActualMaximum { get; set; }

        public NSObject VisibleMinimum { get; set; }

        public NSObject VisibleMaximum { get; set; }

        internal DoubleRange GetActualRange()
        {
            double startValue = Axis.ActualRange.Start;
            double endValue = Axis.ActualRange.End;

            if (ActualMaximum != null)
            {
                // Any value that is not an NSDate is read as an NSNumber. For example, axis range
                // 0 to 50 with ActualMaximum 100 gives 0 to 100.
                endValue = ActualMaximum is NSDate ? ChartUtils.NSDateToDateTime(ActualMaximum as NSDate).ToOADate() : (ActualMaximum as NSNumber).DoubleValue;
            }

            if (ActualMinimum != null)
            {
                startValue = ActualMinimum is NSDate ? ChartUtils.NSDateToDateTime(ActualMinimum as NSDate).ToOADate() : (ActualMinimum as NSNumber).DoubleValue;
            }
            return new DoubleRange(startValue, endValue);
        }

        internal DoubleRange GetVisibleRange()
        {
            double startValue = Axis.VisibleRange.Start;
            double endValue = Axis.VisibleRange.End;

            if (VisibleMaximum != null)
            {
                endValue = VisibleMaximum is NSDate ? ChartUtils.NSDateToDateTime(VisibleMaximum as NSDate).ToOADate() : (VisibleMaximum as NSNumber).DoubleValue;
            }

            if (VisibleMinimum != null)
            {
                startValue = VisibleMinimum is NSDate ? ChartUtils.NSDateToDateTime(VisibleMinimum as NSDate).ToOADate() : (VisibleMinimum as NSNumber).DoubleValue;
            }

            // Empty tells callers there is no visible override, even though start and end were
            // filled from the axis.
            if (VisibleMinimum != null || VisibleMaximum != null)
                return new DoubleRange(startValue, endValue);

            return DoubleRange.Empty;
        }


    }
}
