/*
 * Holds the horizontal and vertical alignment and the rotation angle of a strip line label. Each
 * setter returns early when the value is unchanged. Otherwise it stores the value and raises
 * OnPropertyChanged with false and the property's name.
 */
using System;

namespace BriteZo.iOS
{
    /// <summary>
    /// Label style of strip lines: the label is aligned inside the strip (centred by default) and
    /// rotated by Angle degrees.
    /// </summary>
    public class FTStripLineLabelStyle : FTLabelStyle
    {
        BriteZoAlignment horizontalAlignment = BriteZoAlignment.Center;
        BriteZoAlignment verticalAlignment = BriteZoAlignment.Center;
        /// <summary>
        /// Left at its default of 0, so labels are not rotated unless Angle is set.
        /// </summary>
        double angle;

        public BriteZoAlignment HorizontalAlignment
        {
            get
            {
                return this.horizontalAlignment;
            }
            set
            {
                if (this.horizontalAlignment == value)
                {
                    return;
                }

                this.horizontalAlignment = value;
                OnPropertyChanged(false, "HorizontalAlignment");
            }
        }

        public BriteZoAlignment VerticalAlignment
        {
            get
            {
                return this.verticalAlignment;
            }
            set
            {
                if (this.verticalAlignment == value)
                {
                    return;
                }

                this.verticalAlignment = value;
                OnPropertyChanged(false, "VerticalAlignment");
            }
        }

        public double Angle
        {
            get
            {
                return this.angle;
            }
            set
            {
                // NaN never equals itself, so setting NaN again still raises the change.
                if (this.angle == value)
                {
                    return;
                }

                this.angle = value;
                OnPropertyChanged(false, "Angle");
            }
        }
    }
}
