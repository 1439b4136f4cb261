/*
 * Shows a popup label for the chart data point under a tap, then draws its background, pointer and
 * text, and removes it after a delay. A tap enters InternalTapWithGestureRecognizer, which may
 * first hand it to the chart or to a selection behavior. It then reaches TapWithGestureRecognizer
 * and Show, whose ShowTooltipView finds the topmost visible series containing the point, builds
 * the label and colour, and computes the pointer anchor. AddTooltipViewInChart installs the view,
 * sizes and places it through TooltipFrame, ArrangeContentInRect and CommonArrangeRect, starts the
 * show animation and schedules AutoHide. locationInChart, ActualPreferredLocation, ActualPosition,
 * Size, Series and the series-kind flags are shared state: a show writes them, and DrawRect and
 * ContentFrame read them later, so placement must run before drawing. RemoveSuperView resets that
 * state and disposes the current view.
 */
using CoreGraphics;
using Foundation;
using UIKit;

using System;
using System.Drawing;
using System.Linq;
using BriteZo.iOS;
using System.Runtime.InteropServices;

namespace BriteZo.iOS
{
    /// <summary>
    /// A chart behavior that owns its own tap recognizer and keeps at most one tooltip, stored in
    /// Chart.TooltipView, because every show first removes the previous one.
    /// </summary>
    public class BriteZoTooltipBehavior : BriteZoBehavior
    {
        #region Fields

        /// <summary>
        /// Pending auto-hide timer. It is invalidated before a new one is scheduled and on every
        /// removal, so a hide left over from an earlier tooltip cannot fire on a later one.
        /// </summary>
        private NSTimer timer;
        /// <summary>
        /// Touch point in chart coordinates, set by the Show overloads. It is used to hit-test
        /// series, and later as a fallback anchor when the computed anchor falls outside the plot.
        /// </summary>
        private CGPoint locationInChart;
        /// <summary>
        /// Set in TooltipFrame for bubble and scatter series, and for Cartesian series whose data
        /// markers are shown; the frame is then pushed away from the anchor by the marker or bubble
        /// radius.
        /// </summary>
        private bool isEllipticalSeries;
        /// <summary>
        /// Set in TooltipFrame for column, bar, stacking, range column and financial series only
        /// when IsActualTransposed holds; the frame is then anchored to an edge of barRect rather
        /// than to a point.
        /// </summary>
        private bool isColumnSeries;
        /// <summary>
        /// Screen rectangle of the touched segment, written by GetBarRect;
        /// TooltipFrameForRectangleSegment anchors the tooltip to the middle of one of its sides.
        /// </summary>
        private CGRect barRect;
        /// <summary>
        /// Set in TooltipFrame when the series is circular; it selects the angle-based placement in
        /// GetRectForCircularSeries and ArrangeSmartLabelForCircularSeries.
        /// </summary>
        private bool isCircularSeries;
        /// <summary>
        /// Angle of the touched pie segment, stored by GetPositionInCircularSeries and compared
        /// with bands between 0 and 360 when the tooltip side is chosen.
        /// </summary>
        private double angle;
        /// <summary>
        /// Set when placement pushes the tooltip against the left edge of the plot; ContentFrame
        /// then shifts the body right by half the pointer length so the pointer has room.
        /// </summary>
        private bool isLeftEdgeCross;
        /// <summary>
        /// Set in ShowTooltipView for range and financial series and cleared in TooltipFrame for
        /// column-like series; when set (and not a range area series), ArrangeHILO placement is
        /// used.
        /// </summary>
        private bool isHILOSeries;
        /// <summary>
        /// Backing field for the pointer tip. Writing it directly stores the point as given,
        /// whereas the property setter adds OffsetX and OffsetY.
        /// </summary>
        private CGPoint actualPreferredLocation;
        /// <summary>
        /// Auto-hide delay in seconds, which is the interval handed to NSTimer in AutoHide.
        /// </summary>
        private double duration = 2f;
        BriteZoElementPosition position;
        /// <summary>
        /// Added to every point written through the ActualPreferredLocation setter; with the
        /// default of zero the stored point is unchanged.
        /// </summary>
        private NFloat _offsetX = 0;

        private NFloat _offsetY = 0;

        #endregion

        #region Public constructors

        /// <summary>
        /// Sets the defaults: a thin black border, 3-point insets and a 13-point font. The (-1, -1)
        /// location marks that no explicit location is set. The tap recognizer is created here but
        /// only attached to a chart in OnAfterSetChart.
        /// </summary>
        public BriteZoTooltipBehavior() : base()
        {
            BorderColor = UIColor.Black;
            BorderWidth = 0.3f;
            EdgeInsets = new UIEdgeInsets(3, 3, 3, 3);
            Font = ChartUtils.FromName("Helvetica neue", 13);
            // (-1, -1) acts as a sentinel meaning "derive the anchor from the data point";
            // ShowTooltipView, GetRadiusOfSegment and GetBarRect all compare against it.
            PreferredLocation = new CGPoint(-1, -1);
            // A single tap is routed to InternalTapWithGestureRecognizer, which decides whether
            // the chart, a selection behavior or this tooltip handles it.
            TapGesture = new UITapGestureRecognizer(InternalTapWithGestureRecognizer);
            TapGesture.NumberOfTapsRequired = 1;
        }

        #endregion

        #region Internal Properties

        /// <summary>
        /// Either the (-1, -1) sentinel or an explicit anchor. An explicit anchor is used as is,
        /// and the radius and bar-edge adjustments are skipped because GetRadiusOfSegment returns 0
        /// and GetBarRect returns an empty rectangle.
        /// </summary>
        internal CGPoint PreferredLocation { get; set; }

        internal UITapGestureRecognizer TapGesture { get; set; }

        /// <summary>
        /// Side on which the tooltip body actually sits after placement. Edge avoidance can flip it
        /// away from Position, and DrawRect and ContentFrame use it to place the pointer.
        /// </summary>
        internal BriteZoElementPosition ActualPosition { get; set; }

        /// <summary>
        /// Formatted label text for the current tooltip; when it is null or empty, no text or
        /// plain-text background is drawn.
        /// </summary>
        internal NSString ActualMessage { get; set; }

        /// <summary>
        /// Pointer tip in chart coordinates. Every write adds the offsets: with OffsetX 4,
        /// assigning (100, 50) stores (104, 50), and a read-modify-write through the property adds
        /// 4 again, giving (108, 50).
        /// </summary>
        internal CGPoint ActualPreferredLocation
        {
            get { return actualPreferredLocation; }
            set
            {
                actualPreferredLocation = new CGPoint(value.X + _offsetX, value.Y + _offsetY);
            }
        }

        /// <summary>
        /// Index of the touched data point; RemoveSuperView resets it to -1.
        /// </summary>
        internal int DataPointIndex { get; set; }

        /// <summary>
        /// Measured content size from SizeOfContent, including EdgeInsets but not the border or
        /// pointer, which TooltipFrame adds separately.
        /// </summary>
        internal CGSize Size { get; set; }

        /// <summary>
        /// Series that produced the current tooltip, or null when none did or after removal.
        /// </summary>
        internal FTSeries Series { get; set; }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets max width of the tooltip.
        /// </summary>
        public nfloat MaximumWidth { get; set; } = nfloat.NaN;

        /// <summary>
        /// Gets or sets the animation of the tooltip view.
        /// </summary>
        public BriteZoTooltipAnimation Animation { get; set; }

        /// <summary>
        /// Gets or sets the duration after which the tooltip is hidden.
        /// </summary>
        public double Duration
        {
            get { return duration; }
            // The value is read only when a tooltip is shown, so a change affects later tooltips
            // and not a timer already scheduled; positive infinity makes AutoHide skip the timer
            // entirely.
            set { duration = value; }
        }

        /// <summary>
        /// Gets or sets the horizontal offset of the tooltip pointer location.
        /// </summary>
        public NFloat OffsetX { get { return _offsetX; } set { _offsetX = value; } }

        /// <summary>
        /// Gets or sets the vertical offset of the tooltip pointer location.
        /// </summary>
        public NFloat OffsetY { get { return _offsetY; } set { _offsetY = value; } }

        /// <summary>
        /// Gets or sets value of color of the text in tooltip.
        /// </summary>
        /// The default value is null.
        public UIColor TextColor { get; set; }

        /// <summary>
        /// Gets or sets value of back ground color in tooltip.
        /// </summary>
        /// The default value is null.
        public UIColor BackgroundColor { get; set; }

        /// <summary>
        /// Gets or sets value of border color in tooltip.
        /// </summary>
        public UIColor BorderColor { get; set; }

        /// <summary>
        /// Gets or sets value of border width in tooltip.
        /// </summary>
        public float BorderWidth { get; set; }

        /// <summary>
        /// Gets or sets font of the text in tooltip.
        /// </summary>
        public UIFont Font { get; set; }

        /// <summary>
        /// Gets or sets value of formatter for tooltip.
        /// </summary>
        public NSFormatter LabelFormatter { get; set; }

        /// <summary>
        /// Gets or sets edge insets of tooltip.
        /// </summary>
        public UIEdgeInsets EdgeInsets { get; set; }

        /// <summary>
        /// Gets or sets the position of the tooltip point of view and origin frame.
        /// </summary>
        public BriteZoElementPosition Position
        {
            get
            {
                return position;
            }

            set
            {
                // Also seeding ActualPosition means the chosen side is known even before the next
                // placement; TooltipFrame resets ActualPosition from Position on every show
                // anyway.
                position = value;
                ActualPosition = value;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets rendering tooltip view for <see cref="BriteZoTooltip"/>.
        /// </summary>
        /// <param name="tooltipView">Tooltip renderer.</param>
        /// <returns>View to display.</returns>
        public virtual UIView GetView(BriteZoTooltip tooltipView)
        {
            // Returns the view to display and gives the chart delegate a WillShowTooltip callback;
            // only null input yields null.
            if (tooltipView == null)
                return null;
            else if (
                Chart.Delegate != null &&
                Chart.TooltipView is BriteZoTooltip)
            {
                // AddTooltipViewInChart stores the view in Chart.TooltipView before calling here,
                // so in that path the two are the same and nothing is copied. The copy runs when
                // an override passes a different view: Series and DataPoint are taken over, and
                // the colours are taken over only where the new view has none.
                if (Chart.TooltipView != tooltipView)
                {
                    var chartView = (BriteZoTooltip)Chart.TooltipView;
                    tooltipView.Series = chartView.Series;
                    tooltipView.DataPoint = chartView.DataPoint;
                    tooltipView.TextColor = tooltipView.TextColor != null ? tooltipView.TextColor : chartView.TextColor;
                    tooltipView.Color = tooltipView.Color != null ? tooltipView.Color : chartView.Color;
                }

                Chart.Delegate.WillShowTooltip(Chart, tooltipView);
            }

            return tooltipView;
        }

        /// <summary>
        /// Displays <see cref="BriteZoTooltip"/> at the specified point.
        /// </summary>
        /// <param name="point">The point at which to display the tooltip.</param>
        /// <param name="animated">Boolean value indicating whether it is animating while displaying the tooltip.</param>
        public virtual void Show(CGPoint point, bool animated)
        {
            // Resetting PreferredLocation to the sentinel makes ShowTooltipView compute the anchor
            // from the hit data point instead of the raw touch.
            if (Chart != null)
            {
                locationInChart = point;
                PreferredLocation = new CGPoint(-1, -1);
                ShowTooltipView(new BriteZoTooltip(), animated);
            }
            else
            {
                RemoveSuperView();
            }
        }

        /// <summary>
        /// Displays a custom <see cref="UIView"/> at the specified point.
        /// </summary>
        /// <param name="point">The point at which to display the tooltip.</param>
        /// <param name="view">A custom <see cref="UIView"/> that needs to be displayed instead of <see cref="BriteZoTooltip"/>.</param>
        /// <param name="animated">Boolean value indicating whether it is animating while displaying the tooltip.</param>
        public virtual void Show(CGPoint point, UIView view, bool animated)
        {
            // A null view is ignored; no tooltip is shown or removed.
            if (view == null)
                return;

            if (Chart != null)
            {
                // Setting PreferredLocation to the point makes the anchor exactly this point. It
                // is restored to the sentinel afterwards, so later taps go back to data-derived
                // anchors.
                PreferredLocation = point;
                locationInChart = point;

                var _tooltip = view as BriteZoTooltip;
                // A view that is not a BriteZoTooltip is wrapped as the CustomView of a new
                // tooltip, so the background and pointer are still drawn around it.
                if (_tooltip != null) ShowTooltipView(_tooltip, animated);
                else ShowTooltipView(new BriteZoTooltip() { CustomView = view }, animated);

                PreferredLocation = new CGPoint(-1, -1);
            }
            else
            {
                RemoveSuperView();
            }
        }

        /// <summary>
        /// Hide the tooltip.
        /// </summary>
        /// <param name="animated">Boolean value indicating whether it is animating while hides the tooltip.</param>
        public virtual void Hide(bool animated)
        {
            // The pending timer is cancelled first so a scheduled hide cannot fire after this
            // explicit one.
            if (timer != null)
            {
                timer.Invalidate();
                timer = null;
            }

            RemoveSuperView(animated);
        }

        /// <summary>
        /// Draws the tooltip with its shape and child rectangles.
        /// It also draws the shadow shape and gradient fill appearance as specified by the user.
        /// </summary>
        /// <param name="rect">The rendering rectangle to draw the shape.</param>
        public virtual void DrawRect(CGRect rect)
        {
            // Expects Chart.TooltipView to be a BriteZoTooltip or null because of the explicit
            // cast; a null view or an empty rect draws nothing.
            var view = (BriteZoTooltip)Chart.TooltipView;

            if (view == null || rect.Equals(CGRect.Empty))
            {
                return;
            }

            // Body rectangle in view coordinates, offset past the border and, depending on
            // ActualPosition, past the pointer.
            CGRect contentRect = ContentFrame();

            // When the series allows data-point selection, the colours are re-derived at draw
            // time: BackgroundColor if set, otherwise the view's current colour, and the text gets
            // TextColor or a contrast of the fill.
            if (Series != null && Series.EnableDataPointSelection)
            {
                view.Color = BackgroundColor != null ? BackgroundColor : view.Color;
                view.TextColor = TextColor != null ? TextColor : ChartUtils.ContrastColor(view.Color);
            }

            // Moves the stored pointer tip one point toward the tooltip body (up for Top, left for
            // Left, and so on). It writes the field, so the offsets are not added again.
            switch (ActualPosition)
            {
                case BriteZoElementPosition.Top:
                    actualPreferredLocation = new CGPoint(x: ActualPreferredLocation.X, y: ActualPreferredLocation.Y - 1);
                    break;
                case BriteZoElementPosition.Left:
                    actualPreferredLocation = new CGPoint(x: ActualPreferredLocation.X - 1, y: ActualPreferredLocation.Y);
                    break;
                case BriteZoElementPosition.Bottom:
                    actualPreferredLocation = new CGPoint(x: ActualPreferredLocation.X, y: ActualPreferredLocation.Y + 1);
                    break;
                case BriteZoElementPosition.Right:
                    actualPreferredLocation = new CGPoint(x: ActualPreferredLocation.X + 1, y: ActualPreferredLocation.Y);
                    break;
            }

            // Drawing happens in the tooltip's own coordinate space, so the chart-space tip is
            // converted into it first.
            var xy = view.ConvertPointFromView(actualPreferredLocation, Chart);

            // The background and pointer are drawn when there is a custom view or non-empty text;
            // with neither, nothing is drawn at all.
            if (
                (view.CustomView == null && !string.IsNullOrEmpty(new NSString(ActualMessage))) ||
                view.CustomView != null)
            {
                DrawingContext.DrawLabelBackground(contentRect, xy, view.Color, BorderColor, BorderWidth, ActualPosition, view.PointerLength, view.CornerRadius);
            }

            // With a custom view only the background and pointer are drawn here; the text steps
            // below apply to the plain label only.
            if (view.CustomView != null)
                return;
            else if (string.IsNullOrEmpty(new NSString(ActualMessage)))
                return;

            var _rect = new CGRect();

            // Text box is the body inset by EdgeInsets: with Size 80x30 and 3-point insets, it
            // starts 3 points in and measures 74x24.
            var x = contentRect.X + EdgeInsets.Left;
            var y = contentRect.Y + EdgeInsets.Top;
            var width = Size.Width - EdgeInsets.Left - EdgeInsets.Right;
            var height = Size.Height - EdgeInsets.Top - EdgeInsets.Bottom;

            _rect = new CGRect(x, y, width, height);

            // Text is drawn only if the string supports the bounding-rect API, the same API
            // SizeOfContent uses to measure it.
            if (!ActualMessage.RespondsToSelector(new ObjCRuntime.Selector("boundingRectWithSize:options:attributes:context:")))
            {
                return;
            }

            // The alignment, word wrapping and font match the attributes used in SizeOfContent, so
            // the drawn text wraps into the box it was measured for.
            var paragraphStyle = new NSMutableParagraphStyle();
            paragraphStyle.Alignment = view.TextAlignment;
            paragraphStyle.LineBreakMode = ChartUtils.LineBreakMode(ChartTextWrapMode.WordWrap);
            var textAttributes = new UIStringAttributes()
            {
                Font = Font,
                ForegroundColor = view.TextColor,
                ParagraphStyle = paragraphStyle
            };

            // UsesLineFragmentOrigin lets the text break across several lines inside the rectangle
            // rather than drawing as a single baseline line.
            ActualMessage.DrawString(_rect, NSStringDrawingOptions.UsesLineFragmentOrigin, textAttributes, null);
        }

        /// <summary>
        /// Invokes at ones tap gesture of the view.
        /// </summary>
        /// <param name="tapGestureRecognizer">(An initialized <see cref="UITapGestureRecognizer" /> instance.)</param>
        public virtual void TapWithGestureRecognizer(UITapGestureRecognizer tapGestureRecognizer)
        {
            // Public tap entry point; it converts the touch into chart coordinates and shows the
            // tooltip animated.
            if (tapGestureRecognizer == null)
            {
                return;
            }

            var location = tapGestureRecognizer.LocationInView(Chart);
            Show(location, true);
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Invoked before the instance of <see cref="BriteZo" /> is hooked in to the property of <see cref="BriteZo.ChartBehavior" />.
        /// </summary>
        /// <param name="beforeChart">(The instance of the chart that is hooked to the current instance.)</param>
        internal override void OnBeforeSetChart(BriteZo beforeChart)
        {
            // Nothing to do when the same chart is set again. Otherwise the recognizer is detached
            // from the current chart before the behavior moves, so the old chart stops raising
            // tooltip taps.
            if (beforeChart == Chart)
                return;

            if (Chart != null && Chart.GestureRecognizers.Contains(TapGesture))
                Chart.RemoveGestureRecognizer(TapGesture);
        }

        /// <summary>
        /// Invoked after the instance of <see cref="BriteZo.iOS.BriteZo"/> is hooked in to the property of <see cref="BriteZo.ChartBehavior"/>.
        /// </summary>
        internal override void OnAfterSetChart()
        {
            // Attaches the tap recognizer to the new chart; the Contains check keeps the same
            // recognizer from being added twice.
            if (Chart == null)
                return;

            if (Chart.GestureRecognizers == null)
                Chart.AddGestureRecognizer(TapGesture);
            else if (Chart.GestureRecognizers.Contains(TapGesture))
                return;
            else
            {
                Chart.AddGestureRecognizer(TapGesture);
            }
        }

        /// <summary>
        /// Invokes only when the device orientation changes.
        /// </summary>
        internal override void OrientationChanged()
        {
            // Hides at once without animation, because the frame was computed from the previous
            // chart layout.
            Hide(false);
        }

        #endregion

        #region Private memebers

        /// <summary>
        /// Core show routine: it clears the old tooltip, hit-tests the series, fills in the text
        /// and colour, computes the anchor and installs the view. When no series yields a label, it
        /// may still show a custom view or text at PreferredLocation.
        /// </summary>
        void ShowTooltipView(BriteZoTooltip view, bool animated)
        {
            if (Chart != null)
            {
                // Clears the previous view and the shared fields before this show writes them
                // again.
                RemoveSuperView();

                view.Behavior = this;
                // Frame stays empty until AddTooltipViewInChart computes it through TooltipFrame.
                view.Frame = CGRect.Empty;

                // Holds whether the last series examined had tooltips enabled and was visible;
                // after the loop it decides whether the fallback display runs.
                bool show = false;

                // Series are walked in reverse, so the one drawn last (topmost) gets the first
                // chance to claim the touch.
                foreach (FTSeries series in Chart.VisibleSeries.Reverse())
                {
                    // A touch outside the series clip rect stops the search, except for charts
                    // whose AreaType is None, where the clip check is skipped.
                    if (!Chart.ActualSeriesClipRect.Contains(ChartUtils.ConvertPointF(locationInChart)) && Chart.AreaType != ChartAreaType.None)
                        break;
                    show = series.EnableTooltip && series.Visible;
                    // Skips series that are hidden, have tooltips disabled, or do not contain the
                    // point. TooltipDataPointIndex is read only after this hit test.
                    if (!show || !series.SeriesContainsPoint(locationInChart)) continue;
                    view.Series = series;
                    Series = series;
                    DataPointIndex = series.TooltipDataPointIndex;
                    // The data object depends on the series kind: a circular series yields its pie
                    // segment's DataPoint, a histogram yields its segment's Data, and other series
                    // yield the raw ActualData entry.
                    object dataPoint = (series is FTCircularSeries) ? (series.Segments[DataPointIndex] as FTPieSegment).DataPoint :
                                        (series is FTHistogramSeries) ? (series.Segments[DataPointIndex] as FTHistogramSegment).Data :
                                        series.ActualData[DataPointIndex];
                    view.DataPoint = dataPoint;
                    // Default formatter keeps at most two fraction digits, so 3.14159 shows as
                    // "3.14" and -2.5 as "-2.5".
                    var formatter = LabelFormatter ?? new NSNumberFormatter() { PositiveFormat = "#.##", NegativeFormat = "-#.##" };
                    // A LabelFormatter that is not an NSNumberFormatter reaches TooltipLabel as
                    // null through the as cast.
                    ActualMessage = series.TooltipLabel(formatter as NSNumberFormatter);
                    view.Text = ActualMessage;

                    // An empty label passes the touch on to the series beneath.
                    if (string.IsNullOrEmpty(new NSString(ActualMessage)))
                        continue;

                    int index = DataPointIndex;

                    // Fill colour precedence: an explicit BackgroundColor, then the segment colour
                    // for side-by-side series, then the selection colour for the selected point,
                    // then the segment colour.
                    if (BackgroundColor != null)
                    {
                        view.Color = BackgroundColor;
                    }
                    else if (series.IsSideBySide)
                    {
                        view.Color = series.Segments[index].Color;
                    }
                    else if (DataPointIndex == series.SelectedDataPointIndex)
                    {
                        view.Color = series.SelectedDataPointColor;
                    }
                    else
                    {
                        // Index is clamped to the last segment: with 5 segments and DataPointIndex
                        // 7, segment 4 supplies the colour.
                        int colorIndex = series.Segments.Count > DataPointIndex ? DataPointIndex : series.Segments.Count - 1;
                        view.Color = series.Segments[colorIndex].Color;
                    }

                    // Text colour is TextColor when set, otherwise a colour contrasting with the
                    // chosen fill.
                    view.TextColor = TextColor != null ? TextColor : ChartUtils.ContrastColor(view.Color);

                    // With the sentinel location, the anchor is derived from the data value of the
                    // hit point; otherwise the explicit location is used unchanged.
                    if (PreferredLocation.Equals(new CGPoint(-1, -1)))
                    {
                        if (series is FTCartesianSeries)
                        {
                            var cartesian = series as FTCartesianSeries;
                            // For side-by-side series x moves to the centre of the point's slot: x
                            // 2 with Start -0.4 and End 0 becomes 2 - 0.4 + 0.2 = 1.8.
                            double x = series.GetXValues()[index];
                            if (series.IsSideBySide)
                            {
                                var info = cartesian.SbsInfo;
                                x = x + info.Start + (info.End - info.Start) / 2;
                            }

                            // Histogram anchors use the segment's own XPosition rather than the
                            // raw x value.
                            if (series as FTHistogramSeries != null)
                                x = (cartesian.Segments[index] as FTHistogramSegment).XPosition;

                            // y stays NaN for a Cartesian series that is neither a range,
                            // financial nor XyData series, and for a waterfall point whose segment
                            // is not a WaterfallSegment.
                            var y = double.NaN;
                            // For range and financial series the high value is used when the X
                            // axis is not inversed and the low value when it is. A range column
                            // series without multiple y paths uses its single y value instead.
                            isHILOSeries = series is FTRangeSeries || series is FTFinancialSeries;
                            if (isHILOSeries)
                                y = !cartesian.ActualXAxis.Inversed ? (!series.IsMultipleYPathRequired && series is FTRangeColumnSeries) ?
                                    ((FTRangeColumnSeries)series).GetRangeColumnSingleYValue(DataPointIndex)
                                    : (series is FTRangeSeries) ? (series as FTRangeSeries).HighValues[index]
                                    : (series as FTFinancialSeries).HighValues[index] : (!series.IsMultipleYPathRequired && series is FTRangeColumnSeries) ?
                                    ((FTRangeColumnSeries)series).GetRangeColumnSingleYValue(DataPointIndex)
                                    : (series is FTRangeSeries) ? (series as FTRangeSeries).LowValues[index] : (series as FTFinancialSeries).LowValues[index];
                            else if (series is FTXyDataSeries)
                            {
                                // Stacking series anchor at the top of the stack, histograms at
                                // the segment's YData, waterfall points at the value their segment
                                // reports, and other XyData series at their y value.
                                if (series is FTStackingSeries)
                                {
                                    var stackingSeries = series as FTStackingSeries;
                                    y = stackingSeries.StackedTopYValue(index);
                                }
                                else if (series is FTHistogramSeries)
                                {
                                    y = (cartesian.Segments[index] as FTHistogramSegment).YData;
                                }
                                else if (series is WaterfallSeries)
                                {
                                    var waterfallSegment = series.Segments[index] as WaterfallSegment;
                                    if (waterfallSegment != null)
                                    {
                                        y = WaterfallSeries.GetTooltipYValue(waterfallSegment);
                                    }
                                }
                                else if (series is FTBoxAndWhiskerSeries)
                                {
                                    var boxSeries = series as FTBoxAndWhiskerSeries;
                                    // Box-and-whisker anchors at the maximum, or at the outlier
                                    // value when the touch hit an outlier.
                                    y = !cartesian.ActualXAxis.Inversed ? !boxSeries.IsOutlierTouch ? boxSeries.MaximumValues[index] : boxSeries.OutliersValues[index] :
                                        !boxSeries.IsOutlierTouch ? boxSeries.MaximumValues[index] :
                                        boxSeries.OutliersValues[index];
                                }
                                else
                                    y = (series as FTXyDataSeries).YValues[index];
                            }

                            // Converts the data values to a screen point through the series axes;
                            // the setter then adds the offsets.
                            ActualPreferredLocation = TransformVisiblePoint(x, y, series);
                        }
                        else if (series is FTPolarRadarSeriesBase)
                        {
                            FTPolarRadarSeriesBase PolarSeries = series as FTPolarRadarSeriesBase;
                            var xData = series.GetXValues()[index];
                            var yData = PolarSeries.YValues[index];
                            // Polar and radar points are mapped through the chart's polar centre
                            // and offset by the series layer origin.
                            ActualPreferredLocation = GetPositionInPolarSeries(PolarSeries, xData, yData);
                        }
                        else if (series is FTTriangularSeries)
                        {
                            ActualPreferredLocation = GetPositionInTriangularSeries((FTTriangularSeries)series);
                        }
                        else
                        {
                            // Remaining series go through the pie path;
                            // GetPositionInCircularSeries casts Series to FTPieSeries.
                            ActualPreferredLocation = GetPositionInCircularSeries(false);
                        }
                    }
                    else
                    {
                        // An explicit location is written to the field directly, so OffsetX and
                        // OffsetY are not applied to it here.
                        actualPreferredLocation = PreferredLocation;
                    }

                    // Installs, sizes and animates the view; placement may move
                    // actualPreferredLocation, so the gradient is sampled afterwards at the final
                    // anchor.
                    AddTooltipViewInChart(view, animated);
                    // Gradient colour is sampled with a 0.1-point rectangle at the anchor,
                    // measured relative to the series clip rect.
                    var _gradient = view.Series.GetGradientColor(DataPointIndex, new CGRect((double)(actualPreferredLocation.X - Chart.ActualSeriesClipRect.X), (double)(actualPreferredLocation.Y - Chart.ActualSeriesClipRect.Y), 0.1, 0.1));

                    // An explicit BackgroundColor wins over any gradient; without a gradient the
                    // colour chosen above stays.
                    if (BackgroundColor != null || _gradient == null)
                        return;

                    view.Color = _gradient;

                    return;
                }

                // Reached only when no series produced a label. Any view added during the loop is
                // removed before the fallback is considered.
                RemoveSuperView();

                // Shows nothing more if the last series examined was tooltip-enabled and visible,
                // or if there is neither text nor a custom view.
                if (show || (view.Text == null && view.CustomView == null))
                    return;

                view.Frame = CGRect.Empty;
                view.Color = BackgroundColor;
                ActualMessage = view.Text;
                // The fallback places the tooltip at PreferredLocation; Show with a custom view
                // sets that to the requested point before calling in.
                ActualPreferredLocation = PreferredLocation;
                AddTooltipViewInChart(view, animated);
            }
            else
            {
                RemoveSuperView();
            }
        }

        internal void InternalTapWithGestureRecognizer(UITapGestureRecognizer tapGestureRecognizer)
        {
            if (Chart == null)
            {
                return;
            }

            // This local shadows the field; the field is set later, when TapWithGestureRecognizer
            // reaches Show.
            var locationInChart = tapGestureRecognizer.LocationInView(Chart);

            // On charts with an area, any axis listening for label clicks takes the tap away from
            // the tooltip completely.
            if (Chart.AreaType != ChartAreaType.None)
            {
                foreach (var axis in Chart.Axes)
                {
                    if (axis.IsLabelClickedEventHooked())
                    {
                        Chart.InternalTapWithGestureRecognizer(tapGestureRecognizer);
                        return;
                    }

                }
            }
            else
            {
                // On charts without an area, a tap that lands on an accumulation series data point
                // (index below DataCount) is handed to the chart instead of showing a tooltip.
                foreach (var series in Chart.VisibleSeries.Reverse())
                {
                    if (series is FTAccumulationSeries)
                    {
                        var cnsIndex = series.DataPointIndexAtPoint(locationInChart);
                        // SegmentsCreated is cleared on each accumulation series examined, before
                        // its DataCount is read.
                        series.SegmentsCreated = false;
                        var count = series.DataCount;
                        if (cnsIndex < count)
                        {
                            Chart.InternalTapWithGestureRecognizer(tapGestureRecognizer);
                            return;
                        }
                    }
                }
            }

            // The annotation handler gets the tap, but there is no return, so the tooltip is still
            // shown afterwards.
            if (Chart.Annotations != null)
            {
                if (Chart.IsAnnotationClickedEventHooked())
                {
                    Chart.InternalTapWithGestureRecognizer(tapGestureRecognizer);
                }
            }

            // The selection behavior receives the same tap only when its recognizer needs the same
            // number of taps and touches, so one tap can drive both selection and tooltip.
            BriteZoSelectionBehavior behaviour = Chart.SelectionBehavior();
            if (behaviour != null && behaviour.TapGesture.NumberOfTapsRequired == TapGesture.NumberOfTapsRequired && behaviour.TapGesture.NumberOfTouchesRequired == TapGesture.NumberOfTouchesRequired)
            {
                behaviour.TapWithGestureRecognizer(tapGestureRecognizer);
            }
            TapWithGestureRecognizer(tapGestureRecognizer);
        }

        /// <summary>
        /// Gets content frame of the tooltip view.
        /// </summary>
        /// <returns>CGRect as a content frame.</returns>
        internal CGRect ContentFrame()
        {
            // Body rectangle starts inside the border at (BorderWidth, BorderWidth) with the
            // measured Size.
            CGRect rect = new CGRect();
            rect = new CGRect(BorderWidth, BorderWidth, Size.Width, Size.Height);

            if (Chart.TooltipView is BriteZoTooltip)
            {
                var tooltip = Chart.TooltipView as BriteZoTooltip;
                nfloat pointerLength = tooltip.PointerLength;
                // For Left and Top the pointer sits after the body, so the body keeps its origin.
                if (ActualPosition == BriteZoElementPosition.Left || ActualPosition == BriteZoElementPosition.Top)
                {
                    rect = new CGRect(rect.X, rect.Y, Size.Width, Size.Height);
                }
                else if (ActualPosition == BriteZoElementPosition.Right)
                {
                    // For Right the pointer is on the body's left, so the body moves right by the
                    // pointer length: with border 0.3 and pointer 10, X becomes 10.3. For Bottom
                    // the same shift applies to Y.
                    rect = new CGRect(rect.X + pointerLength, rect.Y, Size.Width, Size.Height);
                }
                else
                {
                    rect = new CGRect(rect.X, rect.Y + pointerLength, Size.Width, Size.Height);
                }

                // After a left-edge push, the body shifts a further half pointer length right,
                // matching the extra width placement added.
                if (isLeftEdgeCross)
                {
                    rect.X = rect.X + (pointerLength / 2);
                }
            }

            return rect;
        }

        void AutoHide(bool animated, double _duration)
        {
            if (timer != null)
            {
                timer.Invalidate();
            }
            // An infinite delay leaves the tooltip up until it is hidden another way; the old
            // timer is invalidated but no new one is scheduled.
            if (double.IsInfinity(_duration))
            {
                return;
            }

            // Fires once, because repeats is false, calling the exported removeSuperView:
            // selector. The interval comes from the duration field and the animated flag is passed
            // as the timer's user info.
            timer = NSTimer.CreateScheduledTimer(duration, this, new ObjCRuntime.Selector("removeSuperView:"), NSNumber.FromBoolean(animated), false);
        }
        /// <summary>
        /// Exported so the AutoHide timer can reach it by selector. Order matters: the timer is
        /// cleared, the delegate is told WillHideTooltip, and then the view is animated out or
        /// removed at once.
        /// </summary>
        [Export("removeSuperView:")]
        void RemoveSuperView(bool animated)
        {
            if (timer != null)
            {
                timer.Invalidate();
                timer = null;
            }

            // Nothing is showing, so there is nothing to notify or remove.
            if (Chart == null || Chart.TooltipView == null)
            {
                return;
            }

            if (Chart.Delegate != null && Chart.TooltipView is BriteZoTooltip)
            {
                Chart.Delegate.WillHideTooltip(Chart, (BriteZoTooltip)Chart.TooltipView);
            }

            var keys = Chart.TooltipView.Layer.AnimationKeys;

            // Animates only when requested and when no layer animation is running; otherwise, or
            // for an animation setting other than Pop or Fade, removal is immediate.
            if (animated && keys == null)
            {
                switch (Animation)
                {
                    case BriteZoTooltipAnimation.Pop:
                        PopDownAnimation(Chart.TooltipView); break;
                    case BriteZoTooltipAnimation.Fade:
                        FadeOutView(Chart.TooltipView); break;
                    default:
                        RemoveSuperView();
                        break;
                }

                return;
            }

            // Immediate removal path, taken when animation is off or the layer already has
            // animations in progress.
            RemoveSuperView();
        }

        void RemoveSuperView()
        {
            if (timer != null)
            {
                timer.Invalidate();
            }

            // Clears every piece of shared state so a later show starts fresh, even when no view
            // is present.
            Series = null;

            DataPointIndex = -1;

            // Written through the setter, so the stored point becomes (OffsetX, OffsetY) rather
            // than the origin.
            ActualPreferredLocation = CGPoint.Empty;

            ActualMessage = null;

            Size = CGSize.Empty;

            if (Chart == null || Chart.TooltipView == null)
            {
                return;
            }

            var tooltipView = Chart.TooltipView as BriteZoTooltip;

            // Handle checks skip views whose native objects are already released; the custom view
            // is detached and disposed before its host.
            if (tooltipView != null && tooltipView.Handle != IntPtr.Zero
                && tooltipView.CustomView != null && tooltipView.CustomView.Handle != IntPtr.Zero)
            {
                tooltipView.CustomView.RemoveFromSuperview();
                tooltipView.CustomView.Dispose();
                tooltipView.CustomView = null;
            }

            // Removes and disposes the tooltip and clears the chart's reference, so the next show
            // installs a new view.
            if (Chart.TooltipView.Handle != IntPtr.Zero)
            {
                Chart.TooltipView.RemoveFromSuperview();
                Chart.TooltipView.Dispose();
                Chart.TooltipView = null;
            }
        }

        /// <summary>
        /// Maps data values to screen coordinates through the series axes.
        /// </summary>
        private CGPoint TransformVisiblePoint(double xValue, double yValue, FTSeries series)
        {
            var xPosition = Chart.ValueToPoint(series.ActualXAxis, xValue);
            var yPosition = Chart.ValueToPoint(series.ActualYAxis, yValue);

            var devicePoint = new CGPoint(xPosition, yPosition);
            // Transposed series swap the axes: a point computed as (120, 40) is returned as (40,
            // 120).
            if (series.IsActualTransposed)
                devicePoint = new CGPoint(yPosition, xPosition);

            return devicePoint;
        }

        private CGPoint GetPositionInTriangularSeries(FTTriangularSeries visibleSeries)
        {
            var seriesFrame = visibleSeries.LayerFrame;
            // Horizontal centre of the series layer; an exploded segment moves right by
            // ExplodeOffset.
            var center = new CGPoint((seriesFrame.Size.Width * 0.5), seriesFrame.Size.Height * 0.5);
            BriteZoSegment currentSegment = visibleSeries.Segments[visibleSeries.TooltipDataPointIndex];

            // Segments that are not pyramid segments are cast to funnel segments, so this path
            // expects one of those two kinds.
            var x = (!(currentSegment is FTPyramidSegment) ? ((FTFunnelSegment)currentSegment).Exploded : ((FTPyramidSegment)currentSegment).Exploded) ? center.X + visibleSeries.ExplodeOffset : center.X;

            var y = 0.0;
            if (currentSegment is FTPyramidSegment)
            {
                FTPyramidSegment pyramidPoint = (FTPyramidSegment)currentSegment;
                RectangleF segmentBounds = pyramidPoint.GetActualBounds(visibleSeries.TooltipDataPointIndex);
                // Pyramid y is the segment top plus YValue as a fraction of its height, plus the
                // clip rect top: top 20, height 100, YValue 0.5 and clip top 10 give 80.
                y = ((segmentBounds.Top + (pyramidPoint.YValue * segmentBounds.Height)) + Chart.ActualSeriesClipRect.Top);
            }
            else
            {
                FTFunnelSegment funnelPoint = (FTFunnelSegment)currentSegment;
                RectangleF segmentBounds = funnelPoint.GetActualBounds(visibleSeries.TooltipDataPointIndex);
                // Funnel y uses the same formula with the segment's Top fraction.
                y = (((segmentBounds.Top + (funnelPoint.Top * segmentBounds.Height)) + Chart.ActualSeriesClipRect.Top));
            }

            return new CGPoint((x + visibleSeries.LayerFrame.X), y);
        }

        /// <summary>
        /// Anchor for polar and radar points, in chart coordinates.
        /// </summary>
        private CGPoint GetPositionInPolarSeries(FTPolarRadarSeriesBase visibleSeries, double xVal, double yVal)
        {
            CGPoint center = Chart.PolarSeriesCenter;
            CGPoint screenPoint = Chart.PolarPoint(xVal, yVal);

            // The point is taken into radius-and-angle form about the centre and back again. With
            // centre (100, 100) and point (130, 140), the radius is 50 and the rebuilt offsets are
            // 30 and 40, so the same point results, rounded to float precision.
            float radius = (float)Math.Sqrt(Math.Pow(center.X - screenPoint.X, 2) + Math.Pow(center.Y - screenPoint.Y, 2));

            float angle = (float)Math.Atan2(screenPoint.Y - center.Y, screenPoint.X - center.X);

            double xPosition = (double)(center.X + (nfloat)((float)Math.Cos(angle) * radius));
            xPosition = (double)(xPosition + visibleSeries.LayerFrame.X);

            double yPosition = (double)(center.Y + (nfloat)((float)Math.Sin(angle) * radius));
            yPosition = (double)(yPosition + visibleSeries.LayerFrame.Y);

            // Layer origin is added so the point is in chart coordinates instead of series-layer
            // coordinates.
            return new CGPoint((float)xPosition, (float)yPosition);
        }

        /// <summary>
        /// Angle in degrees at which the smart label sits; GetPositionInCircularSeries converts it
        /// to radians.
        /// </summary>
        private double GetAngleForSmartLabel()
        {
            var tooltipPoint = (FTPieSegment)Series.Segments[Series.TooltipDataPointIndex];

            var series = (FTAccumulationSeries)Series;
            if (series.ExplodeIndex != -1)
            {
                // Division binds before addition, so start 90 and end 60 give 90 + 30 = 120.
                return tooltipPoint.StartAngle + tooltipPoint.EndAngle / 2;
            }
            else
            {
                var startAngle = (float)tooltipPoint.StartAngle;
                // Start angles in (45, 225] or (260, 290] add EndAngle: start 100 and end 40 give
                // 140, while start 10 stays 10.
                if (startAngle > 45 && startAngle <= 225)
                    startAngle = startAngle + (float)tooltipPoint.EndAngle;
                else if (startAngle > 260 && startAngle <= 290)
                    startAngle = startAngle + (float)tooltipPoint.EndAngle;
                return startAngle;
            }
        }

        private CGPoint GetPositionInCircularSeries(bool isSmartLabel)
        {
            // Casts Series to FTPieSeries, so every series that reaches this method must be a pie
            // series.
            FTPieSeries series = (FTPieSeries)Series;
            var center = (CGPoint)series.Center;
            FTPieSegment segment = (FTPieSegment)series.Segments[series.TooltipDataPointIndex];
            var radian = series.LabelAngleInSegment(series.TooltipDataPointIndex);

            // Smart-label mode recomputes the segment's tooltip point on the outer radius.
            // Otherwise only the label angle is recorded, and the segment's existing TooltipX and
            // TooltipY are returned.
            if (isSmartLabel)
            {
                angle = GetAngleForSmartLabel();
                var bar = angle * (Math.PI / 180);
                // Point on the circle offset by the clip rect: centre (150, 150), radius 100,
                // angle 0, clip left 10 and top 20 give (260, 170).
                segment.TooltipX = (float)(center.X + ((float)Math.Cos(bar) * series.Radius) + Chart.ActualSeriesClipRect.Left);
                segment.TooltipY = (float)(center.Y + ((float)Math.Sin(bar) * series.Radius) + Chart.ActualSeriesClipRect.Top);
            }
            else
            {
                // The stored angle is read by GetRectForCircularSeries to pick the tooltip side.
                angle = radian;
            }

            // Returned point is the segment's stored tooltip point in both modes.
            return new CGPoint(segment.TooltipX, segment.TooltipY);
        }

        private void AddTooltipViewInChart(BriteZoTooltip tooltipView, bool animated)
        {
            // The view is stored before GetView so that GetView, SizeOfContent and TooltipFrame,
            // which all read Chart.TooltipView, see this view; GetView may still replace it.
            Chart.TooltipView = tooltipView;
            Chart.TooltipView = GetView(tooltipView);

            // With no view or a hidden view, no frame, subview, animation or auto-hide timer is
            // set up.
            if (Chart.TooltipView == null || Chart.TooltipView.Hidden)
                return;

            // Frame is computed after the view is installed because sizing and placement read its
            // pointer length and content.
            Chart.TooltipView.Frame = TooltipFrame();

            // A high layer ZPosition combined with BringSubviewToFront keeps the tooltip above the
            // chart's other subviews and layers.
            Chart.TooltipView.Layer.ZPosition = 126;
            Chart.AddSubview(Chart.TooltipView);
            Chart.BringSubviewToFront(Chart.TooltipView);

            // The show animation starts only when the layer has no animations yet; a Pop or Fade
            // setting picks the effect.
            if (animated && Chart.TooltipView.Layer.AnimationKeys == null)
            {
                switch (Animation)
                {
                    case BriteZoTooltipAnimation.Pop:
                        PopUpAnimation(Chart.TooltipView); break;
                    case BriteZoTooltipAnimation.Fade:
                        FadeInView(Chart.TooltipView); break;
                }
            }

            // The hide timer is scheduled whether or not the show was animated.
            AutoHide(animated, Duration);
        }

        private CGSize SizeOfContent()
        {
            // A view that is not a BriteZoTooltip keeps its own frame size.
            if (!(Chart.TooltipView is BriteZoTooltip))
            {
                return Chart.TooltipView.Frame.Size;
            }

            var chartView = (BriteZoTooltip)Chart.TooltipView;
            chartView.ClipsToBounds = true;
            var view = chartView.CustomView;

            if (view != null)
            {
                // Custom views are clipped, and for Cartesian series are shrunk to fit the series
                // clip rect, with their origin reset to (0, 0).
                view.ClipsToBounds = true;
                if (Series is FTCartesianSeries)
                {
                    if (view.Frame.Width > Chart.ActualSeriesClipRect.Width)
                        view.Frame = new CGRect(0, 0, Chart.ActualSeriesClipRect.Width, view.Frame.Height);
                    if (view.Frame.Height > Chart.ActualSeriesClipRect.Height)
                        view.Frame = new CGRect(0, 0, view.Frame.Width, Chart.ActualSeriesClipRect.Height);
                }

                // Custom content size plus the insets on each side.
                return new CGSize(view.Frame.Width + EdgeInsets.Left + EdgeInsets.Right, view.Frame.Height + EdgeInsets.Bottom + EdgeInsets.Top);
            }
            else
            {
                // Single-line measurement first, used only to choose the wrapping width.
                var size = ActualMessage.StringSize(Font);

                size.Height = size.Height + EdgeInsets.Bottom + EdgeInsets.Top;
                size.Width = size.Width + EdgeInsets.Right + EdgeInsets.Left;

                // Wrapping width is the one-line width including insets when it fits the chart
                // clip rect, otherwise the clip width minus 20: 406 against a clip of 300 gives
                // 280.
                nfloat maxWidth = size.Width < Chart.ChartClipRect.Width ? size.Width : Chart.ChartClipRect.Width - 20;
                var lineWidth = maxWidth;

                // A smaller MaximumWidth overrides that: with MaximumWidth 150 the text wraps at
                // 150.
                if (!nfloat.IsNaN(MaximumWidth) && MaximumWidth < maxWidth)
                {
                    lineWidth = MaximumWidth;
                }

                var rect = CGSize.Empty;

                if (!string.IsNullOrEmpty(new NSString(ActualMessage)) && ActualMessage.RespondsToSelector(new ObjCRuntime.Selector("boundingRectWithSize:options:attributes:context:")))
                {
                    var paragraphStyle = new NSMutableParagraphStyle();
                    paragraphStyle.Alignment = chartView.TextAlignment;
                    paragraphStyle.LineBreakMode = ChartUtils.LineBreakMode(ChartTextWrapMode.WordWrap);

                    var textAttributes = new UIStringAttributes()
                    {
                        Font = Font,
                        ParagraphStyle = paragraphStyle
                    };

                    // Wrapped size at the chosen width with effectively unbounded height; without
                    // the API or text, the size stays empty and the result is just the insets, 6x6
                    // by default.
                    rect = ActualMessage.GetBoundingRect(new CGSize(lineWidth, 99999), NSStringDrawingOptions.UsesLineFragmentOrigin, textAttributes, null).Size;
                }

                // Insets are added to the measured text box, which DrawRect removes again when it
                // lays out the text.
                rect.Height = rect.Height + EdgeInsets.Bottom + EdgeInsets.Top;
                rect.Width = rect.Width + EdgeInsets.Right + EdgeInsets.Left;

                return rect;
            }

        }

        private CGRect TooltipFrame()
        {
            // Starts from the requested side; later steps may flip ActualPosition to avoid edges.
            ActualPosition = Position;

            Size = SizeOfContent();

            isLeftEdgeCross = false;

            // Starts as a rectangle of the content size whose origin is the anchor, then moves
            // according to the side.
            var tooltipFrame = new CGRect(ActualPreferredLocation.X, ActualPreferredLocation.Y, Size.Width, Size.Height);

            isCircularSeries = Series is FTCircularSeries;

            if (Series != null && isCircularSeries)
            {
                tooltipFrame = GetRectForCircularSeries(tooltipFrame);
            }
            else
            {
                // Non-circular series place the body beside the anchor: Top with anchor (100, 200)
                // and Size 80x30 gives (60, 170, 80, 30), centred above it.
                switch (Position)
                {
                    case BriteZoElementPosition.Top:
                        tooltipFrame = new CGRect(tooltipFrame.X - Size.Width / 2, tooltipFrame.Y - Size.Height, Size.Width, Size.Height);
                        break;
                    case BriteZoElementPosition.Left:
                        tooltipFrame = new CGRect(tooltipFrame.X - Size.Width, tooltipFrame.Y - Size.Height / 2, Size.Width, Size.Height);
                        break;
                    case BriteZoElementPosition.Bottom:
                        tooltipFrame = new CGRect(tooltipFrame.X - Size.Width / 2, tooltipFrame.Y, Size.Width, Size.Height);
                        break;
                    case BriteZoElementPosition.Right:
                        tooltipFrame = new CGRect(tooltipFrame.X, tooltipFrame.Y - Size.Height / 2, Size.Width, Size.Height);
                        break;
                }
            }

            // The pointer length is added on the side facing the anchor. For Top with a pointer of
            // 10, (60, 170, 80, 30) becomes (60, 160, 80, 40), leaving the anchor at the pointer
            // tip.
            if (Chart.TooltipView is BriteZoTooltip)
            {
                var tooltip = Chart.TooltipView as BriteZoTooltip;
                nfloat pointerLenth = tooltip.PointerLength;
                switch (ActualPosition)
                {
                    case BriteZoElementPosition.Top:
                        tooltipFrame = new CGRect(tooltipFrame.X, tooltipFrame.Y - pointerLenth, tooltipFrame.Width, tooltipFrame.Height + pointerLenth);
                        break;
                    case BriteZoElementPosition.Left:
                        tooltipFrame = new CGRect(tooltipFrame.X - pointerLenth, tooltipFrame.Y, tooltipFrame.Width + pointerLenth, tooltipFrame.Height);
                        break;
                    case BriteZoElementPosition.Bottom:
                        tooltipFrame = new CGRect(tooltipFrame.X, tooltipFrame.Y, tooltipFrame.Width, tooltipFrame.Height + pointerLenth);
                        break;
                    case BriteZoElementPosition.Right:
                        tooltipFrame = new CGRect(tooltipFrame.X, tooltipFrame.Y, tooltipFrame.Width + pointerLenth, tooltipFrame.Height);
                        break;
                }
            }

            // Border is stroked on both sides, so twice BorderWidth is added to each dimension.
            tooltipFrame.Height = (tooltipFrame.Height + (float)(BorderWidth * 2));
            tooltipFrame.Width = (tooltipFrame.Width + (float)(BorderWidth * 2));

            if (Series != null)
            {
                // Bubble, scatter and marker-bearing Cartesian series are pushed out by a radius
                // so the pointer does not cover the marker.
                isEllipticalSeries = Series is FTBubbleSeries || Series.IsScatterSeries || ((Series is FTCartesianSeries) && Series.DataMarker.ShowMarker);

                // Column-like handling applies only when the series is transposed.
                isColumnSeries = Series is FTColumnSeries && Series.IsActualTransposed
                    || Series is FTBarSeries && Series.IsActualTransposed
                    || Series is FTStackingBarSeries && Series.IsActualTransposed
                    || Series is FTStackingColumnSeries && Series.IsActualTransposed
                    || Series is FTRangeColumnSeries && Series.IsActualTransposed
                    || Series is FTFinancialSeries && Series.IsActualTransposed;

                // Column-like series drop the HILO flag so the bar-edge placement wins over the
                // HILO arrangement.
                if (isColumnSeries)
                {
                    isHILOSeries = false;

                    // For side positions the flag stays set unless markers are shown and either
                    // the marker is at Bottom with Left or the marker is at Top with Right; in
                    // those two cases bar anchoring is skipped.
                    if (ActualPosition == BriteZoElementPosition.Left || ActualPosition == BriteZoElementPosition.Right)
                    {
                        if (Series is FTColumnSeries)
                        {
                            isColumnSeries = (((FTColumnSeries)Series).DataMarkerPosition != BriteZoDataMarkerPosition.Bottom ||
                                ActualPosition != BriteZoElementPosition.Left) && (((FTColumnSeries)Series).DataMarkerPosition != BriteZoDataMarkerPosition.Top ||
                                ActualPosition != BriteZoElementPosition.Right) || !Series.DataMarker.ShowMarker;
                        }
                        else if (Series is FTStackingColumnSeries)
                        {
                            var series = (FTStackingColumnSeries)Series;
                            isColumnSeries = (series.DataMarkerPosition != BriteZoDataMarkerPosition.Bottom ||
                                ActualPosition != BriteZoElementPosition.Left) && (series.DataMarkerPosition != BriteZoDataMarkerPosition.Top ||
                                ActualPosition != BriteZoElementPosition.Right) || !Series.DataMarker.ShowMarker;
                        }
                        else if (Series is FTBarSeries)
                        {
                            isColumnSeries = (((FTBarSeries)Series).DataMarkerPosition != BriteZoDataMarkerPosition.Bottom ||
                                ActualPosition != BriteZoElementPosition.Left) && (((FTBarSeries)Series).DataMarkerPosition != BriteZoDataMarkerPosition.Top ||
                                ActualPosition != BriteZoElementPosition.Right) || !Series.DataMarker.ShowMarker;
                        }
                        else if (Series is FTStackingBarSeries)
                        {
                            isColumnSeries = (((FTStackingBarSeries)Series).DataMarkerPosition != BriteZoDataMarkerPosition.Bottom ||
                                ActualPosition != BriteZoElementPosition.Left) && (((FTStackingBarSeries)Series).DataMarkerPosition != BriteZoDataMarkerPosition.Top ||
                                ActualPosition != BriteZoElementPosition.Right) || !Series.DataMarker.ShowMarker;
                        }
                    }

                    // GetBarRect also stores its result in barRect, which the rectangle-segment
                    // placement reads.
                    barRect = GetBarRect();

                    // The frame is re-anchored to the middle of the bar side facing
                    // ActualPosition.
                    if (isColumnSeries && !barRect.Contains(CGRect.Empty))
                    {
                        tooltipFrame = TooltipFrameForRectangleSegment(tooltipFrame);
                    }
                }

                // Pushes the frame outward from the anchor by the bubble, scatter or marker
                // radius.
                if (isEllipticalSeries && !isColumnSeries)
                {
                    nfloat radius = GetRadiusOfSegment();
                    tooltipFrame = TooltipFrameForCircularSegment(tooltipFrame, (double)radius);
                }
            }

            tooltipFrame = ArrangeContentInRect(tooltipFrame);

            tooltipFrame.Location = new CGPoint(tooltipFrame.X, tooltipFrame.Y);

            // Circular series get an extra clamp after arrangement, applied only when the frame is
            // narrower than the clip rect.
            if (isCircularSeries)
            {
                if (tooltipFrame.Width < Chart.ActualSeriesClipRect.Width)
                {
                    var clipRect = Chart.ActualSeriesClipRect;
                    // When the frame's bottom-right corner lies outside the clip rect, a clip that
                    // is narrower than tall shifts the frame left; a wider clip moves it
                    // vertically.
                    if (!clipRect.Contains((float)(tooltipFrame.X + tooltipFrame.Width), (float)(tooltipFrame.Y + tooltipFrame.Height)))
                    {
                        if (clipRect.Width < clipRect.Height)
                        {
                            // Shifts left by the overhang: X 250, width 80 and clip right 300 give
                            // X 220.
                            nfloat diff = tooltipFrame.X + tooltipFrame.Width;
                            tooltipFrame.X = tooltipFrame.X - (diff - (nfloat)(clipRect.X + clipRect.Width));
                        }
                        else
                        {
                            nfloat diff = (nfloat)(tooltipFrame.Y + tooltipFrame.Height - (clipRect.Y + clipRect.Height));
                            tooltipFrame.Y = tooltipFrame.Y - diff;
                        }
                    }
                    else if (!clipRect.Contains((float)tooltipFrame.X, (float)tooltipFrame.Y))
                    {
                        // When the top-left corner is outside, a narrow clip moves X to the clip's
                        // left; a wider clip sets Y to the clip height, so Y 500 with height 400
                        // becomes 400.
                        if (clipRect.Width < clipRect.Height)
                        {
                            tooltipFrame.X = (float)clipRect.X;
                        }
                        else
                        {
                            nfloat diff = tooltipFrame.Y - (nfloat)(clipRect.Height);
                            tooltipFrame.Y = tooltipFrame.Y - diff;
                        }
                    }
                }
            }

            return tooltipFrame;
        }

        /// <summary>
        /// Radius the tooltip keeps from the anchor; it is 0 when an explicit PreferredLocation is
        /// set.
        /// </summary>
        private nfloat GetRadiusOfSegment()
        {
            nfloat radius = 0;
            if (!PreferredLocation.Equals(new CGPoint(-1, -1)))
                return radius;
            else if (Series is FTBubbleSeries)
            {
                // Bubbles use their segment radius.
                radius = (nfloat)((FTBubbleSegment)Series.Segments[DataPointIndex]).Radius;
            }
            else if (Series.IsScatterSeries)
            {
                // Scatter series use half the symbol width for side positions and half its height
                // for Top and Bottom; a series that is not FTScatterSeries is read as
                // FTFastScatterSeries.
                var series = Series as FTScatterSeries;
                radius = ActualPosition == BriteZoElementPosition.Right || ActualPosition == BriteZoElementPosition.Left ?
                    (nfloat)((series != null ? series.ScatterWidth : ((FTFastScatterSeries)Series).ScatterWidth) / 2) :
                    (nfloat)((series != null ? series.ScatterHeight : ((FTFastScatterSeries)Series).ScatterHeight) / 2);
            }

            // Visible markers enlarge the radius to at least half the marker size: radius 6 with
            // marker width 16 becomes 8 for a side position.
            var dataMarker = Series.DataMarker;
            if (dataMarker.ShowMarker)
                radius = ActualPosition == BriteZoElementPosition.Right || ActualPosition == BriteZoElementPosition.Left ?
                    radius > (dataMarker.MarkerWidth / 2) ? radius : (nfloat)(dataMarker.MarkerWidth / 2) :
                    radius > (dataMarker.MarkerHeight / 2) ? radius : (nfloat)(dataMarker.MarkerHeight / 2);

            return radius;
        }

        /// <summary>
        /// Chooses the side from the segment angle. [345, 360] and values up to 55 go Right, (55,
        /// 145] Bottom, (145, 235] Left, (235, 305] Top, and the rest Right. Small offsets inside
        /// each band tune the exact corner.
        /// </summary>
        private CGRect GetRectForCircularSeries(CGRect tooltipFrame)
        {
            // A negative angle also falls into this first band because of the "angle <= 55" test.
            if (angle >= 345 || angle <= 55)
            {
                // Right of the anchor: an angle of 10 centres the body vertically on it (half
                // Size.Height up), while 35 to 55 puts the body's top at the anchor.
                nfloat wVariable = 0, hVariable = Size.Height / 2;
                if (angle > 15 && angle <= 35)
                {
                    wVariable = 1;
                    hVariable = 1;
                }
                else if (angle > 35 && angle <= 55)
                    hVariable = 0;
                // ActualPosition is set from the band; any later arrangement starts from this side
                // instead of Position.
                ActualPosition = BriteZoElementPosition.Right;
                // With markers shown at a position other than None, the anchor moves outward by
                // the marker radius so the pointer clears the marker.
                if (Series.DataMarker.ShowMarker && ((FTCircularSeries)Series).DataMarkerPosition != BriteZoCircularSeriesLabelPosition.None)
                {
                    ActualPreferredLocation = new CGPoint(ActualPreferredLocation.X + GetRadiusOfSegment(), ActualPreferredLocation.Y);
                    tooltipFrame.X = ActualPreferredLocation.X;
                }

                tooltipFrame = new CGRect(tooltipFrame.X, tooltipFrame.Y - hVariable, Size.Width, Size.Height + wVariable);
            }
            else if (angle > 55 && angle <= 105)
            {
                // Below the anchor, centred: angle 90 with anchor (200, 300) and Size 60x20 gives
                // (170, 300, 60, 20).
                nfloat hVariable = 0, wVariable = Size.Width / 2;
                if (angle > 55 && angle <= 75)
                {
                    hVariable = 2;
                    wVariable = 2;
                }

                ActualPosition = BriteZoElementPosition.Bottom;
                if (Series.DataMarker.ShowMarker && ((FTCircularSeries)Series).DataMarkerPosition != BriteZoCircularSeriesLabelPosition.None)
                {
                    ActualPreferredLocation = new CGPoint(ActualPreferredLocation.X, ActualPreferredLocation.Y + GetRadiusOfSegment());
                    tooltipFrame.Y = ActualPreferredLocation.Y;
                }

                tooltipFrame = new CGRect(tooltipFrame.X - wVariable, tooltipFrame.Y, Size.Width + hVariable, Size.Height);
            }
            else if (angle > 105 && angle <= 145)
            {
                // In (105, 145] the body sits below but to the left of the anchor, shifted one
                // point up and one point taller.
                nfloat hVariable = 1, wVariable = 1;
                ActualPosition = BriteZoElementPosition.Bottom;
                if (Series.DataMarker.ShowMarker && ((FTCircularSeries)Series).DataMarkerPosition != BriteZoCircularSeriesLabelPosition.None)
                {
                    ActualPreferredLocation = new CGPoint(ActualPreferredLocation.X, ActualPreferredLocation.Y + GetRadiusOfSegment());
                    tooltipFrame.Y = ActualPreferredLocation.Y;
                }

                // X minus the full width puts the body's right edge at the anchor.
                tooltipFrame = new CGRect(tooltipFrame.X - Size.Width, tooltipFrame.Y - wVariable, Size.Width, Size.Height + hVariable);
            }
            else if (angle > 145 && angle <= 195)
            {
                // Left of the anchor, centred vertically, with 2-point tweaks between 145 and 165.
                nfloat wVariable = 0, hVariable = Size.Height / 2;
                if (angle > 145 && angle <= 165)
                {
                    wVariable = 2;
                    hVariable = 2;
                }
                ActualPosition = BriteZoElementPosition.Left;
                if (Series.DataMarker.ShowMarker && ((FTCircularSeries)Series).DataMarkerPosition != BriteZoCircularSeriesLabelPosition.None)
                {
                    ActualPreferredLocation = new CGPoint((ActualPreferredLocation.X - GetRadiusOfSegment()), ActualPreferredLocation.Y);
                    tooltipFrame.X = ActualPreferredLocation.X;
                }

                tooltipFrame = new CGRect(tooltipFrame.X - Size.Width, tooltipFrame.Y - hVariable, Size.Width, Size.Height + wVariable);
            }
            else if (angle > 195 && angle <= 235)
            {
                // Left of the anchor and entirely above it, with 2-point tweaks between 215 and
                // 235.
                nfloat wVariable = 0, hVariable = Size.Height;
                if (angle > 215 && angle <= 235)
                {
                    wVariable = 2;
                    hVariable -= 2;
                }
                ActualPosition = BriteZoElementPosition.Left;
                if (Series.DataMarker.ShowMarker && ((FTCircularSeries)Series).DataMarkerPosition != BriteZoCircularSeriesLabelPosition.None)
                {
                    ActualPreferredLocation = new CGPoint((ActualPreferredLocation.X - GetRadiusOfSegment()), ActualPreferredLocation.Y);
                    tooltipFrame.X = ActualPreferredLocation.X;
                }

                // Y minus the full height puts the body's bottom edge at the anchor's height.
                tooltipFrame = new CGRect(tooltipFrame.X - Size.Width, tooltipFrame.Y - hVariable, Size.Width, Size.Height + wVariable);
            }
            else if (angle > 235 && angle <= 305)
            {
                // Above the anchor: from 235 to 255 the body sits fully to its left, from 255 to
                // 285 it is centred, and from 285 to 305 its left edge is 2 points before the
                // anchor.
                nfloat hVariable = 0, wVariable = Size.Width / 2;
                if (angle > 235 && angle <= 255)
                    wVariable = Size.Width;
                else if (angle > 285 && angle <= 305)
                {
                    hVariable = 2;
                    wVariable = 2;
                }
                ActualPosition = BriteZoElementPosition.Top;
                if (Series.DataMarker.ShowMarker && ((FTCircularSeries)Series).DataMarkerPosition != BriteZoCircularSeriesLabelPosition.None)
                {
                    ActualPreferredLocation = new CGPoint((ActualPreferredLocation.X), ActualPreferredLocation.Y - GetRadiusOfSegment());
                    tooltipFrame.Y = ActualPreferredLocation.Y;
                }

                // Y minus Size.Height places the body's bottom edge at the anchor.
                tooltipFrame = new CGRect(tooltipFrame.X - wVariable, (tooltipFrame.Y - Size.Height), Size.Width + hVariable, Size.Height);
            }
            else
            {
                // In (305, 345) the body sits above and to the right of the anchor, with tweaks
                // between 325 and 345.
                nfloat wVariable = 0, vVariable = 1, hVariable = Size.Height, hVariableTemp = 1;
                if (angle > 325 && angle <= 345)
                {
                    wVariable = 2;
                    vVariable = 0;
                    hVariable -= 2;
                    hVariableTemp = 0;
                }
                ActualPosition = BriteZoElementPosition.Right;
                if (Series.DataMarker.ShowMarker && ((FTCircularSeries)Series).DataMarkerPosition != BriteZoCircularSeriesLabelPosition.None)
                {
                    ActualPreferredLocation = new CGPoint((ActualPreferredLocation.X + GetRadiusOfSegment()), ActualPreferredLocation.Y);
                    tooltipFrame.X = ActualPreferredLocation.X;
                }

                // Right side and above: the left edge starts at or 1 point before the anchor, and
                // the bottom meets the anchor's height.
                tooltipFrame = new CGRect((tooltipFrame.X - hVariableTemp), (tooltipFrame.Y - hVariable), Size.Width + vVariable, Size.Height + wVariable);
            }

            return tooltipFrame;
        }

        /// <summary>
        /// Anchors the pointer to the middle of the bar side matching ActualPosition and places the
        /// body outside that side.
        /// </summary>
        private CGRect TooltipFrameForRectangleSegment(CGRect rect)
        {
            switch (ActualPosition)
            {
                case BriteZoElementPosition.Top:
                    // barRect (50, 100, 20, 80) with Top gives anchor (60, 100); a 40x30 body then
                    // starts at (40, 70).
                    ActualPreferredLocation = new CGPoint(barRect.X + barRect.Width / 2, barRect.Y);
                    rect.Location = new CGPoint(ActualPreferredLocation.X - rect.Width / 2, ActualPreferredLocation.Y - rect.Height);
                    break;
                case BriteZoElementPosition.Left:
                    ActualPreferredLocation = new CGPoint(barRect.X, barRect.Y + barRect.Height / 2);
                    rect.Location = new CGPoint(ActualPreferredLocation.X - rect.Width, ActualPreferredLocation.Y - rect.Height / 2);
                    break;
                case BriteZoElementPosition.Bottom:
                    ActualPreferredLocation = new CGPoint(barRect.X + barRect.Width / 2, barRect.Y + barRect.Height);
                    rect.Location = new CGPoint(ActualPreferredLocation.X - rect.Width / 2, ActualPreferredLocation.Y);
                    break;
                case BriteZoElementPosition.Right:
                    ActualPreferredLocation = new CGPoint(barRect.X + barRect.Width, barRect.Y + barRect.Height / 2);
                    rect.Location = new CGPoint(ActualPreferredLocation.X, ActualPreferredLocation.Y - rect.Height / 2);
                    break;
            }
            return rect;
        }

        /// <summary>
        /// Moves the anchor outward by radius and places the body against it along one axis only. A
        /// negative radius, as ArrangeContentInRect passes, moves the anchor back toward the point.
        /// </summary>
        private CGRect TooltipFrameForCircularSegment(CGRect rect, double radius)
        {
            switch (ActualPosition)
            {
                case BriteZoElementPosition.Top:
                    // Top with radius 5 moves the anchor from (100, 100) to (100, 95), and the
                    // body bottom then meets Y 95.
                    ActualPreferredLocation = new CGPoint(ActualPreferredLocation.X, ActualPreferredLocation.Y - ((nfloat)radius));
                    rect.Y = ActualPreferredLocation.Y - rect.Height;
                    break;
                case BriteZoElementPosition.Left:
                    ActualPreferredLocation = new CGPoint(ActualPreferredLocation.X - ((nfloat)radius), ActualPreferredLocation.Y);
                    rect.X = ActualPreferredLocation.X - rect.Width;
                    break;
                case BriteZoElementPosition.Bottom:
                    ActualPreferredLocation = new CGPoint(ActualPreferredLocation.X, ActualPreferredLocation.Y + ((nfloat)radius));
                    rect.Y = ActualPreferredLocation.Y;
                    break;
                case BriteZoElementPosition.Right:
                    ActualPreferredLocation = new CGPoint(ActualPreferredLocation.X + ((nfloat)radius), ActualPreferredLocation.Y);
                    rect.X = ActualPreferredLocation.X;
                    break;
            }
            return rect;
        }

        /// <summary>
        /// Exported selector that PopDownAnimation and FadeOutView register; the delegate is told
        /// DidHideTooltip before the view is disposed.
        /// </summary>
        [Export("animationDidHideStop:finished:context:")]
        void AnimationDidHideStop(NSString animationID, NSNumber finished, NSObject context)
        {
            if (Chart.Delegate != null && Chart.TooltipView is BriteZoTooltip)
            {
                Chart.Delegate.DidHideTooltip(Chart, Chart.TooltipView as BriteZoTooltip);
            }

            RemoveSuperView();
        }

        /// <summary>
        /// Exported selector that the show animations register; after the pop's slight overscale it
        /// eases back to normal size.
        /// </summary>
        [Export("animationDidShowStop:finished:context:")]
        void AnimationDidShowStop(NSString animationID, NSNumber finished, NSObject context)
        {
            // A further 0.1-second animation returns the transform to identity; for a fade the
            // transform is already identity.
            UIView.BeginAnimations(null);
            UIView.SetAnimationDuration(0.1f);

            if (Chart.TooltipView != null)
            {
                Chart.TooltipView.Transform = CGAffineTransform.MakeIdentity();
            }

            UIView.CommitAnimations();

            // DidShowTooltip is raised only for BriteZoTooltip views, and only when a delegate
            // exists.
            if (Chart.Delegate == null || !(Chart.TooltipView is BriteZoTooltip))
            {
                return;
            }

            Chart.Delegate.DidShowTooltip(Chart, Chart.TooltipView as BriteZoTooltip);
        }

        /// <summary>
        /// Pop-in: the view starts at half size and half opacity, then grows over 0.1 seconds to a
        /// little above full size.
        /// </summary>
        private void PopUpAnimation(UIView view)
        {
            view.Alpha = 0.5f;
            view.Transform = CGAffineTransform.MakeScale(0.5f, 0.5f);

            UIView.BeginAnimations(null);
            UIView.SetAnimationDelegate(this);
            UIView.SetAnimationDidStopSelector(new ObjCRuntime.Selector("animationDidShowStop:finished:context:"));

            UIView.SetAnimationDuration(0.1f);

            nfloat normalScale = 1.0f;
            nfloat bigScale = 1.0f;

            // Overscale shrinks as the tooltip widens: with content width 100 in a 400-wide chart,
            // the scale is 1 + 0.75 * 0.1 = 1.075.
            var viewScale = normalScale + (bigScale - Size.Width / Chart.Frame.Width) * 0.1f;
            view.Transform = CGAffineTransform.MakeScale(viewScale, viewScale);
            view.Alpha = 1.0f;

            UIView.CommitAnimations();
        }

        /// <summary>
        /// Pop-out: the view shrinks to half size and half opacity over 0.1 seconds, and the
        /// did-hide selector then removes it.
        /// </summary>
        private void PopDownAnimation(UIView view)
        {
            UIView.BeginAnimations(null);
            UIView.SetAnimationDelegate(this);
            UIView.SetAnimationDidStopSelector(new ObjCRuntime.Selector("animationDidHideStop:finished:context:"));

            UIView.SetAnimationDuration(0.1f);

            view.Transform = CGAffineTransform.MakeScale(0.5f, 0.5f);
            view.Alpha = 0.5f;

            UIView.CommitAnimations();
        }

        /// <summary>
        /// Fade-in from fully transparent over 0.5 seconds, ending in the same did-show handler as
        /// the pop.
        /// </summary>
        private void FadeInView(UIView view)
        {
            view.Alpha = 0.0f;

            UIView.BeginAnimations(null);
            UIView.SetAnimationDelegate(this);
            UIView.SetAnimationDidStopSelector(new ObjCRuntime.Selector("animationDidShowStop:finished:context:"));

            UIView.SetAnimationDuration(0.5f);
            view.Alpha = 1f;

            UIView.CommitAnimations();
        }

        /// <summary>
        /// Fade-out over 0.5 seconds; the view is removed in the did-hide handler, not here.
        /// </summary>
        private void FadeOutView(UIView view)
        {
            UIView.BeginAnimations(null);
            UIView.SetAnimationDelegate(this);
            UIView.SetAnimationDidStopSelector(new ObjCRuntime.Selector("animationDidHideStop:finished:context:"));

            UIView.SetAnimationDuration(0.5f);

            view.Alpha = 0.0f;

            UIView.CommitAnimations();
        }

        /// <summary>
        /// Keeps the frame inside the plot and flips the side when an edge is crossed. Circular and
        /// HILO series have dedicated arrangers; all others go through the general checks and then
        /// CommonArrangeRect.
        /// </summary>
        private CGRect ArrangeContentInRect(CGRect rect)
        {
            if (Chart != null)
            {
                // Without a series the bounds are the whole chart frame, and only
                // CommonArrangeRect applies.
                var seriesRect = Chart.Frame;

                if (Series != null)
                {
                    // Bounds are the series layer, or the clip rect for polar charts.
                    seriesRect = Chart.AreaType != ChartAreaType.Polar ? Series.LayerFrame : (CGRect)Chart.ActualSeriesClipRect;
                    if (isCircularSeries)
                    {
                        return ArrangeSmartLabelForCircularSeries(rect);
                    }
                    else if (isHILOSeries && !(Series is FTRangeAreaSeries))
                    {
                        return ArrangeSmartLabelForHILOSerie(rect);
                    }
                    else
                    {
                        // Each arrangement recomputes the left-edge flag from scratch.
                        isLeftEdgeCross = false;
                        bool cross = false;
                        bool isElliptical = false;

                        // Left overflow. Horizontal cases are handled first, then vertical ones,
                        // so a corner overflow goes through both branches.
                        if (seriesRect.X > rect.X)
                        {
                            // Elliptical frames are first pulled back by the radius, because they
                            // are pushed out again after the side is settled.
                            if (isEllipticalSeries)
                            {
                                isElliptical = true;
                                rect = TooltipFrameForCircularSegment(rect, (double)-GetRadiusOfSegment());
                            }

                            // Column-like frames flip to the bar's right side. When the requested
                            // side was vertical, the pointer allowance moves from the height to
                            // the width.
                            if (isColumnSeries)
                            {
                                ActualPosition = BriteZoElementPosition.Right;
                                rect = TooltipFrameForRectangleSegment(rect);

                                if ((Position == BriteZoElementPosition.Top || Position == BriteZoElementPosition.Bottom) && (Chart.TooltipView is BriteZoTooltip))
                                {
                                    var viewInChart = (BriteZoTooltip)Chart.TooltipView;
                                    var pointerLength = viewInChart.PointerLength;
                                    rect.Height = rect.Height - pointerLength;
                                    rect.Y = ActualPreferredLocation.Y - rect.Height / 2;
                                    rect.Width = rect.Width + pointerLength;
                                }
                            }
                            else if (!isEllipticalSeries)
                            {
                                // Other frames start at the series' left edge, or half a pointer
                                // past the anchor when the anchor is inside: left 40, anchor 45
                                // and pointer 10 give X 50 and 10 more width.
                                rect.X = seriesRect.X;
                                if (ActualPreferredLocation.X >= rect.X)
                                {
                                    nfloat preferred = ActualPreferredLocation.X;
                                    rect.X = preferred;

                                    if (Chart.TooltipView is BriteZoTooltip)
                                    {
                                        var halfOffset = ((BriteZoTooltip)Chart.TooltipView).PointerLength / 2;
                                        rect.X = rect.X + halfOffset;
                                        rect.Width = rect.Width + (halfOffset * 2);
                                        isLeftEdgeCross = true;
                                    }
                                }
                            }

                            // A requested side position becomes Right so the pointer points back
                            // toward the anchor.
                            if (Position == BriteZoElementPosition.Right || Position == BriteZoElementPosition.Left)
                            {
                                ActualPosition = BriteZoElementPosition.Right;
                            }

                            cross = true;
                        }
                        else if ((seriesRect.X + seriesRect.Width) < (rect.X + rect.Width))
                        {
                            // Right overflow mirrors the left case, and skips the pull-back if the
                            // left branch already did it.
                            if (isEllipticalSeries && !isElliptical)
                            {
                                isElliptical = true;
                                rect = TooltipFrameForCircularSegment(rect, (double)-GetRadiusOfSegment());
                            }

                            // Column-like frames flip to the bar's left side; for a vertical
                            // request the frame also moves left by the pointer length.
                            if (isColumnSeries)
                            {
                                ActualPosition = BriteZoElementPosition.Left;
                                rect = TooltipFrameForRectangleSegment(rect);

                                if ((Position == BriteZoElementPosition.Top || Position == BriteZoElementPosition.Bottom) && (Chart.TooltipView is BriteZoTooltip))
                                {
                                    var viewInChart = (BriteZoTooltip)Chart.TooltipView;
                                    var pointerLength = viewInChart.PointerLength;
                                    rect.X = rect.X - pointerLength;
                                    rect.Height = rect.Height - pointerLength;
                                    rect.Y = ActualPreferredLocation.Y - rect.Height / 2;
                                    rect.Width = rect.Width + pointerLength;
                                }
                            }
                            else if (!isEllipticalSeries)
                            {
                                // Right end set at the anchor minus half a pointer, or at the
                                // series right edge: anchor 330, width 80 and pointer 10 give X
                                // 325, width 90, then X 235.
                                rect.X = seriesRect.X + seriesRect.Width;
                                if (ActualPreferredLocation.X <= rect.X)
                                {
                                    nfloat preferred = ActualPreferredLocation.X;
                                    rect.X = preferred;
                                    if (Chart.TooltipView is BriteZoTooltip && Position != BriteZoElementPosition.Right
                                        && Position != BriteZoElementPosition.Left)
                                    {
                                        var halfOffset = ((BriteZoTooltip)Chart.TooltipView).PointerLength / 2;
                                        rect.X = rect.X - halfOffset;
                                        rect.Width = rect.Width + (halfOffset * 2);
                                    }
                                }

                                // Converts the right-edge position into the frame's origin.
                                rect.X = rect.X - rect.Width;

                                if (Position == BriteZoElementPosition.Right || Position == BriteZoElementPosition.Left)
                                {
                                    ActualPosition = BriteZoElementPosition.Left;
                                }
                            }

                            cross = true;
                        }

                        // Top overflow puts the body below the anchor.
                        if (seriesRect.Y > rect.Y)
                        {
                            if (isEllipticalSeries && !isElliptical)
                            {
                                rect = TooltipFrameForCircularSegment(rect, (double)-GetRadiusOfSegment());
                            }

                            // This assignment overrides any side chosen in the horizontal checks
                            // above.
                            ActualPosition = BriteZoElementPosition.Bottom;
                            if (isColumnSeries)
                            {
                                rect = TooltipFrameForRectangleSegment(rect);
                            }
                            else if (!isEllipticalSeries)
                            {
                                // The body starts one point below the anchor, or at the series top
                                // when the anchor is above it.
                                rect.Y = seriesRect.Y;
                                if (ActualPreferredLocation.Y >= rect.Y)
                                {
                                    rect.Y = ActualPreferredLocation.Y + 1;
                                }
                            }

                            // A side request is turned vertical, so the pointer allowance moves
                            // from the width to the height, and X is clamped to the series left
                            // edge.
                            if (Position == BriteZoElementPosition.Right || Position == BriteZoElementPosition.Left)
                            {
                                rect.X = ActualPreferredLocation.X;
                                if (Chart.TooltipView is BriteZoTooltip)
                                {
                                    var pointerLength = ((BriteZoTooltip)Chart.TooltipView).PointerLength;
                                    if (seriesRect.X > (ActualPreferredLocation.X - pointerLength / 2))
                                    {
                                        rect.X = seriesRect.X;
                                    }

                                    rect.Width = rect.Width - pointerLength;
                                    rect.Height = rect.Height + pointerLength;
                                }
                            }

                            cross = true;
                        }
                        else if ((seriesRect.Y + seriesRect.Height) < (rect.Y + rect.Height))
                        {
                            // Bottom overflow puts the body above the anchor.
                            if (isEllipticalSeries && !isElliptical)
                            {
                                rect = TooltipFrameForCircularSegment(rect, (double)-GetRadiusOfSegment());
                            }

                            // As with the top case, this overrides any side set by the horizontal
                            // checks.
                            ActualPosition = BriteZoElementPosition.Top;
                            if (isColumnSeries)
                            {
                                rect = TooltipFrameForRectangleSegment(rect);
                            }
                            else if (!isEllipticalSeries)
                            {
                                // The body's bottom sits at the anchor, or at the series bottom
                                // when the anchor is below it.
                                rect.Y = seriesRect.Y + seriesRect.Height;
                                if (ActualPreferredLocation.Y <= rect.Y)
                                {
                                    rect.Y = ActualPreferredLocation.Y;
                                }

                                rect.Y = rect.Y - rect.Height;
                            }

                            // Same side-to-vertical allowance swap as the top case, clamped here
                            // against the series right edge.
                            if (Position == BriteZoElementPosition.Right || Position == BriteZoElementPosition.Left)
                            {
                                rect.X = ActualPreferredLocation.X;
                                if (Chart.TooltipView is BriteZoTooltip)
                                {
                                    var pointerLength = ((BriteZoTooltip)Chart.TooltipView).PointerLength;
                                    if ((seriesRect.X + seriesRect.Width) < (ActualPreferredLocation.X + pointerLength / 2))
                                    {
                                        rect.X = seriesRect.X;
                                    }

                                    rect.Width = rect.Width - pointerLength;
                                    rect.Height = rect.Height + pointerLength;
                                }
                            }

                            cross = true;
                        }

                        // After an edge flip, elliptical frames are pushed out by the radius on
                        // the new side and centred on the anchor, then corrected again at the left
                        // or right edge.
                        if (cross && isEllipticalSeries)
                        {
                            var radius = GetRadiusOfSegment();

                            rect = TooltipFrameForCircularSegment(rect, (double)radius);

                            // Top: centred above; a left overflow starts one point right of the
                            // anchor with a full pointer of extra width, and a right overflow ends
                            // at the anchor.
                            if (ActualPosition == BriteZoElementPosition.Top)
                            {
                                rect.Y = ActualPreferredLocation.Y - rect.Height;
                                rect.X = ActualPreferredLocation.X - rect.Width / 2;

                                if (seriesRect.X > rect.X)
                                {
                                    rect.X = ActualPreferredLocation.X + 1;
                                    if (Chart.TooltipView is BriteZoTooltip)
                                    {
                                        isLeftEdgeCross = true;
                                        var viewInChart = (BriteZoTooltip)Chart.TooltipView;
                                        rect.Width = rect.Width + viewInChart.PointerLength;
                                    }
                                }
                                else if (seriesRect.X + seriesRect.Width < rect.X + rect.Width)
                                {
                                    rect.X = ActualPreferredLocation.X - rect.Width;
                                    if (Chart.TooltipView is BriteZoTooltip)
                                    {
                                        var viewInChart = (BriteZoTooltip)Chart.TooltipView;
                                        var halfOffset = viewInChart.PointerLength;
                                        rect.X = rect.X - halfOffset;
                                        rect.Width = rect.Width + halfOffset;
                                    }
                                }
                            }
                            else if (ActualPosition == BriteZoElementPosition.Bottom)
                            {
                                // Bottom: the body starts at the anchor height, with half-pointer
                                // allowances at the edges and a full pointer added to the height.
                                rect.Y = ActualPreferredLocation.Y;
                                if (seriesRect.X > rect.X)
                                {
                                    rect.X = ActualPreferredLocation.X;
                                    if (Chart.TooltipView is BriteZoTooltip)
                                    {
                                        isLeftEdgeCross = true;
                                        var viewInChart = (BriteZoTooltip)Chart.TooltipView;
                                        rect.Width = rect.Width + viewInChart.PointerLength / 2;
                                    }
                                }
                                else if (seriesRect.X + seriesRect.Width < rect.X + rect.Width)
                                {
                                    rect.X = ActualPreferredLocation.X - rect.Width;
                                    if (Chart.TooltipView is BriteZoTooltip)
                                    {
                                        var viewInChart = (BriteZoTooltip)Chart.TooltipView;
                                        var halfOffset = viewInChart.PointerLength;
                                        rect.X = rect.X - halfOffset / 2;
                                        rect.Width = rect.Width + halfOffset / 2;
                                    }
                                }

                                if (Chart.TooltipView is BriteZoTooltip)
                                {
                                    var viewInChart = (BriteZoTooltip)Chart.TooltipView;
                                    rect.Height = rect.Height + viewInChart.PointerLength;
                                }
                            }
                        }

                        // If the bar-edge anchor ended up outside the series layer, it moves to
                        // the touch coordinate along the bar's free axis so the pointer stays
                        // inside.
                        if (cross && isColumnSeries)
                        {
                            if (!Series.LayerFrame.Contains(ActualPreferredLocation))
                            {
                                if (ActualPosition == BriteZoElementPosition.Top || ActualPosition == BriteZoElementPosition.Bottom)
                                {
                                    ActualPreferredLocation = new CGPoint(locationInChart.X, ActualPreferredLocation.Y);

                                    if (ActualPosition == BriteZoElementPosition.Top)
                                    {
                                        rect.Location = new CGPoint(ActualPreferredLocation.X - rect.Width / 2, ActualPreferredLocation.Y - rect.Height);
                                    }
                                    else
                                    {
                                        rect.Location = new CGPoint(ActualPreferredLocation.X - rect.Width / 2, ActualPreferredLocation.Y);
                                    }
                                }
                                else
                                {
                                    ActualPreferredLocation = new CGPoint(ActualPreferredLocation.X, locationInChart.Y);
                                }
                            }
                        }
                    }
                }

                // A final pass keeps both the body and the anchor inside the bounds.
                rect = CommonArrangeRect(rect, seriesRect);
            }


            return rect;
        }

        /// <summary>
        /// Last-resort fit. It acts only when the body or the anchor lies outside clipRect, and
        /// then recentres the body above the anchor before clamping it horizontally and, if needed,
        /// flipping it below.
        /// </summary>
        private CGRect CommonArrangeRect(CGRect rect, CGRect clipRect)
        {
            if (!(clipRect.Contains(rect)) || !(clipRect.Contains(ActualPreferredLocation)))
            {
                // An anchor just past a side edge moves 0.5 points inward: clip right 300 and
                // anchor X 300.2 give 299.7.
                if (!clipRect.Contains(ActualPreferredLocation))
                {
                    if (clipRect.X + clipRect.Width < ActualPreferredLocation.X + 0.5)
                    {
                        ActualPreferredLocation = new CGPoint(ActualPreferredLocation.X - 0.5, ActualPreferredLocation.Y);
                    }
                    else if (ActualPreferredLocation.X - 0.5 < clipRect.X)
                    {
                        ActualPreferredLocation = new CGPoint(ActualPreferredLocation.X + 0.5, ActualPreferredLocation.Y);
                    }
                    else
                    {
                        // An anchor that is in range horizontally but outside vertically falls
                        // back to the raw touch point.
                        ActualPreferredLocation = locationInChart;
                    }
                }

                // Default placement is centred above the anchor, and ActualPosition resets to Top.
                rect.Location = new CGPoint(ActualPreferredLocation.X - rect.Width / 2, ActualPreferredLocation.Y - rect.Height);
                ActualPosition = BriteZoElementPosition.Top;

                // Left overflow: the body starts one border width inside the clip, and the pointer
                // length is added to its width.
                if (clipRect.X > rect.X)
                {
                    rect.Location = new CGPoint(clipRect.X + (float)BorderWidth, rect.Y);
                    ActualPreferredLocation = new CGPoint(ActualPreferredLocation.X + (float)BorderWidth, ActualPreferredLocation.Y);
                    if (Chart.TooltipView is BriteZoTooltip)
                    {
                        var viewInChart = (BriteZoTooltip)Chart.TooltipView;
                        var halfOffset = viewInChart.PointerLength;
                        if (Position == BriteZoElementPosition.Right || Position == BriteZoElementPosition.Left)
                        {
                            if (isColumnSeries)
                            {
                                rect.Y = rect.Y - halfOffset;
                                rect.Height = rect.Height + halfOffset;
                            }
                        }

                        rect.Width = rect.Width + halfOffset;
                    }

                    isLeftEdgeCross = true;
                }
                else if (clipRect.X + clipRect.Width < rect.X + rect.Width)
                {
                    // Right overflow: the body ends one border width inside the clip, so clip
                    // right 300, width 80 and border 0.3 give X 219.7.
                    rect.Location = new CGPoint(clipRect.X + clipRect.Width - (float)BorderWidth - rect.Width, rect.Y);
                    ActualPreferredLocation = new CGPoint(ActualPreferredLocation.X - (float)BorderWidth, ActualPreferredLocation.Y);
                    if (Chart.TooltipView is BriteZoTooltip)
                    {
                        var viewInChart = (BriteZoTooltip)Chart.TooltipView;
                        var halfOffset = viewInChart.PointerLength;
                        if (Position == BriteZoElementPosition.Right || Position == BriteZoElementPosition.Left)
                        {
                            if (isColumnSeries)
                            {
                                rect.Y = rect.Y - halfOffset;
                                rect.Height = rect.Height + halfOffset;
                            }
                        }

                        rect.X = rect.X - halfOffset / 2;
                        rect.Width = rect.Width + halfOffset / 2;
                    }
                }

                // If the body would rise above the clip, it moves below the anchor instead, with
                // half a pointer of extra height.
                if (clipRect.Y > rect.Y)
                {
                    rect.Location = new CGPoint(rect.X, ActualPreferredLocation.Y);
                    if (Chart.TooltipView is BriteZoTooltip)
                        rect.Height = rect.Height + ((BriteZoTooltip)Chart.TooltipView).PointerLength / 2;
                    ActualPosition = BriteZoElementPosition.Bottom;
                }
            }
            return rect;
        }

        /// <summary>
        /// Writes the result into barRect as well as returning it. The rectangle is empty for an
        /// explicit PreferredLocation or for series without bar segments.
        /// </summary>
        private CGRect GetBarRect()
        {
            // Reset first so a stale rectangle from an earlier tooltip is not reused.
            barRect = CGRect.Empty;
            if (!PreferredLocation.Equals(new CGPoint(-1, -1)))
            {
                return barRect;
            }
            else if (Series is FTColumnSeries || Series is FTStackingColumnSeries)
            {
                // The segment bounds are relative to the series area, so they are shifted by the
                // clip origin below.
                barRect = (CGRect)Series.Segments[DataPointIndex].SegmentBounds;
            }
            else if (Series is FTRangeColumnSeries)
            {
                barRect = (CGRect)Series.Segments[DataPointIndex].SegmentBounds;
            }
            else if (Series is FTBarSeries || Series is FTStackingBarSeries)
            {
                barRect = (CGRect)Series.Segments[DataPointIndex].SegmentBounds;
            }
            else if (Series is FTFinancialSeries)
            {
                barRect = (CGRect)Series.Segments[DataPointIndex].SegmentBounds;
            }

            if (!barRect.Equals(CGRect.Empty))
            {
                // Converts to chart coordinates by adding the clip rect origin.
                barRect.Location = new CGPoint(barRect.X + Chart.ActualSeriesClipRect.X, barRect.Y + Chart.ActualSeriesClipRect.Y);
                // Negative widths are normalised: X 100 with width -30 becomes X 70 with width 30.
                if (barRect.Width < 0)
                    barRect = new CGRect(barRect.X - Math.Abs(barRect.Width), barRect.Y, Math.Abs(barRect.Width), barRect.Height);
            }
            // The result is cut to the visible series area, but kept whole when it does not
            // overlap that area at all.
            var _intersection = CGRect.Intersect(ChartUtils.ConvertCGRect(Chart.ActualSeriesClipRect), barRect);
            if (!_intersection.IsEmpty)
            {
                barRect = _intersection;
            }
            return barRect;
        }

        /// <summary>
        /// Placement for range and financial series. On a horizontal overflow the body moves beside
        /// the bar with its pointer near the bar's top; a vertical overflow is handled next, and
        /// CommonArrangeRect finishes.
        /// </summary>
        private CGRect ArrangeSmartLabelForHILOSerie(CGRect rect)
        {
            // Bounds are the series clip rect for tooltip views and the chart frame otherwise.
            var seriesFrame = (!(Chart.TooltipView is BriteZoTooltip)) ? Chart.Frame : (CGRect)Chart.ActualSeriesClipRect;
            var segmentRect = GetBarRect();
            nfloat variable = 0;
            // The pointer length drives both the size allowance and how far the anchor sits above
            // the body's bottom.
            if (Chart.TooltipView is BriteZoTooltip)
            {
                variable = ((BriteZoTooltip)Chart.TooltipView).PointerLength;
            }
            // Left overflow puts the body to the right of the bar.
            if (seriesFrame.X >= rect.X)
            {
                // The allowances apply only when the frame is at least the content size: a pointer
                // of 10 and border 0.3 add 10.6 in height and 20.6 in width.
                var h = Size.Height <= rect.Height ? variable + (nfloat)(BorderWidth * 2f) : 0;
                var w = Size.Width <= rect.Width ? variable * 2 + (nfloat)(BorderWidth * 2f) : 0;
                rect.Size = new CGSize(Size.Width + w, Size.Height + h);
                var yPosition = rect.Y;
                nfloat xPosition;
                // Range columns start at the bar's right edge; other series start two thirds of a
                // bar width past the bounds' left, with the anchor lift reduced by 6.
                if (Series is FTRangeColumnSeries)
                {
                    xPosition = segmentRect.GetMaxX();
                }
                else
                {
                    xPosition = seriesFrame.X + segmentRect.Width / 1.5f;
                    variable = variable - 6;
                }
                // Y clamps to one point below the top, or one point above the bottom when the body
                // would overflow it, and otherwise moves 15 points down.
                var actualPosition = seriesFrame.Y >= rect.Y ? seriesFrame.Y + 1 : ((seriesFrame.Y + seriesFrame.Height <= rect.Y + rect.Height + 1) ? seriesFrame.Y + seriesFrame.Height - rect.Height - 1 :
                    (yPosition + 15));
                ActualPosition = BriteZoElementPosition.Right;

                rect.Location = new CGPoint(xPosition, actualPosition);
                // Pointer tip sits variable points above the body's bottom edge; if that is at or
                // below the bar's bottom, the tip moves to the bar's middle instead.
                ActualPreferredLocation = new CGPoint(xPosition, rect.GetMaxY() - variable);

                //Here we calculate the case when the intersection of the high value point and tooltip point is true
                //If true we change the tooltip position to avoid intersecton
                if (segmentRect.GetMaxY() <= ActualPreferredLocation.Y)
                {
                    //Change the tooltip position in the middle of the segment
                    ActualPreferredLocation = new CGPoint(xPosition, segmentRect.GetMaxY() - segmentRect.Height / 2);
                }
                isLeftEdgeCross = true;
            }
            else if (seriesFrame.X + seriesFrame.Width <= rect.X + rect.Width)
            {
                // Right overflow mirrors the left case with the body left of the bar.
                var h = Size.Height <= rect.Height ? variable + (nfloat)(BorderWidth * 2f) : 0;
                var w = Size.Width <= rect.Width ? variable * 2 + (nfloat)(BorderWidth * 2f) : 0;
                var yPosition = rect.Y;
                nfloat xPosition;
                // Range columns end at the bar's left edge; others end one third into the bar,
                // with the anchor lift reduced by 8.
                if (Series is FTRangeColumnSeries)
                {
                    xPosition = segmentRect.GetMinX();
                }
                else
                {
                    xPosition = segmentRect.X + segmentRect.Width / 3;
                    variable = variable - 8;
                }
                rect.Size = new CGSize(Size.Width + w, Size.Height + h);
                // Same vertical clamp as the left case, except the unclamped drop is 20 points.
                var actualPosition = seriesFrame.Y >= rect.Y ? seriesFrame.Y + 1 : ((seriesFrame.Y + seriesFrame.Height <= rect.Y + rect.Height) ? seriesFrame.Y + seriesFrame.Height - rect.Height - 1
                    : (yPosition + 20));
                ActualPosition = BriteZoElementPosition.Left;

                rect.Location = new CGPoint(xPosition - rect.Width, actualPosition);
                ActualPreferredLocation = new CGPoint(xPosition, rect.GetMaxY() - variable);

                //Here we calculate the case when the intersection of the high value point and tooltip point is true
                //If true we change the tooltip position to avoid intersecton
                if (segmentRect.GetMaxY() <= ActualPreferredLocation.Y)
                {
                    //Change the tooltip position in the middle of the segment
                    ActualPreferredLocation = new CGPoint(xPosition, segmentRect.GetMaxY() - segmentRect.Height / 2);
                }
            }

            // Top overflow: the body starts one point below the bounds' top, on whichever side of
            // the bar fits.
            if (seriesFrame.Y > rect.Y)
            {
                var yPosition = seriesFrame.Y + 1;
                var h = Size.Height <= rect.Height ? variable + (nfloat)(BorderWidth * 2f) : 0;
                var w = Size.Width <= rect.Width ? variable * 2 + (nfloat)(BorderWidth * 2f) : 0;
                rect.Size = new CGSize(Size.Width + w, Size.Height + h);
                nfloat xPosition;

                //Here we calculate the scenario when the tooltip intersect with right side when actual position is top.
                //If true then we change the tooltip position and plot the tooltip label to left.
                if ((seriesFrame.X + seriesFrame.Width) <= (segmentRect.GetMaxX() + rect.Width))
                {
                    // If the body would cross the right bound when placed past the bar's right
                    // edge, it goes on the left instead.
                    xPosition = Series is FTRangeColumnSeries ? segmentRect.GetMinX() : segmentRect.X + segmentRect.Width / 3;
                    ActualPosition = BriteZoElementPosition.Left;

                    rect.Location = new CGPoint(xPosition - rect.Width, yPosition);

                }
                else
                {
                    // Otherwise the body goes to the right, and the left-edge flag shifts the body
                    // in ContentFrame.
                    xPosition = Series is FTRangeColumnSeries ? segmentRect.GetMaxX() : segmentRect.X + segmentRect.Width / 1.5f;

                    ActualPosition = BriteZoElementPosition.Right;
                    rect.Location = new CGPoint(xPosition, yPosition);
                    isLeftEdgeCross = true;
                }
                // The anchor is lifted from the body's bottom edge; financial series then drop it
                // by 8 points.
                ActualPreferredLocation = new CGPoint(xPosition, rect.GetMaxY() - variable);

                if (Series is FTFinancialSeries)
                {
                    ActualPreferredLocation = new CGPoint(xPosition, ActualPreferredLocation.Y + 8);
                }

                //Here we calculate the case when the intersection of the high value point and tooltip point is true
                //If true we change the tooltip position to avoid intersecton
                if (segmentRect.GetMaxY() <= ActualPreferredLocation.Y)
                {
                    // When the tip falls at or below the bar's bottom, a left-side body moves
                    // right by half the pointer and the tip moves to the bar's middle.
                    if (ActualPosition == BriteZoElementPosition.Left)
                    {
                        rect.X = rect.X + variable / 2;
                    }
                    //Change the tooltip position in the middle of the segment
                    ActualPreferredLocation = new CGPoint(xPosition, segmentRect.GetMaxY() - segmentRect.Height / 2);
                }
            }

            // CommonArrangeRect still runs, so an anchor outside the bounds triggers its
            // recentring.
            return CommonArrangeRect(rect, seriesFrame);
        }

        /// <summary>
        /// Placement for pie tooltips that cross the series layer. The anchor moves to the
        /// smart-label point on the outer radius and the body goes above or below it.
        /// CommonArrangeRect is not called; TooltipFrame's circular clamp runs afterwards.
        /// </summary>
        private CGRect ArrangeSmartLabelForCircularSeries(CGRect rect)
        {
            var seriesRect = Series.LayerFrame;
            nfloat variable = 0;
            if (Chart.TooltipView is BriteZoTooltip)
            {
                variable = ((BriteZoTooltip)Chart.TooltipView).PointerLength;
            }
            // Left overflow: the body is placed above and to the right of the new anchor.
            if (seriesRect.X > rect.X)
            {
                // This call also overwrites angle with the smart-label angle, which the band tests
                // below read.
                var pointer = GetPositionInCircularSeries(true);
                ActualPreferredLocation = pointer;
                nfloat k = 0;
                //Here we calculate the scenario when the intersection of segment and tooltip point is true.
                //If true we change the tooltip position to avoid the intersection.
                if (ActualPosition == BriteZoElementPosition.Top)
                {
                    // Top placement, and the (105, 145] band, drop the pointer allowance; several
                    // bands shift the body 5 points right so it clears the segment.
                    variable = 0;
                    k = 5;
                }
                else if (angle > 145 && angle <= 165 && Size.Width >= 40)
                {
                    k = 5;
                }
                else if (angle > 105 && angle <= 145)
                {
                    variable = 0;
                    k = 5;
                }
                else if (angle > 195 && angle <= 235 && Size.Width > 40)
                {
                    k = 5;
                }
                // Height grows by the pointer length unless the band set variable to zero.
                rect.Size = new CGSize(rect.Width, rect.Height + variable);
                // The body's bottom sits at the anchor's height.
                rect.Location = new CGPoint(pointer.X + k, pointer.Y - rect.Height);
                ActualPosition = BriteZoElementPosition.Top;
            }
            else if (seriesRect.X + seriesRect.Width <= rect.X + rect.Width)
            {
                // Right overflow: the body is placed above and to the left of the anchor, with
                // small band-specific shifts.
                var pointer = GetPositionInCircularSeries(true);
                ActualPreferredLocation = pointer;
                nfloat k = 0, j = 0;
                //Here we calculate the scenario when the intersection of segment and tooltip point is true.
                //If true we change the tooltip position to avoid the intersection.
                if (ActualPosition == BriteZoElementPosition.Top)
                {
                    variable = 0;
                    k = 5;
                }
                else if (angle > 325 && angle <= 345)
                {
                    if (Size.Width > 50)
                        k = 3;
                    j = 2;
                }
                else if (angle > 55 && angle <= 75)
                {
                    variable = 0;
                    k = 4;
                }
                else if (angle >= 285 && angle <= 325)
                {
                    k = 5;
                }
                // The body's right edge sits Size.Width plus k to the left of the anchor; j lowers
                // it by 2 points in the (325, 345] band.
                rect.Location = new CGPoint(pointer.X - Size.Width - k, (pointer.Y) - rect.Height - variable + j);
                rect.Size = new CGSize(rect.Width, rect.Height + variable);
                ActualPosition = BriteZoElementPosition.Top;
            }

            // Top overflow puts the body below and to the left of the anchor, with the pointer
            // allowance added as a gap.
            if (seriesRect.Y > rect.Y)
            {
                var pointer = GetPositionInCircularSeries(true);
                ActualPreferredLocation = pointer;
                nfloat k = 1;
                //Here we calculate the scenario when the intersection of segment and tooltip point is true.
                //If true we change the tooltip position to avoid the intersection.
                if (angle <= 280)
                {
                    // The body's right edge meets the anchor for angles up to 280, and is one
                    // point further right above that.
                    k = 0;
                }
                rect.Location = new CGPoint(pointer.X - rect.Width + k, pointer.Y + variable);
                rect.Size = new CGSize(rect.Width, rect.Height + variable);
                ActualPosition = BriteZoElementPosition.Bottom;
            }
            else if (seriesRect.Y + seriesRect.Height <= rect.Y + rect.Height)
            {
                // Bottom overflow puts the body above and 2 points to the left of the anchor.
                var pointer = GetPositionInCircularSeries(true);
                ActualPreferredLocation = pointer;
                rect.Location = new CGPoint(pointer.X - rect.Width - 2, pointer.Y - rect.Height - variable);
                rect.Size = new CGSize(rect.Width, rect.Height + variable);
                ActualPosition = BriteZoElementPosition.Top;
            }

            // ActualPosition now reflects the final side, which DrawRect and ContentFrame use to
            // place the pointer.
            return rect;
        }

        #endregion
    }
}
