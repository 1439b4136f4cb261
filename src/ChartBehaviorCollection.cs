namespace BriteZo.iOS;

using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

/// <summary>
/// Represents a collection of chart behavior objects within the chart.
/// </summary>
[ComVisible(false)]
public class ChartBehaviorCollection : ObservableCollection<BriteZoBehavior>
{
    /// <summary>
    /// Starts empty; adding or removing behaviors raises collection change notifications.
    /// </summary>
    public ChartBehaviorCollection() : base()
    {
    }
}
