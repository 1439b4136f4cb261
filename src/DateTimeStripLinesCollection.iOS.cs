using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

namespace BriteZo.iOS
{
    /// <summary>
    /// Represents the list of <see cref="BriteZoDateTimeStripLine"/> object.  
    /// </summary>
    [ComVisible(false)]
    public class DateTimeStripLinesCollection : ObservableCollection<BriteZoDateTimeStripLine>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DateTimeStripLinesCollection"/> class.
        /// </summary>
        public DateTimeStripLinesCollection()
        {
        }
    }
}
