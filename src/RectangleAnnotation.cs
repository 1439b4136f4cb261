using System;
using System.Drawing;
using CoreGraphics;
namespace BriteZo.iOS
{ 
    /// <summary>
    /// Represents the class the rectangle annotation in the chart.
    /// </summary>
    /// <remarks>
    /// <para><b>Annotations</b> are used to display some of the important information in a <see cref="BriteZo">chart</see> like a shape, line or textual description.
    /// <b>RectangleAnnotation</b> control is used to draw a rectangle in the required position over a chart.
    /// </para>
    /// <para><b>Usage:</b></para>
    /// Use the following code snippet to add rectangle annotation to chart.
    /// <para><b>AddAnnotation(ref chart)</b></para>
    /// <para><c>
    /// <para> RectangleAnnotation rectangleAnnotation = new RectangleAnnotation();</para>
    /// <para> rectangleAnnotation.X1 = "Gold";</para>
    /// <para> rectangleAnnotation.Y1 = 31.99;</para>
    /// <para> rectangleAnnotation.X2 = "Kiwi";</para>
    /// <para> rectangleAnnotation.Y2 = 33.12;</para>
    /// <para> rectangleAnnotation.StrokeWidth = 5;</para>
    /// <para> rectangleAnnotation.StrokeColor = UIColor.Cyan;</para>
    /// <para> rectangleAnnotation.FillColor = UIColor.Cyan;</para>
    /// <para> rectangleAnnotation.Text = "Rater";</para>
    /// <para> rectangleAnnotation.LabelStyle.HorizontalLabelAlignment = ChartAnnotationAlignment.End;</para>
    /// <para> rectangleAnnotation.LabelStyle.VerticalLabelAlignment = ChartAnnotationAlignment.Center;</para>
    /// <para> rectangleAnnotation.LabelStyle.Font = UIFont.PreferredSubheadline;</para>
    /// <para> rectangleAnnotation.CoordinateUnit = AnnotationCoordinateUnit.Data;</para>
    /// <para> rectangleAnnotation.CornerRadius = 5;</para>
    /// <para> chart.Annotations.Add(rectangleAnnotation);</para>
    /// </c></para>
    /// <see cref="ChartAnnotation"/>
    /// </remarks>
    /// <example><para><b>C#</b></para>
    /// <para>
    /// <para><b>Create annotation</b></para>
    /// <para>RectangleAnnotation rectangleAnnotation = new RectangleAnnotation();</para>
    /// <para>rectangleAnnotation.X1 = "Gold";</para>
    /// <para>rectangleAnnotation.Y1 = 31.99;</para>
    /// <para>rectangleAnnotation.X2 = "Kiwi";</para>
    /// <para>rectangleAnnotation.Y2 = 33.12;</para>
    /// <para>rectangleAnnotation.StrokeWidth = 5;</para>
    /// <para>rectangleAnnotation.StrokeColor = UIColor.Cyan;</para>
    /// <para>rectangleAnnotation.FillColor = UIColor.Cyan;</para>
    /// <para>rectangleAnnotation.Text = "Rater";</para>
    /// <para>rectangleAnnotation.LabelStyle.HorizontalLabelAlignment = ChartAnnotationAlignment.End;</para>
    /// <para>rectangleAnnotation.LabelStyle.VerticalLabelAlignment = ChartAnnotationAlignment.Center;</para>
    /// <para>rectangleAnnotation.LabelStyle.Font = UIFont.PreferredSubheadline;</para>
    /// <para>rectangleAnnotation.CoordinateUnit = AnnotationCoordinateUnit.Data;</para>
    /// <para>rectangleAnnotation.CornerRadius = 5;</para>
    /// <para>chart.Annotations.Add(rectangleAnnotation);</para>
    ///</para></example>
    public class RectangleAnnotation : ShapeAnnotation
    {
        #region Private Fields

        /// <summary>
        /// The corner radius is passed to the rounded-rect drawing as a ChartCornerRadius.
        /// </summary>
        private float cornerRadius;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the corner radius of the rectangle annotation.
        /// </summary>
        public float CornerRadius
        {
            get
            {
                return this.cornerRadius;
            }

            set
            {
                // Both values are compared as doubles. Setting the same radius again does not
                // trigger a redraw.
                if ((double)this.cornerRadius == (double)value)
                {
                    return;
                }

                this.cornerRadius = value;
                this.InvalidateRenderer();
            }
        }

        #endregion

        #region Override Methods   

        /// <summary>
        /// Update the annotation.
        /// </summary>
        internal override void UpdateAnnotation()
        {
            // The method returns early, before AnnotationRect is reassigned, when there is no
            // chart, an endpoint is unset (null X or NaN Y), or the annotation is hidden. In that
            // case the previous rect is kept.
            BriteZo chart = Chart as BriteZo;
            if (chart == null || this.X1 == null || double.IsNaN(this.Y1) || this.X2 == null || double.IsNaN(this.Y2) || !ChartUtils.IsVisible(this))
            {
                return;
            }

            double x1 = ChartUtils.ObjectToDouble(this.X1);
            double x2 = ChartUtils.ObjectToDouble(this.X2);
            double y1 = this.Y1;
            double y2 = this.Y2;
            FTAxis xAxis;
            FTAxis yAxis;
            xAxis = this.GetXAxis();
            yAxis = this.GetYAxis();
            // In Data units the values are mapped to screen points through the axes. In any other
            // unit they are used directly as positions.
            if (this.CoordinateUnit == ChartCoordinateUnit.Axis)
            {
                if (xAxis == null || yAxis == null)
                {
                    return;
                }

                // For a transposed chart the x axis is vertical. The data X values then give
                // screen y and the data Y values give screen x. The original Y1 and Y2 are reread
                // because x1 and x2 are overwritten first.
                if (!(xAxis.IsVertical))
                {
                    x1 = chart.ValueToPoint(xAxis, x1);
                    x2 = chart.ValueToPoint(xAxis, x2);
                    y1 = chart.ValueToPoint(yAxis, y1);
                    y2 = chart.ValueToPoint(yAxis, y2);
                }
                else
                {
                    y1 = chart.ValueToPoint(xAxis, x1);
                    y2 = chart.ValueToPoint(xAxis, x2);
                    x1 = chart.ValueToPoint(yAxis, this.Y1);
                    x2 = chart.ValueToPoint(yAxis, this.Y2);
                }
            }
            
            // The rect is normalised so the endpoints can be in any order. For example, x1=50 and
            // x2=10 give X=10 and Width=40.
            this.AnnotationRect = new RectangleF(x2 > x1 ? (float)x1 : (float)x2, y2 > y1 ? (float)y1 : (float)y2, x2 > x1 ? (float)(x2 - x1) : (float)(x1 - x2), y2 > y1 ? (float)(y2 - y1) : (float)(y1 - y2));
            // When Text is null there is no label, so the label rect is not arranged and keeps its
            // last value.
            if (this.Text == null && string.IsNullOrEmpty(this.Text))
            {
                return;
            }

            // The label starts at the first endpoint. SetTextAlignment then places it against
            // AnnotationRect.
            this.ArrangeLabelPostion((float)x1, (float)y1);
        }

        /// <summary>
        /// Draw the rectangle annotation.
        /// </summary>
        /// <param name="context">Context.</param>
        protected internal override void Draw(CGContext context)
        {
            // An empty rect means UpdateAnnotation never produced a shape, so nothing is drawn.
            if (this.AnnotationRect == RectangleF.Empty)
            {
                return;
            }

            // The shared drawing context is pointed at this CGContext before DrawRoundedRect uses
            // it.
            ChartAnnotation.DrawingContext.Context = context;
            // ClipContext and RestoreContext bracket all the drawing here, including the label
            // drawing in base.Draw.
            this.ClipContext(context);
            ChartAnnotation.DrawingContext.DrawRoundedRect(ChartUtils.ConvertCGRect(this.AnnotationRect),
                 this.FillColor,
                 this.StrokeColor,
                 this.StrokeWidth,
                 this.StrokeDashArray,
                 new ChartCornerRadius(this.CornerRadius),
                 null);
            // The label is drawn after the rectangle so it stays on top of the fill.
            if (this.Text != null || !string.IsNullOrEmpty(this.Text))
            {
                base.Draw(context);
            }

            this.RestoreContext(context);
        }

        /// <summary>
        /// Checks whether the rectangle contains the given horizontal or vertical position.
        /// </summary>
        /// <param name="x">Horizontal position</param>
        /// <param name="y">Vertical position</param>
        /// <returns>Whether the specified location is contained within this rectangle.</returns>
        internal override bool IsRectContains(float x, float y)
        {
            // Hit testing uses only the rectangle body and ignores the label rect.
            return this.AnnotationRect.Contains(x, y);
        }

        #endregion
    }
}
