/*
 * Passed to WillDataPointSelect before a point is selected; setting Cancel leaves the series'
 * selection unchanged.
 */
using Foundation;

namespace BriteZo.iOS
{
    public class BriteZoSelectionChangingInfo : BriteZoSelectionInfo
    {
        public bool Cancel { get; set; }
    }
}
