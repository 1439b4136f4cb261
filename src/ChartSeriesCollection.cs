/*
 * Observable list of chart series that raises change notifications when series are added or
 * removed.
 */
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

namespace BriteZo.iOS
{
    [ComVisible(false)]
    public class ChartSeriesCollection : ObservableCollection<FTSeries>
    {
        #region Constructor

        public ChartSeriesCollection()
        {
        }

        #endregion

    }
}
