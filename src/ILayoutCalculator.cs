using System.Drawing;

namespace BriteZo.iOS
{
    /// <summary>
    /// One element of an axis (labels, line and ticks) that is measured, then placed at a left
    /// or top offset across the axis.
    /// </summary>
    public interface ILayoutCalculator
    {
        double GetLeft();

        void SetLeft(double left);

        double GetTop();

        void SetTop(double top);

        SizeF GetDesiredSize();

        SizeF Measure(SizeF availableSize);
    }
}
