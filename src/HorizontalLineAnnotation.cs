/*
 * Positions and draws a line annotation at a single Y1 value, with an optional value label beside
 * the y-axis. UpdateAnnotation turns data values into screen points and swaps the roles of X and Y
 * when the x-axis is vertical. It then builds the axis label text, size and position, and stores
 * them in fields that Draw reads later, so the label only appears after an update has run. A
 * PropertyChanged handler on the axis label style either only redraws or recomputes the layout
 * first, depending on which property changed.
 */
using System;
using System.ComponentModel;
using CoreGraphics;
using Foundation;
using UIKit;
using System.Drawing;

namespace BriteZo.iOS
{
    /// <summary>
    /// Represents the horizontal line annotation.
    /// </summary>
    public class HorizontalLineAnnotation : LineAnnotation
    {
        #region Fields

        /// <summary>
        /// True when the x-axis is vertical, so the annotation line runs vertically on screen; only
        /// UpdateAnnotation in Values mode sets it, and it keeps its previous value otherwise.
        /// </summary>
        private bool isVertical = false;
        private bool showAxisLabel;
        private FTAxisLabelStyle axisLabelStyle;
        /// <summary>
        /// Size of the axis label from the last UpdateAnnotation, including margins when MaxWidth
        /// is set; OnAxisLabelAlignment reads it, so its offset reflects that last update.
        /// </summary>
        private SizeF labelSize;

        #endregion

        #region Internal Properties

        /// <summary>
        /// Gets or sets the axis label.
        /// </summary>
        /// <value>The axis label.</value>
        internal string AxisLabel { get; set; } = string.Empty;

        /// <summary>
        /// Background rectangle of the axis label, built from AxisLabelPoint and labelSize and
        /// passed to DrawAxisLabelBackground.
        /// </summary>
        internal RectangleF AxislabelRect { get; set; } = RectangleF.Empty;

        /// <summary>
        /// Top-left corner of the axis label, used both for the background rectangle and as the
        /// origin of the text.
        /// </summary>
        internal PointF AxisLabelPoint { get; set; } = PointF.Empty;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="HorizontalLineAnnotation" /> class.
        /// </summary>
        /// <inheritdoc/>
        public HorizontalLineAnnotation()
        {
            this.LabelStyle.VerticalLabelAlignment = ChartAnnotationAlignment.Start;
            this.LabelStyle.HorizontalLabelAlignment = ChartAnnotationAlignment.End;
            // Assigning through the property setter subscribes to the style's PropertyChanged from
            // the start, so later style edits reach the handler.
            AxisLabelStyle = new FTAxisLabelStyle();
            labelSize = new SizeF();
            // A null text color makes DrawAxisLabel pick a color that contrasts with the
            // background.
            AxisLabelStyle.TextColor = null;
            AxisLabelStyle.Margin = new UIEdgeInsets(5, 5, 5, 5);
            AxisLabelStyle.BackgroundColor = ChartColor.CreateColor(16, 123, 160, 255);

        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the properties for axis labels rendered in line annotation.
        /// </summary>
        /// <example>
        /// This example demonstrates how to customize the line annotation axis label.
        /// <code language="C#">
        /// horizontalLineAnnotation.AxisLabelStyle = new FTAxisLabelStyle()
        /// {
        ///    LabelFormatter=formatter,
        ///    TextColor=UIColor.Red,
        ///    MaxWidth=100,
        ///    Font=UIFont.SystemFontOfSize(8),
        ///    BackgroundColor = ChartColor.FromRGB(250, 176, 0)
        /// };
        /// </code>
        /// </example>
        public FTAxisLabelStyle AxisLabelStyle
        {
            get
            {
                return this.axisLabelStyle;
            }

            internal set
            {
                // Assigning the same instance does nothing, so the handler is never attached
                // twice.
                if (this.axisLabelStyle == value)
                {
                    return;
                }
                // The old style is detached first so its changes stop updating this annotation.
                if (AxisLabelStyle != null)
                {
                    AxisLabelStyle.PropertyChanged -= AxisLabelStyle_PropertyChanged;
                }
                this.axisLabelStyle = value;
                // The new style's event is subscribed directly, so the value is expected to be
                // non-null.
                AxisLabelStyle.PropertyChanged += AxisLabelStyle_PropertyChanged;
                this.UpdateAnnotation();
                this.InvalidateRenderer();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether axis should be shown or not.
        /// </summary>
        /// <example>
        /// This example demonstrates how to show the axis label in the horizontal line annotation.
        /// <code language="C#">
        ///  horizontalLineAnnotation.ShowAxisLabel = true;
        /// </code>
        /// </example>
        public bool ShowAxisLabel
        {
            get 
            {
                return this.showAxisLabel; 
            }
            set 
            {
                // An unchanged value skips the layout and redraw.
                if (this.showAxisLabel == value) 
                {
                    return; 
                }
                this.showAxisLabel = value; 
                this.UpdateAnnotation(); 
                this.InvalidateRenderer(); 
            }
        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Updates the annotation.
        /// </summary>
        internal override void UpdateAnnotation()
        {
            // Without a chart of this type, with Y1 unset (NaN) or with the annotation hidden, the
            // stored positions keep their previous values.
            var chart = Chart as BriteZo;
            if (chart == null || (double.IsNaN(Y1)) || !ChartUtils.IsVisible(this))
            {
                return;
            }

            var xAxis = GetXAxis();
            var yAxis = GetYAxis();
            var rect = chart.ActualSeriesClipRect;
            // X1 and X2 are objects; null means that end is open and becomes NaN here.
            double x1 = X1 != null ? ChartUtils.ObjectToDouble(X1) : double.NaN;
            double x2 = X2 != null ? ChartUtils.ObjectToDouble(X2) : double.NaN;
            // Both ends use Y1, so the line is level in data space.
            double y1 = Y1;
            double y2 = Y1;
            bool isIndexed = false;

            // In Values mode, data coordinates are mapped to screen points; in other modes the
            // values are used as pixels as given.
            if (this.CoordinateUnit == ChartCoordinateUnit.Values)
            {
                if (xAxis == null || yAxis == null)
                {
                    return;
                }

                // Whether the y-axis sits on the opposite side decides which plot edge an open end
                // snaps to and where the axis label goes.
                isIndexed = yAxis.OpposedPosition;
                if (!xAxis.IsVertical)
                {
                    isVertical = false;
                    // An open end snaps to a plot edge. For example, X1 null and X2 = 10 on a
                    // normal axis gives a line from rect.Left to the point for 10; an opposed
                    // y-axis swaps the edges.
                    x1 = X1 == null ? (isIndexed ? rect.Right : rect.Left) : chart.ValueToPoint(xAxis, x1);
                    x2 = X2 == null ? (isIndexed ? rect.Left : rect.Right) : chart.ValueToPoint(xAxis, x2);
                    y1 = chart.ValueToPoint(yAxis, y1);
                    y2 = chart.ValueToPoint(yAxis, y2);
                }
                else
                {
                    // With a vertical x-axis, X values map to screen Y and Y1 to screen X; open
                    // ends snap to the bottom or top of the plot.
                    isVertical = true;
                    y1 = X1 == null ? (isIndexed ? rect.Top : rect.Bottom) : chart.ValueToPoint(xAxis, x1);
                    y2 = X2 == null ? (isIndexed ? rect.Bottom : rect.Top) : chart.ValueToPoint(xAxis, x2);
                    x1 = chart.ValueToPoint(yAxis, Y1);
                    x2 = chart.ValueToPoint(yAxis, Y1);
                }
            }
            else
            {
                // In pixel units both X ends are required; otherwise the positions are not
                // updated.
                if (double.IsNaN(x1) || double.IsNaN(x2))
                {
                    return;
                }
            }

            // The base class draws the line from these stored positions.
            this.XPosition1 = (float)x1;
            this.XPosition2 = (float)x2;
            this.YPosition1 = (float)y1;
            this.YPosition2 = (float)y2;
            // Update the label grid position.
            this.CalculatePosition(this.isVertical, xAxis);
            //Updates the Label alignment position
            if (!string.IsNullOrEmpty(this.Text))
            {
                // The annotation text is arranged relative to the line's start point.
                this.ArrangeLabelPostion(this.XPosition1, this.YPosition1);
            }
            if (ShowAxisLabel && this.CoordinateUnit == ChartCoordinateUnit.Values && AxisLabelStyle != null)
            {
                // The default text is Y1.ToString(); only an NSNumberFormatter replaces it, and
                // any other formatter type is ignored.
                AxisLabel = Y1.ToString();
                var formatter = AxisLabelStyle.LabelFormatter as NSNumberFormatter;
                AxisLabel = formatter != null ? formatter.StringFromNumber((NSNumber)Y1) : AxisLabel;
                // Half the stroke width is used below as a gap between the label and the axis or
                // plot edge.
                var strokeWidth = AxisLabelStyle.StrokeWidth / 2;
                float padding = 0;
                var style = AxisLabelStyle;
                // With MaxWidth set, the label can wrap, so GetLabelSize measures it and the
                // margins are added on each side; 40x12 text with 5-point margins becomes 50x22.
                if (style != null && !double.IsNaN(style.MaxWidth))
                {
                    float marginTop = (float)style.Margin.Top;
                    float marginBottom = (float)style.Margin.Bottom;
                    float marginRight = (float)style.Margin.Right;
                    float marginLeft = (float)style.Margin.Left;
                    //labelSize for Text Wrapping
                    labelSize = style.GetLabelSize(AxisLabel, style);
                    labelSize = new SizeF(labelSize.Width + marginRight + marginLeft, labelSize.Height + marginTop + marginBottom);
                }
                else
                {
                    labelSize = AxisLabelStyle.MeasureLabel(AxisLabel);
                }

                float labelWidth = labelSize.Width;
                float labelHeight = labelSize.Height;

                // padding collects the label's X offset; when Inside labels are used on a
                // horizontal line, the non-opposed case moves it right by the label width.
                if (!isIndexed)
                {
                    if (style != null && !isVertical)
                    {
                        padding += (style.LabelsPosition == BriteZoAxisElementPosition.Inside ? labelWidth : 0);
                        // With Inside labels, the start of a horizontal line moves by the label width
                        // so the line does not run under the label.
                        this.XPosition1 = this.XPosition1 + (style.LabelsPosition == BriteZoAxisElementPosition.Inside ? labelWidth : 0);
                    }
                }
                else
                {
                    // On an opposed axis the shifts go left instead, and also by the width of the
                    // y-axis labels when those are drawn inside.
                    if (style != null && !isVertical)
                    {
                        padding -= (style.LabelsPosition == BriteZoAxisElementPosition.Inside ? labelWidth : 0);
                        this.XPosition1 = this.XPosition1 - (style.LabelsPosition == BriteZoAxisElementPosition.Inside ? labelWidth : 0);
                    }
                    if (yAxis.LabelStyle != null)
                    {
                        padding -= yAxis.LabelStyle.LabelsPosition == BriteZoAxisElementPosition.Inside ? yAxis.AxisLabelsRenderer.GetDesiredSize().Width : 0;
                    }
                }

                // area is the y-axis arrange rectangle moved into chart coordinates. On a normal
                // axis the label's right edge meets the axis's right edge; with area X 0, width
                // 60, label width 50 and stroke 1, padding is 60 - 50 - 0.5 = 9.5.
                if (!isVertical)
                {
                    CGRect area = new CGRect(chart.ChartClipRect.X + yAxis.ArrangeRect.X, chart.ChartClipRect.Y + yAxis.ArrangeRect.Y, yAxis.ArrangeRect.Width, yAxis.ArrangeRect.Height);
                    padding += (float)(isIndexed ? area.X + strokeWidth : (area.X + area.Width) - labelWidth - strokeWidth);
                    // The label is centred vertically on the line, then shifted by the alignment
                    // offset.
                    this.AxisLabelPoint = new PointF(padding, this.YPosition1 - labelHeight / 2 + OnAxisLabelAlignment());
                }
                else
                {
                    // For a vertical line, the label is centred horizontally on it and placed
                    // below the plot, or above it when the axis is opposed, with a half-stroke
                    // gap.
                    this.AxisLabelPoint = new PointF(this.XPosition1 - labelWidth / 2, isIndexed ? rect.Top - labelHeight - strokeWidth : rect.Bottom + strokeWidth);
                }
                AxislabelRect = new RectangleF(AxisLabelPoint, labelSize);
            }

        }

        /// <summary>
        /// Chooses the alignment using the orientation from the last UpdateAnnotation.
        /// </summary>
        internal override void SetTextAlignment(RectangleF rect)
        {
            if (isVertical)
            {
                this.SetVerticalAnnotationTextAlignment(rect);
            }
            else
            {
                this.SetHorizontalAnnotationTextAlignment(rect);
            }
        }

        /// <summary>
        /// Start subtracts half the label height, moving the label toward smaller Y; End adds it;
        /// any other alignment gives 0. A 22-point-high label gives -11 for Start.
        /// </summary>
        internal float OnAxisLabelAlignment()
        {
            float padding = 0;
            if (AxisLabelStyle != null)
            {
                switch (AxisLabelStyle.LabelAlignment)
                {
                    case ChartAxisLabelAlignment.Start:
                    padding -= labelSize.Height / 2;
                    break;

                    case ChartAxisLabelAlignment.End:
                    padding += labelSize.Height / 2;
                    break;
                }

            }
            return padding;
        }

        private void AxisLabelStyle_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Chart == null)
            {
                return;
            }

            // Color changes alter only appearance, so a redraw is enough.
            if (e.PropertyName == "BackgroundColor" || e.PropertyName == "BorderColor" || e.PropertyName == "Color")
            {
                this.InvalidateRenderer();
            }
            else if (e.PropertyName == "Margin" || e.PropertyName == "Font" || e.PropertyName == "LabelFormatter" ||
                     e.PropertyName == "BorderWidth" || e.PropertyName == "LabelsPosition" || e.PropertyName == "CornerRadius" ||
                     e.PropertyName == "MaxWidth" || e.PropertyName == "WrappedLabelAlignment" || e.PropertyName == "LabelAlignment")
            {
                this.UpdateAnnotation();
                this.InvalidateRenderer();
            }
        }

        #endregion

        #region Protected Methods

        /// <inheritdoc/>
        protected internal override void Draw(CGContext context)
        {
            if (this.CoordinateUnit == ChartCoordinateUnit.Pixels)
            {
                // In pixel units nothing is drawn unless both X ends and Y1 are set.
                if ((X1 == null) || (X2 == null) || double.IsNaN(Y1))
                {
                    return;
                }
            }
            // The axis label is drawn only when its text was built in Values mode.
            if (ShowAxisLabel && this.CoordinateUnit == ChartCoordinateUnit.Values && !string.IsNullOrEmpty(AxisLabel))
            {
                var rect = Chart.ActualSeriesClipRect;
                // The label is skipped when YPosition1 falls outside the plot's top and bottom,
                // but the base class still draws the line.
                if ((rect.Top <= YPosition1) && (rect.Bottom >= YPosition1))
                {
                    this.DrawAxisLabelBackground(context, AxislabelRect);
                    DrawAxisLabel(context, this.AxisLabel, AxisLabelPoint.X, AxisLabelPoint.Y);
                }

            }
            // The line and its text are drawn after the axis label, so they paint over the label
            // where they overlap.
            base.Draw(context);
        }

        /// <summary>
        /// Used to draw the axis label.
        /// </summary>
        /// <param name="context">Indicates CGContext</param>
        /// <param name="label">Indicates the axis label to be drawn.</param>
        /// <param name="pointX">Indicates the label's X coordinate.</param>
        /// <param name="pointY">Indicates the label's Y coordinate.</param>
        protected virtual void DrawAxisLabel(CGContext context, string label, double pointX, double pointY)
        {
            var style = AxisLabelStyle;
            var textColor = AxisLabelStyle.TextColor;
            // With no text color set, the color is derived from the background for contrast.
            var color = textColor == null ? ChartUtils.ContrastColor(AxisLabelStyle.BackgroundColor) : textColor;
            var ns = new NSString(label);
            // With MaxWidth set, the wrapping helper draws the text; note that it takes Y before
            // X.
            if (style != null && !double.IsNaN(style.MaxWidth))
            {
                // Draw the Text - Wrapping
                DrawLabel((nfloat)pointY, (nfloat)pointX, style, label);
            }
            else //Draw normal Axis Lable
            {
                UIStringAttributes foreColor = new UIStringAttributes()
                {
                    ForegroundColor = color,
                    Font = AxisLabelStyle.Font
                };
                // The text origin is inset by the left and top margins from the label point.
                ns.DrawString(new CGPoint((nfloat)pointX + AxisLabelStyle.Margin.Left, (nfloat)pointY + AxisLabelStyle.Margin.Top), foreColor);
            }

        }

        /// <summary>
        /// Used to draw the axis label background.
        /// </summary>
        /// <param name="context">Indicates CGContext</param>
        /// <param name="rect">Indicates the rectangle.</param>
        protected virtual void DrawAxisLabelBackground(CGContext context, RectangleF rect)
        {
            var style = AxisLabelStyle;
            var backgroundColor = AxisLabelStyle.BackgroundColor;
            var borderColor = AxisLabelStyle.BorderColor;

            // Nothing is drawn when neither a fill nor a border color is set.
            if ((backgroundColor == null) && (borderColor == null))
            {
                return;
            }

            // A missing fill or border becomes clear, so the plain rectangle still draws the part
            // that is set.
            var fill = backgroundColor == null ? UIColor.Clear : backgroundColor;
            var border = borderColor == null ? UIColor.Clear : borderColor;
            // The shared drawing context is pointed at the current CGContext before any helper
            // draws.
            DrawingContext.Context = context;
            if (style != null)
            {
                // Rounded corners or wrapped text use the dedicated helper, which reads the style
                // itself; otherwise a plain rectangle is drawn with the style's stroke width.
                if (!style.CornerRadius.Equals(ChartCornerRadius.Empty()) || !double.IsNaN(style.MaxWidth))
                {
                    DrawAnnotationAxisLabelBackground(DrawingContext, AxisLabel, rect.X, rect.Y, style);
                }
                else
                {
                    DrawingContext.DrawRectangle((CGRect)rect, fill, border, (nfloat)AxisLabelStyle.StrokeWidth, null);
                }


            }

        }

        #endregion
    }
}
