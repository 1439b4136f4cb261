using System.ComponentModel;
using System.Drawing;
using Foundation;
using UIKit;
using CoreGraphics;

namespace BriteZo.iOS
{
    /// <summary>
    /// Represents an abstract class that defines the common properties of an annotation.
    /// </summary>
    /// <remarks>
    /// <para><b>Annotations</b> are used to display some of the important information in a <see cref="BriteZo">chart</see> like a shape, line or textual description.
    /// <b>ShapeAnnotation</b> is a abstract class that defines the common properties of an annotation.</para>
    /// <para><see cref="LineAnnotation"/>,<see cref="RectangleAnnotation"/> are derived from the base class <b>ShapeAnnotation</b>.</para>
    /// <para><b>Usage:</b></para>
    /// Use the following code snippet to add annotation to chart.
    /// <para><b>AddAnnotation(ref chart)</b></para>
    /// <para><c>
    /// <para> LineAnnotation  lineAnnotation = new LineAnnotation();</para>
    /// <para> lineAnnotation.X1 = "Bronze";</para>
    /// <para> lineAnnotation.Y1 = 18.9;</para>
    /// <para> lineAnnotation.X2 = "Gold";</para>
    /// <para> lineAnnotation.Y2 = 31.99;</para>
    /// <para> lineAnnotation.StrokeWidth = 4;</para>
    /// <para> lineAnnotation.StrokeColor = UIColor.Green;</para>
    /// <para> lineAnnotation.FillColor = UIColor.Red;</para>
    /// <para> lineAnnotation.Text = "Incorrect Value";</para>
    /// <para> lineAnnotation.LabelStyle.HorizontalLabelAlignment = ChartAnnotationAlignment.End;</para>
    /// <para> lineAnnotation.LabelStyle.VerticalLabelAlignment = ChartAnnotationAlignment.Center;</para>
    /// <para> lineAnnotation.LabelStyle.Font = UIFont.PreferredSubheadline;</para>
    /// <para> lineAnnotation.CoordinateUnit = AnnotationCoordinateUnit.Data;</para>
    /// <para>chart.Annotations.Add(lineAnnotation);</para>
    /// </c></para>
    /// </remarks>
    /// <example>
    /// <para><b>C#</b></para>
    /// <para>
    /// <para><b>Create annotation.</b></para>
    /// <para> LineAnnotation  lineAnnotation = new LineAnnotation();</para>
    /// <para> lineAnnotation.X1 = "Bronze";</para>
    /// <para> lineAnnotation.Y1 = 18.9;</para>
    /// <para> lineAnnotation.X2 = "Gold";</para>
    /// <para> lineAnnotation.Y2 = 31.99;</para>
    /// <para> lineAnnotation.StrokeWidth = 4;</para>
    /// <para> lineAnnotation.StrokeColor = UIColor.Green;</para>
    /// <para> lineAnnotation.FillColor = UIColor.Red;</para>
    /// <para> lineAnnotation.Text = "Incorrect Value";</para>
    /// <para> lineAnnotation.LabelStyle.HorizontalLabelAlignment = ChartAnnotationAlignment.End;</para>
    /// <para> lineAnnotation.LabelStyle.VerticalLabelAlignment = ChartAnnotationAlignment.Center;</para>
    /// <para> lineAnnotation.LabelStyle.Font = UIFont.PreferredSubheadline;</para>
    /// <para> lineAnnotation.CoordinateUnit = AnnotationCoordinateUnit.Data;</para>
    /// <para> Add the annotation in chart</para>
    /// <para>chart.Annotations.Add(lineAnnotation);</para>
    /// </para>
    /// </example>
    public abstract class ShapeAnnotation : ChartAnnotation
    {
        #region Private Fields

        /// <summary>
        /// The default fill uses the same RGB as the stroke at an alpha of 33 out of 255, so the
        /// shape stays see-through.
        /// </summary>
        private UIColor fillColor = ChartColor.CreateColor(16, 123, 160, 33);
       
        private UIColor strokeColor = ChartColor.CreateColor(16, 123, 160, 255);
      
        private float strokeWidth = 1f;
       
        private object x2;
      
        private Foundation.NSArray strokeDashArray;
       
        private string text;

        private ChartAnnotationLabelStyle labelStyle;

        /// <summary>
        /// NaN means Y2 is unset. The rectangle annotation skips layout until it is assigned.
        /// </summary>
        private double y2 = double.NaN;

        #endregion

        #region Internal Properties

        /// <summary>
        /// Gets or sets the rect of the shape annotation.
        /// </summary>
        internal RectangleF AnnotationRect { get; set; } = RectangleF.Empty;

        /// <summary>
        /// Gets or sets the label rect of the shape annotation.
        /// </summary>
        internal RectangleF LabelRect { get; set; } = RectangleF.Empty;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ShapeAnnotation"/> class.
        /// </summary>
        public ShapeAnnotation()
        {
            this.LabelStyle = new ChartAnnotationLabelStyle();
            // Label style changes are routed to a redraw, or to a relayout plus redraw, depending
            // on the property.
            this.LabelStyle.PropertyChanged += this.LabelStyle_PropertyChanged;
        }

        #endregion

        #region Public Properties 

        /// <summary>
        /// Gets or sets the second x-coordinate for the location of the shape annotation.
        /// </summary>
        public object X2
        {
            get
            {
                return this.x2;
            }

            set
            {
                // For object values this compares references, so an equal boxed value still counts
                // as a change.
                if (this.x2 == value)
                {
                    return;
                }

                this.x2 = value;
                this.UpdateAnnotation();
                this.InvalidateRenderer();
            }
        }

        /// <summary>
        /// Gets or sets the second y-coordinate for the location of the shape annotation.
        /// </summary>
        public double Y2
        {
            get
            {
                return this.y2;
            }

            set
            {
                // Since NaN never equals NaN, setting NaN again still recomputes and redraws.
                if (this.y2 == value)
                {
                    return;
                }

                this.y2 = value;
                this.UpdateAnnotation();
                this.InvalidateRenderer();
            }
        }

        /// <summary>
        /// Gets or sets the fill color for the shape annotation.
        /// </summary>
        public UIColor FillColor
        {
            get
            {
                return this.fillColor;
            }

            set
            {
                if (this.fillColor == value)
                {
                    return;
                }

                this.fillColor = value;
                this.InvalidateRenderer();
            }
        }

        /// <summary>
        /// Gets or sets the stroke for the shape annotation.
        /// </summary>
        public UIColor StrokeColor
        {
            get
            {
                return this.strokeColor;
            }

            set
            {
                if (this.strokeColor == value)
                {
                    return;
                }

                this.strokeColor = value;
                this.InvalidateRenderer();
            }
        }

        /// <summary>
        /// Gets or sets the stroke width for the shape annotation.
        /// </summary>
        public float StrokeWidth
        {
            get
            {
                return this.strokeWidth;
            }

            set
            {
                if (this.strokeWidth == value)
                {
                    return;
                }

                this.strokeWidth = value;
                this.UpdateAnnotation();
                this.InvalidateRenderer();
            }
        }

        /// <summary>
        /// Gets or sets the stroke dash array for the shape annotation.
        /// </summary>
        public Foundation.NSArray StrokeDashArray
        {
            get
            {
                return this.strokeDashArray;
            }

            set
            {
                if (this.strokeDashArray == value)
                {
                    return;
                }

                this.strokeDashArray = value;
                this.UpdateAnnotation();
                this.InvalidateRenderer();
            }
        }
      
        /// <summary>
        /// Gets or sets the text for the shape annotation.
        /// </summary>
        public string Text
        {
            get
            {
                return this.text;
            }

            set
            {
                if (this.text == value)
                {
                    return;
                }

                this.text = value;
                this.UpdateAnnotation();
                this.InvalidateRenderer();
            }
        }
     
        /// <summary>
        /// Gets or sets the Label Style for the shape annotation.
        /// </summary>
        public ChartAnnotationLabelStyle LabelStyle
        {
            get
            {
                return this.labelStyle;
            }
             
           internal set
            {
                if (this.labelStyle == value)
                {
                    return;
                }

                this.labelStyle = value;
                this.UpdateAnnotation();
                this.InvalidateRenderer();
            }
        }

        #endregion

        #region Private Methods

        private void LabelStyle_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.Chart == null)
            {
                return;
            }

            // Colour changes only need a redraw. Changes that affect size or position also need
            // the layout to be recomputed.
            bool needToRedraw = e.PropertyName == "BackgroundColor" ||
                e.PropertyName == "BorderColor" ||
                e.PropertyName == "Color";

            if (needToRedraw)
            {
                this.InvalidateRenderer();
            }
            else if (e.PropertyName == "Margin" ||
                e.PropertyName == "Font" ||
                e.PropertyName == "VerticalLabelAlignment" ||
                e.PropertyName == "HorizontalLabelAlignment" ||
                e.PropertyName == "LabelFormatter" ||
                e.PropertyName == "BorderWidth")
            {
                this.UpdateAnnotation();
                this.InvalidateRenderer();
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Arrange the label position based on its vertical label alignment and its horizontal label alignment values.
        /// </summary>
        /// <param name="xPosition">Represents x position.</param>
        /// <param name="yPosition">Represents y position.</param>
        internal void ArrangeLabelPostion(float xPosition, float yPosition)
        {
            if (this.LabelStyle == null)
            {
                return;
            }

            // The label is measured first, so the later alignment can centre on its width and
            // height.
            SizeF size = this.LabelStyle.MeasureLabel(this.Text);
            this.LabelRect = new RectangleF(new PointF(xPosition, yPosition), size);
            this.SetTextAlignment(this.AnnotationRect);
        }

        /// <summary>
        /// Sets the text alignment.
        /// </summary>
        /// <param name="rect">The rectangle.</param>
        internal virtual void SetTextAlignment(RectangleF rect)
        {
            // Half the label stroke width keeps an outside-placed label clear of the shape's edge.
            float markerMargin = this.LabelStyle.StrokeWidth / 2; ////Get Margin
            float height = this.LabelRect.Height;
            float width = LabelRect.Width;
            float x = LabelRect.X, y = LabelRect.Y;
            float rx = rect.X, ry = rect.Y, rheight = rect.Height, rwidth = rect.Width;
            switch (this.LabelStyle.VerticalLabelAlignment)
            {
                case ChartAnnotationAlignment.Start:
                    // Start places the label centre above the rect top by half the label height
                    // plus the margin.
                    y = (float)(ry - markerMargin - (height / 2));
                    break;
                case ChartAnnotationAlignment.Center:
                    y = ry + (rheight / 2);
                    break;
                case ChartAnnotationAlignment.End:
                    y = (float)(ry + rheight + markerMargin + (height / 2));
                    break;
            }

            switch (this.LabelStyle.HorizontalLabelAlignment)
            {
                case ChartAnnotationAlignment.Start:
                    x = rx - (width / 2) - markerMargin;
                    break;
                case ChartAnnotationAlignment.Center:
                    x = rx + (rwidth / 2);
                    break;
                case ChartAnnotationAlignment.End:
                    x = (float)(rx + rwidth + markerMargin + width / 2);
                    break;
            }

            // x and y are label centres here. For example, a centre x of 100 with width 40 gives a
            // label rect starting at 80.
            float top = y - (height / 2);
            this.LabelRect = new RectangleF(x - (width / 2), top, width, height);
        }

        #endregion

        #region Override methods

        /// <summary>
        /// Draw the shape annotation.
        /// </summary>
        /// <param name="context">Context.</param>
        protected internal override void Draw(CGContext context)
        {
            ////Draw the label with its background at the label position
            if (context == null)
            {
                return;
            }

            // The clip comes before SaveState and is undone after RestoreState, so the two stay
            // correctly nested.
            this.ClipContext(context);

            context.SaveState();
            this.DrawLabelBackground(context, this.LabelRect);
            this.DrawLabel(context, this.Text, this.LabelRect.X, this.LabelRect.Y);
            context.RestoreState();

            this.RestoreContext(context);
        }

        protected virtual void DrawLabel(CGContext context, string label, double pointX, double pointY)
        {
            DrawText(context, label, pointX, pointY, this.LabelStyle);
        }

        protected virtual void DrawLabelBackground(CGContext context, RectangleF rect)
        {
            if (context == null)
            {
                return;
            }

            var lineAnnotation = this as LineAnnotation;
            // Line labels are rotated to the line angle before the background is drawn. For a
            // vertical line, lineAnnotation is non-null only if VerticalLineAnnotation derives
            // from LineAnnotation.
            if (lineAnnotation != null || this is VerticalLineAnnotation)
            {
                var angle = lineAnnotation.Angle;
                SizeF labelSize = this.LabelStyle.MeasureLabel(this.Text);
                ChartAnnotation.RotateDataMarkerLabelWithContext(context, (CGRect)rect, labelSize, angle);
            }
          
            // The background is drawn into the possibly rotated context, so it lines up with the
            // text drawn afterwards.
            ChartAnnotation.DrawTextBackground(context, rect, this.Text, this.LabelStyle);
        }

        #endregion

    }
}
