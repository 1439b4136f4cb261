/*
 * Observable collection of technical indicators; adding, removing or replacing an item raises
 * change notifications to subscribers.
 */
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

namespace BriteZo.iOS
{
    [ComVisible(false)]
    public class ChartTechnicalIndicatorCollection : ObservableCollection<FTTechnicalIndicator>
    {
        #region Constructor

        public ChartTechnicalIndicatorCollection()
        {
        }

        #endregion

    }
}
