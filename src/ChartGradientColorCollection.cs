using System.Collections.ObjectModel;

namespace BriteZo.iOS
{
    /// <summary>
    /// Gradient fills of a colour model; series take them in turn by index.
    /// </summary>
    public class ChartGradientColorCollection : ObservableCollection<ChartGradientColor>
    {
    }
}
