/*
 * Holds the visual settings of a range navigator's date scale: grid lines, ticks, and two matching
 * sets of label settings, one plain and one for selected labels. Every public setter stores a
 * value only when it differs from the current one, then raises PropertyChanged with the property's
 * name, so listeners get one notification per real change. The constructor writes the fields
 * directly, so the defaults it sets raise no events. The label layer reads the Label* values for
 * cells outside the view range and the SelectedLabel* values for cells that overlap it.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Foundation;
using UIKit;

namespace BriteZo.iOS;

public class FTRangeNavigatorScaleStyle : INotifyPropertyChanged
{
    NSArray _gridLineDashes;
    float _tickWidth;
    UIColor _tickColor;
    float _gridLineWidth;
    UIColor _gridLineColor;
    bool _showGridLines;
    bool _isVisible;
    UITextAlignment _selectedLabelTextAlignment;
    UIColor _selectedLabelBackgroundColor;
    UIColor _labelBackgroundColor;
    UIColor _labelBorderColor;
    float _labelBorderWidth;
    UIColor _labelTextColor;
    UIFont _labelFont;
    FTRangeNavigatorScalePosition _position;
    UIEdgeInsets _labelMargin;
    UITextAlignment _labelTextAlignment;
    UIColor _selectedLabelBorderColor;
    float _selectedLabelBorderWidth;
    UIColor _selectedLabelTextColor;
    UIFont _selectedLabelFont;
    UIEdgeInsets _selectedLabelMargin;

    public bool ShowGridLines
    {
        get { return _showGridLines; }
        set
        {
            // The equality guard keeps a repeated assignment from raising PropertyChanged; the
            // same pattern repeats in every setter below.
            if (_showGridLines == value)
                return;
            _showGridLines = value;
            OnPropertyChanged();
        }
    }
    public UIColor GridLineColor
    {
        get { return _gridLineColor; }
        set
        {
            if (_gridLineColor == value)
                return;
            _gridLineColor = value;
            OnPropertyChanged();
        }
    }
    public NSArray GridLineDashes
    {
        get { return _gridLineDashes; }
        set
        {
            if (_gridLineDashes == value)
                return;
            _gridLineDashes = value;
            OnPropertyChanged();
        }
    }
    public float GridLineWidth
    {
        get { return _gridLineWidth; }
        set
        {
            if (_gridLineWidth == value)
                return;
            _gridLineWidth = value;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// TickColor and TickWidth style the vertical line the label layer draws at each visible cell's
    /// left edge; the default color is light gray at 5% opacity, so ticks are faint.
    /// </summary>
    public UIColor TickColor
    {
        get { return _tickColor; }
        set
        {
            if (_tickColor == value)
                return;
            _tickColor = value;
            OnPropertyChanged();
        }
    }
    public float TickWidth
    {
        get { return _tickWidth; }
        set
        {
            if (_tickWidth == value)
                return;
            _tickWidth = value;
            OnPropertyChanged();
        }
    }
    public UIColor LabelTextColor
    {
        get { return _labelTextColor; }
        set
        {
            if (_labelTextColor == value)
                return;
            _labelTextColor = value;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// LabelFont and SelectedLabelFont are both measured for every label, and the wider result
    /// decides whether text fits its cell, so enlarging either font can hide text in both states.
    /// </summary>
    public UIFont LabelFont
    {
        get { return _labelFont; }
        set
        {
            if (_labelFont == value)
                return;
            _labelFont = value;
            OnPropertyChanged();
        }
    }
    public UIColor LabelBackgroundColor
    {
        get { return _labelBackgroundColor; }
        set
        {
            if (_labelBackgroundColor == value)
                return;
            _labelBackgroundColor = value;
            OnPropertyChanged();
        }
    }
    public UIColor LabelBorderColor
    {
        get { return _labelBorderColor; }
        set
        {
            if (_labelBorderColor == value)
                return;
            _labelBorderColor = value;
            OnPropertyChanged();
        }
    }
    public float LabelBorderWidth
    {
        get { return _labelBorderWidth; }
        set
        {
            if (_labelBorderWidth == value)
                return;
            _labelBorderWidth = value;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// UIEdgeInsets is a struct compared with Equals, so assigning an inset with the same four
    /// values again raises nothing.
    /// </summary>
    public UIEdgeInsets LabelMargin
    {
        get { return _labelMargin; }
        set
        {
            if (_labelMargin.Equals(value))
                return;
            _labelMargin = value;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Right and Left alignment use only the matching side margin; any other value centers the text
    /// and shifts it by the left margin minus the right margin.
    /// </summary>
    public UITextAlignment LabelTextAlignment
    {
        get { return _labelTextAlignment; }
        set
        {
            if (_labelTextAlignment == value)
                return;
            _labelTextAlignment = value;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// The SelectedLabel* properties mirror the Label* set and apply when a cell's date interval
    /// overlaps the navigator's view range.
    /// </summary>
    public UIColor SelectedLabelTextColor
    {
        get { return _selectedLabelTextColor; }
        set
        {
            if (_selectedLabelTextColor == value)
                return;
            _selectedLabelTextColor = value;
            OnPropertyChanged();
        }
    }
    public UIFont SelectedLabelFont
    {
        get { return _selectedLabelFont; }
        set
        {
            if (_selectedLabelFont == value)
                return;
            _selectedLabelFont = value;
            OnPropertyChanged();
        }
    }
    public UIColor SelectedLabelBackgroundColor
    {
        get { return _selectedLabelBackgroundColor; }
        set
        {
            if (_selectedLabelBackgroundColor == value)
                return;
            _selectedLabelBackgroundColor = value;
            OnPropertyChanged();
        }
    }
    public UIColor SelectedLabelBorderColor
    {
        get { return _selectedLabelBorderColor; }
        set
        {
            if (_selectedLabelBorderColor == value)
                return;
            _selectedLabelBorderColor = value;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Border widths are stored as float; the label layer casts them to nfloat when it draws the
    /// cell rectangle.
    /// </summary>
    public float SelectedLabelBorderWidth
    {
        get { return _selectedLabelBorderWidth; }
        set
        {
            if (_selectedLabelBorderWidth == value)
                return;
            _selectedLabelBorderWidth = value;
            OnPropertyChanged();
        }
    }
    public UIEdgeInsets SelectedLabelMargin
    {
        get { return _selectedLabelMargin; }
        set
        {
            if (_selectedLabelMargin.Equals(value))
                return;
            _selectedLabelMargin = value;
            OnPropertyChanged();
        }
    }
    public UITextAlignment SelectedLabelTextAlignment
    {
        get { return _selectedLabelTextAlignment; }
        set
        {
            if (_selectedLabelTextAlignment == value)
                return;
            _selectedLabelTextAlignment = value;
            OnPropertyChanged();
        }
    }
    public FTRangeNavigatorScalePosition Position
    {
        get { return _position; }
        set
        {
            if (_position == value)
                return;
            _position = value;
            OnPropertyChanged();
        }
    }
    public bool IsVisible
    {
        get { return _isVisible; }
        set
        {
            if (_isVisible == value)
                return;
            _isVisible = value;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Raised after the backing field has changed, with the name supplied by OnPropertyChanged.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// By default, plain and selected labels share background, border, a 9-point font, 4-point
    /// margins and centered text. They differ only in text color, black versus a blue, so out of
    /// the box a selected cell stands out by its text alone.
    /// </summary>
    public FTRangeNavigatorScaleStyle()
    {
        // Grid lines default to shown, black and 0.1 wide.
        _gridLineWidth=0.1f;
        _gridLineColor = UIColor.Black;
        _showGridLines=true;
        _tickWidth = 0.5f;
        _tickColor = new UIColor(new nfloat(0.6), new nfloat(0.6), new nfloat(0.6), new nfloat(0.05));
        _isVisible = true;
        // Components are divided by 255 because UIColor takes values from 0 to 1; for example,
        // 239/255 is about 0.94.
        _labelBackgroundColor = new UIColor(new nfloat(239.0 / 255), new nfloat(239.0 / 255), new nfloat(244.0 / 255), new nfloat(1.0));
        _labelBorderColor = new UIColor(new nfloat(239.0 / 255), new nfloat(239.0 / 255), new nfloat(244.0 / 255), new nfloat(1.0));
        _labelBorderWidth = 1;
        _labelTextColor = UIColor.Black;
        _labelFont = UIFont.FromName("Helvetica neue", 9.0f);
        _labelMargin = new UIEdgeInsets(4, 4, 4, 4);
        _labelTextAlignment = UITextAlignment.Center;
        _position = FTRangeNavigatorScalePosition.Outside;
        _selectedLabelBackgroundColor = new UIColor(new nfloat(239.0 / 255), new nfloat(239.0 / 255), new nfloat(244.0 / 255), new nfloat(1.0));
        _selectedLabelBorderColor = new UIColor(new nfloat(239.0 / 255), new nfloat(239.0 / 255), new nfloat(244.0 / 255), new nfloat(1.0));
        _selectedLabelBorderWidth = 1;
        _selectedLabelTextColor = new UIColor(new nfloat(0f), new nfloat(113.0f / 255), new nfloat(1f), new nfloat(1f));
        _selectedLabelFont = UIFont.FromName("Helvetica neue", 9.0f);
        _selectedLabelMargin = new UIEdgeInsets(4, 4, 4, 4);
        _selectedLabelTextAlignment = UITextAlignment.Center;
    }
    /// <summary>
    /// CallerMemberName fills callerName with the calling setter's property name, so setters pass
    /// no argument; with no subscribers nothing is invoked.
    /// </summary>
    void OnPropertyChanged([CallerMemberName] string callerName = "")
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(callerName));
    }
}
