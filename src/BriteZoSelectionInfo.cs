/*
 * Series and indices of a selection and the one before it; the selection behaviour fills both
 * series fields with the same series.
 */
using Foundation;

namespace BriteZo.iOS
{
    public class BriteZoSelectionInfo : NSObject
    {
        public FTSeries SelectedSeries { get; internal set; }

        public int SelectedDataPointIndex { get; internal set; }

        public FTSeries PreviousSelectedSeries { get; internal set; }

        public int PreviousSelectedIndex { get; internal set; }
    }
}
