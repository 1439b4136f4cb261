/*
 * Draws one legend entry in a collection view cell and reacts to taps on it. The data source sets
 * LegendItem and Legend, lays out Label and LegendIcon (a layer added to the cell's own layer) or
 * puts a custom view inside DefaultTemplate, then calls PrepareCellForLegendItem to color the
 * entry. A tap either only reports the click or flips the entry's state and its series' visibility
 * and redraws the chart. Either way the chart's legend-clicked event is raised.
 */
using System;
using CoreAnimation;
using CoreGraphics;
using UIKit;

namespace BriteZo.iOS;

class ChartLegendCell : UICollectionViewCell
{
    /// <summary>
    /// Backing field for CustomView. Holds the wrapper view currently placed inside
    /// DefaultTemplate.
    /// </summary>
    private UIView view;

    internal UILabel Label { get; set; }

    internal LegendIconView LegendIcon { get; set; }

    internal ChartLegendItem LegendItem { get; set; }

    internal ChartLegendView Legend { get; set; }

    internal int Index { get; set; }

    internal UIView DefaultTemplate { get; set; }

    /// <summary>
    /// Assigning a new view detaches the previous one from DefaultTemplate and adds the new one to
    /// it. Assigning the same instance does nothing. DefaultTemplate must already exist, which Init
    /// guarantees.
    /// </summary>
    internal UIView CustomView
    {
        get
        {
            return view;
        }
        set
        {
            if (view == value)
            {
                return;
            }

            if (view != null)
            {
                view.RemoveFromSuperview();
                view = null;
            }

            view = value;
            if (view == null)
            {
                return;
            }

            DefaultTemplate.AddSubview(view);
        }
    }

    public ChartLegendCell(IntPtr intptr)
        : base(intptr)
    {
        Init();
    }

    public ChartLegendCell(CGRect rect)
        : base(rect)
    {
        Init();
    }

    /// <summary>
    /// Both constructors run this, so every cell has a label, a hidden-or-shown template view and
    /// an icon layer before the data source configures it.
    /// </summary>
    void Init()
    {
        Label = new UILabel();         
        ContentView.AddSubview(Label);

        DefaultTemplate = new UIView();
        ContentView.AddSubview(DefaultTemplate);

        LegendIcon = new LegendIconView();
        LegendIcon.SetNeedsDisplay();
        // The icon is a layer on the cell itself rather than a subview of ContentView, so the
        // frames the data source gives it are relative to the cell.
        this.Layer.AddSublayer(LegendIcon);

        this.BackgroundColor = UIColor.Clear;
        this.AddGestureRecognizer(new UITapGestureRecognizer(HandleSingleTap));
    }

    internal void HandleSingleTap(UITapGestureRecognizer recognizer)
    {
        ToggleLegendItemColor();
    }

    void ToggleLegendItemColor()
    {
        // Trendline entries have no series, so tapping them returns here without raising any
        // event.
        var series = LegendItem.Series;

        if (series == null)
        {
            return;
        }

        // With toggling off, the tap is only reported. The entry is re-colored from its unchanged
        // state and the chart area is scheduled for redraw.
        if (!Legend.ChartLegend.ToggleSeriesVisibility)
        {
            Legend.Chart.RaiseLegendClicked(this.LegendItem);

            PrepareCellForLegendItem(LegendItem);

            Legend.Chart.ScheduleUpdateArea();
            return;
        }

        LegendItem.IsEnabled = !LegendItem.IsEnabled;
        // Accumulation series keep the series visible and instead rebuild their segments. Clearing
        // SegmentsCreated forces that rebuild on the scheduled update. PrepareCellForLegendItem
        // then greys the entry from the flipped IsEnabled.
        if (series is FTAccumulationSeries)
        {
            series.StopAnimation();
            Legend.Chart.RemoveTooltipView();
            if (!LegendItem.Series.Visible)
            {
                LegendItem.Series.Visible = true;
            }

            series.SegmentsCreated = false;
            series.Chart.ScheduleUpdateArea();
            PrepareCellForLegendItem(LegendItem);
        }
        else if (!Legend.ChartLegend.HasDataPointBasedLegend(series))
        {
            if (LegendItem.Series.Visible)
            {
                Label.TextColor = UIColor.LightGray;
                LegendIcon.IconFillColor = UIColor.LightGray;

                // Hiding the series also takes its data marker label views off screen and empties
                // the list.
                foreach (var dataMarkerLabel in LegendItem.Series.DataMarkerLabels)
                {
                    ChartUtils.RemoveSuperView(dataMarkerLabel.View);
                    dataMarkerLabel.View = null;
                }
                
                LegendItem.Series.DataMarkerLabels.Clear();
                LegendIcon.SetNeedsDisplay();
                LegendItem.Series.Visible = false;
            }
            else
            {
                this.Layer.BackgroundColor = UIColor.Clear.CGColor;
                this.Layer.SetNeedsDisplay();
                // Showing the series again restores the item's own label style, or the legend's
                // style if the item has none, and the item's icon color.
                Label.TextColor = (LegendItem.LabelStyle != null ? LegendItem.LabelStyle : Legend.ChartLegend.LabelStyle).Color;
                LegendIcon.IconFillColor = LegendItem.IconColor;
                LegendIcon.SetNeedsDisplay();
                LegendItem.Series.Visible = true;
            }
        }

        Legend.Chart.RaiseLegendClicked(LegendItem);
    }

    /// <summary>
    /// Colors and styles the label and icon from the item's state. For accumulation series it reads
    /// the cell's LegendItem rather than item, so LegendItem must be assigned first, as the data
    /// source does. Disabled accumulation entries turn Gray. Hidden series and hidden trendlines
    /// turn LightGray.
    /// </summary>
    internal void PrepareCellForLegendItem(ChartLegendItem item)
    {
        if (item.Label != null)
        {
            Label.Text = item.Label;
        }

        Label.TextAlignment = UITextAlignment.Left;
        var style = item.LabelStyle != null ? item.LabelStyle : Legend.ChartLegend.LabelStyle;
        Label.Font = style.Font;
        Label.BackgroundColor = UIColor.Clear;

        var series = item.Series;
        if (series != null)
        {
            if (series is FTAccumulationSeries)
            {
                if (LegendItem.IsEnabled)
                {
                    Label.TextColor = style.Color;
                    LegendIcon.IconFillColor = item.IconColor;
                }
                else
                {
                    Label.TextColor = UIColor.Gray;
                    LegendIcon.IconFillColor = UIColor.Gray;
                }
            }
            else if (item.Series.Visible)
            {
                Label.TextColor = style.Color;
                LegendIcon.IconFillColor = item.IconColor;
            }
            else
            {
                Label.TextColor = UIColor.LightGray;
                LegendIcon.IconFillColor = UIColor.LightGray;
            }
        }
        else
        {
            if (item.Trendline.Visible)
            {
                Label.TextColor = style.Color;
                LegendIcon.IconFillColor = item.IconColor;
            }
            else
            {
                Label.TextColor = UIColor.LightGray;
                LegendIcon.IconFillColor = UIColor.LightGray;
            }
        }

        LegendIcon.IconBorderColor = UIColor.Clear;
        LegendIcon.SetNeedsDisplay();
    }

    /// <summary>
    /// The cell is disposed as soon as it is detached, releasing its label and icon layer.
    /// </summary>
    public override void RemoveFromSuperview()
    {
        base.RemoveFromSuperview();
        this.Dispose(true);
    }

    /// <summary>
    /// The template and any custom view are both stretched to the full cell bounds on every layout
    /// pass.
    /// </summary>
    public override void LayoutSubviews()
    {
        base.LayoutSubviews();

        if (DefaultTemplate == null)
        {
            return;
        }

        DefaultTemplate.Frame = this.Bounds;
        
        if (CustomView == null)
        {
            return;
        }

        CustomView.Frame = this.Bounds;
    }

    protected override void Dispose(bool disposing)
    {
        // The Handle check skips native objects that were already released. Nulling the properties
        // lets a second Dispose pass over them.
        if (Label != null && Label.Handle != IntPtr.Zero)
        {
            ChartUtils.RemoveSuperView(Label);

            Label.Dispose();
            Label = null;
        }

        if (LegendIcon != null && LegendIcon.Handle != IntPtr.Zero)
        {
            LegendIcon.RemoveFromSuperLayer();

            LegendIcon.Dispose();
            LegendIcon = null;
        }

        base.Dispose(disposing);
    }
}
