using System;
using CoreAnimation;
using CoreGraphics;
using Foundation;
using UIKit;
using System.Drawing;

namespace BriteZo.iOS
{
    /// <summary>
    /// Provides the basic functionalities for the adding annotations and their inherited classes.
    /// </summary>
    public abstract class ChartAnnotation 
    {
        #region Fields

        /// <summary>
        /// NaN never equals itself, so assigning NaN again still counts as a change and runs
        /// UpdateAnnotation and InvalidateRenderer.
        /// </summary>
        private double y1 = Double.NaN;
        private string xAxisName = string.Empty;
        private string yAxisName = string.Empty;
        private ChartBase chart;
        private bool visible = true;
        /// <summary>
        /// The setter compares with ==, which for object is a reference test, so an equal value
        /// boxed anew counts as a change.
        /// </summary>
        private object x1;
        private ChartCoordinateUnit coordinateUnit;
        #endregion

        #region Internal Properties

        /// <summary>
        /// It is used to set the annotation view to the annotation. Internal for internal purposes only.
        /// </summary>
        internal ChartAnnotationView AnnotationView { get; set; }

        /// <summary>
        /// Gets and sets the chart for an annotation
        /// </summary>
        internal ChartBase Chart
        {
            get { return this.chart; }
            set
            {
                if (this.chart == value)
                    return;

                // Runs before the field changes because RemoveAnnotationView walks
                // this.chart.Annotations, which must still be the old chart's list here.
                this.RemoveAnnotationView(this.chart);
                this.chart = value;

                // The tap gesture is added only when AnnotationClicked already has handlers at the
                // time the chart is assigned.
                if (this.chart != null && this.chart.IsAnnotationClickedEventHooked())
                {
                    (chart as BriteZo).AddTapGesture();
                }

                if (this.visible)
                    this.AddAnnotationView(this.chart);
            }
        }

        internal static DrawingContext DrawingContext { get; set; }

        #endregion

        #region DependencyProperties

        /// <summary>
        /// Gets or sets the x-axis value at which the start point of the annotation is marked.
        /// </summary>
        public object X1
        {
            get
            {
                return this.x1;
            }
            set
            {
                if (this.x1 == value)
                    return;
                else
                    this.x1 = value;
                UpdateAnnotation();
                this.InvalidateRenderer();
            }
        }

        /// <summary>
        /// Gets or sets the y-axis value at which the start point of the annotation is marked.
        /// </summary>
        public double Y1
        {
            get
            {
                return this.y1;
            }
            set
            {
                if (this.y1 == value)
                    return;
                else
                    this.y1 = value;
                UpdateAnnotation();
                this.InvalidateRenderer();
            }
        }

        /// <summary>
        /// Gets or sets the x-axis name with which this annotation is associated.
        /// </summary>
        public string XAxisName
        {
            get
            {
                return this.xAxisName;
            }
            set
            {
                if (this.xAxisName == value)
                    return;
                this.xAxisName = value;
                UpdateAnnotation();
                this.InvalidateRenderer();
            }
        }

        /// <summary>
        /// Gets or sets the y-axis name with which this annotation is associated.
        /// </summary>
        public string YAxisName
        {
            get
            {
                return this.yAxisName;
            }
            set
            {
                if (this.yAxisName == value)
                    return;
                this.yAxisName = value;
                UpdateAnnotation();
                this.InvalidateRenderer();
            }
        }

        /// <summary>
        /// Gets or sets the coordinate unit of every annotation. If the <see cref="P:BriteZo.iOS.ChartAnnotation.CoordinateUnit" /> property value is "Pixels", all annotation rendering occurs based on the actual SeriesClipRect coordinates.
        /// </summary>
        public ChartCoordinateUnit CoordinateUnit
        {
            get
            {
                return this.coordinateUnit;
            }
            set
            {
                if (this.coordinateUnit == value)
                    return;
                this.coordinateUnit = value;
                // Only a ViewAnnotation's own view is resized here. Axis units use the series clip
                // rect; any other unit uses the full renderer bounds.
                if (this.Chart != null && this is ViewAnnotation && AnnotationView != null)
                {
                    AnnotationView.Frame = (value == ChartCoordinateUnit.Axis) ? Chart.ActualSeriesClipRect : Chart.AnnotationRenderer.Bounds;
                    AnnotationView.SetNeedsLayout();
                    AnnotationView.SetNeedsDisplay();
                }
                this.UpdateAnnotation();
                this.InvalidateRenderer();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show the annotation or not
        /// </summary>
        public bool Visible
        {
            get
            {
                return this.visible;
            }
            set
            {
                if (visible == value)
                    return;

                visible = value;
                // Hiding detaches the view but keeps the reference. Showing asks GetView for a
                // view again and adds the result.
                if (!visible)
                {
                    if (this.AnnotationView != null)
                        this.AnnotationView.RemoveFromSuperview();
                }
                else
                {
                    this.AddAnnotationView(chart);
                }

                this.UpdateAnnotation();
                this.InvalidateRenderer();
            }
        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// It is used to add an annotation view to the chart annotation.
        /// </summary>
        /// <param name="chartBase">The chart.</param>
        internal void AddAnnotationView(ChartBase chartBase)
        {
            if (chartBase == null)
                return;

            this.AnnotationView = GetView();
            if (AnnotationView == null)
                return;
            AnnotationView.Annotation = this;
            chartBase.AnnotationRenderer.AddSubview(AnnotationView);
        }

        /// <summary>
        /// It is used to remove an annotation view to the chart annotation.
        /// </summary>
        /// <param name="chartBase">The chart.</param>
        internal void RemoveAnnotationView(ChartBase chartBase)
        {
            if (chartBase == null)
                return;
            ViewAnnotation annotation = this as ViewAnnotation;
            if (annotation != null)
                annotation.RemoveView();

            if (AnnotationView == null)
                return;

            foreach (ChartAnnotation item in this.chart.Annotations)
            {
                if (item.AnnotationView == this.AnnotationView && item != this)
                    return;
            }

            this.AnnotationView.RemoveFromSuperview();
            this.AnnotationView.Dispose();
            this.AnnotationView = null;
        }

        /// <summary>
        /// It is used to invalidate the annotation rendering.
        /// </summary>
        /// <returns></returns>
        internal void InvalidateRenderer()
        {
            this.Chart?.AnnotationRenderer?.SetNeedsDisplay();
            AnnotationView?.SetNeedsDisplay();
        }

        /// <summary>
        /// Called when the annotation is clicked.
        /// </summary>
        /// <param name="x">X value to compare.</param>
        /// <param name="y">Y value to compare.</param>
        /// <returns>
        /// It returns the rect contains or not.
        /// </returns>
        internal virtual bool IsRectContains(float x, float y) { return false; }

        /// <summary>
        /// It is used to get the x-axis.
        /// </summary>
        /// <returns>FTAxis value</returns>
        internal FTAxis GetXAxis()
        {
            if (this.Chart.PrimaryAxis != null && (string.IsNullOrEmpty(this.XAxisName) || this.Chart.PrimaryAxis.Name != null && (string)this.Chart.PrimaryAxis.Name == this.XAxisName))
                return this.Chart.PrimaryAxis;
            foreach (FTAxis axis in this.Chart.Axes)
            {
                if (axis.Name != null && (string)axis.Name == this.XAxisName)
                    return axis;
            }
            ChartSeriesCollection series = this.chart.Series;
            return series == null || series.Count <= 0 ? this.Chart.PrimaryAxis : series[0].ActualXAxis;
        }

        /// <summary>
        /// It is used to get the y-axis.
        /// </summary>
        /// <returns>FTAxis value</returns>
        internal FTAxis GetYAxis()
        {
            if (this.Chart.SecondaryAxis != null && (string.IsNullOrEmpty(YAxisName) || this.Chart.SecondaryAxis.Name != null && (string)this.Chart.SecondaryAxis.Name == this.YAxisName))
                return this.Chart.SecondaryAxis;
            foreach (FTAxis axis in this.Chart.Axes)
            {
                if (axis.Name != null && (string)axis.Name == this.YAxisName)
                    return axis;
            }
            ChartSeriesCollection series = this.chart.Series;
            return series == null || series.Count <= 0 ? this.Chart.SecondaryAxis : series[0].ActualYAxis;
        }

        #endregion

        #region Methods to be Overriden

        /// <summary>
        /// Called when get Annotation view.
        /// </summary>
        /// <returns>
        /// It returns the annotation view.
        /// </returns>
        protected internal virtual ChartAnnotationView GetView() { return default(ChartAnnotationView); }

        /// <summary>
        /// Called when we x1 and y1 value changes.
        /// </summary>
        internal virtual void UpdateAnnotation() { }

        /// <summary>
        /// Called when we draw annotation shapes.
        /// </summary>
        /// <param name="context">Context to draw shapes.</param>
        protected internal virtual void Draw(CoreGraphics.CGContext context) { }

        /// <summary>
        /// Called when we dispose annotation.
        /// </summary>
        internal virtual void Dispose() 
        { 

        }
        #endregion

        #region Methods

        /// <summary>
        /// It is used to draw the text within the annotation.
        /// </summary>
        /// <param name="ctx">Context to draw label.</param>
        /// <param name="label">label value</param>
        /// <param name="x">Its x value.</param>
        /// <param name="y">Its y value.</param>
        /// <param name="annotationLabelStyle">label style.</param>
        internal static void DrawText(CGContext ctx, string label, double x, double y, FTLabelStyle annotationLabelStyle)
        {
            UIColor color = annotationLabelStyle.TextColor;
            UIColor fgColor = !(annotationLabelStyle is ChartAnnotationLabelStyle)
                ? (color != null ? color : ChartUtils.ContrastColor(annotationLabelStyle.BackgroundColor))
                : (color != null ? color : UIColor.Black);
            UIEdgeInsets margin = annotationLabelStyle.Margin;
            x += margin.Left;
            y = y + margin.Top - 1.0;
            NSString text = new NSString(label);
            var textAttributes = new UIStringAttributes()
            {
                ForegroundColor = fgColor,
                Font = annotationLabelStyle.Font
            };
            text.DrawString(new CGPoint(x, y), textAttributes);
        }

        /// <summary>
        /// It is used to draw the text background within the annotation.
        /// </summary>
        /// <param name="ctx">Context to draw label background.</param>
        /// <param name="rect">The RectangleF to which label to get fit.</param>
        /// <param name="label">Label value</param>
        /// <param name="annotationLabelStyle">label style.</param>
        internal static void DrawTextBackground(CGContext ctx, RectangleF rect, string label, FTLabelStyle annotationLabelStyle)
        {
            var bgColor = annotationLabelStyle.BackgroundColor;
            var borderColor = annotationLabelStyle.BorderColor;
            if (bgColor == null && borderColor == null)
                return;

            UIColor backgroundColor = (bgColor != null) ? bgColor : UIColor.Clear;
            UIColor strokeColor = (borderColor != null) ? borderColor : UIColor.Clear;

            // DrawingContext is static and shared by every annotation, so the context is set again
            // on each call.
            DrawingContext.Context = ctx;
            DrawingContext.DrawRectangle(rect, backgroundColor, strokeColor, (nfloat)(annotationLabelStyle.StrokeWidth), null);
        }

        /// <summary>
        /// It is used to clip the context.
        /// </summary>
        /// <param name="context">Context to draw.</param>
        internal void ClipContext(CGContext context)
        {
            if (this.CoordinateUnit == ChartCoordinateUnit.Pixels)
                return;
            var actualSeriesClipRect = Chart.ActualSeriesClipRect;
            context.SaveState();
            context.ClipToRect(actualSeriesClipRect);
        }

        /// <summary>
        /// It is used to restore the context after clip.
        /// </summary>
        /// <param name="context">The context to draw</param>
        internal void RestoreContext(CGContext context)
        {
            if (this.CoordinateUnit == ChartCoordinateUnit.Pixels)
                return;
            context.RestoreState();
        }

        /// <summary>
        /// It is used for internal purposes only.
        /// </summary>
        /// <param name="drawing">The Drawing.</param>
        internal static void SetDrawingContext(Drawing drawing)
        {
            DrawingContext = drawing as DrawingContext;
        }

        /// <summary>
        /// It is used to rotate the data marker label with context.
        /// </summary>
        /// <param name="ctx">Context to draw label.</param>
        /// <param name="rect">The RectangleF to which label to get fit.</param>
        /// <param name="labelSize">Actual label size.</param>
        /// <param name="angle">angle value</param>
        internal static void RotateDataMarkerLabelWithContext(CGContext ctx, CGRect rect, SizeF labelSize, float angle)
        {
            var Y = rect.Y;
            var X = rect.X;
            CGAffineTransform transform = CGAffineTransform.MakeRotation(ChartUtils.AngleToRadians(angle));
            ctx.ConcatCTM(CGAffineTransform.MakeTranslation(X + labelSize.Width / 2, Y + labelSize.Height / 2));
            ctx.ConcatCTM(transform);
            ctx.ConcatCTM(CGAffineTransform.MakeTranslation(-(X + labelSize.Width / 2), -(Y + labelSize.Height / 2)));
        }

        #region Touch Events

        /// <summary>
        /// It is used for internal purposes only.
        /// </summary>
        /// <param name="x">TouchDown x value.</param>
        /// <param name="y">TouchDown y value.</param>
        internal void TouchDown(float x, float y)
        {
            if (!IsRectContains(x, y))
                return;
            this.IsTouchDown = true;
        }

        /// <summary>
        /// It is used for internal purposes only.
        /// </summary>
        /// <param name="x">TouchUp x value.</param>
        /// <param name="y">TouchUp y value.</param>
        internal void TouchUp(float x, float y)
        {
            if (!IsTouchDown)
                return;
            this.IsTouchDown = false;
        }

        /// <summary>
        /// It is used for internal purposes only.
        /// </summary>
        /// <param name="x">Called when the annotation is clicked to raise the AnnotationClickedEvent.</param>
        /// <param name="y">TouchUp y value.</param>
        internal void RaiseAnnotationClickedEvent(float x, float y)
        {
            this.chart.RaiseAnnotationClicked(new ChartAnnotationClickedEventArgs()
            {
                Annotation = this,
                X = x,
                Y = y
            });
        }

        internal bool IsTouchDown { get; set; }

        /// <summary>
        /// Called when the user touches the screen.
        /// </summary>
        /// <param name="touches">The touch point for the split string piece.</param>
        /// <param name="uiEvent">The touch event for the split string piece.</param>
        protected internal virtual void TouchBegan(NSSet touches, UIEvent uiEvent) {}

        /// <summary>
        /// Called while the user moves fingers on the screen.
        /// </summary>
        /// <param name="touches">The touch point for the split string piece.</param>
        /// <param name="uiEvent">The touch event for the split string piece.</param>
        protected internal virtual void TouchMove(NSSet touches, UIEvent uiEvent) {}

        /// <summary>
        /// Called when the user stops touching the screen.
        /// </summary>
        /// <param name="touches">The touch point for the split string piece.</param>
        /// <param name="uiEvent">The touch event for the split string piece.</param>
        protected internal virtual void TouchEnded(NSSet touches, UIEvent uiEvent) {}

        /// <summary>
        /// Called when a system action interrupts finger tracking.
        /// </summary>
        /// <param name="touches">The touch point for the split string piece.</param>
        /// <param name="uiEvent">The touch event for the split string piece.</param>
        protected internal virtual void TouchCancelled(NSSet touches, UIEvent uiEvent) {}
        #endregion

        #endregion
    }
}
