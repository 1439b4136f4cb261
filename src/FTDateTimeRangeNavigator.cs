/*
 * Implements a UIKit view for picking a date range on a time scale. The scale is drawn over a
 * hosted content view, by default a chart with hidden axes, and has two rows of date labels,
 * draggable thumbs, a tooltip and grid lines, each drawn by its own layer. Every position is held
 * as seconds after Minimum: SetSliderValues turns the view range dates into _startValue and
 * _endValue, ValueForSeconds and SecondsForValue map between seconds and points along the content
 * width, and NeedsDisplayThumb turns the seconds back into dates. LayoutSubviews runs a fixed
 * pipeline (normalise the dates, measure margins, choose label units and formats that fit, place
 * labels, size frames), and each step reads widths or heights set by the step before it. Touch
 * handlers and a tap recognizer drag or snap the thumbs or select a whole label segment, then
 * report through Delegate.RangeChanged, which a timer delays during drags when deferred updates
 * are on.
 */
using CoreAnimation;
using CoreGraphics;
using CoreText;
using Foundation;
using System;
using System.ComponentModel;
using System.Threading;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Represents the UI control that can be used to select a date time range from a <see cref="BriteZo"/> widget.
    /// </summary>
    /// <remarks>
    /// <para>This control consists of a single chart bound to a date time axis. The selected range may have start and/or end markers with formatted text.</para>
    /// <para>The following features are supported:</para>
    /// <list type="unordered">
    /// <item><description>Customize the range markers UI.</description></item>
    /// <item><description>Configure the major and minor scale UI.</description></item>
    /// <item><description>Provide a customized label for the range start and end markers.</description></item>
    /// <item><description><see cref="Intervals"/> display.</description></item>
    /// <item><description><see cref="ViewRangeStart"/> and <see cref="ViewRangeEnd"/>.</description></item>
    /// <item><description>Provide visual aid for range start/end.</description></item>
    /// <item><description><see cref="EnableDeferredUpdate"/> to update the range only when the user is done with the selection.</description></item>
    /// <item><description>Minimum date <see cref="Minimum"/>.</description></item>
    /// <item><description>Maximum date <see cref="Maximum"/>.</description></item>
    /// </list>
    /// </remarks>
    [Register("FTDateTimeRangeNavigator"), DesignTimeVisible(true), DisplayName("FTDateTimeRangeNavigator")]
    public class FTDateTimeRangeNavigator : UIView, IComponent
    {
        #region Private properties

        /// <summary>
        /// Minimum horizontal distance, in points, between where a touch began and where it is now
        /// before the gesture counts as a drag; below it TouchEnd treats the touch as a tap and may
        /// select a whole label segment.
        /// </summary>
        static float touch_Delta = 10;
        /// <summary>
        /// Gates the delegate's DidCreateMajorScaleLabels and DidCreateMinorScaleLabels callbacks
        /// in NeedsDisplayLabels. LayoutSubviews sets it true because the label texts are fresh;
        /// the ViewRangeStart and ViewRangeEnd setters and the tap handler clear it, so a redraw
        /// that only moves the range does not pass the labels through the delegate again.
        /// </summary>
        bool canInvokeLabelsCreatedEvent = true;
        /// <summary>
        /// The earliest date the control accepts: the Minimum, Maximum, ViewRangeStart and
        /// ViewRangeEnd setters replace any earlier date with this one, the Unix epoch, which is
        /// also the default Minimum.
        /// </summary>
        NSDate baseDate = NSDate.FromTimeIntervalSince1970(0);

        /// <summary>
        /// Whole-unit counts between Minimum and Maximum, filled by MeasureMinMaxInSeconds;
        /// CalculateLabelPositions uses the count matching _intervalType as the upper bound on how
        /// many unit boundaries it steps through.
        /// </summary>
        nint _totalMonths;
        nint _totalDays;
        nint _totalWeeks;
        nint _totalHours;
        nint _totalYears;
        nint _totalSeconds;
        nint _totalMinutes;
        /// <summary>
        /// Which thumb the current touch is moving. Both true means the whole selection is being
        /// dragged or a label segment was tapped; TouchEnd clears both when the touch finishes.
        /// </summary>
        bool _isLeftThumbHighlighted;
        bool _isRightThumbHighlighted;
        /// <summary>
        /// Whether the tooltip layer should show at the moment; touches, the tooltip timer and the
        /// display mode set it, and NeedsDisplayTooltip applies it to the layer.
        /// </summary>
        bool _isTooltipVisible;
        /// <summary>
        /// True until the first LayoutSubviews, which then adds ContentContainer and the layers to
        /// the view exactly once.
        /// </summary>
        bool _isRequiredLayoutRefresh;
        /// <summary>
        /// Height of the grid line layer, worked out in MeasureFrames from the clip rectangle less
        /// the label rows that are shown.
        /// </summary>
        double _gridLineHeight;
        /// <summary>
        /// Width in points of the content container, set in MeasureFrames. It is the scale factor
        /// between points and seconds in ValueForSeconds, SecondsForValue and TouchesMoved, and is
        /// zero until the first layout finishes.
        /// </summary>
        double _useableTrackLength;
        /// <summary>
        /// The slider's scale in seconds: _minimumValue is set to 0 and _maximumValue to the number
        /// of seconds from Minimum to Maximum, both in MeasureMinMaxInSeconds.
        /// </summary>
        double _maximumValue;
        double _minimumValue;
        /// <summary>
        /// Selected range as seconds after Minimum. SetSliderValues derives them from the view
        /// range dates, touches and snapping change them, and NeedsDisplayThumb converts them back
        /// into _viewRangeStart and _viewRangeEnd.
        /// </summary>
        double _startValue;
        double _endValue;
        /// <summary>
        /// Heights of the lower (minor) and upper (major) label rows from MeasureLabels, zero for a
        /// hidden row. MeasureFrames uses them to place the rows and the content, and TouchEnd uses
        /// them to tell which row a tap hit.
        /// </summary>
        double _marginBottom;
        double _marginTop;
        /// <summary>
        /// _previousTouchPoint is the last touch location, used for per-move offsets and by
        /// TouchesEnded and the tap handler to check that the touch lies in ClipRect;
        /// _touchBeganPoint stays at the start so the total drag distance can be compared with
        /// touch_Delta.
        /// </summary>
        CGPoint _previousTouchPoint;
        CGPoint _touchBeganPoint;
        /// <summary>
        /// _timer delays the RangeChanged call while dragging with deferred updates; _timerTooltip
        /// hides an on-demand tooltip one second after a segment tap.
        /// </summary>
        NSTimer _timer;
        NSTimer _timerTooltip;
        /// <summary>
        /// Localised texts placed before the week number in week labels, loaded by the Locale
        /// setter.
        /// </summary>
        NSString _localisedWeekFormat;
        NSString _localisedWFormat;
        /// <summary>
        /// Scratch results of the latest Set…Interval step: the boundary dates and label texts for
        /// one unit. SetLabelProperties copies them into the upper or lower row, so they must be
        /// stored before another step overwrites them.
        /// </summary>
        NSMutableArray _intervalArray;
        NSMutableArray _labelTextContainer;
        /// <summary>
        /// Per-row boundary dates and label texts. Each date list starts with Minimum and ends with
        /// Maximum, and the text list has one label per gap between consecutive dates.
        /// </summary>
        NSMutableArray _lowerLabelValuesInDate;
        NSMutableArray _upperLabelValuesInDate;
        NSMutableArray _lowerLabelTextContainer;
        NSMutableArray _upperLabelTextContainer;
        NSDateFormatter _labelTextFormatter;
        FTRangeNavigatorLabelLayer _lowerLabelLayer;
        FTRangeNavigatorLabelLayer _upperLabelLayer;
        FTRangeNavigatorGridLineLayer _gridLineLayer;
        /// <summary>
        /// The unit that CalculateLabelPositions and LabelTextFromDates are working on; every
        /// Set…Interval method and CanSetInterval overwrites it before calculating.
        /// </summary>
        FTDateTimeRangeNavigatorIntervalType _intervalType;
        FTRangeNavigatorThumbStyle _leftThumbStyle;
        FTRangeNavigatorThumbStyle _rightThumbStyle;
        FTRangeNavigatorThumbLayer _thumbLayer;
        FTRangeNavigatorTooltipDisplayMode _tooltipDisplayMode;
        FTRangeNavigatorTooltipLayer _tooltipLayer;
        FTRangeNavigatorTooltipStyle _leftTooltipStyle;
        FTRangeNavigatorTooltipStyle _rightTooltipStyle;
        FTRangeNavigatorScaleStyle _minorScaleStyle;
        FTRangeNavigatorScaleStyle _majorScaleStyle;
        bool _enableDeferredUpdate;
        double _deferredUpdateDelay;
        bool _showTooltip;
        NSCalendar _calendar;
        NSDate _minimum;
        NSDate _maximum;
        UIColor _overlayColor;
        bool _allowSnapping;
        NSDate _viewRangeStart;
        NSDate _viewRangeEnd;
        NSMutableArray _intervals;
        UIColor _selectedOverlayColor;
        UIEdgeInsets _edgeInsets;
        UIView _content;
        UITapGestureRecognizer _tapGestureRecognizer;
        /// <summary>
        /// Horizontal positions in points, relative to the content container, of each boundary date
        /// in the lower and upper rows, computed by PositionsForDate in MeasureLabels.
        /// </summary>
        NSMutableArray _lowerLabelPositions;
        NSMutableArray _upperLabelPositions;
        UIView _contentContainer;
        /// <summary>
        /// True once a touch has moved at least touch_Delta from where it began; TouchEnd reads and
        /// resets it to tell a drag from a tap.
        /// </summary>
        bool _isTouchMoved;
        /// <summary>
        /// Thumb centres in points from the left edge of the content container, recomputed from
        /// _startValue and _endValue in NeedsDisplay.
        /// </summary>
        double _leftThumbPosition;
        double _rightThumbPosition;
        /// <summary>
        /// The view bounds less EdgeInsets; the content and label rows are laid out inside it, and
        /// touches whose last point falls outside it are not finished by TouchEnd.
        /// </summary>
        CGRect _clipRect;
        double _marginLeft;
        double _marginRight;
        /// <summary>
        /// Half the wider thumb's width; the content container is inset by it on both sides, and
        /// TouchEnd adds it when mapping label positions into view coordinates.
        /// </summary>
        double _marginDX;
        CGRect _rightThumbRect;
        CGRect _leftThumbRect;
        /// <summary>
        /// Chooses the week label text in LabelTextFromDates: 1 gives the week word, the number and
        /// a short date; 2 the week word and the number; 3 the short word joined to the number.
        /// </summary>
        nint _weekformat;
        NSLocale _locale;

        /// <summary>
        /// Gets or Sets the current site of the <see cref="FTDateTimeRangeNavigator"/> instance.
        /// </summary>
        public ISite Site { get; set; }
        #endregion

        #region Events
        /// <summary>
        /// Provides notifcation for dispose method has been called.
        /// </summary>
        public event EventHandler Disposed;

        #endregion

        #region Internal Properties
        /// <summary>
        /// Half of each thumb's width, set in MeasureContentMargin from the thumb styles.
        /// </summary>
        internal double MarginRight { get => _marginRight; set => _marginRight = value; }
        internal double MarginLeft { get => _marginLeft; set => _marginLeft = value; }
        internal double LeftThumbPosition { get => _leftThumbPosition; set => _leftThumbPosition = value; }
        internal double RightThumbPosition { get => _rightThumbPosition; set => _rightThumbPosition = value; }
        /// <summary>
        /// Hit areas of the two thumbs; TouchesBegan and TouchEnd test touch points against them,
        /// and this class only reads them.
        /// </summary>
        internal CGRect LeftThumbRect { get { return _leftThumbRect; } set { _leftThumbRect = value; } }
        internal CGRect RightThumbRect { get { return _rightThumbRect; } set { _rightThumbRect = value; } }



        /// <summary>
        /// Gets or Sets the Selected Overlay color for <see cref="FTDateTimeRangeNavigator"/>
        /// </summary>
        [Export("SelectedOverlayColor"), Browsable(true)]
        public UIColor SelectedOverlayColor
        {
            get
            {
                return _selectedOverlayColor;
            }
            set
            {
                if (_selectedOverlayColor == value)
                {
                    return;
                }
                // SetSliderValues refreshes the seconds before NeedsDisplay repaints thumbs,
                // labels, tooltip and grid with the new color; no layout is needed because no size
                // changes.
                _selectedOverlayColor = value;
                SetSliderValues();
                NeedsDisplay();
            }
        }

        #endregion

        #region Public Properties

        public NSDate Minimum
        {
            get
            {
                return _minimum;
            }
            set
            {
                // A null value or the current value is ignored.
                if (_minimum == value || value == null)
                    return;
                NSDate minDate = value;
                // Dates before the epoch are raised to it.
                if (baseDate.Compare(minDate) == NSComparisonResult.Descending)
                    minDate = baseDate;
                _minimum = minDate;
                // A minimum equal to the maximum would give a zero-second scale, so the maximum is
                // pushed one year later.
                if ((_minimum.Compare(_maximum)) == NSComparisonResult.Same)
                    _maximum = Calendar.DateByAddingComponents(new NSDateComponents() { Year = 1 }, _minimum, (NSCalendarOptions)0);
                // Keeps the view range from starting or ending before the new minimum by pulling
                // either date up to it.
                if (minDate.Compare(_viewRangeStart) == NSComparisonResult.Descending)
                    _viewRangeStart = minDate;
                if (minDate.Compare(_viewRangeEnd) == NSComparisonResult.Descending)
                    _viewRangeEnd = minDate;
                // The seconds scale and the labels depend on Minimum, so a full layout is
                // requested rather than a redraw; a Minimum later than Maximum is swapped there.
                SetNeedsLayout();
            }
        }

        public NSDate Maximum
        {
            get
            {
                return _maximum;
            }
            set
            {
                if (_maximum == value || value == null)
                    return;

                NSDate maxDate = value;
                // As with Minimum, dates before the epoch become the epoch. There is no same-date
                // check here; LayoutSubviews extends or swaps the pair when it lays out.
                if (baseDate.Compare(maxDate) == NSComparisonResult.Descending)
                    maxDate = baseDate;
                _maximum = maxDate;
                // Pulls the view range dates down so neither lies after the new maximum.
                if (_viewRangeStart.Compare(maxDate) == NSComparisonResult.Descending)
                {
                    _viewRangeStart = maxDate;
                }
                if (_viewRangeEnd.Compare(maxDate) == NSComparisonResult.Descending)
                {
                    _viewRangeEnd = maxDate;
                }
                SetNeedsLayout();
            }
        }

        public NSDate ViewRangeStart
        {
            get
            {
                return _viewRangeStart;
            }
            set
            {
                if (_viewRangeStart == value || value == null)
                    return;
                NSDate viewRangeStart = value;
                if (baseDate.Compare(viewRangeStart) == NSComparisonResult.Descending)
                    viewRangeStart = baseDate;
                // A start before Minimum or after Maximum is replaced by Minimum itself, not moved
                // to the nearer end. Example: with Minimum 1 Jan and Maximum 31 Dec of one year, a
                // start in the following year becomes 1 Jan.
                _viewRangeStart = (_minimum.Compare(viewRangeStart) == NSComparisonResult.Descending || _maximum.Compare(viewRangeStart) == NSComparisonResult.Ascending) ? _minimum : viewRangeStart;
                // The date is turned into seconds before the redraw; clearing
                // canInvokeLabelsCreatedEvent keeps NeedsDisplayLabels from passing the unchanged
                // labels through the delegate again.
                SetSliderValues();
                canInvokeLabelsCreatedEvent = false;
                NeedsDisplay();

            }
        }

        public NSDate ViewRangeEnd
        {
            get
            {
                return _viewRangeEnd;
            }
            set
            {
                if (_viewRangeEnd == value || value == null)
                    return;

                NSDate viewRangeEnd = value;
                if (baseDate.Compare(viewRangeEnd) == NSComparisonResult.Descending)
                    viewRangeEnd = baseDate;
                // An end after Maximum or before Minimum is replaced by Maximum. A start later
                // than the end is accepted here and swapped at the next LayoutSubviews.
                _viewRangeEnd = (viewRangeEnd.Compare(_maximum) == NSComparisonResult.Descending || viewRangeEnd.Compare(_minimum) == NSComparisonResult.Ascending) ? _maximum : viewRangeEnd;
                SetSliderValues();
                canInvokeLabelsCreatedEvent = false;
                NeedsDisplay();
            }
        }

        /// <summary>
        /// Receives RangeChanged and may replace the label arrays through DidCreateMajorScaleLabels
        /// and DidCreateMinorScaleLabels; when it is null none of these calls are made.
        /// </summary>
        public FTRangeNavigatorDelegate Delegate { get; set; }

        public NSMutableArray Intervals
        {
            get
            {
                return _intervals;
            }
            set
            {
                // Compared by reference, so adding or removing items in the same array does not
                // request layout by itself; the contents are read at the next LayoutSubviews.
                if (_intervals == value)
                    return;
                _intervals = value;
                SetNeedsLayout();
            }
        }

        public UIView Content
        {
            get
            {
                return _content;
            }
            set
            {
                if (_content == value)
                    return;
                // The old view is removed only if it still sits inside ContentContainer.
                if (_content != null && _content.IsDescendantOfView(ContentContainer))
                {
                    _content.RemoveFromSuperview();
                }
                _content = value;
                if (_content != null)
                {
                    // ContentContainer must already exist, which is why SetDefaultProperties calls
                    // SetInternalProperties before assigning the default chart; MeasureFrames
                    // later sizes the view to the container's bounds.
                    ContentContainer.AddSubview(_content);
                }
                SetNeedsLayout();
            }
        }

        [Export("OverLayColor"), Browsable(true)]
        public UIColor OverlayColor
        {
            get
            {
                return _overlayColor;
            }
            set
            {
                if (_overlayColor == value)
                {
                    return;
                }
                // Repaints with the new color through the same seconds refresh and redraw as
                // SelectedOverlayColor.
                _overlayColor = value;
                SetSliderValues();
                NeedsDisplay();
            }
        }

        [Export("ShowTooltip"), Browsable(true)]
        public bool ShowTooltip
        {
            get
            {
                return _showTooltip;
            }
            set
            {
                // _isTooltipVisible follows the flag at once; with no tooltip layer the setter
                // stops before changing the layer or requesting layout.
                _showTooltip = value;
                _isTooltipVisible = _showTooltip;
                if (_tooltipLayer == null)
                {
                    return;
                }
                else if (!_showTooltip)
                    _tooltipLayer.Hidden = true;
                else
                    _tooltipLayer.Hidden = false;

                SetNeedsLayout();
            }
        }

        [Export("TooltipDisplayMode"), Browsable(true)]
        public FTRangeNavigatorTooltipDisplayMode TooltipDisplayMode
        {
            get
            {
                return _tooltipDisplayMode;
            }
            set
            {
                if (_tooltipDisplayMode == value)
                {
                    return;
                }
                _tooltipDisplayMode = value;
                // Always mode shows the tooltip at once; any other mode hides it until a touch
                // makes it visible.
                _isTooltipVisible = (_tooltipDisplayMode == FTRangeNavigatorTooltipDisplayMode.Always) ? true : false;
                SetNeedsLayout();
            }
        }

        [Export("EnableDeferredUpdate"), Browsable(true)]
        public bool EnableDeferredUpdate
        {
            get
            {
                return _enableDeferredUpdate;
            }
            set
            {
                // Read on each drag step and in NeedsDisplayThumb. When true, RangeChanged is held
                // back while a thumb is highlighted and is sent by _timer after
                // DeferredUpdateDelay seconds without movement, or when the touch ends.
                _enableDeferredUpdate = value;
            }
        }

        [Export("DeferredUpdateDelay"), Browsable(true)]
        public double DeferredUpdateDelay
        {
            get
            {
                return _deferredUpdateDelay;
            }
            set
            {
                // Seconds passed to NSTimer in TouchesMoved; positive or negative infinity starts
                // no timer, so the delegate then hears of a drag only when the touch ends. The
                // default is 0.5.
                _deferredUpdateDelay = value;
            }
        }

        [Export("AllowSnapping"), Browsable(true)]
        public bool AllowSnapping
        {
            get
            {
                return _allowSnapping;
            }
            set
            {
                if (_allowSnapping == value)
                {
                    return;
                }
                // When true, TouchEnd moves released thumbs to the nearest label boundary through
                // SnapThumbLayer.
                _allowSnapping = value;
                SetSliderValues();
                NeedsDisplay();
            }
        }

        public UIEdgeInsets EdgeInsets
        {
            get
            {
                return _edgeInsets;
            }
            set
            {
                // No layout is requested; the insets take effect at the next LayoutSubviews, where
                // MeasureContentMargin applies them to ClipRect.
                _edgeInsets = value;
            }
        }

        public FTRangeNavigatorTooltipStyle LeftTooltipStyle
        {
            get
            {
                return _leftTooltipStyle;
            }
            set
            {
                if (_leftTooltipStyle == value)
                {
                    return;
                }

                // The handler moves from the old style to the new one, so only the current style's
                // changes repaint the tooltip layer; both tooltip styles share
                // OnTooltipStylePropertyChanged.
                if (_leftTooltipStyle != null)
                {
                    _leftTooltipStyle.PropertyChanged -= OnTooltipStylePropertyChanged;
                }
                _leftTooltipStyle = value;
                if (_leftTooltipStyle != null)
                {
                    _leftTooltipStyle.PropertyChanged += OnTooltipStylePropertyChanged;
                }
                if (_tooltipLayer == null)
                {
                    return;
                }
                _tooltipLayer.SetNeedsDisplay();
            }
        }

        public FTRangeNavigatorTooltipStyle RightTooltipStyle
        {
            get
            {
                return _rightTooltipStyle;
            }
            set
            {
                if (_rightTooltipStyle == value)
                {
                    return;
                }

                // Same handler swap as LeftTooltipStyle.
                if (_rightTooltipStyle != null)
                {
                    _rightTooltipStyle.PropertyChanged -= OnTooltipStylePropertyChanged;
                }
                _rightTooltipStyle = value;
                if (_rightTooltipStyle != null)
                {
                    _rightTooltipStyle.PropertyChanged += OnTooltipStylePropertyChanged;
                }
                if (_tooltipLayer == null)
                {
                    return;
                }
                _tooltipLayer.SetNeedsDisplay();
            }
        }

        public FTRangeNavigatorThumbStyle LeftThumbStyle
        {
            get
            {
                return _leftThumbStyle;
            }
            set
            {
                if (_leftThumbStyle == value)
                    return;
                // The handler moves to the new style and NeedsDisplayThumb repaints at once, which
                // may also report the range to the delegate; a different thumb width reaches the
                // margins only at the next layout.
                if (_leftThumbStyle != null)
                    _leftThumbStyle.PropertyChanged -= OnThumbStylePropertyChanged;
                _leftThumbStyle = value;
                if (_leftThumbStyle != null)
                    _leftThumbStyle.PropertyChanged += OnThumbStylePropertyChanged;
                NeedsDisplayThumb();
            }
        }

        public FTRangeNavigatorThumbStyle RightThumbStyle
        {
            get
            {
                return _rightThumbStyle;
            }
            set
            {
                if (_rightThumbStyle == value)
                    return;
                if (_rightThumbStyle != null)
                    _rightThumbStyle.PropertyChanged -= OnThumbStylePropertyChanged;
                _rightThumbStyle = value;
                if (_rightThumbStyle != null)
                    _rightThumbStyle.PropertyChanged += OnThumbStylePropertyChanged;
                NeedsDisplayThumb();
            }
        }

        public FTRangeNavigatorScaleStyle MajorScaleStyle
        {
            get
            {
                return _majorScaleStyle;
            }
            set
            {
                if (_majorScaleStyle == value)
                    return;
                if (_majorScaleStyle != null)
                    _majorScaleStyle.PropertyChanged -= OnScaleStylePropertyChanged;
                _majorScaleStyle = value;
                // The upper label layer draws with this style, so it is updated here; the layer
                // exists from construction until DisposeRangeNavigator. A new style can change
                // label sizes, hence the layout request.
                _upperLabelLayer.ScaleStyle = _majorScaleStyle;
                if (_majorScaleStyle != null)
                    _majorScaleStyle.PropertyChanged += OnScaleStylePropertyChanged;
                SetNeedsLayout();
            }
        }

        public FTRangeNavigatorScaleStyle MinorScaleStyle
        {
            get
            {
                return _minorScaleStyle;
            }
            set
            {
                if (_minorScaleStyle == value)
                    return;
                if (_minorScaleStyle != null)
                    _minorScaleStyle.PropertyChanged -= OnScaleStylePropertyChanged;
                _minorScaleStyle = value;
                // The lower label layer draws with the minor style, kept in step here just as the
                // upper layer is for the major style.
                _lowerLabelLayer.ScaleStyle = _minorScaleStyle;
                if (_minorScaleStyle != null)
                    _minorScaleStyle.PropertyChanged += OnScaleStylePropertyChanged;
                SetNeedsLayout();
            }
        }

        public FTRangeNavigatorTooltipLayer TooltipLayer
        {
            get
            {
                return _tooltipLayer;
            }
            set
            {
                if (_tooltipLayer == value)
                    return;
                // The replaced layer is detached; the new one gets a back reference to this
                // control and the screen scale. Its z-position is not set here, while AddSublayers
                // sets 1000 on the first layout only.
                if (_tooltipLayer != null)
                    _tooltipLayer.RemoveFromSuperLayer();
                _tooltipLayer = value;
                if (_tooltipLayer != null)
                {
                    _tooltipLayer.RangeNavigator = this;
                    _tooltipLayer.ContentsScale = UIScreen.MainScreen.Scale;
                    this.Layer.AddSublayer(_tooltipLayer);
                }
                SetNeedsLayout();
            }
        }

        public FTRangeNavigatorThumbLayer ThumbLayer
        {
            get
            {
                return _thumbLayer;
            }
            set
            {
                if (_thumbLayer == value)
                    return;
                if (_thumbLayer != null)
                    _thumbLayer.RemoveFromSuperLayer();
                _thumbLayer = value;
                if (_thumbLayer != null)
                {
                    _thumbLayer.RangeNavigator = this;
                    // Z-position 100 keeps the thumbs above the labels and grid lines, the same
                    // value AddSublayers uses.
                    _thumbLayer.ZPosition = 100;
                    _thumbLayer.ContentsScale = UIScreen.MainScreen.Scale;
                    this.Layer.AddSublayer(_thumbLayer);
                }
                SetNeedsLayout();
            }
        }

        internal NSCalendar Calendar
        {
            get
            {
                return _calendar;
            }
            set
            {
                // All date arithmetic and second counts go through this calendar, so changing it
                // redoes the layout.
                if (_calendar == value)
                    return;
                _calendar = value;
                SetNeedsLayout();
            }
        }

        /// <summary>
        /// The single-tap recognizer created in SetDefaultProperties; its handler routes taps into
        /// TouchEnd.
        /// </summary>
        internal UITapGestureRecognizer TapGestureRecognizer { get { return _tapGestureRecognizer; } set { _tapGestureRecognizer = value; } }

        internal NSMutableArray UpperLabelPositions
        {
            get
            {
                return _upperLabelPositions;
            }
            set
            {
                _upperLabelPositions = value;
            }
        }

        internal NSMutableArray LowerLabelPositions
        {
            get
            {
                return _lowerLabelPositions;
            }
            set
            {
                _lowerLabelPositions = value;
            }
        }

        internal UIView ContentContainer
        {
            get
            {
                return _contentContainer;
            }
            set
            {
                _contentContainer = value;
            }
        }

        /// <summary>
        /// Set in MeasureContentMargin; read by MeasureFrames for every row and frame, and by the
        /// touch handlers to accept or drop a touch.
        /// </summary>
        internal CGRect ClipRect { get { return _clipRect; } set { _clipRect = value; } }

        public NSLocale Locale
        {
            get { return _locale; }
            set
            {
                _locale = value;
                // Looks for a .lproj folder named after the locale's language code in the main
                // bundle. If one exists, its localized "Week" and "W" strings are used for week
                // labels; otherwise, or when the language code is null, the strings come from
                // BriteZoResources.
                string enPath = null;
                if (Locale.LanguageCode != null)
                {
                    enPath = NSBundle.MainBundle.PathForResource(Locale.LanguageCode, "lproj");
                }
                if (enPath == null)
                {
                    _localisedWeekFormat = new NSString(BriteZoResources.Week);
                    _localisedWFormat = new NSString(BriteZoResources.W);
                }
                else
                {
                    _localisedWeekFormat = NSBundle.FromPath(enPath).GetLocalizedString("Week", "");
                    _localisedWFormat = NSBundle.FromPath(enPath).GetLocalizedString("W", "");
                }

            }
        }
        #endregion

        #region Constructor
        public FTDateTimeRangeNavigator()
            : base()
        {
            // Locale is set first because its setter loads the week texts; SetDefaultProperties
            // then builds styles, layers, the default chart and the tap recognizer.
            this.Locale = NSLocale.FromLocaleIdentifier(Thread.CurrentThread.CurrentUICulture.Name);
            SetDefaultProperties();
            this.BackgroundColor = UIColor.Clear;
        }

        public FTDateTimeRangeNavigator(nint handle) : base(handle)
        {
            // Used when the view is created from native code or a storyboard; it runs the same
            // setup as the parameterless constructor.
            this.Locale = NSLocale.FromLocaleIdentifier(Thread.CurrentThread.CurrentUICulture.Name);
            SetDefaultProperties();
            this.BackgroundColor = UIColor.Clear;
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // In a designer, where the Site reports design mode,
            // ChartUtils.CreateDesignTimeRangeNavigator is given this control.
            if (Site != null && Site.DesignMode)
            {
                ChartUtils.CreateDesignTimeRangeNavigator(this);
            }

        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Initializes the properties or sets it default value.
        /// </summary>
        void SetDefaultProperties()
        {
            NSDateFormatter dateFormatter = new NSDateFormatter();
            dateFormatter.DateFormat = @"MM/dd/yy";
            NSDateComponents offsetComponents = new NSDateComponents();
            offsetComponents.Year = 1;
            // Each style gets its PropertyChanged handler here because writing the fields directly
            // bypasses the property setters that normally attach it.
            _leftThumbStyle = new FTRangeNavigatorThumbStyle();
            _leftThumbStyle.PropertyChanged += OnThumbStylePropertyChanged;
            _rightThumbStyle = new FTRangeNavigatorThumbStyle();
            _rightThumbStyle.PropertyChanged += OnThumbStylePropertyChanged;

            // Layers are created now but added to the view only on the first LayoutSubviews.
            _thumbLayer = new FTRangeNavigatorThumbLayer();
            _thumbLayer.RangeNavigator = this;
            _thumbLayer.ContentsScale = UIScreen.MainScreen.Scale;
            _thumbLayer.NeedsDisplayOnBoundsChange = true;
            _gridLineLayer = new FTRangeNavigatorGridLineLayer();
            _gridLineLayer.ContentsScale = UIScreen.MainScreen.Scale;
            _gridLineLayer.NeedsDisplayOnBoundsChange = true;
            _gridLineLayer.RangeNavigator = this;

            _tooltipLayer = new FTRangeNavigatorTooltipLayer();
            _tooltipLayer.ContentsScale = UIScreen.MainScreen.Scale;
            _tooltipLayer.NeedsDisplayOnBoundsChange = true;
            _tooltipLayer.RangeNavigator = this;
            _tooltipDisplayMode = FTRangeNavigatorTooltipDisplayMode.OnDemand;
            _leftTooltipStyle = new FTRangeNavigatorTooltipStyle();
            _leftTooltipStyle.PropertyChanged += OnTooltipStylePropertyChanged;
            _rightTooltipStyle = new FTRangeNavigatorTooltipStyle();
            _rightTooltipStyle.PropertyChanged += OnTooltipStylePropertyChanged;
            _showTooltip = true;
            _minorScaleStyle = new FTRangeNavigatorScaleStyle();
            _minorScaleStyle.PropertyChanged += OnScaleStylePropertyChanged;
            _majorScaleStyle = new FTRangeNavigatorScaleStyle();
            _majorScaleStyle.PropertyChanged += OnScaleStylePropertyChanged;
            // Major grid lines start off, and SnapThumbTo and TouchEnd read this setting when
            // choosing which row's boundaries to use.
            _majorScaleStyle.ShowGridLines = false;
            _majorScaleStyle.GridLineWidth = 0.2f;
            // Deferred updates start on, with a half-second pause before RangeChanged during
            // drags.
            _enableDeferredUpdate = true;
            _deferredUpdateDelay = 0.5;
            // The default scale runs one calendar year from the epoch, counted in the current
            // calendar.
            Calendar = NSCalendar.CurrentCalendar;
            _minimum = NSDate.FromTimeIntervalSince1970(0);
            _maximum = Calendar.DateByAddingComponents(offsetComponents, _minimum, 0);

            // The default selection starts five months after Minimum and ends four months, one day
            // and one minute before Maximum.
            NSDateComponents viewRangeStartDateComponent = new NSDateComponents();
            viewRangeStartDateComponent.Month = 5;
            _viewRangeStart = Calendar.DateByAddingComponents(viewRangeStartDateComponent, _minimum, 0);

            NSDateComponents viewRangeEndDateComponent = new NSDateComponents();
            viewRangeEndDateComponent.Month = -4;
            viewRangeEndDateComponent.Day = -1;
            viewRangeEndDateComponent.Minute = -1;
            _viewRangeEnd = Calendar.DateByAddingComponents(viewRangeEndDateComponent, _maximum, 0);
            _allowSnapping = false;

            _overlayColor = new UIColor((nfloat)1.0, (nfloat)1.0, (nfloat)1.0, (nfloat)0.5f);
            _selectedOverlayColor = UIColor.Clear;
            _intervals = new NSMutableArray();
            _edgeInsets = UIEdgeInsets.Zero;

            _intervals = new NSMutableArray();
            // The default Intervals lists every unit from year to second, so SetCustomInterval
            // ends at the finest unit whose labels fit the width.
            _intervals.Add(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Year));
            _intervals.Add(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Quarter));
            _intervals.Add(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Month));
            _intervals.Add(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Week));
            _intervals.Add(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Day));
            _intervals.Add(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Hour));
            _intervals.Add(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Minute));
            _intervals.Add(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Second));

            // Must run before Content is assigned, because the Content setter adds the chart to
            // ContentContainer, which is created there.
            SetInternalProperties();
            // The default content is a chart whose axes and grid lines are hidden, so the scale
            // shown is this control's own labels and grid.
            BriteZo chart = new BriteZo();
            chart.EdgeInsets = UIEdgeInsets.Zero;
            FTDateTimeAxis dateTimeAxis = new FTDateTimeAxis();
            dateTimeAxis.ShowMajorGridLines = false;
            dateTimeAxis.Visible = false;
            chart.PrimaryAxis = dateTimeAxis;
            FTNumericalAxis numericalAxis = new FTNumericalAxis();
            numericalAxis.ShowMajorGridLines = false;
            numericalAxis.ShowMinorGridLines = false;
            numericalAxis.Visible = false;
            chart.SecondaryAxis = numericalAxis;
            Content = chart;
            // Taps are also routed to TouchEnd through InternalTapGestureEvent.
            TapGestureRecognizer = new UITapGestureRecognizer(InternalTapGestureEvent);
            TapGestureRecognizer.NumberOfTapsRequired = 1;
            AddGestureRecognizer(TapGestureRecognizer);

        }

        /// <summary>
        /// Initializes the instance variables.
        /// </summary>
        void SetInternalProperties()
        {
            // Two label layers: the lower one draws with the minor scale style, the upper one with
            // the major scale style.
            _lowerLabelLayer = new FTRangeNavigatorLabelLayer();
            _lowerLabelLayer.RangeNavigator = this;
            _lowerLabelLayer.ContentsScale = UIScreen.MainScreen.Scale;
            _lowerLabelLayer.ScaleStyle = _minorScaleStyle;
            _upperLabelLayer = new FTRangeNavigatorLabelLayer();
            _upperLabelLayer.RangeNavigator = this;
            _upperLabelLayer.ContentsScale = UIScreen.MainScreen.Scale;
            _upperLabelLayer.ScaleStyle = _majorScaleStyle;
            UpperLabelPositions = new NSMutableArray();
            LowerLabelPositions = new NSMutableArray();
            _upperLabelTextContainer = new NSMutableArray();
            _lowerLabelTextContainer = new NSMutableArray();

            _lowerLabelValuesInDate = new NSMutableArray();
            _upperLabelValuesInDate = new NSMutableArray();

            // One formatter is shared by all label text generation, and its DateFormat changes
            // with every call.
            _labelTextFormatter = new NSDateFormatter();
            ContentContainer = new UIView();
            ContentContainer.BackgroundColor = UIColor.Clear;
            _isTouchMoved = false;
            // Marks that the first layout must add the subviews and layers.
            _isRequiredLayoutRefresh = true;
            _isTooltipVisible = false;
        }


        /// <summary>
        /// Initializes the ranges navigation control by setting the frame, measuring the intervals, range and labels.
        /// </summary>
        public override void LayoutSubviews()
        {
            // A view with no size gets a 320 by 100 frame at y 20, so the measurements below work
            // with a nonzero width.
            if (this.Frame.Size.Width == 0 && this.Frame.Size.Height == 0)
            {
                this.Frame = new CGRect(0f, 20f, 320f, 100f);
            }

            // Equal Minimum and Maximum would give a zero-second scale, so Maximum is pushed one
            // unit of the coarsest listed interval later.
            if (_minimum.Compare(_maximum) == NSComparisonResult.Same)
            {
                _maximum = Calendar.DateByAddingComponents(CalculateDateComponentForSameRange(), _minimum, (NSCalendarOptions)0);
            }


            // An inverted Minimum and Maximum are swapped rather than rejected, and the view range
            // dates are treated the same way below.
            if (_minimum.Compare(_maximum) == NSComparisonResult.Descending)
            {
                NSDate temp = _minimum;
                _minimum = _maximum;
                _maximum = temp;
            }

            if (_viewRangeStart.Compare(_viewRangeEnd) == NSComparisonResult.Descending)
            {
                NSDate temp = _viewRangeStart;
                _viewRangeStart = _viewRangeEnd;
                _viewRangeEnd = temp;
            }
            // Old label results are cleared. The text containers are disposed and set to null, so
            // a row that no interval step refills hands its layer no labels.
            LowerLabelPositions.RemoveAllObjects();
            UpperLabelPositions.RemoveAllObjects();
            _lowerLabelValuesInDate.RemoveAllObjects();
            _upperLabelValuesInDate.RemoveAllObjects();
            if (_upperLabelTextContainer != null)
            {
                _upperLabelTextContainer.Dispose();
            }
            if (_lowerLabelTextContainer != null)
            {
                _lowerLabelTextContainer.Dispose();
            }
            _lowerLabelTextContainer = null;
            _upperLabelTextContainer = null;

            // Subviews and layers are attached on the first pass only.
            if (_isRequiredLayoutRefresh == true)
            {
                this.AddSubview(ContentContainer);
                AddSublayers();
                _isRequiredLayoutRefresh = false;
            }
            // The order matters: MeasureContentMargin sets the container width the interval steps
            // test labels against, MeasureLabels yields the row heights MeasureFrames needs, and
            // MeasureFrames sets _useableTrackLength, which NeedsDisplay uses to place the thumbs.
            SetSliderValues();
            MeasureContentMargin();
            MeasureIntervals();
            MeasureLabels();
            MeasureFrames();
            if (Content != null)
            {
                Content.SetNeedsLayout();
                Content.SetNeedsDisplay();
            }
            // The labels were just rebuilt, so the delegate may adjust them during this redraw.
            canInvokeLabelsCreatedEvent = true;
            NeedsDisplay();
        }

        NSDateComponents CalculateDateComponentForSameRange()
        {
            // Picks one unit of the coarsest type listed in Intervals, checking year, quarter,
            // month, week, day, hour, minute and then second, and falls back to a year when none
            // is listed. Example: Intervals of Day and Hour gives one day, so a Minimum and
            // Maximum at the same noon become noon on consecutive days.
            NSDateComponents offsetComponents = new NSDateComponents();
            if (Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Year)))
            {
                offsetComponents.Year = 1;
            }
            else if (Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Quarter)))
            {
                offsetComponents.Quarter = 1;
            }
            else if (Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Month)))
            {
                offsetComponents.Month = 1;
            }
            else if (Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Week)))
            {
                offsetComponents.Week = 1;
            }
            else if (Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Day)))
            {
                offsetComponents.Day = 1;
            }
            else if (Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Hour)))
            {
                offsetComponents.Hour = 1;
            }
            else if (Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Minute)))
            {
                offsetComponents.Minute = 1;
            }
            else if (Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Second)))
            {
                offsetComponents.Second = 1;
            }
            else
            {
                offsetComponents.Year = 1;
            }
            return offsetComponents;
        }
        /// <summary>
        /// Add the sublayer for labels, grid line, thumbs and tooltip.
        /// </summary>
        void AddSublayers()
        {
            // Maps these action keys to null so that inserting, removing, resizing or replacing
            // the contents of the layers is not animated implicitly; the one dictionary is shared
            // by all five layers.
            NSMutableDictionary layerActions = NSMutableDictionary.FromObjectsAndKeys(new object[] { null, null, null, null, null }, new object[] { "onOrderIn", "onOrderOut", "sublayers", "contents", "bounds" });
            _lowerLabelLayer.Actions = layerActions;
            _upperLabelLayer.Actions = layerActions;
            _gridLineLayer.Actions = layerActions;
            _thumbLayer.Actions = layerActions;
            _tooltipLayer.Actions = layerActions;
            Layer.AddSublayer(_lowerLabelLayer);
            Layer.AddSublayer(_upperLabelLayer);
            Layer.AddSublayer(_gridLineLayer);
            Layer.AddSublayer(_thumbLayer);
            // Z-positions stack the tooltip over the thumbs over the lower labels; the upper label
            // and grid layers keep the default and sit below them.
            _tooltipLayer.ZPosition = 1000;
            _thumbLayer.ZPosition = 100;
            _lowerLabelLayer.ZPosition = 10;
            Layer.AddSublayer(_tooltipLayer);
        }

        /// <summary>
        /// To call the function for setting the frame which used to redraw the grid line, labels, thumbs and tooltip
        /// on the superview.
        /// </summary>
        void NeedsDisplay()
        {
            //Set the thumb position
            LeftThumbPosition = ValueForSeconds(_startValue);
            // Positions are in points from the container's left edge, so they rely on
            // _useableTrackLength and _maximumValue from a finished layout.
            RightThumbPosition = ValueForSeconds(_endValue);
            // NeedsDisplayThumb also turns the seconds back into dates and may notify the
            // delegate, so every redraw through here can report the range.
            NeedsDisplayThumb();
            //Set the values to label position
            NeedsDisplayLabels();
            // When ShowTooltip is off the tooltip layer is left untouched.
            if (_showTooltip)
            {
                NeedsDisplayTooltip();
            }
            _gridLineLayer.SetNeedsDisplay();
        }

        /// <summary>
        /// Set the thumb position and call the delegate for <see cref="FTDateTimeRangeNavigator"/>.
        /// </summary>
        void NeedsDisplayThumb()
        {
            //Set the thumb position
            _viewRangeStart = DateForMinutes(_startValue, _minimum);
            // The dates are rebuilt from the seconds after Minimum on every call, so _startValue
            // and _endValue, not the dates, drive the selection.
            _viewRangeEnd = DateForMinutes(_endValue, _minimum);


            if (Delegate != null)
            {
                // With deferred updates on, a highlighted thumb means a drag is under way, so the
                // report waits for the timer or for TouchEnd; otherwise every redraw reports the
                // range.
                if ((!_enableDeferredUpdate || (!_isLeftThumbHighlighted && !_isRightThumbHighlighted)))
                {
                    this.Delegate.RangeChanged(this, _viewRangeStart, _viewRangeEnd);
                }
            }
            _thumbLayer.SetNeedsDisplay();
        }

        /// <summary>
        /// Set the values and needs display for labels.
        /// </summary>

        void NeedsDisplayLabels()
        {
            _upperLabelLayer.LabelPositions = UpperLabelPositions;
            _upperLabelLayer.LabelDates = _upperLabelValuesInDate;
            _upperLabelLayer.Labels = _upperLabelTextContainer;
            // The delegate may return a replacement label array; it is asked only when the row has
            // labels and canInvokeLabelsCreatedEvent allows it.
            if (this.Delegate != null && _upperLabelLayer.Labels != null && _upperLabelLayer.Labels.Count != 0 && canInvokeLabelsCreatedEvent)
            {
                _upperLabelLayer.Labels = Delegate.DidCreateMajorScaleLabels(this, _upperLabelLayer.Labels);
            }
            // A hidden row still receives its data but is not repainted.
            if (_majorScaleStyle.IsVisible)
            {
                _upperLabelLayer.SetNeedsDisplay();
            }

            _lowerLabelLayer.LabelPositions = LowerLabelPositions;
            _lowerLabelLayer.LabelDates = _lowerLabelValuesInDate;
            _lowerLabelLayer.Labels = _lowerLabelTextContainer;
            if (Delegate != null && _lowerLabelLayer.Labels != null && _lowerLabelLayer.Labels.Count != 0 && canInvokeLabelsCreatedEvent)
            {
                _lowerLabelLayer.Labels = Delegate.DidCreateMinorScaleLabels(this, this._lowerLabelLayer.Labels);
            }

            if (!_minorScaleStyle.IsVisible)
            {
                return;
            }
            _lowerLabelLayer.SetNeedsDisplay();
        }



        /// <summary>
        /// Adds the value as seconds to the date; every caller passes seconds after Minimum.
        /// </summary>
        static NSDate DateForMinutes(double minutes, NSDate date)
        {
            return date.AddSeconds(minutes);
        }


        /// <summary>
        /// Set the position and need to display for tooltip.
        /// </summary>
        void NeedsDisplayTooltip()
        {
            // Shows and repaints the tooltip or hides it, following _isTooltipVisible.
            if (_isTooltipVisible)
            {

                _tooltipLayer.Hidden = false;
                _tooltipLayer.SetNeedsDisplay();
            }
            else
            {
                _tooltipLayer.Hidden = true;
            }
        }

        /// <summary>
        /// Get the position relatively along the track length for Minutes.
        /// </summary>
        /// <returns>The position of the thumb.</returns>
        /// <param name="value">Value.</param>
        double ValueForSeconds(double value)
        {
            // Linear map from seconds to points. Example: a 300 pt track over 0 to 3000 s puts
            // 1500 s at 150 pt.
            return (_useableTrackLength / (_maximumValue - _minimumValue)) * (value - _minimumValue);
        }

        double SecondsForValue(double position)
        {
            // Inverse of ValueForSeconds: on the same track 150 pt gives 1500 s.
            return (_maximumValue - _minimumValue) / _useableTrackLength * position + _minimumValue;
        }

        /// <summary>
        /// Overrides the touch began and set thumb highlighted which in range.
        /// </summary>
        /// <param name="touches">Touches.</param>
        /// <param name="evt">Evt.</param>
        public override void TouchesBegan(NSSet touches, UIEvent evt)
        {
            if (touches == null)
            {
                return;
            }
            // A new touch cancels a pending tooltip hide, and the tooltip shows while the finger
            // is down.
            if (_timerTooltip != null)
            {
                _timerTooltip.Invalidate();
                _timerTooltip = null;
            }
            _isTooltipVisible = true;
            _previousTouchPoint = ((UITouch)touches.AnyObject).LocationInView(this);
            _touchBeganPoint = ((UITouch)touches.AnyObject).LocationInView(this);
            _isRightThumbHighlighted = false;
            _isLeftThumbHighlighted = false;

            // Hit order: the right thumb wins where the two overlap, then the left thumb, then the
            // band between the thumbs, which highlights both so the whole selection moves
            // together.
            CGRect rect = RightThumbRect;
            if (rect.Contains(_previousTouchPoint))
            {
                _isRightThumbHighlighted = true;
            }
            else
            {
                rect = LeftThumbRect;
                if (rect.Contains(_previousTouchPoint))
                {
                    _isLeftThumbHighlighted = true;
                }
                else
                {
                    // The band runs from the left to the right thumb and covers the container's
                    // height, starting below the upper label row.
                    rect = new CGRect((double)(ContentContainer.Frame.Location.X + LeftThumbPosition), (double)(ClipRect.Location.Y + _marginTop), (double)(RightThumbPosition - LeftThumbPosition), (double)(ContentContainer.Frame.Size.Height));
                    if (rect.Contains(_previousTouchPoint))
                    {
                        _isLeftThumbHighlighted = true;
                        _isRightThumbHighlighted = true;
                    }
                }
            }
            base.TouchesBegan(touches, evt);
        }
        /// <summary>
        /// Updates the thumb position when range navigator is touched moved.
        /// </summary>
        /// <param name="touches">event tracking touches.</param>
        /// <param name="evt">Evt.</param>
        public override void TouchesMoved(NSSet touches, UIEvent evt)
        {
            if (touches == null)
            {
                return;
            }

            // Each move cancels the deferred-update timer and a new one is started below, so
            // RangeChanged fires only after the finger rests for DeferredUpdateDelay.
            if (_timer != null)
            {
                _timer.Invalidate();
                _timer = null;
            }
            CGPoint scrollCurrentPoint = ((UITouch)touches.AnyObject).LocationInView(this);

            // offset is measured from the previous move, so it is this step; deltaX from the touch
            // start decides whether the gesture counts as a drag. Example: a 300 pt track over
            // 3000 s turns a 15 pt step into 150 s.
            var offset = (double)(scrollCurrentPoint.X - _previousTouchPoint.X);
            double deltaX = (double)(_touchBeganPoint.X - scrollCurrentPoint.X);
            var minutes = (_maximumValue - _minimumValue) * ((double)offset / _useableTrackLength);
            _previousTouchPoint = scrollCurrentPoint;
            _isTouchMoved = (Math.Abs(deltaX) >= touch_Delta) ? true : false;
            // When both thumbs move together the step is applied only while both stay inside the
            // track, so the range keeps its width; a single thumb always moves and is bounded by
            // the RangeNavigatorUtil.CheckBound calls below.
            if ((LeftThumbPosition + offset > ValueForSeconds(_minimumValue) && RightThumbPosition + offset < ValueForSeconds(_maximumValue)) || !(_isLeftThumbHighlighted && _isRightThumbHighlighted))
            {
                // The right-thumb flag is saved first because the swap below can set it, and a
                // left thumb that crossed over must not also receive the same step as a right
                // thumb.
                bool moveRightThumb = _isRightThumbHighlighted;
                if (_isLeftThumbHighlighted)
                {
                    _startValue += minutes;

                    // When the left thumb alone is dragged past the right one, the values are swapped
                    // and control passes to the right thumb. This keeps _startValue ≤ _endValue,
                    // and the drag carries on moving the other end without a jump.
                    if (_startValue > _endValue && !moveRightThumb)
                    {
                        double temp = _startValue;
                        _startValue = _endValue;
                        _endValue = temp;
                        _isLeftThumbHighlighted = false;
                        _isRightThumbHighlighted = true;
                        // After a swap, the new end is bounded between the new start and the
                        // maximum. In the normal case the start is bounded between the minimum and
                        // the current end, or the maximum when the end moves with it.
                        _endValue = RangeNavigatorUtil.CheckBound(_endValue, _maximumValue, _startValue);
                    }
                    else
                    {
                        _startValue = RangeNavigatorUtil.CheckBound(_startValue, moveRightThumb ? _maximumValue : _endValue, _minimumValue);
                    }
                }
                if (moveRightThumb)
                {
                    // Mirror of the left-thumb case: crossing below the start swaps the values and
                    // hands the drag to the left thumb.
                    _endValue += minutes;
                    if (_endValue < _startValue)
                    {
                        double temp = _startValue;
                        _startValue = _endValue;
                        _endValue = temp;
                        _isRightThumbHighlighted = false;
                        _isLeftThumbHighlighted = true;
                        _startValue = RangeNavigatorUtil.CheckBound(_startValue, _endValue, _minimumValue);
                    }
                    else
                    {
                        _endValue = RangeNavigatorUtil.CheckBound(_endValue, _maximumValue, _startValue);
                    }
                }

                if (_isLeftThumbHighlighted || _isRightThumbHighlighted)
                {
                    NeedsDisplay();
                    // A timer is started only for deferred updates with a finite delay.
                    if (_enableDeferredUpdate && !double.IsInfinity(_deferredUpdateDelay) && !double.IsNegativeInfinity(_deferredUpdateDelay))
                    {
                        _timer = NSTimer.CreateScheduledTimer(_deferredUpdateDelay, (NSTimer timer) =>
                        {
                            StopTimer(timer);
                        });
                    }

                }
            }
            base.TouchesMoved(touches, evt);
        }
        /// <summary>
        /// To slider position as per the user's requirement.
        /// </summary>
        /// <param name="touches">event tracking touches.</param>
        /// <param name="evt">Evt.</param>
        public override void TouchesEnded(NSSet touches, UIEvent evt)
        {
            // A touch whose last recorded point lies outside ClipRect returns here without
            // TouchEnd, so no snapping, segment selection or final report happens for it.
            if (!ClipRect.Contains(_previousTouchPoint))
            {
                return;
            }

            TouchesEndUtility(touches, evt);
            base.TouchesEnded(touches, evt);
        }

        void TouchesEndUtility(NSSet touches, UIEvent evt)
        {
            // Uses the location of any one of the ending touches.
            TouchEnd(((UITouch)touches.AnyObject).LocationInView(this));
        }

        void TouchEnd(CGPoint touchEndPoint)
        {
            if (_timer != null)
            {
                _timer.Invalidate();
                _timer = null;
            }
            // Resets the tooltip to its mode default: hidden for OnDemand, shown otherwise.
            UpdateTooltipDisplayMode();
            // The drag flag is read and cleared first so the next touch starts fresh.
            bool touchMoved = _isTouchMoved ? true : false;
            _isTouchMoved = false;
            bool isSegmentSelected = false;
            if (!touchMoved)
            {
                CGRect rect = RightThumbRect;
                if (!rect.Contains(touchEndPoint))
                {
                    rect = LeftThumbRect;
                    if (!rect.Contains(touchEndPoint))
                    {
                        // A tap outside both thumbs selects the label segment under it, so both
                        // thumbs count as moved.
                        _isLeftThumbHighlighted = _isRightThumbHighlighted = true;

                        NSMutableArray labelPosition;
                        // The tap's height picks the row: at or above the upper row's lower edge
                        // uses upper boundaries, in or below the lower row uses lower boundaries,
                        // and in between the row whose grid lines are shown, the lower one only
                        // when more than one interval is listed and it has boundaries.
                        if ((double)touchEndPoint.Y <= (double)_marginTop + (double)ClipRect.Location.Y)
                        {
                            labelPosition = UpperLabelPositions;
                        }
                        else if ((double)touchEndPoint.Y >= (double)(ClipRect.Location.Y + ClipRect.Size.Height) - (double)_marginBottom)
                        {
                            labelPosition = LowerLabelPositions;
                        }
                        else
                        {
                            if ((!_majorScaleStyle.ShowGridLines || _minorScaleStyle.ShowGridLines) && _intervals.Count != 1 && LowerLabelPositions.Count != 0)
                            {
                                labelPosition = (_minorScaleStyle.IsVisible || _minorScaleStyle.ShowGridLines) ? LowerLabelPositions : UpperLabelPositions;
                            }
                            else
                            {
                                labelPosition = UpperLabelPositions;
                            }
                        }

                        // Finds the segment whose two boundaries enclose the tap, shifting each
                        // boundary into view coordinates by ClipRect.X and _marginDX. The end is
                        // one second before the right boundary. Example: boundaries at 0 and 145
                        // pt on a 290 pt track over 3000 s select 0 to 1499 s. A tap on a boundary
                        // or outside every segment leaves the values as they were.
                        for (nuint i = 1; i < labelPosition.Count; i++)
                        {
                            if ((double)touchEndPoint.X > (double)(((NSNumber)labelPosition.GetItem<NSNumber>(i - 1)).DoubleValue + (double)ClipRect.Location.X) + _marginDX && (double)touchEndPoint.X < (double)(((NSNumber)labelPosition.GetItem<NSNumber>(i)).DoubleValue + ClipRect.Location.X + _marginDX))
                            {
                                _startValue = SecondsForValue(((NSNumber)labelPosition.GetItem<NSNumber>(i - 1)).DoubleValue);
                                _endValue = SecondsForValue(((NSNumber)labelPosition.GetItem<NSNumber>(i)).DoubleValue) - 1;
                                break;
                            }
                        }
                        // In OnDemand mode the tooltip shows for one second after the tap, then
                        // StopTimerTooltip hides it.
                        if (_tooltipDisplayMode == FTRangeNavigatorTooltipDisplayMode.OnDemand)
                        {
                            _isTooltipVisible = true;
                            _timerTooltip?.Invalidate();
                            _timerTooltip = NSTimer.CreateScheduledTimer(1, (NSTimer timer) =>
                            {
                                StopTimerTooltip(timer);
                            });
                        }
                        NeedsDisplay();
                        isSegmentSelected = true;
                    }
                }
            }
            // After a drag or a thumb tap, the released thumbs snap when snapping is on; otherwise
            // only the tooltip visibility is refreshed.
            if (!isSegmentSelected)
            {
                if (_allowSnapping)
                {
                    SnapThumbLayer();
                }
                else if (_showTooltip)
                {
                    NeedsDisplayTooltip();
                }
            }
            // A final RangeChanged is sent whenever a thumb was active, which covers deferred
            // drags that ended before their timer fired.
            if (Delegate != null)
            {
                if (_isLeftThumbHighlighted || _isRightThumbHighlighted)
                {
                    Delegate.RangeChanged(this, _viewRangeStart, _viewRangeEnd);
                }
            }
            // Clearing the highlights lets later redraws report the range at once.
            _isLeftThumbHighlighted = _isRightThumbHighlighted = false;
        }

        void UpdateTooltipDisplayMode()
        {
            // OnDemand hides the tooltip when a touch ends; other modes keep it shown.
            if (_tooltipDisplayMode == FTRangeNavigatorTooltipDisplayMode.OnDemand)
            {
                _isTooltipVisible = false;
            }
            else
            {
                _isTooltipVisible = true;
            }
        }
        void SnapThumbLayer()
        {
            // Only the thumbs that were active move. The end snaps to one second before its
            // boundary, as in segment selection. Example: an end at 95 s with boundaries at 0 and
            // 100 s becomes 99 s.
            if (_isLeftThumbHighlighted)
            {
                _startValue = SnapThumbTo(_startValue);
            }
            if (_isRightThumbHighlighted)
            {
                _endValue = SnapThumbTo(_endValue) - 1;
            }
            // If snapping crosses the thumbs, the end is set to the start and the range collapses
            // to a single point.
            if (_startValue > _endValue)
            {
                _endValue = _startValue;
            }
            NeedsDisplay();
        }

        /// <summary>
        /// Returns the nearest segment boundary, in seconds, to the given value. For example, with
        /// boundaries at 0 and 100 s, 60 snaps to 100 and 40 snaps to 0. A value at or below the
        /// first boundary returns 0, and one above the last boundary returns the last boundary. With
        /// an empty boundary list the value is returned as it is.
        /// </summary>
        double SnapThumbTo(double currentTouchPoint)
        {
            double calTouchPoint = 0;
            // Snapping uses the same row whose grid lines are shown. The upper row is used only
            // when the major grid is on and the minor grid is off, or when the lower row is empty.
            NSMutableArray labelPosition = (_majorScaleStyle.ShowGridLines && _minorScaleStyle.ShowGridLines == false) || LowerLabelPositions.Count == 0 ? UpperLabelPositions : LowerLabelPositions;
            if (labelPosition.Count == 0)
                return currentTouchPoint;
            // bR starts at the last boundary so that, if the loop finds no segment, the check
            // after it still compares against the end of the scale; after a match it holds that
            // segment's right edge, which the value cannot exceed.
            double bR = SecondsForValue(Convert.ToDouble(labelPosition.GetItem<NSObject>(labelPosition.Count - 1)));
            for (nuint i = 1; i < labelPosition.Count; i++)
            {
                double bl = SecondsForValue(Convert.ToDouble(labelPosition.GetItem<NSObject>(i - 1)));
                bR = SecondsForValue(Convert.ToDouble(labelPosition.GetItem<NSObject>(i)));
                if (currentTouchPoint > bl && currentTouchPoint <= bR)
                {
                    // A value exactly at the midpoint goes to the right boundary.
                    double midPoint = (bl + bR) / 2;
                    calTouchPoint = (currentTouchPoint >= midPoint) ? bR : bl;
                    break;
                }
            }
            if (currentTouchPoint > bR)
                calTouchPoint = bR;
            return calTouchPoint;
        }

        void StopTimerTooltip(NSTimer timer)
        {
            if (_timerTooltip != null)
            {
                _timerTooltip.Invalidate();
                _timerTooltip = null;
            }
            // Visibility is cleared and then reset from the mode, so Always mode keeps the tooltip
            // on while OnDemand hides it.
            _isTooltipVisible = false;
            UpdateTooltipDisplayMode();
            NeedsDisplayTooltip();
        }

        void StopTimer(NSTimer timer)
        {
            // Fires once the drag has paused for DeferredUpdateDelay, sends the current dates and
            // releases the one-shot timer through the field rather than the argument.
            if (Delegate != null)
            {
                Delegate.RangeChanged(this, _viewRangeStart, _viewRangeEnd);
            }
            _timer.Invalidate();
            _timer = null;
        }

        void InternalTapGestureEvent(UITapGestureRecognizer tapGestureRecognizer)
        {
            // Label delegate callbacks are held off while the tap's redraw runs and allowed again
            // afterwards; the ClipRect check uses the last point recorded by the touch handlers.
            canInvokeLabelsCreatedEvent = false;
            if (!ClipRect.Contains(_previousTouchPoint))
            {
                return;
            }
            TouchEnd(tapGestureRecognizer.LocationInView(this));
            canInvokeLabelsCreatedEvent = true;
        }

        void MeasureFrames()
        {
            // The container keeps the x and width set by MeasureContentMargin; only its vertical
            // span is decided here.
            double x = ContentContainer.Frame.Location.X;
            double width = ContentContainer.Frame.Size.Width;
            double y;
            double height;
            // An Inside scale draws its labels over the content, so the content extends into that
            // row, while an outside row is subtracted. Example: ClipRect height 100 with both rows
            // outside and 20 pt each gives content at y 20 with height 60.
            if (_minorScaleStyle.Position == FTRangeNavigatorScalePosition.Inside && _majorScaleStyle.Position == FTRangeNavigatorScalePosition.Inside)
            {
                y = ClipRect.Location.Y;
                height = ClipRect.Size.Height;
            }
            else if (_majorScaleStyle.Position == FTRangeNavigatorScalePosition.Inside)
            {
                y = ClipRect.Location.Y;
                height = ClipRect.Size.Height - _marginBottom;
            }
            else if (_minorScaleStyle.Position == FTRangeNavigatorScalePosition.Inside)
            {
                y = ClipRect.Location.Y + _marginTop;
                height = ClipRect.Size.Height - _marginTop;
            }
            else
            {
                y = ClipRect.Location.Y + _marginTop;
                height = ClipRect.Size.Height - (_marginBottom + _marginTop);
            }
            // Grid lines span the space between the two rows unless a row is hidden, in which case
            // they extend into its space.
            double gridLineY = ClipRect.Location.Y + _marginTop;

            _gridLineHeight = ClipRect.Size.Height - (_marginBottom + _marginTop);

            // Hidden rows give their space back: with both hidden, content and grid fill ClipRect.
            if (!_minorScaleStyle.IsVisible && !_majorScaleStyle.IsVisible)
            {
                y = ClipRect.Location.Y;
                height = ClipRect.Size.Height;
                gridLineY = y;
                _gridLineHeight = height;
            }

            else if (!_minorScaleStyle.IsVisible)
            {
                _gridLineHeight = _gridLineHeight + _marginBottom;
            }

            else if (!_majorScaleStyle.IsVisible)
            {
                gridLineY = ClipRect.Location.Y;
                _gridLineHeight = _gridLineHeight + _marginTop;
            }

            ContentContainer.Frame = new CGRect(x, y, width, height);


            // The upper label layer takes the top _marginTop points of ClipRect and the lower
            // layer the bottom _marginBottom points; a hidden row's height is added to the
            // container instead.
            if (_majorScaleStyle.IsVisible)
            {
                _upperLabelLayer.Frame = new CGRect(x, ClipRect.Location.Y, width, _marginTop);
            }
            else
            {
                ContentContainer.Frame = new CGRect(x, ClipRect.Location.Y, width, height + _marginTop);
            }

            if (_minorScaleStyle.IsVisible)
            {
                _lowerLabelLayer.Frame = new CGRect(x, ClipRect.Location.Y + ClipRect.Size.Height - _marginBottom, width, _marginBottom);
            }
            else
            {
                ContentContainer.Frame = new CGRect(x, y, width, height + _marginBottom);
            }

            if (Content != null)
            {
                Content.Frame = ContentContainer.Bounds;
            }
            // The tooltip layer covers the same area as the content container.
            _tooltipLayer.Frame = (CGRect)this.ContentContainer.Frame;

            // The track length is the container's width, so thumb positions and label positions
            // share one scale.
            _useableTrackLength = ContentContainer.Frame.Size.Width;
            _gridLineLayer.Frame = new CGRect(x, gridLineY, ContentContainer.Frame.Size.Width, _gridLineHeight);

        }

        /// <summary>
        /// Needs at least one label. Measures every label text in both the normal and selected
        /// fonts, keeps the tallest of each, adds that font's vertical margins and returns the
        /// larger, so the row fits a label drawn in either font.
        /// </summary>
        static double MaxHeightForLabels(NSMutableArray labels, FTRangeNavigatorScaleStyle style)
        {
            FTRangeNavigatorLabel firstLabel = labels.GetItem<FTRangeNavigatorLabel>(0);
            double normalLabelsHeight = SizeForText((NSString)firstLabel.Text, style.LabelFont).Height;
            double selectedLabelsHeight = SizeForText((NSString)firstLabel.Text, style.SelectedLabelFont).Height;
            for (nuint i = 1; i < labels.Count; i++)
            {
                FTRangeNavigatorLabel label = labels.GetItem<FTRangeNavigatorLabel>(i);
                double heightForNormalText = SizeForText((NSString)label.Text, style.LabelFont).Height;
                normalLabelsHeight = heightForNormalText > normalLabelsHeight ? heightForNormalText : normalLabelsHeight;
                double heightForSelectedText = SizeForText((NSString)label.Text, style.SelectedLabelFont).Height;
                selectedLabelsHeight = heightForSelectedText > selectedLabelsHeight ? heightForSelectedText : selectedLabelsHeight;
            }

            // Margins are added only when both heights are nonzero, so a row of empty texts stays
            // zero high.
            if (normalLabelsHeight != 0 && selectedLabelsHeight != 0)
            {
                normalLabelsHeight = normalLabelsHeight + style.LabelMargin.Top + style.LabelMargin.Bottom;
                selectedLabelsHeight = selectedLabelsHeight + style.SelectedLabelMargin.Top + style.SelectedLabelMargin.Bottom;
            }

            return normalLabelsHeight > selectedLabelsHeight ? normalLabelsHeight : selectedLabelsHeight;
        }

        /// <summary>
        /// Calculate the space for left and right thumb.
        /// </summary>

        void MeasureContentMargin()
        {
            // The thumb layer spans the whole view and is not inset by EdgeInsets.
            _thumbLayer.Frame = new CGRect(0, 0, this.Frame.Size.Width, this.Frame.Size.Height);
            ClipRect = new CGRect(0, 0, this.Frame.Size.Width, this.Frame.Size.Height);
            ClipRect = _edgeInsets.InsetRect(ClipRect);
            MarginLeft = this._leftThumbStyle.Width / 2;
            MarginRight = this._rightThumbStyle.Width / 2;
            double x, width;
            // Both sides use the larger half-width so the track is symmetric. Example: a 320 pt
            // view with no insets and thumbs 20 and 30 wide gives a margin of 15, container x 15
            // and width 290.
            if (MarginLeft > MarginRight)
            {
                x = (double)ClipRect.Location.X + MarginLeft;
                width = (double)ClipRect.Size.Width - 2 * MarginLeft;
                _marginDX = MarginLeft;
            }

            else
            {
                x = (double)ClipRect.Location.X + MarginRight;
                width = (double)ClipRect.Size.Width - 2 * MarginRight;
                _marginDX = MarginRight;
            }
            ContentContainer.Frame = new CGRect(x, (double)ClipRect.Location.Y, width, (double)ClipRect.Size.Height);
        }

        NSMutableArray PositionsForDate(NSMutableArray dates)
        {
            NSMutableArray positions = new NSMutableArray();
            double totalWidth = (double)ContentContainer.Frame.Size.Width;
            for (nuint i = 0; i < dates.Count; i++)
            {
                // Each date is measured in whole seconds from the first date in the list, which is
                // Minimum for every list CalculateLabelPositions builds, then scaled to the
                // container width. Example: width 290 over 3000 s puts a date 1500 s in at 145 pt.
                NSDateComponents date = Calendar.Components(NSCalendarUnit.Second, dates.GetItem<NSDate>(0), dates.GetItem<NSDate>(i), 0);
                double value = ((totalWidth / (_maximumValue - _minimumValue)) * ((double)date.Second) - _minimumValue);
                ((NSMutableArray)positions).Add(NSNumber.FromDouble(value));
            }
            return positions;
        }

        static CGSize SizeForText(NSString text, UIFont font)
        {
            // Size the text takes in the given font with no other attributes.
            return text.GetSizeUsingAttributes(new UIStringAttributes()
            {
                Font = font
            });
        }

        void MeasureLabels()
        {
            LowerLabelPositions.RemoveAllObjects();
            UpperLabelPositions.RemoveAllObjects();
            // Row heights come from the texts: a hidden row gets zero height, and a row with no
            // texts keeps the height it had before.
            LowerLabelPositions = PositionsForDate(_lowerLabelValuesInDate);
            if (!_minorScaleStyle.IsVisible)
                _marginBottom = 0;
            else if (_lowerLabelTextContainer != null)
                _marginBottom = MaxHeightForLabels(_lowerLabelTextContainer, _minorScaleStyle);

            UpperLabelPositions = PositionsForDate(_upperLabelValuesInDate);
            if (!_majorScaleStyle.IsVisible)
            {
                _marginTop = 0;
                return;
            }
            if (_upperLabelTextContainer == null)
            {
                return;
            }
            _marginTop = MaxHeightForLabels(_upperLabelTextContainer, _majorScaleStyle);
        }

        void SetSliderValues()
        {
            // Counting in the seconds unit alone yields the full elapsed seconds. Example: a start
            // two days after Minimum gives 172800.
            _startValue = Calendar.Components(NSCalendarUnit.Second, _minimum, _viewRangeStart, 0).Second;
            _endValue = Calendar.Components(NSCalendarUnit.Second, _minimum, _viewRangeEnd, 0).Second;
        }

        void MeasureMinMaxInSeconds()
        {
            // The calendar parts of both ends are needed to round the whole-unit differences up
            // when a partial unit remains.
            NSDateComponents fromDateComponents = Calendar.Components(NSCalendarUnit.Year | NSCalendarUnit.Month | NSCalendarUnit.Day | NSCalendarUnit.Hour | NSCalendarUnit.Minute | NSCalendarUnit.Second | NSCalendarUnit.Weekday | NSCalendarUnit.WeekOfYear, _minimum);
            NSDateComponents toDateComponents = Calendar.Components(NSCalendarUnit.Year | NSCalendarUnit.Month | NSCalendarUnit.Day | NSCalendarUnit.Hour | NSCalendarUnit.Minute | NSCalendarUnit.Second | NSCalendarUnit.Weekday | NSCalendarUnit.WeekOfYear, _maximum);
            // Years are the difference of calendar year numbers, so 31 December to 1 January of
            // the next year counts as one.
            _totalYears = toDateComponents.Year - fromDateComponents.Year;
            // A month count rises by one when the end's day of month is earlier than the start's.
            // Example: 15 March to 10 June is two whole months, and 10 < 15 makes it three, enough
            // steps to reach the 1 June boundary.
            _totalMonths = Calendar.Components(NSCalendarUnit.Month, _minimum, _maximum, 0).Month;
            if (toDateComponents.Day < fromDateComponents.Day)
                _totalMonths = _totalMonths + 1;
            // Days, hours and minutes use the same correction one unit finer: the count grows by
            // one when the end's next smaller part is less than the start's.
            _totalDays = Calendar.Components(NSCalendarUnit.Day, _minimum, _maximum, 0).Day;
            if (toDateComponents.Hour < fromDateComponents.Hour)
                _totalDays = _totalDays + 1;
            _totalHours = Calendar.Components(NSCalendarUnit.Hour, _minimum, _maximum, 0).Hour;
            if (toDateComponents.Minute < fromDateComponents.Minute)
                _totalHours = _totalHours + 1;
            _totalMinutes = Calendar.Components(NSCalendarUnit.Minute, _minimum, _maximum, 0).Minute;
            if (toDateComponents.Second < fromDateComponents.Second)
                _totalMinutes = _totalMinutes + 1;
            // Weeks come from week-of-year numbers: within one year an eleven-month span uses 52,
            // plus one unless the end falls on weekday 7; other spans in one year use the
            // week-number difference; across years, 52 weeks are added per year of difference.
            nint weeks = toDateComponents.WeekOfYear - fromDateComponents.WeekOfYear;
            if ((fromDateComponents.Year - toDateComponents.Year) == 0)
            {
                if ((toDateComponents.Month - fromDateComponents.Month) == 11)
                {
                    _totalWeeks = 52;
                    if (toDateComponents.Weekday != 7)
                        _totalWeeks = _totalWeeks + 1;
                }
                else
                {
                    _totalWeeks = weeks;
                }
            }
            else
            {
                _totalWeeks = weeks + 52 * (toDateComponents.Year - fromDateComponents.Year);
            }
            // The last days of December can lie in week 1, so the days set a floor for the count.
            _totalWeeks = Math.Max(_totalWeeks, _totalDays / 7);
            // The seconds count defines the scale, 0 at Minimum up to _totalSeconds at Maximum.
            _totalSeconds = Calendar.Components(NSCalendarUnit.Second, _minimum, _maximum, 0).Second;
            _minimumValue = 0;
            _maximumValue = _totalSeconds;
        }

        void MeasureIntervals()
        {
            // Totals must exist before SetCustomInterval, whose label steps use them as loop
            // limits.
            MeasureMinMaxInSeconds();
            SetCustomInterval();
        }

        NSMutableArray CalculateLabelPositions()
        {
            nint totalInterval = 0;
            NSCalendarUnit dateTime = NSCalendarUnit.Year;
            NSDateComponents datecomponents = new NSDateComponents();
            NSDateComponents offsetComponents = new NSDateComponents();
            NSCalendarUnit unitValue = NSCalendarUnit.Year | NSCalendarUnit.Month | NSCalendarUnit.Day | NSCalendarUnit.Hour | NSCalendarUnit.Minute | NSCalendarUnit.Second | NSCalendarUnit.Quarter;
            // Starts from Minimum's calendar parts and, per unit, zeros the finer parts so the
            // steps begin at the start of the unit holding Minimum; datecomponents is the step
            // size and totalInterval the step limit.
            NSDateComponents dateComponentMinDate = Calendar.Components(unitValue, _minimum);
            switch (_intervalType)
            {
                case FTDateTimeRangeNavigatorIntervalType.Year:
                    totalInterval = _totalYears;
                    dateTime = NSCalendarUnit.Year;
                    datecomponents.Year = 1;
                    dateComponentMinDate.Year = dateComponentMinDate.Year;
                    dateComponentMinDate.Month = 1;
                    dateComponentMinDate.Day = 1;
                    dateComponentMinDate.Hour = 0;
                    dateComponentMinDate.Minute = 0;
                    dateComponentMinDate.Second = 0;
                    break;
                // Quarters need their own alignment and are built separately.
                case FTDateTimeRangeNavigatorIntervalType.Quarter:
                    return CalculateQuarterLabelsPosition();
                case FTDateTimeRangeNavigatorIntervalType.Month:
                    totalInterval = _totalMonths;
                    dateTime = NSCalendarUnit.Month;
                    datecomponents.Month = 1;
                    dateComponentMinDate.Month = dateComponentMinDate.Month;
                    dateComponentMinDate.Day = 1;
                    dateComponentMinDate.Hour = 0;
                    dateComponentMinDate.Minute = 0;
                    dateComponentMinDate.Second = 0;

                    break;
                // Weeks step seven days from midnight of Minimum's day, so the boundaries keep
                // Minimum's weekday rather than a calendar week start.
                case FTDateTimeRangeNavigatorIntervalType.Week:
                    totalInterval = _totalWeeks;
                    dateTime = NSCalendarUnit.Weekday;
                    dateComponentMinDate = Calendar.Components(unitValue, _minimum);
                    datecomponents.Day = 7;
                    dateComponentMinDate.Hour = 0;
                    dateComponentMinDate.Minute = 0;
                    dateComponentMinDate.Second = 0;
                    break;
                case FTDateTimeRangeNavigatorIntervalType.Day:
                    totalInterval = _totalDays;
                    dateTime = NSCalendarUnit.Day;
                    datecomponents.Day = 1;
                    dateComponentMinDate.Day = dateComponentMinDate.Day;
                    dateComponentMinDate.Hour = 0;
                    dateComponentMinDate.Minute = 0;
                    dateComponentMinDate.Second = 0;
                    break;
                case FTDateTimeRangeNavigatorIntervalType.Hour:
                    totalInterval = _totalHours;
                    dateTime = NSCalendarUnit.Hour;
                    datecomponents.Hour = 1;
                    dateComponentMinDate.Hour = dateComponentMinDate.Hour;
                    dateComponentMinDate.Minute = 0;
                    dateComponentMinDate.Second = 0;
                    break;
                case FTDateTimeRangeNavigatorIntervalType.Minute:
                    totalInterval = _totalMinutes;
                    dateTime = NSCalendarUnit.Minute;
                    datecomponents.Minute = 1;
                    dateComponentMinDate.Minute = dateComponentMinDate.Minute;
                    dateComponentMinDate.Second = 0;
                    break;
                case FTDateTimeRangeNavigatorIntervalType.Second:
                    totalInterval = _totalSeconds;
                    dateTime = NSCalendarUnit.Second;
                    datecomponents.Second = 1;
                    dateComponentMinDate.Second = dateComponentMinDate.Second;
                    break;
                default:
                    break;
            }
            return CalculateCommonLabelsPosition(dateComponentMinDate, datecomponents, dateTime, totalInterval);
        }

        NSMutableArray CalculateCommonLabelsPosition(NSDateComponents dateComponentMinDate, NSDateComponents datecomponents, NSCalendarUnit calendarUnit, nint limit)
        {
            NSDate currentDate = _minimum;
            NSMutableArray positions = new NSMutableArray();

            // The list opens with Minimum and closes with Maximum; in between are the unit
            // boundaries after the aligned start and strictly before Maximum.
            positions.Add(_minimum);

            // Example: Minimum 15 March and Maximum 10 June with months aligns to 1 March and adds
            // 1 April, 1 May and 1 June; 1 July reaches Maximum and ends the loop, giving 15
            // March, 1 April, 1 May, 1 June, 10 June.
            for (int i = 0; i <= limit; i++)
            {
                if (i == 0)
                {
                    // On the first pass the date jumps to the aligned unit start before the first
                    // step is added.
                    currentDate = Calendar.DateFromComponents(dateComponentMinDate);
                }
                currentDate = Calendar.DateByAddingComponents(datecomponents, currentDate, 0);

                // A boundary equal to Maximum is not added, since Maximum closes the list anyway.
                if (currentDate.Compare(_maximum) == NSComparisonResult.Descending || currentDate.Compare(_maximum) == NSComparisonResult.Same)
                    break;

                (positions).Add(currentDate);

            }
            (positions).Add(_maximum);

            return positions;
        }

        NSMutableArray CalculateQuarterLabelsPosition()
        {
            NSMutableArray positions = new NSMutableArray();
            NSDateComponents offsetComponents = new NSDateComponents();
            NSDateComponents endDateComponents = new NSDateComponents();
            NSDateFormatter formatter = new NSDateFormatter();
            // The "Q" pattern formats a date as its quarter number; it is applied to the shared
            // formatter too.
            _labelTextFormatter.DateFormat = @"Q";
            formatter.DateFormat = @"Q";
            nint minValue = Convert.ToInt32(formatter.ToString(_minimum));
            nint maxValue = Convert.ToInt32(formatter.ToString(_maximum));

            NSCalendarUnit dateTime = NSCalendarUnit.Year | NSCalendarUnit.Month | NSCalendarUnit.Day | NSCalendarUnit.Hour | NSCalendarUnit.Minute | NSCalendarUnit.Quarter;
            // Boundaries start at 1 January of Minimum's year advanced three months per quarter
            // number, the start of the quarter after the one holding Minimum. Example: Minimum 15
            // February, quarter 1, gives 1 April, then 1 July and so on while earlier than
            // Maximum.
            NSDateComponents dateComponentMinDate = Calendar.Components(dateTime, _minimum);
            dateComponentMinDate.Year = dateComponentMinDate.Year;
            dateComponentMinDate.Month = 1;
            dateComponentMinDate.Day = 1;
            dateComponentMinDate.Hour = 0;
            dateComponentMinDate.Minute = 0;
            dateComponentMinDate.Second = 0;

            NSDateComponents dateComponentMaxDate = Calendar.Components(dateTime, _maximum);
            dateComponentMaxDate.Year = dateComponentMaxDate.Year;
            dateComponentMaxDate.Month = (maxValue - 1) * 3 + 1;
            dateComponentMaxDate.Day = 1;
            dateComponentMaxDate.Hour = 0;
            dateComponentMaxDate.Minute = 0;
            dateComponentMaxDate.Second = 0;

            NSDateComponents fromMinDifference = new NSDateComponents();
            fromMinDifference.Month = (minValue) * 3;
            NSDate minDate = Calendar.DateFromComponents(dateComponentMinDate);
            NSDate baseMinDate = Calendar.DateByAddingComponents(fromMinDifference, minDate, 0);

            NSDateComponents difference = new NSDateComponents();
            difference.Month = 3;
            NSDate currentLabelDate = baseMinDate;
            positions.Add(_minimum);

            while (currentLabelDate.Compare(_maximum) == NSComparisonResult.Ascending)
            {
                positions.Add(currentLabelDate);
                currentLabelDate = Calendar.DateByAddingComponents(difference, currentLabelDate, 0);
            }
            // Maximum is appended once after the loop, which stops at the first boundary not
            // earlier than it.
            positions.Add(_maximum);
            return positions;
        }

        /// <summary>
        /// Sets and calculates the interval based on argument.
        /// </summary>
        void SetCustomInterval()
        {
            // Walks the units from coarsest to finest. Each listed unit whose most compact labels
            // fit the width, as CanSetInterval judges, is laid out; finer units overwrite the rows
            // set by coarser ones. Once a listed unit does not fit, intervalSet becomes false and
            // no finer unit is tried. Year is laid out without a fit test.
            bool intervalSet = true;
            if (Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Year)))
            {
                _intervalType = FTDateTimeRangeNavigatorIntervalType.Year;
                // With one listed unit its labels go to the upper row; with more, the unit goes to
                // the lower row, and its own method may cascade to finer units that fit.
                if (Intervals.Count == 1)
                    SetYearInterval(@"upper", 0);
                else
                    SetYearInterval(@"lower", 0);
            }

            if (intervalSet && Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Quarter)))
            {
                _intervalType = FTDateTimeRangeNavigatorIntervalType.Quarter;
                if (CanSetInterval(FTDateTimeRangeNavigatorIntervalType.Quarter))
                {
                    if (Intervals.Count == 1)
                        SetQuarterInterval("upper", 0);
                    else
                        SetQuarterInterval("lower", 0);

                    // The next coarser listed unit fills the upper row, here year above quarter.
                    if (Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Year)))
                        SetYearInterval(@"upper", 0);
                }
                else
                    intervalSet = false;
            }

            if (intervalSet && Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Month)))
            {
                _intervalType = FTDateTimeRangeNavigatorIntervalType.Month;
                if (CanSetInterval(FTDateTimeRangeNavigatorIntervalType.Month))
                {
                    if (Intervals.Count == 1)
                        SetMonthInterval(@"upper", 0);
                    else
                        SetMonthInterval(@"lower", 0);

                    // The upper row takes the nearest coarser listed unit, quarter before year.
                    if (Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Quarter)))
                        SetQuarterInterval(@"upper", 0);

                    else if (Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Year)))
                        SetYearInterval(@"upper", 0);
                }
                else
                    intervalSet = false;
            }

            if (intervalSet && Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Week)))
            {
                _intervalType = FTDateTimeRangeNavigatorIntervalType.Week;
                if (CanSetInterval(FTDateTimeRangeNavigatorIntervalType.Week))
                {
                    // Week is laid out in the lower row whether or not it is the only listed unit.
                    if (Intervals.Count == 1)
                        SetWeekInterval(@"lower", 0);
                    else
                        SetWeekInterval(@"lower", 0);

                    // The upper row takes the nearest coarser listed unit: month, then quarter,
                    // then year.
                    if (Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Month)))
                        SetMonthInterval(@"upper", 0);

                    else if (Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Quarter)))
                        SetQuarterInterval(@"upper", 0);

                    else if (Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Year)))
                        SetYearInterval(@"upper", 0);
                }
                else
                    intervalSet = false;
            }

            if (intervalSet && Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Day)))
            {
                _intervalType = FTDateTimeRangeNavigatorIntervalType.Day;
                if (CanSetInterval(FTDateTimeRangeNavigatorIntervalType.Day))
                {
                    if (Intervals.Count == 1)
                        SetDayInterval(@"upper", 0);
                    else
                        SetDayInterval(@"lower", 0);

                    // The upper row takes the nearest coarser listed unit, searched from week up
                    // to year.
                    if (Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Week)))
                        SetWeekInterval(@"upper", 0);

                    else if (Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Month)))
                        SetMonthInterval(@"upper", 0);

                    else if (Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Quarter)))
                        SetQuarterInterval(@"upper", 0);

                    else if (Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Year)))
                        SetYearInterval(@"upper", 0);
                }
                else
                    intervalSet = false;
            }


            if (intervalSet && Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Hour)))
            {
                _intervalType = FTDateTimeRangeNavigatorIntervalType.Hour;

                if (CanSetInterval(FTDateTimeRangeNavigatorIntervalType.Hour))
                {
                    if (Intervals.Count == 1)
                        SetHourInterval(@"upper", 0);
                    else
                        SetHourInterval(@"lower", 0);

                    // The upper row takes the nearest coarser listed unit, searched from day up to
                    // year.
                    if (Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Day)))
                        SetDayInterval(@"upper", 0);

                    else if (Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Week)))
                        SetWeekInterval(@"upper", 0);

                    else if (Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Month)))
                        SetMonthInterval(@"upper", 0);

                    else if (Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Quarter)))
                        SetQuarterInterval(@"upper", 0);

                    else if (Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Year)))
                        SetYearInterval(@"upper", 0);
                }
                else
                    intervalSet = false;
            }


            if (intervalSet && Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Minute)))
            {
                _intervalType = FTDateTimeRangeNavigatorIntervalType.Minute;
                if (CanSetInterval(FTDateTimeRangeNavigatorIntervalType.Minute))
                {
                    if (Intervals.Count == 1)
                        SetMinutesInterval("upper");
                    else
                        SetMinutesInterval("lower");

                    if (Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Hour)))
                        SetHourInterval(@"upper", 0);

                    else if (Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Day)))
                        SetDayInterval(@"upper", 0);

                    else if (Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Week)))
                        SetWeekInterval(@"upper", 0);

                    else if (Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Month)))
                        SetMonthInterval(@"upper", 0);

                    else if (Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Quarter)))
                        SetQuarterInterval(@"upper", 0);

                    else if (Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Year)))
                        SetYearInterval(@"upper", 0);

                }
                else
                    intervalSet = false;
            }

            if (intervalSet && Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Second)))
            {
                _intervalType = FTDateTimeRangeNavigatorIntervalType.Second;
                if (CanSetInterval(FTDateTimeRangeNavigatorIntervalType.Second))
                {
                    if (Intervals.Count == 1)
                        SetSecondsInterval("upper");
                    else
                        SetSecondsInterval("lower");

                    // The upper row takes the nearest coarser listed unit, searched from minute up
                    // to year.
                    if (Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Minute)))
                        SetMinutesInterval("upper");

                    else if (Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Hour)))
                        SetHourInterval(@"upper", 0);

                    else if (Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Day)))
                        SetDayInterval(@"upper", 0);

                    else if (Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Week)))
                        SetWeekInterval(@"upper", 0);

                    else if (Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Month)))
                        SetMonthInterval(@"upper", 0);

                    else if (Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Quarter)))
                        SetQuarterInterval(@"upper", 0);

                    else if (Intervals.Contains(NSNumber.FromNInt((int)FTDateTimeRangeNavigatorIntervalType.Year)))
                        SetYearInterval(@"upper", 0);

                }
                else
                    intervalSet = false;
            }

        }


        NSMutableArray LabelTextFromDates(NSMutableArray dates, String format)
        {
            NSMutableArray labelTextContainer = new NSMutableArray();
            String labelText = "";
            // Builds one label per gap, so n dates yield n - 1 labels, each named after the date
            // that opens its segment; Maximum itself gets no label.
            for (nuint i = 0; i < (nuint)dates.Count - 1; i++)
            {
                if (_intervalType == FTDateTimeRangeNavigatorIntervalType.Week)
                {
                    // For weeks the format argument is not used: the text is built from the
                    // week-of-year number, the localised week words and _weekformat, with the
                    // short date in the first format.
                    String weekOfYear = Calendar.Components(NSCalendarUnit.WeekOfYear, (NSDate)dates.GetItem<NSObject>(i)).WeekOfYear.ToString();
                    _labelTextFormatter.DateFormat = @"MMM, dd";
                    _labelTextFormatter.Locale = Locale;
                    switch (_weekformat)
                    {

                        case 1:
                            {
                                labelText = _localisedWeekFormat + " " + weekOfYear + " " + _labelTextFormatter.ToString((NSDate)dates.GetItem<NSObject>(i));
                                break;
                            }
                        case 2:
                            {
                                labelText = _localisedWeekFormat + " " + weekOfYear;
                                break;
                            }
                        case 3:
                            {
                                labelText = _localisedWFormat + weekOfYear;
                                break;
                            }

                    }
                }
                else
                {
                    _labelTextFormatter.DateFormat = format;

                    labelText = _labelTextFormatter.ToString(dates.GetItem<NSDate>(i));
                }
                // Every label starts visible.
                FTRangeNavigatorLabel label = new FTRangeNavigatorLabel() { Text = labelText, IsVisible = true };
                labelTextContainer.Add(label);
            }
            return labelTextContainer;
        }

        void SetYearInterval(String labelPosition, int yearInterval)
        {
            _intervalType = FTDateTimeRangeNavigatorIntervalType.Year;
            _intervalArray = CalculateLabelPositions();
            switch (yearInterval)
            {
                case 0:
                {
                    // Four-digit years first; if they overflow the width, the two-digit form is
                    // used.
                    _labelTextContainer = LabelTextFromDates(_intervalArray, @"yyyy");
                    if (IsOverFlow((double)ContentContainer.Frame.Size.Width, _labelTextContainer, labelPosition))
                    {
                        SetYearInterval(labelPosition, 1);
                    }
                    else
                    {
                        // In the lower row a finer level is tried: when quarters fit, years move
                        // to the upper row and quarters take the lower; otherwise years fill the
                        // upper row and, when compact year labels fit, the lower row too.
                        if (labelPosition.Equals("lower", StringComparison.OrdinalIgnoreCase))
                        {
                            if (CanSetInterval(FTDateTimeRangeNavigatorIntervalType.Quarter))
                            {
                                SetYearInterval("upper", 0);
                                SetQuarterInterval("lower", 0);
                            }
                            else
                            {
                                SetLabelProperties("upper", FTDateTimeRangeNavigatorIntervalType.Year, @"yyyy");
                                if (CanSetInterval(FTDateTimeRangeNavigatorIntervalType.Year))
                                {
                                    SetLabelProperties("lower", FTDateTimeRangeNavigatorIntervalType.Year, @"yyyy");
                                }
                            }
                        }
                        else
                            SetLabelProperties(labelPosition, FTDateTimeRangeNavigatorIntervalType.Year, @"yyyy");
                    }
                }
                break;
                case 1:
                {
                    _labelTextContainer = LabelTextFromDates(_intervalArray, @"yy");
                    // In the two-digit form the row is stored as requested when quarters fit;
                    // otherwise years go to the upper row, and to the lower row as well when they
                    // fit.
                    if (CanSetInterval(FTDateTimeRangeNavigatorIntervalType.Quarter))
                    {
                        SetLabelProperties(labelPosition, FTDateTimeRangeNavigatorIntervalType.Year, @"yy");
                    }
                    else
                    {
                        SetLabelProperties("upper", FTDateTimeRangeNavigatorIntervalType.Year, @"yy");
                        if (CanSetInterval(FTDateTimeRangeNavigatorIntervalType.Year))
                        {
                            SetLabelProperties("lower", FTDateTimeRangeNavigatorIntervalType.Year, @"yy");
                        }
                    }
                }
                break;
            }
        }

        void SetLabelProperties(String labelPosition, FTDateTimeRangeNavigatorIntervalType intervalType, String format)
        {
            // Stores copies of the latest step's dates and texts in one row so later steps can
            // reuse the scratch fields; any position other than "upper", in any letter case, means
            // the lower row.
            _labelTextFormatter.DateFormat = format;
            if (labelPosition.Equals("upper", StringComparison.OrdinalIgnoreCase))
            {
                _upperLabelValuesInDate = (NSMutableArray)_intervalArray.MutableCopy();
                _upperLabelTextContainer = (NSMutableArray)_labelTextContainer.MutableCopy();
            }
            else
            {
                _lowerLabelValuesInDate = (NSMutableArray)_intervalArray.MutableCopy();
                _lowerLabelTextContainer = (NSMutableArray)_labelTextContainer.MutableCopy();
            }
        }

        bool CanSetInterval(FTDateTimeRangeNavigatorIntervalType intervalRange)
        {
            // Tests the most compact format of a unit: its labels are measured with the minor
            // scale style and must fit the container width. It sets _intervalType so
            // CalculateLabelPositions builds that unit, and for weeks selects the short week
            // format; the Set…Interval methods set _intervalType again before their own work.
            String format = "";
            switch (intervalRange)
            {
                case FTDateTimeRangeNavigatorIntervalType.Year:
                    _intervalType = FTDateTimeRangeNavigatorIntervalType.Year;
                    format = @"yy";
                    break;
                case FTDateTimeRangeNavigatorIntervalType.Quarter:
                    _intervalType = FTDateTimeRangeNavigatorIntervalType.Quarter;
                    format = @"QQQ";
                    break;
                case FTDateTimeRangeNavigatorIntervalType.Month:
                    _intervalType = FTDateTimeRangeNavigatorIntervalType.Month;
                    format = @"MM";
                    break;
                case FTDateTimeRangeNavigatorIntervalType.Week:
                    _intervalType = FTDateTimeRangeNavigatorIntervalType.Week;
                    format = @"MMM";
                    _weekformat = 3;

                    break;
                case FTDateTimeRangeNavigatorIntervalType.Day:
                    _intervalType = FTDateTimeRangeNavigatorIntervalType.Day;
                    format = @"dd";
                    break;
                case FTDateTimeRangeNavigatorIntervalType.Hour:
                    _intervalType = FTDateTimeRangeNavigatorIntervalType.Hour;
                    format = @"hh";
                    break;
                case FTDateTimeRangeNavigatorIntervalType.Minute:
                    _intervalType = FTDateTimeRangeNavigatorIntervalType.Minute;
                    format = @"mm";
                    break;
                case FTDateTimeRangeNavigatorIntervalType.Second:
                    _intervalType = FTDateTimeRangeNavigatorIntervalType.Second;
                    format = @"ss";
                    break;
            
            }

            NSMutableArray labeltexts = LabelTextFromDates(CalculateLabelPositions(), format);
            return !IsOverFlow((double)ContentContainer.Frame.Size.Width, labeltexts, "lower");
        }

        bool IsOverFlow(double availableWidth, NSMutableArray labels, String labelPosition)
        {
            // Treats every label as being as wide as the widest one. Example: 12 labels with the
            // widest at 30 pt need 360 pt, which overflows a 320 pt width.
            double maximumWidth = 0;

            for (nuint i = 0; i < labels.Count; i++)
            {
                FTRangeNavigatorLabel label = (FTRangeNavigatorLabel)labels.GetItem<NSObject>(i);

                maximumWidth = Math.Max((labelPosition.Equals("lower", StringComparison.OrdinalIgnoreCase)) ? LabelWidthForText(label.Text, _minorScaleStyle) : LabelWidthForText(label.Text, _majorScaleStyle), maximumWidth);
            }
            return maximumWidth * labels.Count > availableWidth;
        }

        static double LabelWidthForText(String text, FTRangeNavigatorScaleStyle scaleStyle)
        {
            // Takes the wider of the normal and selected font widths, each with its horizontal
            // margins, so a label fits whichever way it is drawn.
            double normalTextWidth = SizeForText(new NSString(text), scaleStyle.LabelFont).Width + scaleStyle.LabelMargin.Left + scaleStyle.LabelMargin.Right;
            double selectedTextWidth = SizeForText(new NSString(text), scaleStyle.SelectedLabelFont).Width + scaleStyle.SelectedLabelMargin.Left + scaleStyle.SelectedLabelMargin.Right;

            return selectedTextWidth > normalTextWidth ? selectedTextWidth : normalTextWidth;
        }

        /// <summary>
        /// Measures Month interval and set all properties to <see cref="FTDateTimeRangeNavigator"/> with the chosen interval
        /// </summary>
        void SetMonthInterval(String labelPosition, int monthInterval)
        {
            // Tries "MMMM, yyyy", then "MMMM", then "MMM" and finally "MM", moving one level
            // shorter each time the labels overflow; the last level is stored without a check.
            _intervalType = FTDateTimeRangeNavigatorIntervalType.Month;
            _intervalArray = CalculateLabelPositions();
            switch (monthInterval)
            {
                case 0:
                {
                    _labelTextContainer = LabelTextFromDates(_intervalArray, @"MMMM, yyyy");
                    if (IsOverFlow((double)ContentContainer.Frame.Size.Width, _labelTextContainer, labelPosition))
                    {
                        SetMonthInterval(labelPosition, 1);
                    }
                    else
                    {
                        // In the lower row, months that fit give way to weeks when weeks fit:
                        // months move to the upper row at the same level and weeks take the lower
                        // row.
                        if (labelPosition.Equals("lower", StringComparison.OrdinalIgnoreCase))
                        {
                            if (CanSetInterval(FTDateTimeRangeNavigatorIntervalType.Week))
                            {
                                SetMonthInterval("upper", 0);
                                SetWeekInterval("lower", 0);
                            }
                            else
                            {
                                SetLabelProperties(labelPosition, FTDateTimeRangeNavigatorIntervalType.Day, @"MMMM, yyyy");
                            }
                        }
                        else
                            SetLabelProperties(labelPosition, FTDateTimeRangeNavigatorIntervalType.Day, @"MMMM, yyyy");
                    }
                }
                break;
                case 1:
                {
                    _labelTextContainer = LabelTextFromDates(_intervalArray, @"MMMM");

                    if (IsOverFlow((double)ContentContainer.Frame.Size.Width, _labelTextContainer, labelPosition))
                    {
                        SetMonthInterval(labelPosition, 2);
                    }
                    else
                    {
                        if (labelPosition.Equals("lower", StringComparison.OrdinalIgnoreCase))
                        {
                            if (CanSetInterval(FTDateTimeRangeNavigatorIntervalType.Week))
                            {
                                SetMonthInterval("upper", 1);
                                SetWeekInterval("lower", 0);
                            }
                            else
                            {
                                SetLabelProperties(labelPosition, FTDateTimeRangeNavigatorIntervalType.Day, @"MMMM");
                            }
                        }
                        else
                            SetLabelProperties(labelPosition, FTDateTimeRangeNavigatorIntervalType.Month, @"MMMM");
                    }
                }
                break;
                case 2:
                {
                    _labelTextContainer = LabelTextFromDates(_intervalArray, @"MMM");

                    if (IsOverFlow((double)ContentContainer.Frame.Size.Width, _labelTextContainer, labelPosition))
                    {
                        SetMonthInterval(labelPosition, 3);
                    }
                    else
                    {
                        if (labelPosition.Equals("lower", StringComparison.OrdinalIgnoreCase))
                        {
                            if (CanSetInterval(FTDateTimeRangeNavigatorIntervalType.Week))
                            {
                                SetMonthInterval("upper", 2);
                                SetWeekInterval("lower", 0);
                            }
                            else
                            {
                                SetLabelProperties(labelPosition, FTDateTimeRangeNavigatorIntervalType.Month, @"MMM");
                            }
                        }
                        else
                            SetLabelProperties(labelPosition, FTDateTimeRangeNavigatorIntervalType.Month, @"MMM");
                    }
                }
                break;
                case 3:
                {
                    _labelTextContainer = LabelTextFromDates(_intervalArray, @"MM");
                    SetLabelProperties(labelPosition, FTDateTimeRangeNavigatorIntervalType.Month, @"MM");
                }
                break;
            }
        }

        void SetWeekInterval(String labelPosition, int weekInterval)
        {
            _intervalType = FTDateTimeRangeNavigatorIntervalType.Week;
            _intervalArray = CalculateLabelPositions();

            switch (weekInterval)
            {
                case 0:
                {
                    // The levels differ only in _weekformat, from the longest week text down to
                    // the short form, each tried after the previous one overflows.
                    _weekformat = 1;
                    _labelTextContainer = LabelTextFromDates(_intervalArray, @"yyyy");
                    if (IsOverFlow((double)ContentContainer.Frame.Size.Width, _labelTextContainer, labelPosition))
                    {
                        SetWeekInterval(labelPosition, 1);
                    }
                    else
                    {
                        // In the lower row, weeks that fit give way to days when days fit, weeks
                        // moving to the upper row.
                        if (labelPosition.Equals("lower", StringComparison.OrdinalIgnoreCase))
                        {
                            if (CanSetInterval(FTDateTimeRangeNavigatorIntervalType.Day))
                            {
                                SetWeekInterval("upper", 0);
                                SetDayInterval("lower", 0);
                            }
                            else
                            {
                                SetLabelProperties(labelPosition, FTDateTimeRangeNavigatorIntervalType.Week, @"yyyy");
                            }
                        }
                        else
                            SetLabelProperties(labelPosition, FTDateTimeRangeNavigatorIntervalType.Week, @"yyyy");
                    }
                }
                break;
                case 1:
                {
                    _weekformat = 2;
                    _labelTextContainer = LabelTextFromDates(_intervalArray, @"yyyy");
                    if (IsOverFlow((double)ContentContainer.Frame.Size.Width, _labelTextContainer, labelPosition))
                    {
                        SetWeekInterval(labelPosition, 2);
                    }
                    else
                    {
                        if (labelPosition.Equals("lower", StringComparison.OrdinalIgnoreCase))
                        {
                            if (CanSetInterval(FTDateTimeRangeNavigatorIntervalType.Day))
                            {
                                SetWeekInterval("upper", 1);
                                SetDayInterval("lower", 0);
                            }
                            else
                            {
                                SetLabelProperties(labelPosition, FTDateTimeRangeNavigatorIntervalType.Week, @"yyyy");
                            }
                        }
                        else
                            SetLabelProperties(labelPosition, FTDateTimeRangeNavigatorIntervalType.Week, @"yyyy");
                    }
                }
                break;
                case 2:
                {
                    _weekformat = 3;
                    _labelTextContainer = LabelTextFromDates(_intervalArray, @"yyyy");

                    SetLabelProperties(labelPosition, FTDateTimeRangeNavigatorIntervalType.Week, @"yyyy");
                }
                break;
            }
        }

        void SetDayInterval(String labelPosition, int dayInterval)
        {
            _intervalType = FTDateTimeRangeNavigatorIntervalType.Day;
            _intervalArray = CalculateLabelPositions();
            switch (dayInterval)
            {
                case 0:
                {
                    // Five levels, from the full weekday, month, day and year down to the day
                    // number alone; each overflow moves one level shorter.
                    _labelTextContainer = LabelTextFromDates(_intervalArray, @"EEEE, MMMM dd, yyyy");
                    if (IsOverFlow((double)ContentContainer.Frame.Size.Width, _labelTextContainer, labelPosition))
                    {
                        SetDayInterval(labelPosition, 1);
                    }
                    else
                    {
                        // In the lower row, days that fit give way to hours when hours fit, days
                        // moving to the upper row.
                        if (labelPosition.Equals("lower", StringComparison.OrdinalIgnoreCase))
                        {
                            if (CanSetInterval(FTDateTimeRangeNavigatorIntervalType.Hour))
                            {
                                SetDayInterval("upper", 0);
                                SetHourInterval("lower", 0);
                            }
                            else
                            {
                                SetLabelProperties(labelPosition, FTDateTimeRangeNavigatorIntervalType.Day, @"EEEE, MMMM dd, yyyy");
                            }
                        }
                        else
                            SetLabelProperties(labelPosition, FTDateTimeRangeNavigatorIntervalType.Day, @"EEEE, MMMM dd, yyyy");
                    }
                }
                break;
                case 1:
                {
                    _labelTextContainer = LabelTextFromDates(_intervalArray, @"EEE, MMM dd, yy");
                    if (IsOverFlow((double)ContentContainer.Frame.Size.Width, _labelTextContainer, labelPosition))
                    {
                        SetDayInterval(labelPosition, 2);
                    }
                    else
                    {
                        if (labelPosition.Equals("lower", StringComparison.OrdinalIgnoreCase))
                        {
                            if (CanSetInterval(FTDateTimeRangeNavigatorIntervalType.Hour))
                            {
                                SetDayInterval("upper", 1);
                                SetHourInterval("lower", 0);
                            }
                            else
                            {
                                SetLabelProperties(labelPosition, FTDateTimeRangeNavigatorIntervalType.Day, @"EEE, MMM dd, yy");
                            }
                        }
                        else
                            SetLabelProperties(labelPosition, FTDateTimeRangeNavigatorIntervalType.Day, @"EEE, MMM dd, yy");
                    }
                }
                break;
                case 2:
                {
                    _labelTextContainer = LabelTextFromDates(_intervalArray, @"EEE, dd");
                    if (IsOverFlow((double)ContentContainer.Frame.Size.Width, _labelTextContainer, labelPosition))
                    {
                        SetDayInterval(labelPosition, 3);
                    }
                    else
                    {
                        if (labelPosition.Equals("lower", StringComparison.OrdinalIgnoreCase))
                        {
                            if (CanSetInterval(FTDateTimeRangeNavigatorIntervalType.Hour))
                            {
                                SetDayInterval("upper", 2);
                                SetHourInterval("lower", 0);
                            }
                            else
                            {
                                SetLabelProperties(labelPosition, FTDateTimeRangeNavigatorIntervalType.Day, @"EEE, dd");
                            }
                        }
                        else
                            SetLabelProperties(labelPosition, FTDateTimeRangeNavigatorIntervalType.Day, @"EEE, dd");
                    }
                }
                break;
                case 3:
                {
                    _labelTextContainer = LabelTextFromDates(_intervalArray, @"EEE");
                    if (IsOverFlow((double)ContentContainer.Frame.Size.Width, _labelTextContainer, labelPosition))
                    {
                        SetDayInterval(labelPosition, 4);
                    }
                    else
                    {
                        if (labelPosition.Equals("lower", StringComparison.OrdinalIgnoreCase))
                        {
                            if (CanSetInterval(FTDateTimeRangeNavigatorIntervalType.Hour))
                            {
                                SetDayInterval("upper", 2);
                                SetHourInterval("lower", 0);
                            }
                            else
                            {
                                SetLabelProperties(labelPosition, FTDateTimeRangeNavigatorIntervalType.Day, @"EEE");
                            }
                        }
                        else
                            SetLabelProperties(labelPosition, FTDateTimeRangeNavigatorIntervalType.Day, @"EEE");
                    }
                }
                break;
                case 4:
                {
                    _labelTextContainer = LabelTextFromDates(_intervalArray, @"dd");
                    SetLabelProperties(labelPosition, FTDateTimeRangeNavigatorIntervalType.Day, @"dd");
                }
                break;
            }

        }

        void SetHourInterval(String labelPosition, int hourInterval)
        {
            _intervalType = FTDateTimeRangeNavigatorIntervalType.Hour;
            _intervalArray = CalculateLabelPositions();
            switch (hourInterval)
            {

                case 0:
                {
                    // Twelve-hour hours with the period marker, then without it; hours never
                    // cascade to a finer unit.
                    _labelTextContainer = LabelTextFromDates(_intervalArray, @"hha");
                    if (IsOverFlow((double)ContentContainer.Frame.Size.Width, _labelTextContainer, labelPosition))
                    {
                        SetHourInterval(labelPosition, 1);
                    }
                    else
                    {
                        SetLabelProperties(labelPosition, FTDateTimeRangeNavigatorIntervalType.Hour, @"hha");
                    }
                }
                break;
                case 1:
                {
                    _labelTextContainer = LabelTextFromDates(_intervalArray, @"hh");
                    SetLabelProperties(labelPosition, FTDateTimeRangeNavigatorIntervalType.Hour, @"hh");
                }
                break;
            }
        }

        void SetMinutesInterval(String labelPosition)
        {
            _intervalType = FTDateTimeRangeNavigatorIntervalType.Minute;
            // Minutes are laid out with a single two-digit format and no overflow check.
            _intervalArray = CalculateLabelPositions();
            _labelTextContainer = LabelTextFromDates(_intervalArray, @"mm");

            SetLabelProperties(labelPosition, FTDateTimeRangeNavigatorIntervalType.Minute, @"mm");
        }

        void SetSecondsInterval(String labelPosition)
        {
            _intervalType = FTDateTimeRangeNavigatorIntervalType.Second;
            // Seconds follow the same single-format path as minutes.
            _intervalArray = CalculateLabelPositions();
            _labelTextContainer = LabelTextFromDates(_intervalArray, @"ss");

            SetLabelProperties(labelPosition, FTDateTimeRangeNavigatorIntervalType.Second, @"ss");
        }

        void SetQuarterInterval(String labelPosition, int quarterInterval)
        {
            _intervalType = FTDateTimeRangeNavigatorIntervalType.Quarter;
            _intervalArray = CalculateLabelPositions();
            switch (quarterInterval)
            {
                case 0:
                {
                    // Three levels, from the full quarter name with the year down to the short
                    // quarter name; in the lower row months take over when they fit, quarters
                    // moving to the upper row.
                    _labelTextContainer = LabelTextFromDates(_intervalArray, "QQQQ yyyy");

                    if (IsOverFlow((double)ContentContainer.Frame.Size.Width, _labelTextContainer, labelPosition))
                    {
                        SetQuarterInterval(labelPosition, 1);
                    }
                    else
                    {
                        if (labelPosition.Equals("lower", StringComparison.OrdinalIgnoreCase))
                        {
                            if (CanSetInterval(FTDateTimeRangeNavigatorIntervalType.Month))
                            {
                                SetQuarterInterval("upper", 0);
                                SetMonthInterval("lower", 0);
                            }
                            else
                            {
                                SetLabelProperties(labelPosition, FTDateTimeRangeNavigatorIntervalType.Day, "QQQQ yyyy");
                            }
                        }
                        else
                            SetLabelProperties(labelPosition, FTDateTimeRangeNavigatorIntervalType.Day, "QQQQ yyyy");
                    }
                }
                break;
                case 1:
                {
                    _labelTextContainer = LabelTextFromDates(_intervalArray, @"QQQ yyyy");
                    if (IsOverFlow((double)ContentContainer.Frame.Size.Width, _labelTextContainer, labelPosition))
                    {
                        SetQuarterInterval(labelPosition, 2);
                    }
                    else
                    {
                        if (labelPosition.Equals("lower", StringComparison.OrdinalIgnoreCase))
                        {
                            if (CanSetInterval(FTDateTimeRangeNavigatorIntervalType.Month))
                            {
                                SetQuarterInterval("upper", 1);
                                SetMonthInterval("lower", 0);
                            }
                            else
                            {
                                SetLabelProperties(labelPosition, FTDateTimeRangeNavigatorIntervalType.Day, @"QQQ yyyy");
                            }
                        }
                        else
                            SetLabelProperties(labelPosition, FTDateTimeRangeNavigatorIntervalType.Day, @"QQQ yyyy");
                    }
                }
                break;
                case 2:
                {
                    _labelTextContainer = LabelTextFromDates(_intervalArray, @"QQQ");
                    SetLabelProperties(labelPosition, FTDateTimeRangeNavigatorIntervalType.Day, @"QQQ");
                }
                break;
            }
        }
        #endregion

        #region Events
        void OnScaleStylePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            String propertyName = args.PropertyName;
            // A property whose name contains "gridline" only repaints the grid; properties that
            // change label size or placement need a full layout; any other change only repaints
            // the labels.
            if (propertyName.ToLower().Contains("gridline"))
            {
                if (_gridLineLayer == null)
                {
                    return;
                }
                _gridLineLayer.SetNeedsDisplay();
            }
            else if (propertyName == "LabelFont" || propertyName == "LabelMargin" || propertyName == "Position" || propertyName == "SelectedLabelFont" || propertyName == "SelectedLabelMargin" || propertyName == "IsVisible")
            {
                SetNeedsLayout();
            }
            else
            {
                NeedsDisplayLabels();
            }
        }

        void OnThumbStylePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Thumb changes repaint at once, which may also report the range; a new thumb width
            // reaches the margins only at the next layout.
            NeedsDisplayThumb();
        }

        void OnTooltipStylePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Tooltip style changes only repaint the tooltip layer.
            if (_tooltipLayer == null)
            {
                return;
            }
            _tooltipLayer.SetNeedsDisplay();
        }

        #endregion

        #region Overriden Methods.

        protected override void Dispose(bool disposing)
        {
            // Base disposal runs first, then the layers, views, arrays, timers and colors this
            // control created are released and their fields cleared.
            base.Dispose(disposing);
            DisposeRangeNavigator();
        }
        #endregion

        #region Internal Methods

        internal void DisposeRangeNavigator()
        {
            // Each release is guarded by a null check and clears the field afterwards, so a second
            // call finds nothing left to release; layers are detached before being disposed.
            if (_thumbLayer != null)
            {
                _thumbLayer.RemoveFromSuperLayer();
                _thumbLayer.Dispose();
                _thumbLayer = null;
            }

            if (_tooltipLayer != null)
            {
                _tooltipLayer.RemoveFromSuperLayer();
                _tooltipLayer.Dispose();
                _tooltipLayer = null;
            }

            if (_gridLineLayer != null)
            {
                _gridLineLayer.RemoveFromSuperLayer();
                _gridLineLayer.Dispose();
                _gridLineLayer = null;
            }

            if (_lowerLabelLayer != null)
            {
                _lowerLabelLayer.RemoveFromSuperLayer();
                _lowerLabelLayer.Dispose();
                _lowerLabelLayer = null;
            }

            if (_upperLabelLayer != null)
            {
                _upperLabelLayer.RemoveFromSuperLayer();
                _upperLabelLayer.Dispose();
                _upperLabelLayer = null;
            }


            // Content and then its container are removed from their superviews, disposed and
            // cleared.
            if (Content != null)
            {
                ChartUtils.RemoveSuperView(Content);
                Content.Dispose();
                Content = null;
            }

            if (ContentContainer != null)
            {
                ChartUtils.RemoveSuperView(ContentContainer);
                ContentContainer.Dispose();
                ContentContainer = null;
            }
            if (_upperLabelTextContainer != null)
            {
                _upperLabelTextContainer.Dispose();
                _upperLabelTextContainer = null;
            }
            if (_lowerLabelTextContainer != null)
            {
                _lowerLabelTextContainer.Dispose();
                _lowerLabelTextContainer = null;
            }
            if (_intervalArray != null)
            {
                _intervalArray.Dispose();
                _intervalArray = null;
            }
            if (_labelTextContainer != null)
            {
                _labelTextContainer.Dispose();
                _labelTextContainer = null;
            }
            if (_lowerLabelValuesInDate != null)
            {
                _lowerLabelValuesInDate.Dispose();
                _lowerLabelValuesInDate = null;
            }

            if (_upperLabelValuesInDate != null)
            {
                _upperLabelValuesInDate.Dispose();
                _upperLabelValuesInDate = null;
            }

            // Timers are invalidated before disposal so no pending callback runs on the released
            // control.
            if (_timer != null)
            {
                _timer.Invalidate();
                _timer.Dispose();
                _timer = null;
            }

            if (_timerTooltip != null)
            {
                _timerTooltip.Invalidate();
                _timerTooltip.Dispose();
                _timerTooltip = null;
            }

            if (_lowerLabelPositions != null)
            {
                _lowerLabelPositions.Dispose();
                _lowerLabelPositions = null;
            }

            if (_upperLabelPositions != null)
            {
                _upperLabelPositions.Dispose();
                _upperLabelPositions = null;
            }
            if (_intervals != null)
            {
                _intervals.Dispose();
                _intervals = null;
            }
            if (_labelTextFormatter != null)
            {
                _labelTextFormatter.Dispose();
                _labelTextFormatter = null;
            }
            if (_overlayColor != null)
            {
                _overlayColor.Dispose();
                _overlayColor = null;
            }
            if (_selectedOverlayColor != null)
            {
                _selectedOverlayColor.Dispose();
                _selectedOverlayColor = null;
            }
        }



        #endregion


    }
}
