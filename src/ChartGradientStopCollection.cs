using System.Collections.ObjectModel;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// The stops of a gradient, in drawing order.
    /// </summary>
    public class ChartGradientStopCollection : ObservableCollection<ChartGradientStop>
    {
    }

    /// <summary>
    /// One gradient stop: a colour at an offset from 0 (start) to 1 (end).
    /// </summary>
    public class ChartGradientStop
    {
        public UIColor Color { get; set; }

        public float Offset { get; set; }
    }
}
