/*
 * Adds a cap size and a visibility switch to the error bar line style. Each setter ignores an
 * unchanged value and otherwise raises a property change with true and the property's name.
 */
namespace BriteZo.iOS
{
    public class ErrorBarCapLineStyle : ErrorBarLineStyle
    {
        /// <summary>
        /// Defaults: cap size 6, caps visible.
        /// </summary>
        private double capLineSize = 6;
        private bool visible = true;
        public double CapLineSize
        {
            get
            {
                return capLineSize;
            }
            set
            {
                if (capLineSize == value)
                {
                    return;
                }

                capLineSize = value;
                OnPropertyChanged(true, nameof(CapLineSize));
            }
        }

        public bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                if (visible == value)
                {
                    return;
                }

                visible = value;
                OnPropertyChanged(true, nameof(Visible));
            }
        }
        internal bool IsVisible()
        {
            return Visible;
        }
    }
}
