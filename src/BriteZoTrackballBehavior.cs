using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Follows a touch across the plot area: at the touch's X it finds the nearest point of each visible
    /// Cartesian series, lets the chart's delegate change their labels (DidTrackballLabelsGenerate), and
    /// draws on the adornment layer a line through the touch, a marker on each point and a label beside it;
    /// each axis whose trackball label style is visible gets a label of the trackball's value on it
    /// (DidAxisTrackballLabelsGenerate). Lifting the touch hides it.
    /// </summary>
    public class BriteZoTrackballBehavior : BriteZoBehavior
    {
        private readonly List<BriteZoPointInfo> pointInfos = new List<BriteZoPointInfo>();

        private readonly List<BriteZoPointInfo> axisPointInfos = new List<BriteZoPointInfo>();

        private bool isActive;

        public BriteZoTrackballBehavior()
        {
            LineStyle = new BriteZoTrackballLineStyle();
            MarkerStyle = new BriteZoTrackballMarkerStyle();
            LabelStyle = new BriteZoTrackballLabelStyle();
        }

        public BriteZoTrackballLineStyle LineStyle { get; set; }

        public BriteZoTrackballMarkerStyle MarkerStyle { get; set; }

        public BriteZoTrackballLabelStyle LabelStyle { get; set; }

        public bool ShowLine { get; set; } = true;

        /// <summary>
        /// The points that the trackball shows now, one per series.
        /// </summary>
        internal IReadOnlyList<BriteZoPointInfo> PointInfos => pointInfos;

        internal CGPoint LocationInChart { get; set; }

        internal bool IsActive()
        {
            return isActive;
        }

        public override void TouchesBegan(NSSet touches, UIEvent uiEvent)
        {
            Show(ChartUtils.GetTouchPoint(touches));
        }

        public override void TouchesMoved(NSSet touches, UIEvent uiEvent)
        {
            Show(ChartUtils.GetTouchPoint(touches));
        }

        public override void TouchesEnded(NSSet touches, UIEvent uiEvent)
        {
            Hide();
        }

        public override void TouchesCancelled(NSSet touches, UIEvent uiEvent)
        {
            Hide();
        }

        /// <summary>
        /// Shows the trackball at a point in the chart's coordinates; a point outside the plot area hides it.
        /// </summary>
        public void Show(CGPoint location)
        {
            if (Chart == null)
            {
                return;
            }

            CGRect plot = Chart.SeriesClipRect;
            if (!plot.Contains(location))
            {
                Hide();
                return;
            }

            LocationInChart = location;
            pointInfos.Clear();
            axisPointInfos.Clear();
            float x = (float)location.X;
            float y = (float)location.Y;
            foreach (FTSeries visibleSeries in Chart.VisibleSeries)
            {
                var series = visibleSeries as FTCartesianSeries;
                var xySeries = visibleSeries as FTXyDataSeries;
                if (series == null || xySeries == null || series.DataCount == 0)
                {
                    continue;
                }

                object item = series.FindNearestChartPoints(x, y).FirstOrDefault();
                int index = item == null ? -1 : series.ActualData.IndexOf(item);
                if (index < 0 || index >= xySeries.YValues.Count)
                {
                    continue;
                }

                List<double> xValues = series.GetXValues();
                double xValue = series.IsIndexed || xValues == null ? index : xValues[index];
                double yValue = xySeries.YValues[index];
                var info = new BriteZoPointInfo
                {
                    Series = series,
                    Index = index,
                    Data = item,
                    X = plot.X + series.TransformToVisibleX(xValue, yValue),
                    Y = plot.Y + series.TransformToVisibleY(xValue, yValue),
                    XValue = xValue,
                    Color = series.GetFillColor(index),
                    Label = FormatLabel(yValue),
                    LabelStyle = LabelStyle,
                    MarkerStyle = MarkerStyle,
                    Visible = true
                };
                pointInfos.Add(info);
            }

            Chart.Delegate?.DidTrackballLabelsGenerate(Chart, pointInfos);
            isActive = pointInfos.Count > 0;
            if (isActive)
            {
                GenerateAxisLabels(pointInfos[0]);
            }

            Chart.AdornmentsLayer?.SetNeedsDisplay();
        }

        /// <summary>
        /// Takes the trackball off the chart.
        /// </summary>
        public void Hide()
        {
            isActive = false;
            pointInfos.Clear();
            axisPointInfos.Clear();
            Chart?.AdornmentsLayer?.SetNeedsDisplay();
        }

        /// <summary>
        /// The frame of a point's label: its text's size grown by the label margin, to the right of and above
        /// the point.
        /// </summary>
        internal CGRect ContentFrameWithPointInfo(BriteZoPointInfo pointInfo)
        {
            if (pointInfo == null)
            {
                return CGRect.Empty;
            }

            CGSize size = LabelSize(LabelStyle, pointInfo.Label);
            return new CGRect((nfloat)pointInfo.X + MarkerStyle.Width, (nfloat)pointInfo.Y - size.Height - MarkerStyle.Height, size.Width, size.Height);
        }

        /// <summary>
        /// The size of a label: its text's size in the style's font grown by the style's margin.
        /// </summary>
        private static CGSize LabelSize(BriteZoTrackballLabelStyle style, string label)
        {
            UIFont font = style.Font ?? UIFont.SystemFontOfSize(11);
            CGSize size = new NSString(label ?? string.Empty).GetSizeUsingAttributes(new UIStringAttributes { Font = font });
            UIEdgeInsets margin = style.Margin;
            return new CGSize(size.Width + margin.Left + margin.Right, size.Height + margin.Top + margin.Bottom);
        }

        /// <summary>
        /// Draws a label's background, border and text in the frame, with the style's colours; the point's
        /// colour stands in for a missing background.
        /// </summary>
        private static void DrawLabel(CGContext context, CGRect frame, BriteZoTrackballLabelStyle style, string label, UIColor pointColor)
        {
            context.SetFillColor((style.BackgroundColor ?? pointColor ?? UIColor.Black).CGColor);
            context.FillRect(frame);
            if (style.BorderColor != null && style.BorderWidth > 0)
            {
                context.SetStrokeColor(style.BorderColor.CGColor);
                context.SetLineWidth(style.BorderWidth);
                context.AddRect(frame);
                context.StrokePath();
            }

            UIEdgeInsets margin = style.Margin;
            UIColor textColor = style.Color ?? ChartUtils.ContrastColor(style.BackgroundColor ?? pointColor);
            new NSString(label ?? string.Empty).DrawString(new CGPoint(frame.X + margin.Left, frame.Y + margin.Top), new UIStringAttributes { Font = style.Font, ForegroundColor = textColor });
        }

        /// <summary>
        /// Draws a point's label (background, border and text) into the current context.
        /// </summary>
        internal void DrawRect(CGRect rect, BriteZoPointInfo pointInfo)
        {
            CGContext context = UIGraphics.GetCurrentContext();
            if (context == null || pointInfo == null || !LabelStyle.Visible)
            {
                return;
            }

            DrawLabel(context, ContentFrameWithPointInfo(pointInfo), LabelStyle, pointInfo.Label, pointInfo.Color);
        }

        public override void DrawInContext(CGContext context)
        {
            if (!isActive || Chart == null)
            {
                return;
            }

            CGRect plot = Chart.SeriesClipRect;
            if (ShowLine && LineStyle.Visible)
            {
                nfloat lineX = pointInfos.Count > 0 ? (nfloat)pointInfos[0].X : LocationInChart.X;
                context.SetStrokeColor((LineStyle.LineColor ?? UIColor.Black).CGColor);
                context.SetLineWidth(LineStyle.LineWidth == null ? 1 : (nfloat)LineStyle.LineWidth.DoubleValue);
                context.SetLineDash(0, ChartUtils.NSArrayTonfloat(LineStyle.Dashes));
                context.MoveTo(lineX, plot.Top);
                context.AddLineToPoint(lineX, plot.Bottom);
                context.StrokePath();
                context.SetLineDash(0, null);
            }

            UIGraphics.PushContext(context);
            foreach (BriteZoPointInfo info in pointInfos.Where(p => p.Visible))
            {
                if (MarkerStyle.Visible)
                {
                    var marker = new CGRect((nfloat)info.X - MarkerStyle.Width / 2, (nfloat)info.Y - MarkerStyle.Height / 2, MarkerStyle.Width, MarkerStyle.Height);
                    info.MarkerRect = marker;
                    context.SetFillColor((MarkerStyle.Color ?? info.Color ?? UIColor.Black).CGColor);
                    context.AddEllipseInRect(marker);
                    context.FillPath();
                    if (MarkerStyle.BorderColor != null && MarkerStyle.BorderWidth > 0)
                    {
                        context.SetStrokeColor(MarkerStyle.BorderColor.CGColor);
                        context.SetLineWidth(MarkerStyle.BorderWidth);
                        context.AddEllipseInRect(marker);
                        context.StrokePath();
                    }
                }

                DrawRect(CGRect.Empty, info);
            }

            foreach (BriteZoPointInfo info in axisPointInfos.Where(p => p.Visible))
            {
                DrawAxisLabel(context, info);
            }

            UIGraphics.PopContext();
        }

        /// <summary>
        /// One label for each axis whose trackball label style is visible: the first point's x value on its
        /// series' X axis, the value at that point on any other axis, formatted by a copy of the axis's style
        /// and centred across the axis band at that value; the chart's delegate may change them.
        /// </summary>
        private void GenerateAxisLabels(BriteZoPointInfo first)
        {
            foreach (FTAxis axis in Chart.Axes.Where(a => a.TrackballLabelStyle.Visible))
            {
                double value = axis == first.Series.ActualXAxis ? first.XValue : Chart.PointToValue(axis, first.X, first.Y);
                BriteZoTrackballAxisLabelStyle style = axis.TrackballLabelStyle.Copy();
                CGRect band = (CGRect)axis.ArrangeRect;
                nfloat across = axis.IsVertical ? band.GetMidX() + Chart.ChartClipRect.X : band.GetMidY() + Chart.ChartClipRect.Y;
                axisPointInfos.Add(new BriteZoPointInfo
                {
                    X = axis.IsVertical ? across : Chart.ValueToPoint(axis, value),
                    Y = axis.IsVertical ? Chart.ValueToPoint(axis, value) : across,
                    Label = FormatAxisLabel(axis, value, style.LabelFormatter),
                    LabelStyle = style
                });
            }

            Chart.Delegate?.DidAxisTrackballLabelsGenerate(Chart, axisPointInfos);
        }

        /// <summary>
        /// The value as its axis shows it: the category, the date of a date-time (category) axis, or the
        /// number, through the formatter where it formats it.
        /// </summary>
        private string FormatAxisLabel(FTAxis axis, double value, NSFormatter formatter)
        {
            var dateFormatter = formatter as NSDateFormatter;
            if (axis is FTDateTimeCategoryAxis dateTimeCategoryAxis)
            {
                return dateTimeCategoryAxis.GetLabelContent((int)Math.Round(value), dateFormatter).ToString();
            }

            if (axis is FTDateTimeAxis dateTimeAxis)
            {
                // An empty format means no user format: the axis's own format for its interval is used.
                NSDateFormatter format = string.IsNullOrEmpty(dateFormatter?.DateFormat) ? dateTimeAxis.GetSpecificFormatedLabel(dateTimeAxis.ActualIntervalType) : dateFormatter;
                return FTAxis.GetFormattedAxisLabel(format, DateTime.FromOADate(value)).ToString();
            }

            return ChartUtils.GetString(value, Chart, formatter, (axis as FTCategoryAxis)?.ActualSeries);
        }

        /// <summary>
        /// Draws an axis label (background, border and text) centred on its point, moved along the axis by
        /// half its size before it (Near) or after it (Far).
        /// </summary>
        private void DrawAxisLabel(CGContext context, BriteZoPointInfo info)
        {
            var style = (BriteZoTrackballAxisLabelStyle)info.LabelStyle;
            CGSize size = LabelSize(style, info.Label);
            nfloat shift = style.LabelAlignment == BriteZoAlignment.Near ? -0.5f : style.LabelAlignment == BriteZoAlignment.Far ? 0.5f : 0;
            bool vertical = style.Axis.IsVertical;
            var frame = new CGRect((nfloat)info.X - size.Width / 2 + (vertical ? 0 : shift * size.Width), (nfloat)info.Y - size.Height / 2 - (vertical ? shift * size.Height : 0), size.Width, size.Height);
            DrawLabel(context, frame, style, info.Label, null);
        }

        private string FormatLabel(double value)
        {
            string text = LabelStyle.LabelFormatter?.StringFor(NSNumber.FromDouble(value));
            return text ?? value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
