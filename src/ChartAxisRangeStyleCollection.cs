using System.Runtime.InteropServices;
using System.Collections.ObjectModel;

namespace BriteZo.iOS
{
    /// <summary>
    /// Represents a strongly typed list of <see cref="ChartAxisRangeStyle"/> that can be accessed by index. 
    /// </summary>
	[ComVisible(false)]
    public class ChartAxisRangeStyleCollection : ObservableCollection<ChartAxisRangeStyle> {}
}
