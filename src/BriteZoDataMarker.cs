/*
 * Holds one series' marker and label settings and draws that series' markers, label backgrounds,
 * labels and connector lines. The drawing methods read per-point values from
 * Series.DataMarkerLabels by index, not from this object's fields. Most setters ignore unchanged
 * values, then either ask the chart to schedule an area update for layout-affecting changes, or
 * just invalidate the series' marker renderer for color and size changes. Marker property changes
 * are also copied onto every existing DataMarkerLabel by RefreshMarker. The internal DrawLabel and
 * DrawLabelBackground overloads store the label style in the shared style field before calling the
 * public virtual ones, which read that field, so the public ones depend on an earlier internal
 * call having set it.
 */
using CoreGraphics;
using Foundation;
using UIKit;
using System;
using System.Drawing;
using System.Linq;

namespace BriteZo.iOS
{
	/// <summary>
	/// Implements class <see cref="BriteZoDataMarker"/> that holds the data marker properties and defines user interactions with the <see cref="BriteZoDataMarker"/>
	/// </summary>
	/// <example>
	/// <code language="C#">
	/// BriteZoDataMarker dataMarker = new BriteZoDataMarker(this.chart.Series[0]);
	/// dataMarker.MarkerType = BriteZoDataMarkerType.Ellipse;
	/// dataMarker.MarkerHeight = 10;
	/// dataMarker.MarkerWidth = 10;
	/// dataMarker.ShowLabel = true;
	/// dataMarker.LabelStyle.LabelPosition = BriteZoDataMarkerLabelPosition.Outer;
	/// dataMarker.LabelContent = BriteZoLabelContent.YValue;
	/// this.chart.Series[0].DataMarker = dataMarker;
	/// </code>
	/// </example>
    public class BriteZoDataMarker
    {
        #region Field Declarations

        FTConnectorLineStyle connectorLineStyle;

        private FTDataMarkerLabelStyle labelStyle;

        private BriteZoLabelContent labelContent;       

        private bool showLabel;

        private bool showMarker;

        /// <summary>
        /// Defaults give a 7 by 7 marker with a 1-point border. The empty colors mean "not set", so
        /// DrawMarker derives the fill from the series instead.
        /// </summary>
        float markerStrokeWidth = 1f;
        UIColor markerStrokeColor = ChartColor.CreateEmtpy();
        UIColor markerColor = ChartColor.CreateEmtpy();
        BriteZoDataMarkerType markerType;
        float markerHeight = 7f;
        float markerWidth = 7f;
        
        /// <summary>
        /// Label style handed in by the most recent internal DrawLabel or DrawLabelBackground call.
        /// The public virtual overloads read margins, position and border width from it.
        /// </summary>
        private FTDataMarkerLabelStyle style;
        private bool useSeriesPalette = true;

        #endregion

        /// <summary>
        /// The label style and connector style are created before their PropertyChanged handlers
        /// are attached, and the connector width and label formatter are set afterwards. The "#.##"
        /// patterns show at most two fraction digits, so 3.14159 displays as 3.14 and -2.5 as -2.5.
        /// </summary>
        public BriteZoDataMarker(FTSeries series)
        {
            Series = series;
            LabelContent = BriteZoLabelContent.YValue;
            LabelStyle = new FTDataMarkerLabelStyle();
            LabelStyle.PropertyChanged += LabelStyle_PropertyChanged;
            ConnectorLineStyle = new FTConnectorLineStyle(this);
            ConnectorLineStyle.PropertyChanged += ConnectorLineStyle_PropertyChanged;
            ConnectorLineStyle.StrokeWidth = 1;
            LabelStyle.LabelFormatter = new Foundation.NSNumberFormatter() { PositiveFormat= "#.##", NegativeFormat= "-#.##", };
        }

        #region Properties
        internal ChartGradientColor GradientColor { get; set; }

        /// <summary>
        /// Position in Series.DataMarkerLabels that both DrawMarker overloads read. It must be a
        /// valid index before drawing.
        /// </summary>
        internal int Index { get; set; }

        public FTSeries Series { get; }

        /// <summary>
        /// Gets or sets the connector style of data point label.
        /// </summary>
        /// <value><see cref="FTConnectorLineStyle"/> class that defines the style of connector lines.</value>
        /// <example>
        /// <code language="C#">
        /// this.chart.Series[0].DataMarker.ConnectorLineStyle.StrokeColor = UIColor.Clear;
        /// </code>
        /// </example>
        public FTConnectorLineStyle ConnectorLineStyle
        {
            get
            {
                return connectorLineStyle;
            }
            internal set
            {
                // The setter is internal, so callers change the connector through the existing
                // style's properties, which raise PropertyChanged.
                if (connectorLineStyle == value)
                    return;

                connectorLineStyle = value;
                OnPropertyChanged(true);
            }
        }

        /// <summary>
        /// Gets the <see cref="FTDataMarkerLabelStyle"/> of the data point labels.
        /// </summary>
        /// <value><see cref="FTDataMarkerLabelStyle"/> class that define the styles of a labels.</value>
        /// <example>
        /// <code language="C#">
        /// this.chart.Series[0].DataMarker.LabelStyle.Color = UIColor.White;
        /// </code>
        /// </example>
        public FTDataMarkerLabelStyle LabelStyle
        {
            get
            {
                return labelStyle;
            }
            internal set
            {
                labelStyle = value;
                OnPropertyChanged(true);
            }
        }

        /// <summary>
        /// Gets or sets the display text of data point label. Gets or sets value which determines the content of the data point labels.
        /// </summary>
        /// <value>The default value is <see cref="BriteZoLabelContent.YValue"/>.</value>
        /// <example>
        /// <code language="C#">
        /// this.chart.Series[0].DataMarker.LabelContent = BriteZoLabelContent.XValue;
        /// </code>
        /// </example>
        public BriteZoLabelContent LabelContent
        {
            get
            {
                return labelContent;
            }
            set
            {
                if (labelContent == value)
                    return;

                labelContent = value;
                OnPropertyChanged(true);                
            }
        }

        public BriteZoDataMarkerType MarkerType
        {
            get
			{
				return markerType;
			}
			set
			{
				if (markerType == value)
					return;

				markerType = value;
				// The new type is copied to every existing label first, and then a layout pass is
				// scheduled because the marker shape can change label placement.
				RefreshMarker();
                OnPropertyChanged(true);                
            }
        }

        internal float MarkerStrokeWidth
        {
            get
            {
                return markerStrokeWidth;
            }
            set
            {
                if (markerStrokeWidth == value)
                    return;

                markerStrokeWidth = value;
                RefreshMarker();                                
                // Size, color and border changes pass false, so the marker renderer is only
                // redrawn and no layout pass is scheduled.
                OnPropertyChanged(false);
            }
        }

        /// <summary>
        /// Public alias of MarkerStrokeWidth. It inherits that setter's equality check, label
        /// refresh and redraw.
        /// </summary>
        public float MarkerBorderWidth
        {
            get
            {
                return (float)MarkerStrokeWidth;
            }
            set
            {
                MarkerStrokeWidth = value;
            }
        }

        /// <summary>
        /// Public alias of MarkerStrokeColor.
        /// </summary>
        public UIColor MarkerBorderColor
        {
            get
            {
                return MarkerStrokeColor;
            }
            set
            {
                MarkerStrokeColor = value;
            }
        }

        internal UIColor MarkerStrokeColor
        {
            get
            {
                return markerStrokeColor;
            }
            set
            {
                if (markerStrokeColor == value)
                    return;

                markerStrokeColor = value;
                RefreshMarker();
                OnPropertyChanged(false);
            }
        }

        public UIColor MarkerColor
        {
            get
            {
                return markerColor;
            }
            set
            {
                if (markerColor == value)
                    return;

                markerColor = value;
                RefreshMarker();
                OnPropertyChanged(false);
            }
        }

		public float MarkerHeight
		{
			get
			{
				return markerHeight;
			}
			set
			{
				if (markerHeight == value)
					return;

				markerHeight = value;
				RefreshMarker();
                OnPropertyChanged(false);
			}
		}

		public float MarkerWidth
		{
			get
			{
				return markerWidth;
			}
			set
			{
				if (markerWidth == value)
					return;

				markerWidth = value;
				RefreshMarker();
                OnPropertyChanged(false);                
            }
        }

        /// <summary>
        /// Gets or sets value to control the visibility of a label.
        /// </summary>
        /// <value>The default value is false.</value>
        /// <example>
        /// <code language="C#">
        /// this.chart.Series[0].DataMarker.ShowLabel = false;
        /// </code>
        /// </example>
        public bool ShowLabel
        {
            get
            {
                return showLabel;
            }
            set
            {
                if (showLabel == value)
                    return;

                showLabel = value;
                OnPropertyChanged(true);                
            }
        }

        /// <summary>
        /// Gets or sets value to control the visibility of a Marker.
        /// </summary>
        /// <value>The default value is false.</value>
        /// <example>
        /// <code language="C#">
        /// this.chart.Series[0].DataMarker.ShowMarker = false;
        /// </code>
        /// </example>
        public bool ShowMarker
        {
            get
            {
                return showMarker;
            }
            set
            {
                if (showMarker == value)
                    return;

                showMarker = value;
                OnPropertyChanged(true);
            }
        }

        /// <summary>
        /// Read by UpdateConnectorLineColor to decide whether a connector with no explicit color
        /// takes the point's series fill color or black.
        /// </summary>
        public bool UseSeriesPalette
        {
            get
            {
                return useSeriesPalette;
            }
            set
            {
                if (useSeriesPalette == value)
                    return;

                useSeriesPalette = value;
                OnPropertyChanged(true);
            }
        }

        /// <summary>
        /// Picks each label's connector color in priority order. It uses the connector StrokeColor
        /// unless that color is empty; otherwise it uses the series fill color for the label's
        /// index when the series' current DataMarker has UseSeriesPalette set, and black when it
        /// does not. Nothing happens without a series or labels.
        /// </summary>
        internal void UpdateConnectorLineColor()
        {
            if (Series == null || Series.DataMarkerLabels == null)
                return;

            foreach (DataMarkerLabel dataMarkerLabel in Series.DataMarkerLabels)
            {
                dataMarkerLabel.ConnectorLineColor = ChartColor.IsEmpty(connectorLineStyle.StrokeColor) ? Series.DataMarker.UseSeriesPalette ? Series.GetFillColor(dataMarkerLabel.Index) : UIColor.Black : connectorLineStyle.StrokeColor;
            }
        }

        /// <summary>
        /// Overwrites the marker type, color, size and border of every existing label with this
        /// object's values, so any earlier per-label values are replaced. Labels created later are
        /// not touched here.
        /// </summary>
        private void RefreshMarker()
        {
            if (Series == null || Series.DataMarkerLabels == null)
                return;

            foreach (DataMarkerLabel dataMarkerLabel in Series.DataMarkerLabels)
            {
                dataMarkerLabel.MarkerType = MarkerType;
                dataMarkerLabel.MarkerColor = MarkerColor;
                dataMarkerLabel.MarkerWidth = MarkerWidth;
                dataMarkerLabel.MarkerHeight = MarkerHeight;
                dataMarkerLabel.MarkerBorderColor = MarkerBorderColor;
                dataMarkerLabel.MarkerBorderWidth = MarkerBorderWidth;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// True schedules a chart area update so positions are recomputed. False only marks the
        /// series' data marker renderer for redisplay.
        /// </summary>
        private void OnPropertyChanged(bool requestLayout)
        {
            if (requestLayout)
            {
                Series?.Chart?.ScheduleUpdateArea();                
            }
            else
            {
                Series?.SeriesDataMarkerRenderer?.SetNeedsDisplay();
            }
            
        }

        /// <summary>
        /// Color changes only need a repaint. Margin, font, padding, position, offsets, angle and
        /// formatter change the label's size or place, so they schedule a layout pass. Any other
        /// property name is ignored.
        /// </summary>
        private void LabelStyle_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(LabelStyle.BackgroundColor) ||
                e.PropertyName == nameof(LabelStyle.BorderColor) ||
                e.PropertyName == nameof(LabelStyle.Color))
            {
                Series?.SeriesDataMarkerRenderer?.SetNeedsDisplay();
            }
            else if (e.PropertyName == nameof(LabelStyle.Margin) || 
                     e.PropertyName == nameof(LabelStyle.Font) || 
                     e.PropertyName == nameof(LabelStyle.LabelPadding) || 
                     e.PropertyName == nameof(LabelStyle.LabelPosition) ||
                     e.PropertyName == nameof(LabelStyle.OffsetX) ||
                     e.PropertyName == nameof(LabelStyle.OffsetY) ||
                     e.PropertyName == nameof(LabelStyle.Angle) ||
                     e.PropertyName == nameof(LabelStyle.LabelFormatter))
            {
                Series?.Chart?.ScheduleUpdateArea();
            }
        }

        private void ConnectorLineStyle_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A line color change first recomputes every label's connector color and then
            // repaints.
            if (e.PropertyName == nameof(ConnectorLineStyle.LineColor))
            {
                UpdateConnectorLineColor();
                Series?.SeriesDataMarkerRenderer?.SetNeedsDisplay();
            }
            else if (e.PropertyName == nameof(ConnectorLineStyle.LineWidth) ||
                     e.PropertyName == nameof(ConnectorLineStyle.Dashes))
            {
                Series?.SeriesDataMarkerRenderer?.SetNeedsDisplay();
            }
            else if (e.PropertyName == nameof(ConnectorLineStyle.ConnectorHeight) ||
                     e.PropertyName == nameof(ConnectorLineStyle.ConnectorRotationAngle))
            {
                Series?.Chart?.ScheduleUpdateArea();
            }
        }

        /// <summary>
        /// Fill color comes from the label's MarkerColor. When that is empty, it comes from the
        /// series gradient sampled at a 0.1-sized rectangle at the label position; range series use
        /// Index % 2, so for example index 5 samples color 1. A null result becomes transparent,
        /// and a marker type not listed draws nothing.
        /// </summary>
        public virtual void DrawMarker(CGContext context, CGRect rect)
        {
            DrawingContext drawContext = new DrawingContext(context);

            DataMarkerLabel dataMarkerLabel = Series.DataMarkerLabels[Index];

            UIColor markerColor = dataMarkerLabel.MarkerColor;
            if (ChartColor.IsEmpty(markerColor))
            {
                int index = Index;
                if (Series is FTRangeSeries)
                    index = Index%2;

                markerColor = Series.GetGradientColor(index, new CGRect(dataMarkerLabel.XPosition, dataMarkerLabel.YPosition, .1d, .1d));

            }
                
            UIColor fillColor = markerColor ?? ChartColor.CreateTransparent();

            UIColor borderColor = dataMarkerLabel.MarkerBorderColor ?? ChartColor.CreateTransparent();
            float strokeWidth = (float)dataMarkerLabel.MarkerBorderWidth;
            
            switch (dataMarkerLabel.MarkerType)
			{
				case BriteZoDataMarkerType.Ellipse:
					drawContext.DrawCircle(rect, fillColor, borderColor, strokeWidth);
                    break;
                case BriteZoDataMarkerType.Cross:
                    drawContext.DrawCross(rect, fillColor, borderColor, strokeWidth);
                    break;
                case BriteZoDataMarkerType.Diamond:
                    drawContext.DrawDiamond(rect, fillColor, borderColor, strokeWidth);
                    break;
                case BriteZoDataMarkerType.Hexagon:
                    drawContext.DrawHexagon(rect, fillColor, borderColor, strokeWidth);
                    break;
                case BriteZoDataMarkerType.HorizontalLine:
                    drawContext.DrawHorizontalLine(rect, fillColor, borderColor, strokeWidth);
                    break;
                case BriteZoDataMarkerType.InvertedTriangle:
                    drawContext.DrawInvertedTriangle(rect, fillColor, borderColor, strokeWidth);
                    break;
                case BriteZoDataMarkerType.Pentagon:
                    drawContext.DrawPentagon(rect, fillColor, borderColor, strokeWidth);
                    break;
                case BriteZoDataMarkerType.Plus:
                    drawContext.DrawPlus(rect, fillColor, borderColor, strokeWidth);
                    break;
                case BriteZoDataMarkerType.Square:
                    drawContext.DrawRectangle(rect, fillColor, borderColor, strokeWidth);
                    break;
                case BriteZoDataMarkerType.Triangle:
                    drawContext.DrawTriangle(rect, fillColor, borderColor, strokeWidth);
                    break;
                case BriteZoDataMarkerType.VerticalLine:
                    drawContext.DrawVerticalLine(rect, fillColor, borderColor, strokeWidth);
                    break;
                default:
                    break;
			}
		}

        /// <summary>
        /// Used to draw the markers on the chart.
        /// </summary>
        /// <param name="context">Used to draw the marker.</param>
        /// <param name="centerX">x-position of the marker.</param>
        /// <param name="centerY">y-position of the marker.</param>
        public virtual void DrawMarker(CGContext context, double centerX, double centerY)
        {
            DataMarkerLabel dataMarkerLabel = Series.DataMarkerLabels[Index];

            // Centers the marker on the point, for example a 7 by 7 marker at (100, 50) gives the
            // rectangle (96.5, 46.5, 7, 7).
            var rect = new CGRect(centerX - (dataMarkerLabel.MarkerWidth / 2), centerY - (dataMarkerLabel.MarkerHeight / 2),
                dataMarkerLabel.MarkerWidth, dataMarkerLabel.MarkerHeight);
            DrawMarker(context, rect);
        }

        /// <summary>
        /// Saves the graphics state, lays out and optionally rotates the label, fills its
        /// background, lets the series draw the text, and restores the state. Restoring also undoes
        /// the rotation transform.
        /// </summary>
        internal void DrawLabel(CGContext Context, string label, float xPos, float yPos, UIColor fillColor, int index)
        {
            Context.SaveState();

            DataMarkerLabel dataMarkerLabel = Series.DataMarkerLabels[index];
            var actualLabelStyle = dataMarkerLabel.ActualLabelStyle;

            SizeF labelSize = actualLabelStyle.MeasureLabel(label);
            // Centers the label on the point, then shifts it by half the difference of opposite
            // margins. For example, a 40-wide label at x = 100 with left margin 4 and right margin
            // 2 starts at 100 - 20 + 2 - 1 = 81.
            var rect = new CGRect(xPos - (labelSize.Width / 2) + actualLabelStyle.Margin.Left / 2 - (actualLabelStyle.Margin.Right / 2),
                yPos - (labelSize.Height / 2) + actualLabelStyle.Margin.Top / 2 - (actualLabelStyle.Margin.Bottom / 2), labelSize.Width, labelSize.Height);
            if(Series is FTPolarRadarSeriesBase)
            {
                // Polar and radar labels start at the given point instead, and DrawLabelBackground
                // then adjusts this rectangle for margins.
                rect = new CGRect(xPos, yPos, labelSize.Width, labelSize.Height);
            }

			if (actualLabelStyle.Angle != 0)
            {
				CGSize size = labelSize;
				CGSize rotatedSize = ChartUtils.GetRotatedSize(ChartUtils.ConvertSizeF(size), (float)actualLabelStyle.Angle);
				float verticalDiff = (float)(rotatedSize.Height - size.Height) / 2;
				float horizontalDiff = (float)(rotatedSize.Width - size.Width) / 2;

                bool isCenter = actualLabelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Center;
                bool isInner = actualLabelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Inner;

                // The rotated bounding box is larger than the label, and this offset pushes the
                // label by half the growth. Inner moves one way, Center not at all, and any other
                // position the opposite way. For example, heights of 20 and 30 give verticalDiff
                // 5, which becomes 5 for Inner and -5 for Outer.
                float vDiff = isInner ? verticalDiff : (isCenter ? 0f : -verticalDiff);
                float hDiff = isInner ? (-horizontalDiff) : (isCenter ? 0f : horizontalDiff);

                RotateDataMarkerLabelWithContext(Context, vDiff, hDiff, rect, labelSize, actualLabelStyle);
			}

            UIColor borderColor = actualLabelStyle.BorderColor ?? UIColor.Clear;
            // A null fill uses the same series gradient lookup as markers, including the Index % 2
            // rule for range series, and falls back to transparent.
            if (fillColor == null)
            {
                int colorIndex = index;
                if (Series is FTRangeSeries)
                    colorIndex = index % 2;

                fillColor =  Series.GetGradientColor(colorIndex, new CGRect(dataMarkerLabel.XPosition, dataMarkerLabel.YPosition, .1d, .1d)) ?? ChartColor.CreateTransparent();
            }

            DrawLabelBackground(Context, rect, fillColor, borderColor, actualLabelStyle);            
            Series.DrawLabel(new NSString (label), Context, xPos, yPos, index);

            Context.RestoreState();            
        }

        /// <summary>
        /// Used to draw the labels on the chart.
        /// </summary>
        /// <param name="label">Text for the label.</param>
        /// <param name="context">Used to draw the label.</param>
        /// <param name="pointX">x-position of the label.</param>
        /// <param name="pointY">y-position of the label.</param>        
        public virtual void DrawLabel(NSString label, CGContext context, double pointX, double pointY)
        {
            // For polar and radar series with a non-center position, the point moves by half the
            // sum of each margin pair before drawing. For example, all margins at 4 move it by 4
            // on both axes.
            if (Series is FTPolarRadarSeriesBase)
            {
                if (style.LabelPosition != BriteZoDataMarkerLabelPosition.Center)
                {
                    pointX += (double)style.Margin.Left / 2.0 + (double)style.Margin.Right / 2.0;
                    pointY += (double)style.Margin.Top / 2.0 + (double)style.Margin.Bottom / 2.0;

                        Rectangle rect = (Rectangle)CGRect.Empty;
                        LabelStyle.DrawLabel(new DrawingContext(context), label, (float)pointX, (float)pointY, (CGRect)rect, (float)style.Margin.Left, (float)style.Margin.Top, (float)style.Margin.Right, (float)style.Margin.Bottom, style);                    
                    return;
                }
            }

            LabelStyle.DrawLabel(new DrawingContext(context), label, (float)pointX, (float)pointY, style);        
        }

        /// <summary>
        /// Stores the style for the public overload, which reads it through the style field rather
        /// than a parameter.
        /// </summary>
        internal void DrawLabel(FTDataMarkerLabelStyle actualLabelStyle, NSString label, CGContext context, double pointX, double pointY)
        {
            style = actualLabelStyle;
            DrawLabel(label, context, pointX, pointY);
        }

        /// <summary>
        /// Method that draw the background of the data point label.
        /// </summary>
        /// <param name="context">Used to draw the label background.</param>
        /// <param name="rect">X,Y, Width and Height of the label.</param>
        /// <param name="color">Represents the color of the label.</param>
        /// <param name="borderColor">Represents the border color of the label.</param>
        public virtual void DrawLabelBackground(CGContext context, CGRect rect, UIColor color, UIColor borderColor)
        {
            // Nothing is drawn if the context, border color or fill color is null.
            if (context == null || borderColor == null || color == null)
                return;
            
            context.SaveState();            
            if (Series is FTPolarRadarSeriesBase)
            {
                // Polar and radar backgrounds grow by the margins; for example, a 40 by 20 label
                // with margins of 4 becomes 48 by 28. Non-center positions shift back by half the
                // margins, and Center recenters the rectangle on its original origin, for example
                // x moves left by 24.
                rect.Height += style.Margin.Bottom + style.Margin.Top;
                rect.Width += style.Margin.Right + style.Margin.Left;                
                if (style.LabelPosition != BriteZoDataMarkerLabelPosition.Center)
                {
                    rect.X = rect.X - style.Margin.Left / 2 - style.Margin.Right / 2;
                    rect.Y = rect.Y - style.Margin.Top / 2 - style.Margin.Bottom / 2;
                }
                else
                {
                    rect.X -= rect.Width / 2;
                    rect.Y -= rect.Height / 2;
                }
            }

            context.SetStrokeColor(borderColor.CGColor);
            // Border width comes from the stored style, so the internal overload must have set it
            // first.
            context.SetLineWidth(style.BorderWidth);
            context.SetFillColor(color.CGColor);
            context.AddRect(rect);
            context.DrawPath(CGPathDrawingMode.FillStroke);
            context.RestoreState();
        }

        internal void DrawLabelBackground(CGContext context, CGRect rect, UIColor color, UIColor borderColor, FTDataMarkerLabelStyle actualLabelStyle)
        {
            style = actualLabelStyle;
            DrawLabelBackground(context, rect, color, borderColor);
        }

        /// <summary>
        /// Method that draw the line that connect the data point with their label.
        /// </summary>
        /// <param name="context">Used to draw the connector line.</param>
        /// <param name="startPointX">x-position of the connector line's start.</param>
        /// <param name="startPointY">y-position of the connector line's start.</param>
        /// <param name="endPointX">x-position of the connector line's end.</param>
        /// <param name="endPointY">y-position of the connector line's end.</param>
        /// <param name="lineColor">Represents the color of the line.</param>
        public virtual void DrawConnectorLine(CGContext context, double startPointX, double startPointY, double endPointX, double endPointY, UIColor lineColor)
        {
            // Nothing is drawn without a context or a color. Saving and restoring the state keeps
            // the width and dash settings from affecting later drawing.
            if (context == null || lineColor == null)
                return;

            context.SaveState();
            context.SetStrokeColor(lineColor.CGColor);
            context.SetLineWidth((float)ConnectorLineStyle.StrokeWidth);

            if (ConnectorLineStyle.Dashes != null)
            {
                var dashes = ChartUtils.NSArrayTonfloat(connectorLineStyle.Dashes);
                // The dash pattern always starts at phase 0.
                context.SetLineDash(0, dashes, dashes.Length);
            }

            context.MoveTo((float)startPointX, (float)startPointY);
            context.AddLineToPoint((float)endPointX, (float)endPointY);
            context.StrokePath();
            context.RestoreState();
        }

        /// <summary>
        /// Rotates the context about the label's center. It translates to the center, rotates by
        /// the style angle converted from degrees to radians, and translates back. The first
        /// translation adds the horizontal offset for transposed series and the vertical offset
        /// otherwise, which moves the rotated label along the matching axis.
        /// </summary>
        void RotateDataMarkerLabelWithContext(CGContext ctx, float verticalDiff, float horizontalDiff, CGRect rect, SizeF labelSize, FTDataMarkerLabelStyle actualLabelStyle)
        {
            nfloat yPosition = rect.Y;
            nfloat xPosition = rect.X;
            CGAffineTransform transform = CGAffineTransform.MakeRotation((float)ChartUtils.AngleToRadians((float)actualLabelStyle.Angle));
            if (Series.IsActualTransposed)
                ctx.ConcatCTM(CGAffineTransform.MakeTranslation(xPosition + (nfloat)labelSize.Width / 2 + horizontalDiff, yPosition + (nfloat)(labelSize.Height / 2)));
            else
                ctx.ConcatCTM(CGAffineTransform.MakeTranslation(xPosition + (nfloat)(labelSize.Width) / 2, yPosition + (nfloat)labelSize.Height / 2 + verticalDiff));
            ctx.ConcatCTM(transform);
            ctx.ConcatCTM(CGAffineTransform.MakeTranslation(-(xPosition + (nfloat)(labelSize.Width) / 2), -(yPosition + (nfloat)(labelSize.Height) / 2)));
        }        
        #endregion
    }
}
