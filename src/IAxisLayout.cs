using System.Drawing;

namespace BriteZo.iOS
{
    /// <summary>
    /// Measures the axis area of a chart or the grid lines over it.
    /// </summary>
    public interface IAxisLayout
    {
        SizeF Measure(SizeF availableSize);
    }
}
