using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Label style customization for the <see cref="T:BriteZo.iOS.LineAnnotation" />, <see cref="T:BriteZo.iOS.CurveAnnotation" />, <see cref="T:BriteZo.iOS.TextAnnotation" />, and <see cref="T:BriteZo.iOS.ImageAnnotation" />.
    /// </summary>
	public class ChartAnnotationLabelStyle : FTLabelStyle
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="T:BriteZo.iOS.ChartAnnotationLabelStyle" /> class.
        /// </summary>
        public ChartAnnotationLabelStyle()
        {
            // Defaults for annotation labels. A null TextColor later falls back to black in
            // DrawText.
            this.Font = UIFont.SystemFontOfSize(11);
            this.TextColor = ChartColor.CreateColor(16, 123, 160, 255);
        }

        #endregion

        #region Annotation Properties

        /// <summary>
        /// Both alignments default to Center. Assigning the current value raises no property
        /// change.
        /// </summary>
        private ChartAnnotationAlignment verticalLabelAlignment = ChartAnnotationAlignment.Center;

        /// <summary>
        /// Gets or sets <see cref="ChartAnnotationAlignment"/> values at which
        /// the <see cref="ChartAnnotation"/> element has to be placed. 
        /// </summary>
        public ChartAnnotationAlignment VerticalLabelAlignment
        {
            get { return this.verticalLabelAlignment; }
            set
            {
                if (verticalLabelAlignment == value)
                    return;
                verticalLabelAlignment = value;
                OnPropertyChanged(true, "VerticalLabelAlignment");
            }
        }
        private ChartAnnotationAlignment horizontalLabelAlignment = ChartAnnotationAlignment.Center;

        /// <summary>
        /// Gets or sets <see cref="ChartAnnotationAlignment"/> values at which
        /// the <see cref="ChartAnnotation"/> element has to be placed. 
        /// </summary>
        public ChartAnnotationAlignment HorizontalLabelAlignment
        {
            get { return this.horizontalLabelAlignment; }
            set
            {
                if (horizontalLabelAlignment == value)
                    return;
                horizontalLabelAlignment = value;
                OnPropertyChanged(true, "HorizontalLabelAlignment");
            }
        }
        #endregion
    }
}
