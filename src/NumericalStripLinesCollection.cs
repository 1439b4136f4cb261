using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

namespace BriteZo.iOS
{
    /// <summary>
    /// Represents the list of <see cref="BriteZoNumericalStripLine"/> object.
    /// </summary>
    [ComVisible(false)]
    public class NumericalStripLinesCollection : ObservableCollection<BriteZoNumericalStripLine>
    {
    }
}
