using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using CoreGraphics;
using Foundation;
using UIKit;
using BriteZo.iOS;

#if ENABLE_CANVAS || __ANDROID__
using IGRAPHICSCONTEXT = System.Object;
using INSOBJECT = System.Object;
using IUICOLOR = System.Object;
using IUIEDGEINSETS = System.Object;
using SKARR = System.Object;
using SKNSR = System.Object;
using SKPOINT = System.Object;
using SKRECT = System.Object;
using UIRECT = System.Object;
#else
using IGRAPHICSCONTEXT = CoreGraphics.CGContext;
using INSOBJECT = Foundation.NSObject;
using IUICOLOR = UIKit.UIColor;
using IUIEDGEINSETS = UIKit.UIEdgeInsets;
using SKARR = Foundation.NSArray;
using SKNSR = Foundation.NSString;
using SKPOINT = CoreGraphics.CGPoint;
using SKRECT = CoreGraphics.CGRect;
using UIRECT = CoreGraphics.CGRect;
#endif

namespace BriteZo.iOS
{
	/// <summary>
	/// Represents a strip line of a chart axis.
	/// </summary>
    public class BriteZoStripLine 
	{
        #region Fields

        private double actualRepeatuntil = Double.NaN;
        private double actualStart = Double.NaN;
        private double actualSegmentStart = Double.NaN;
        private double actualSegmentEnd = Double.NaN;

        /// <summary>
        /// Indicates whether segmented strip line is enabled or not.
        /// </summary>
        private bool segmented;

        /// <summary>
        /// Holds the text of the label.
        /// </summary>
        private string text = null;

        /// <summary>
        /// Specifies the strip line label style.
        /// </summary>
        private FTStripLineLabelStyle labelStyle;

        /// <summary>
        /// Stroke width of the strip line.
        /// </summary>
        private float strokeWidth;

        /// <summary>
        /// Width of the strip line
        /// </summary>
        private double width;

        /// <summary>
        /// Specifies the periodic value to repeat the strip line.
        /// </summary>
        private double repeatEvery;

        private UIColor strokeColor = ChartUtils.OnPlatform(ChartColor.CreateTransparent(), ChartColor.CreateEmtpy(), ChartColor.CreateTransparent());
        private UIColor fillColor = ChartColor.CreateColor(221, 221, 221, 229);

        /// <summary>
        /// The corner radius of the strip line.
        /// </summary>
        private float cornerRadius;

        private bool visible = true;

        /// <summary>
        /// Indicates whether the width of the stripline is in pixel.
        /// </summary>
        private bool isPixelWidth;
        private DrawingContext drawing = new DrawingContext();
        private INSOBJECT segmentStartValue;
        private INSOBJECT segmentEndValue;
        private Foundation.NSString segmentAxisName;
        private Foundation.NSArray borderDashes = null;
        #endregion
        #region Internal Properties

        internal FTAxis Axis { get; set; }

        internal double ActualRepeatUntil
        {
            get { return this.actualRepeatuntil; }
            set
            {
                if (actualRepeatuntil == value)
                {
                    return;
                }
                this.actualRepeatuntil = value;
                this.UpdateStripLine();
                this.OnPropertyChanged();
            }
        }
        internal double ActualStart
        {
            get { return this.actualStart; }
            set
            {
                if (this.actualStart == value)
                {
                    return;
                }
                this.actualStart = value;
                this.UpdateStripLine();
                this.OnPropertyChanged();
            }
        }
        internal double ActualSegmentStart
        {
            get { return this.actualSegmentStart; }
            set
            {
                if (actualSegmentStart == value)
                {
                    return;
                }
                actualSegmentStart = value;
                this.UpdateStripLine();
                this.OnPropertyChanged();
            }
        }
        internal double ActualSegmentEnd
        {
            get { return this.actualSegmentEnd; }
            set
            {
                if (actualSegmentEnd == value)
                {
                    return;
                }
                actualSegmentEnd = value;
                this.UpdateStripLine();
                this.OnPropertyChanged();
            }
        }
        internal bool Segmented
        {
            get { return this.segmented; }
            set
            {
                if (this.segmented == value)
                {
                    return;
                }
                this.segmented = value;
                this.UpdateStripLine();
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the text to be usedin strip line.
        /// </summary>
        public string Text
        {
            get { return this.text; }
            set
            {
                if (this.text == value)
                {
                    return;
                }
                this.text = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="FTStripLineLabelStyle"/> of strip line text.
        /// </summary>
        public FTStripLineLabelStyle LabelStyle
        {
            get { return this.labelStyle; }
            internal set
            {
                if (this.labelStyle == value)
                {
                    return;
                }
                this.labelStyle = value;
            }
        }

        /// <summary>
        /// Gets or sets the stroke width of the strip line.
        /// </summary>
        internal float StrokeWidth
        {
            get { return this.strokeWidth; }
            set
            {
                if (this.strokeWidth == value)
                {
                    return;
                }
                this.strokeWidth = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the width of the strip line.
        /// </summary>
        public double Width
        {
            get { return this.width; }
            set
            {
                if (this.width == value)
                {
                    return;
                }
                this.width = value;
                this.UpdateStripLine();
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the periodic value to repeat the strip line.
        /// </summary>
        public double RepeatEvery
        {
            get { return this.repeatEvery; }
            set
            {
                if (this.repeatEvery == value)
                {
                    return;
                }
                this.repeatEvery = value;
                this.UpdateStripLine();
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the border color of the strip line.
        /// </summary>
        internal IUICOLOR StrokeColor
        {
            get { return this.strokeColor; }
            set

            {
                if (this.strokeColor == value)
                {
                    return;
                }
                this.strokeColor = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the background color of the strip line.
        /// </summary>
        internal IUICOLOR FillColor
        {
            get { return this.fillColor; }
            set
            {
                if (this.fillColor == value)
                {
                    return;
                }
                this.fillColor = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the corner radius of the strip line.
        /// </summary>
        public float CornerRadius
        {
            get { return this.cornerRadius; }
            set
            {
                if (this.cornerRadius == value)
                {
                    return;
                }
                this.cornerRadius = value;
                this.OnPropertyChanged();
            }
        }

        #endregion
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="BriteZoStripLine"/> class.
		/// </summary>
        public  BriteZoStripLine()
        {
            this.LabelStyle = new FTStripLineLabelStyle();
            this.LabelStyle.PropertyChanged += LabelStyle_PropertyChanged;
            StrokeWidth = 2.0f;
            this.StripRects = new List<CGRect>();
            this.StripStartArray = new List<object>();
        }

        void LabelStyle_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var chart = this.Axis?.Chart as BriteZo;
            chart?.StripLinesLayer?.SetNeedsDisplay();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Gets the actual width of next strip line since it depends upon axis range
        /// </summary>
        /// <param name="startStrip">Start value of the current strip line</param>
        /// <returns>Width of the strip line w.r.t axis range</returns>
        protected virtual double GetActualWidth(double startStrip)
        {
            return 0;
        }

        /// <summary>
        /// Gets the actual period strip line since it depends upon axis range
        /// </summary>
        /// <returns>Actual period strip line w.r.t axis range</returns>
        protected virtual double GetActualPeriodStrip()
        {
            return 0;
        }

        /// <summary>
        /// Method invokes while property changed performs.
        /// </summary>
        protected internal virtual void OnPropertyChanged()
        {
            BriteZo chart = (BriteZo)this.Axis?.Chart;
            chart?.StripLinesLayer?.SetNeedsDisplay();
        }

        /// <summary>
        /// Convert object to double value
        /// </summary>
        /// <param name="value">Object value</param>
        /// <returns>Converted double value from object</returns>
        private static double ConvertToDouble(object value)
        {
            double val;
            if (double.TryParse(value.ToString(), out val))
            {
                return Convert.ToDouble(value.ToString());
            }
            return ((DateTime)value).ToOADate();
        }

        #endregion
        #region Public Property
        /// <summary>
        /// Gets or sets the width of the strip in pixel.  
        /// </summary> 
        public bool IsPixelWidth
        {
            get { return this.isPixelWidth; }
            set
            {
                if(this.isPixelWidth == value)
                {
                    return;
                }
                this.isPixelWidth = value;
                this.UpdateStripLine();
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the background color of the strip line.  
        /// </summary> 
        public IUICOLOR BackgroundColor
        {
            get { return this.FillColor; }
            set { this.FillColor = value; }
        }

        /// <summary>
        /// Gets or sets the border color of the strip line.  
        /// </summary> 
        public IUICOLOR BorderColor
        {
            get { return this.StrokeColor; }
            set { this.StrokeColor = value; }
        }

        /// <summary>
        /// Gets or sets the border width of the strip line.  
        /// </summary>  
        public float BorderWidth
        {
            get { return this.StrokeWidth; }
            set { this.StrokeWidth = value; }
        }

        /// <summary>
        /// Gets or sets actual segment start value of the strip line.  
        /// </summary>        
        public INSOBJECT SegmentStartValue
        {
            get
            {
                return this.segmentStartValue;
            }
            set
            {
                if (this.segmentStartValue == value)
                {
                    return;
                }
                this.segmentStartValue = value;
                this.ActualSegmentStart = this.segmentStartValue == null ? Double.NaN : ChartUtils.NSObjectToDouble(this.segmentStartValue);
            }
        }

        /// <summary>
        /// Gets or sets actual segment end value of the strip line.  
        /// </summary>   
        public INSOBJECT SegmentEndValue
        {
            get
            {
                return this.segmentEndValue;
            }
            set
            {
                if (this.segmentEndValue == value)
                {
                    return;
                }
                this.segmentEndValue = value;
                this.ActualSegmentEnd = this.segmentEndValue == null ? Double.NaN : ChartUtils.NSObjectToDouble(this.segmentEndValue);
            }
        }

        /// <summary>
        /// Gets or sets the axis name to display the strip line with segmented region.  
        /// </summary>
        public SKNSR SegmentAxisName
        {
            get
            {
                return (this.segmentAxisName);
            }
            set
            {
                if (this.segmentAxisName == value)
                {
                    return;
                }

                this.segmentAxisName = value;
                UpdateStripLine();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether segmented strip line is enabled or not.  
        /// </summary>
        public bool EnableSegmentStripLine
        {
            get { return this.Segmented; }
            set { this.Segmented = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the strip lines should be visible or not.  
        /// </summary>   
        public bool Visible
        {
            get { return this.visible; }
            set
            {
                if (this.visible == value)
                {
                    return;
                }
                this.visible = value;
                UpdateStripLine();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets Collection of stroke dash array which determines whether the border stroke should be dotted or straight lines.  
        /// </summary> 
        public Foundation.NSArray BorderDashes
        {
            get { return borderDashes; }
            set
            {
                borderDashes  = value;
                OnPropertyChanged();
            }
        }

        internal BriteZo Chart { get; set; }
        internal List<CGRect> StripRects { get; set; }

        internal List<object> StripStartArray { get; set; }
        #endregion
        #region Public Methods
        /// <summary>
        /// Update the strip line.
        /// </summary>
        public void UpdateStripLine()
        {
            if (Axis == null)
            {
                return;
            }

            var range = Axis.VisibleRange;
            this.StripRects.Clear();
            this.StripStartArray.Clear();

            if (range.IsEmpty || !this.Visible)
            {
                return;
            }

            var startStrip = ActualStart;
            var width = this.Width;

            if (double.IsNaN(startStrip) || Double.IsNaN(width))
            {
                return;
            }
            double repeatUntil = this.ActualRepeatUntil;
            var actualRepeatEvery = this.RepeatEvery;
            var segmentAxis = this.GetSegmentAxis();
            var repeatAxisEnd = (double.IsNaN(repeatUntil) || repeatUntil == 0) ? range.End : repeatUntil;
            var axisStrip = System.Math.Abs(actualRepeatEvery);
            var axisDate = DateTime.FromOADate(startStrip);
            var rect = segmentAxis != null ? (CGRect)segmentAxis.ArrangeRect : CGRect.Empty;
            var strip = startStrip;
            bool condition;
            do
            {
                CGRect stripLineRect = CGRect.Empty;
                if (!this.Axis.IsVertical)
                {
                    double startPos = Axis.ValueToPoint(strip);
                    double endPos = 0;
                    this.CalculateHorizontalStripLinePosition(ref startPos, ref endPos, strip, width);
                    if (Segmented)
                    {
                        if (Double.IsNaN(ActualSegmentStart) && Double.IsNaN(ActualSegmentEnd))
                        {
                            return;
                        }

                        var segmentStart = !double.IsNaN(ActualSegmentStart) ? ActualSegmentStart :  segmentAxis.VisibleRange.Start;
                        var segmentEnd = !double.IsNaN(ActualSegmentEnd) ? ActualSegmentEnd :  segmentAxis.VisibleRange.End;
                        if (Double.IsNaN(segmentStart) || Double.IsNaN(segmentEnd))
                        {
                            return;
                        }
                        var y1 = segmentAxis.ValueToPoint(segmentStart);
                        var y2 = segmentAxis.ValueToPoint(segmentEnd);
                        stripLineRect = new CGRect(startPos, y2, endPos - startPos, y1 - y2);
                    }
                    else
                    {
                        stripLineRect = new CGRect(startPos, 0, endPos - startPos, rect.Height);
                    }
                }
                else
                {
                    double startPos = Axis.ValueToPoint(strip);
                    double endPos = 0;
                    this.CalculateVerticalStripLinePosition(ref startPos, ref endPos, strip, width);
                    if (Segmented)
                    {
                        if (Double.IsNaN(ActualSegmentStart) && Double.IsNaN(ActualSegmentEnd))
                        {
                            return;
                        }
                        var segmentStart = !double.IsNaN(ActualSegmentStart) ? ActualSegmentStart : segmentAxis.VisibleRange.Start;
                        var segmentEnd = !double.IsNaN(ActualSegmentEnd) ? ActualSegmentEnd : segmentAxis.VisibleRange.End;

                        if (Double.IsNaN(segmentStart) || Double.IsNaN(segmentEnd))
                        {
                            return;
                        }

                        var x1 = segmentAxis.ValueToPoint(segmentStart);
                        var x2 = segmentAxis.ValueToPoint(segmentEnd);
                        stripLineRect = new CGRect(x1, startPos, x2 - x1, endPos - startPos);
                    }
                    else
                    {
                        stripLineRect = new CGRect(0, startPos, rect.Width, endPos - startPos);
                    }
                }
                this.StripRects.Add(stripLineRect);
                this.StripStartArray.Add(strip);
                if (!(double.IsNaN(repeatUntil)) && repeatUntil < startStrip)
                {
                    if (this is BriteZoDateTimeStripLine)
                    {
                        strip = ConvertToDouble(((BriteZoDateTimeStripLine)this).GetsPeriodStrip(strip, -1));
                        axisStrip = (axisStrip >= 1) ? axisStrip : 0;
                    }
                    else
                    {
                        strip -= axisStrip;
                    }
                    condition = strip > repeatAxisEnd;
                }
                else
                {
                    if ((this.Axis is FTDateTimeAxis))
                    {
                        strip = ConvertToDouble(((BriteZoDateTimeStripLine)this).GetsPeriodStrip(strip));
                        axisStrip = (axisStrip >= 1) ? axisStrip : 0;
                    }
                    else
                    {
                        strip += axisStrip;
                    }

                    condition = strip < repeatAxisEnd;
                }

            } while ((axisStrip != 0) & condition);
        }

        /// <summary>
        /// Gets the segmentation axis.
        /// </summary>
        /// <returns></returns> 
        private FTAxis GetSegmentAxis()
        {
            if (this.SegmentAxisName != null && this.SegmentAxisName.Length != 0)
            {
                foreach (var axis in Axis.Chart.Axes)
                {
                    if (axis.Name != null && axis.Name.Equals(this.SegmentAxisName))
                    {
                        return axis;
                    }
                }
                if (Axis.AssociatedAxes.Count > 0)
                {
                    return Axis.AssociatedAxes[0];
                }
            }
            else
            {
                if (Axis.AssociatedAxes.Count > 0)
                {
                    return Axis.AssociatedAxes[0];
                }
                else if (Axis.Chart != null)
                {
                    return Axis == Axis.Chart.SecondaryAxis ? Axis.Chart.PrimaryAxis : Axis.Chart.SecondaryAxis;
                }
            }
            return null;
        }

        /// <summary>
        /// Calculates the horizontal strip line position.
        /// </summary>
        /// <param name="x1">Start position of the strip line.</param>
        /// <param name="x2">End position of the strip line.</param>
        /// <param name="startStrip">Start value of the strip line.</param>
        /// <param name="Width">Width of the strip line.</param> 
        private void CalculateHorizontalStripLinePosition(ref double x1, ref double x2, double startStrip, double Width)
        {
            var range = this.Axis.VisibleRange;
            double temp;
            if (this.IsPixelWidth)
            {
                x2 = x1 + Width;
            }
            else
            {
                double end = !(this.Axis is FTDateTimeAxis) ? (startStrip + Width) :
                    ConvertToDouble(DateTime.FromOADate(((BriteZoDateTimeStripLine)this).GetWidth(startStrip)));

                if (end < range.Start && startStrip > range.End)
                {
                    return;
                }

                double dif = (startStrip < range.End) ? ((end > range.End) ? (range.End) : end) : ((end > range.End) ? end : range.End);

                x2 = Axis.ValueToPoint(dif);
            }

            if (x1 > x2)
            {
                temp = x1;
                x1 = x2;
                x2 = temp;
            }
        }

        /// <summary>
        /// Calculates the vertical strip line position.
        /// </summary>
        /// <param name="y1">Start position of the strip line.</param>
        /// <param name="y2">End position of the strip line.</param>
        /// <param name="startStrip">Start value of the strip line.</param>
        /// <param name="Width">Width of the strip line.</param> 
        private void CalculateVerticalStripLinePosition(ref double y1, ref double y2, double startStrip, double Width)
        {
            var range = this.Axis.VisibleRange;
            double temp;
            if (this.IsPixelWidth)
            {
                y2 = y1 - Width;
            }
            else
            {
                double end = !(this.Axis is FTDateTimeAxis) ? (startStrip + Width) :
                    ConvertToDouble(DateTime.FromOADate(((BriteZoDateTimeStripLine)this).GetWidth(startStrip)));

                if (end < range.Start && startStrip > range.End)
                {
                    return;
                }

                double dif = (startStrip < range.End) ? ((end > range.End) ? (range.End) : end) : ((end > range.End) ? end : range.End);

                y2 = Axis.ValueToPoint(dif);
            }

            if (y1 > y2)
            {
                temp = y1;
                y1 = y2;
                y2 = temp;
            }
        }
        #endregion

        /// <summary>
        /// Draws a strip line.
        /// </summary>
        /// <param name="context">CGContext</param>
        public void DrawInContext(CoreGraphics.CGContext context)
        {
            UIKit.UIGraphics.PushContext(context);
            if (this.Axis.Chart.AreaType == ChartAreaType.Cartesian)
            {
                for (int i = 0; i < this.StripRects.Count; i++)
                {
                    CGRect previousRect = this.StripRects[i];
                    this.DrawInRect(previousRect);
                    if (this.Text != null && Text.Length > 0)
                    {
                        this.DrawLabel(new NSString(Text), previousRect);
                    }
                }
            }
            else if (Axis.Chart.AreaType == ChartAreaType.Polar)
            {
                for (int i = 0; i < this.StripRects.Count; i++)
                {
                    CGRect rect = this.StripRects[i];
                    if ((this.Width + (double)this.StripStartArray[i]) <= (this.Axis.ActualRange.End))
                    {
                        if (this.Axis.IsVertical)
                        {
                            var layout = Axis.Chart.AxisRenderer.AxisLayout;
                            rect.Y += (Axis.Chart as BriteZo).PolarSeriesCenter.Y - Axis.DesiredSize.Height;

                            this.DrawPolarCircularStripLineInRect(rect);
                        }
                        else
                        {
                            if (!(this is BriteZoDateTimeStripLine))
                            {
                                this.DrawPolarVerticalStripLineInRect(rect, (double)this.StripStartArray[i]);
                            }
                        }
                    }
                }
            }

            UIKit.UIGraphics.PopContext();
        }

        /// <summary>
        /// Draw the strip in the specified rect,
        /// </summary>
        /// <param name="rect">Rectangle</param>
        public virtual void DrawInRect(CGRect rect)
        {
			drawing.Context = UIGraphics.GetCurrentContext();
            drawing.DrawRoundedRect(rect, this.FillColor, this.StrokeColor, this.StrokeWidth, BorderDashes, new ChartCornerRadius(this.CornerRadius), null);
        }

        /// <summary>
        /// Draws the vertical strip line in the given rect.
        /// </summary>
        /// <param name="rect">Strip line rect.</param>
        /// <param name="startStrip">Strip line start position.</param> 
        private void DrawPolarVerticalStripLineInRect(CGRect rect, double startStrip)
        {
            object endStrip;
            double width = this.Width;
            double end = startStrip + width;
            var context = UIGraphics.GetCurrentContext();
            context.SaveState();
            context.SetStrokeColor(this.StrokeColor.CGColor);
            context.SetLineWidth(this.StrokeWidth);
            context.SetFillColor(this.FillColor.CGColor);
            var series = this.Axis.Chart.Series[0] as FTPolarRadarSeriesBase;
            nfloat radius = this.Axis.AssociatedAxes[0].DesiredSize.Height;
            var center = this.Axis.Chart.AxisRenderer.AxisLayout;
            var centerPosition = (this.Axis.Chart as BriteZo).PolarSeriesCenter;
            double scaleEndAngle = this.Axis.AssociatedAxes[0].Inversed ? this.Axis.AssociatedAxes[0].VisibleRange.Start : this.Axis.AssociatedAxes[0].VisibleRange.End;
            float startX1 = series.TransformToVisibleX(startStrip, scaleEndAngle);
            float startY1 = series.TransformToVisibleY(startStrip, scaleEndAngle);
            endStrip = (end <= this.Axis.VisibleRange.End) ? end : this.Axis.VisibleRange.End;
            float endX1 = series.TransformToVisibleX((double)endStrip, scaleEndAngle);
            float endY1 = series.TransformToVisibleY((double)endStrip, scaleEndAngle);
            if (series is FTPolarSeries)
            {
                if (startStrip > (double)endStrip)
                {
                    double temp = startX1;
                    startX1 = endX1;
                    endX1 = (float)temp;
                    temp = startY1;
                    startY1 = endY1;
                    endY1 = (float)temp;
                }
                if (this.Axis.Inversed)
                {
                    double temp1 = startX1;
                    startX1 = endX1;
                    endX1 = (float)temp1;
                    temp1 = startY1;
                    startY1 = endY1;
                    endY1 = (float)temp1;
                }
            }
            float startAngle = (float)(Math.Atan2(startY1 - (double)centerPosition.Y, startX1 - (double)centerPosition.X));
            float endAngle = (float)Math.Atan2(endY1 - (double)centerPosition.Y, endX1 - (double)centerPosition.X);
            float fStartAngle = (float)(startAngle * 180.0 / Math.PI) % 360;
            float fEndAngle = (float)(endAngle * 180.0 / Math.PI) % 360;
            float startAnglenFloat = ((float)ChartUtils.AngleToRadians(fStartAngle));
            float endAnglenFloat = ((float)ChartUtils.AngleToRadians(fEndAngle));
            if (this.BorderDashes != null)
            {
                context.SetLineDash(0, ChartUtils.NSArrayTonfloat(this.BorderDashes));
            }
            if (series is FTPolarSeries)
            {
                context.MoveTo((nfloat)centerPosition.X, (nfloat)centerPosition.Y);
                context.AddLineToPoint(startX1, startY1);
                context.AddArc((nfloat)centerPosition.X, (nfloat)centerPosition.Y, radius, startAnglenFloat, endAnglenFloat, false);
                context.ClosePath();
                context.DrawPath(CGPathDrawingMode.FillStroke);
            }
            else if (series is FTRadarSeries)
            {
                int intervel = (int)this.Axis.VisibleInterval;
                int position = 0;
                float result1X = 0;
                float result1Y = 0;
                if (this.Axis.Inversed)
                {
                    for (int i = this.Axis.VisibleLabels.Count - 1; i >= 0; i--)
                    {
                        position = (int)this.Axis.VisibleLabels[i].Position;
                        if (position >= startStrip)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < this.Axis.VisibleLabels.Count; i++)
                    {
                        position = (int)this.Axis.VisibleLabels[i].Position;
                        if (position >= startStrip)
                        {
                            break;
                        }
                    }
                }

                context.MoveTo((nfloat)centerPosition.X, (nfloat)centerPosition.Y);
                float prevXposition = series.TransformToVisibleX((position - intervel), scaleEndAngle);
                float prevYposition = series.TransformToVisibleY((position - intervel), scaleEndAngle);
                float currentXposition = series.TransformToVisibleX(position, scaleEndAngle);
                float currentyPosition = series.TransformToVisibleY(position, scaleEndAngle);
                var tempPoint1 = new CGPoint(startX1, startY1);
                var previousPoint = new CGPoint(prevXposition, prevYposition);
                var point = new CGPoint(currentXposition, currentyPosition);
                var intersectionPoint = PointOfIntersectionForLine(centerPosition, tempPoint1, previousPoint, point);
                if (!Object.Equals(intersectionPoint, CGPoint.Empty))
                {
                    context.AddLineToPoint(intersectionPoint.X, intersectionPoint.Y);
                }
                CGPoint currentPoint = new CGPoint(result1X, result1Y);
                CGPoint previousPoint1 = previousPoint;
                while (position <= (double)endStrip)
                {
                    float resultXpoint = series.TransformToVisibleX(position, scaleEndAngle);
                    float resultYpoint = series.TransformToVisibleY(position, scaleEndAngle);
                    context.AddLineToPoint(resultXpoint, resultYpoint);
                    position += intervel;
                    point = new CGPoint(resultXpoint, resultYpoint);
                    previousPoint1 = point;
                }
                if (position != (double)endStrip)
                {
                    position = (int)((position > this.Axis.ActualRange.End) ? this.Axis.ActualRange.End : position);
                    float resultXpoint = series.TransformToVisibleX((double)endStrip, scaleEndAngle);
                    float resultYpoint = series.TransformToVisibleY((double)endStrip, scaleEndAngle);
                    float resultXpoint1 = (float)series.TransformToVisibleX(position, scaleEndAngle);
                    float resultYpoint1 = (float)series.TransformToVisibleY(position, scaleEndAngle);
                    point = new CGPoint(resultXpoint, resultYpoint);
                    previousPoint = new CGPoint(resultXpoint1, resultYpoint1);
                    var finalPoint = PointOfIntersectionForLine(centerPosition, point, previousPoint1, previousPoint);
                    context.AddLineToPoint(finalPoint.X, finalPoint.Y);
                }
                context.ClosePath();
                context.DrawPath(CGPathDrawingMode.FillStroke);
            }

            context.RestoreState();
        }

        /// <summary>
        /// Draws the strip label at the given rect.
        /// </summary>
        /// <param name="label">Display text</param>
        /// <param name="rect">Strip line rect.</param>
        public virtual void DrawLabel(NSString label, CGRect rect)
        {
            var textRect = rect;

            textRect.Size = (CGSize)ChartUtils.ConvertSizeF(label.StringSize(LabelStyle.Font));
            IUIEDGEINSETS margin = LabelStyle.Margin;
            var strokeWidth = LabelStyle.StrokeWidth;
            switch (LabelStyle.VerticalAlignment)
            {
                case BriteZoAlignment.Near:
                    textRect.Y = rect.Y + (strokeWidth / 2);
                    break;
                case BriteZoAlignment.Far:
                    textRect.Y = rect.Y + rect.Height - textRect.Height - margin.Top - margin.Bottom - (strokeWidth / 2);
                    break;
                case BriteZoAlignment.Center:
                    textRect.Y = (nfloat)(float)(rect.Y + (rect.Height / 2) - (textRect.Height / 2) - (margin.Top / 2) - (margin.Bottom / 2));
                    break;
            }

            switch (LabelStyle.HorizontalAlignment)
            {
                case BriteZoAlignment.Near:
                    textRect.X = rect.X + (strokeWidth / 2);
                    break;
                case BriteZoAlignment.Far:
                    textRect.X = rect.X + rect.Width - textRect.Width - margin.Left - margin.Right - (strokeWidth / 2);
                    break;
                case BriteZoAlignment.Center:
                    textRect.X = (nfloat)(float)(rect.X + (rect.Width / 2) - (textRect.Width / 2) - (margin.Left / 2) - (margin.Right / 2));
                    break;
            }

            var labelRotation = this.LabelStyle.Angle != 0;
            var context = UIGraphics.GetCurrentContext();
            context.SaveState();
            if (labelRotation)
            {
                double centerX = (double)(textRect.Y + margin.Bottom / 2 + margin.Top / 2);
                double centerY = (double)(textRect.X + margin.Right / 2 + margin.Left / 2);

                CGAffineTransform transform = CGAffineTransform.MakeRotation(ChartUtils.AngleToRadians((nfloat)LabelStyle.Angle));
                context.ConcatCTM(CGAffineTransform.MakeTranslation((nfloat)(float)(centerY + (textRect.Width / 2)), (nfloat)(float)(centerX + (textRect.Height / 2))));
                context.ConcatCTM(transform);
                context.ConcatCTM(CGAffineTransform.MakeTranslation((nfloat)(float)-(centerY + (textRect.Width / 2)), (nfloat)(float)-(centerX + (textRect.Height / 2))));
            }

            this.DrawLabelBackground(textRect);
            this.DrawLabel((string)new NSString((string)label), (double)textRect.X, (double)textRect.Y);
            context.RestoreState();
        }

        /// <summary>
        /// Draws the background of the strip line label.
        /// </summary>
        /// <param name="rect">Strip line label rect.</param>
        internal void DrawLabelBackground(CGRect rect)
        {
            var labelBackgroundColor = this.LabelStyle.BackgroundColor;
            var margin = this.LabelStyle.Margin;
            var stripLineColor = this.LabelStyle.StrokeColor;
            if (labelBackgroundColor == null && stripLineColor == null)
            {
                return;
            }

            if (labelBackgroundColor == null)
            {
                labelBackgroundColor = IUICOLOR.Clear;
            }

            var stroke = stripLineColor == null ? IUICOLOR.Clear : stripLineColor;
            rect.Height += margin.Bottom + margin.Top;
            rect.Width += margin.Right + margin.Left;

			drawing.Context = UIGraphics.GetCurrentContext();
			drawing.DrawRectangle(rect, labelBackgroundColor, stroke, LabelStyle.StrokeWidth, null);
        }

        /// <summary>
        /// Draws the strip label.
        /// </summary>
        /// <param name="label">Text of the label.</param>
        /// <param name="x">Start position in x value.</param>
        /// <param name="y">Start position in y value.</param>
        internal void DrawLabel(string label, double x, double y)
        {
            var labelColor = LabelStyle.TextColor;
            var margin = this.LabelStyle.Margin;
            var color = labelColor == null ? IUICOLOR.Black : labelColor;
            x += margin.Left / 2 + margin.Right / 2;
            y += margin.Top / 2 + margin.Bottom / 2;
            NSStringDrawing.DrawString(new NSString(label), new SKPOINT(x, y), new UIStringAttributes() { ForegroundColor = color, Font = LabelStyle.Font });
        }

        /// <summary>
        /// Draws the circular strip line with when drawing in polar chart.
        /// </summary>
        /// <param name="rect">The rect of the circular strip line.</param>
        internal void DrawPolarCircularStripLineInRect(CGRect rect)
        {
            var context = UIGraphics.GetCurrentContext();
            context.SaveState();
            context.SetLineWidth(this.StrokeWidth);
            context.SetFillColor(this.FillColor.CGColor);
            var series = this.Axis.Chart.Series[0] as FTPolarRadarSeriesBase;

            var center = this.Axis.Chart.AxisRenderer.AxisLayout;
            var centerPosition = (this.Axis.Chart as BriteZo).PolarSeriesCenter;

            float outerRadius = (float)(centerPosition.Y - rect.Y);
            float innerRadius = (float)((centerPosition.Y - rect.Y) - (rect.Size.Height));
            var startAngle = 0f;
            var endAngle = (float)(2 * Math.PI);

            if (this.BorderDashes != null)
            {
                context.SetLineDash(0, ChartUtils.NSArrayTonfloat(this.BorderDashes));
            }

            if (series is FTRadarSeries)
            {
                var labels = this.Axis.AssociatedAxes[0];
                int labelsCount = labels.VisibleLabels.Count;
                float startAngleValue = (float)ChartUtils.AngleToRadians((nfloat)(360 / labelsCount + (float)this.Axis.PolarStartAngle));
                float angle = (float)ChartUtils.AngleToRadians(360 / labelsCount);
                for (int i = 0; i < labelsCount; i++)
                {
                    double start;
                    double end;

                    if (i < labelsCount - 1)
                    {
                        start = labels.VisibleLabels[i].Angle;
                        end = labels.VisibleLabels[i + 1].Angle;
                    }
                    else
                    {
                        start = labels.VisibleLabels[i].Angle;
                        end = labels.VisibleLabels[0].Angle;
                    }

                    var startPoint = (CGPoint)labels.PolarAngleToPoint(outerRadius, (float)ChartUtils.AngleToRadians((nfloat)((float)start + this.Axis.PolarStartAngle)));
                    var endPoint = (CGPoint)labels.PolarAngleToPoint(outerRadius, (float)ChartUtils.AngleToRadians((nfloat)((float)end + this.Axis.PolarStartAngle)));
                    var innerStartPoint = (CGPoint)labels.PolarAngleToPoint(innerRadius, (float)ChartUtils.AngleToRadians((nfloat)((float)start + this.Axis.PolarStartAngle)));
                    var innerEndPoint = (CGPoint)labels.PolarAngleToPoint(innerRadius, (float)ChartUtils.AngleToRadians((nfloat)((float)end + this.Axis.PolarStartAngle)));
                    context.SetStrokeColor(this.StrokeColor.CGColor);
                    context.MoveTo(startPoint.X, startPoint.Y);
                    context.AddLineToPoint(endPoint.X, endPoint.Y);
                    context.AddLineToPoint(innerEndPoint.X, innerEndPoint.Y);
                    context.AddLineToPoint(innerStartPoint.X, innerStartPoint.Y);
                    context.ClosePath();
                    context.DrawPath(CGPathDrawingMode.FillStroke);
                    context.SetStrokeColor(this.StrokeColor.CGColor);
                    context.MoveTo(startPoint.X, startPoint.Y);
                    context.AddLineToPoint(endPoint.X, endPoint.Y);
                    context.StrokePath();
                    context.MoveTo(innerEndPoint.X, innerEndPoint.Y);
                    context.AddLineToPoint(innerStartPoint.X, innerStartPoint.Y);
                    context.StrokePath();
                    startAngleValue += angle;
                }
            }
            else
            {
                context.SetStrokeColor(this.StrokeColor.CGColor);
                context.MoveTo(centerPosition.X, centerPosition.Y);
                context.AddArc(centerPosition.X, centerPosition.Y, outerRadius, startAngle, endAngle, false);
                context.AddArc(centerPosition.X, centerPosition.Y, innerRadius, endAngle, startAngle, true);
                context.ClosePath();
                context.DrawPath(CGPathDrawingMode.Fill);
                context.SetStrokeColor(this.StrokeColor.CGColor);
                context.AddArc(centerPosition.X, centerPosition.Y, outerRadius, startAngle, endAngle, false);
                context.StrokePath();
                context.SetStrokeColor(this.StrokeColor.CGColor);
                context.AddArc(centerPosition.X, centerPosition.Y, innerRadius, startAngle, endAngle, false);
                context.StrokePath();
            }

            context.RestoreState();
        }

        internal static CGPoint PointOfIntersectionForLine(CGPoint p1, CGPoint p2, CGPoint p3, CGPoint p4)
        {
            float denominator = (float)((p2.X - p1.X) * (p4.Y - p3.Y) - (p2.Y - p1.Y) * (p4.X - p3.X));

            //  AB & CD are parallel
            if (denominator == 0)
            {
                return CGPoint.Empty;
            }

            float numerator = (float)(((p3.X - p1.X) * (p4.Y - p3.Y) - (p3.Y - p1.Y) * (p4.X - p3.X)) / denominator);
            float numerator2 = (float)(((p3.X - p1.X) * (p2.Y - p1.Y) - (p3.Y - p1.Y) * (p2.X - p1.X)) / denominator);
            if ((numerator < 0 || numerator > 1) || (numerator2 < 0 || numerator2 > 1))
            {
                return CGPoint.Empty;
            }

            CGPoint intersectionPoint = CGPoint.Empty;
            intersectionPoint.X = p1.X + numerator * (p2.X - p1.X);
            intersectionPoint.Y = p1.Y + numerator * (p2.Y - p1.Y);
            return intersectionPoint;
        }

        /// <summary>
        /// Invalidates the strip lines layer.
        /// </summary> 
        public void SetNeedsDisplay()
        {
            if (this.Chart == null)
            {
                return;
            }
            this.Chart.StripLinesLayer.SetNeedsDisplay();
        }
    }
}
