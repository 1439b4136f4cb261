/*
 * Observable collection of trendlines that notifies subscribers whenever trendlines are added,
 * removed or replaced.
 */
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

namespace BriteZo.iOS
{
    [ComVisible(false)]
    public class ChartTrendlineCollection : ObservableCollection<BriteZoTrendline>
    {
        #region Constructor

        public ChartTrendlineCollection()
        {
        }
        #endregion

    }
}
