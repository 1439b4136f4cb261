/*
 * Base class for chart behaviors whose hooks are all empty virtuals, so subclasses override only
 * the touch, orientation or drawing callbacks they need; setting the chart brackets the assignment
 * with before and after notifications.
 */
namespace BriteZo.iOS;

public abstract class BriteZoBehavior : Foundation.NSObject
{
    private BriteZo chart;
    
    public BriteZo Chart
    {
        get => chart;
        internal set
        {
            // Runs before the field changes, so it receives the outgoing chart, which is null on
            // the first assignment.
            OnBeforeSetChart(chart);
            chart = value;
            OnAfterSetChart();
        }
    }

    internal virtual void OnBeforeSetChart(BriteZo beforeChart)
    {
    }

    internal virtual void OnAfterSetChart()
    {
    }

    /// <summary>
    /// Null when no chart is attached.
    /// </summary>
    public AdornmentLayer AdornmentLayer => Chart?.AdornmentsLayer;

    public virtual void TouchesBegan(Foundation.NSSet touches, UIKit.UIEvent uiEvent)
    {
    }

    public virtual void TouchesMoved(Foundation.NSSet touches, UIKit.UIEvent uiEvent)
    {
    }

    public virtual void TouchesEnded(Foundation.NSSet touches, UIKit.UIEvent uiEvent)
    {
    }

    public virtual void TouchesCancelled(Foundation.NSSet touches, UIKit.UIEvent uiEvent)
    {
    }

    internal virtual void OrientationChanged()
    {
    }

    public virtual void DrawInContext(CoreGraphics.CGContext context)
    {
    }
}
