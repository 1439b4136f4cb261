/*
 * Holds the drawing settings for the two drag handles of the range selector: contour line color,
 * width and dash pattern, fill, border color and width, shape and size. Each property setter
 * stores a new value only when it differs from the current one and then raises PropertyChanged
 * carrying that property's own name, so a listener learns exactly which setting changed. The
 * constructor gives every field except the dash pattern a default value, so LineDashes is the only
 * property that starts out null.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using CoreGraphics;
using Foundation;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Provides options to customize the style of the left and right thumb icons on range navigator.
    /// </summary>
    public class FTRangeNavigatorThumbStyle : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Member variable decleration for property <see cref="LineColor"/>.
        /// </summary>
        private UIColor _lineColor;

        /// <summary>
        /// Member variable decleration for property <see cref="LineWidth"/>.
        /// </summary>
        private float _lineWidth;

        /// <summary>
        /// Member variable decleration for property <see cref="LineDashes"/>.
        /// </summary>
        private NSArray _lineDashes;

        /// <summary>
        /// Member variable decleration for property <see cref="BackgroundColor"/>.
        /// </summary>
        private UIColor _backgroundColor;

        /// <summary>
        /// Member variable decleration for property <see cref="BorderColor"/>.
        /// </summary>
        private UIColor _borderColor;

        /// <summary>
        /// Member variable decleration for property <see cref="BorderWidth"/>.
        /// </summary>
        private float _borderWidth;

        /// <summary>
        /// Member variable decleration for property <see cref="Shape"/>.
        /// </summary>
        private FTRangeNavigatorThumbShape _shape;

        /// <summary>
        /// Member variable decleration for property <see cref="Height"/>.
        /// </summary>
        private float _height;

        /// <summary>
        /// Member variable decleration for property <see cref="Width"/>.
        /// </summary>
        private float _width;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the color for the contour lines to draw thumb icon.
        /// </summary>
        public UIColor LineColor
        {
            get => _lineColor;
            set
            {
                // An equal value returns early, so assigning the current color again raises no
                // PropertyChanged event.
                if (_lineColor == value)
                {
                    return;
                }

                _lineColor = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the width of the contour lines to draw thumb icon.
        /// </summary>
        public float LineWidth
        {
            get => _lineWidth;
            set
            {
                // Floats are compared exactly: setting 1f when the width is already 1f raises
                // nothing, while 1.0001f stores the value and raises the event.
                if (_lineWidth == value)
                {
                    return;
                }

                _lineWidth = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the array of floating-point numbers that specify the lengths of painted segments and unpainted segments as the line is stroked.
        /// </summary>
        public NSArray LineDashes
        {
            get => _lineDashes;
            set
            {
                // The dash array starts null because the constructor never assigns it, so setting
                // null before any other value matches and raises no event.
                if (_lineDashes == value)
                {
                    return;
                }

                _lineDashes = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the background color of the thumb icon.
        /// </summary>
        public UIColor BackgroundColor
        {
            get => _backgroundColor;
            set
            {
                if (_backgroundColor == value)
                {
                    return;
                }

                _backgroundColor = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the color of the border in the thumb icon.
        /// </summary>
        public UIColor BorderColor
        {
            get => _borderColor;
            set
            {
                if (_borderColor == value)
                {
                    return;
                }

                _borderColor = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the width of the border in the thumb icon.
        /// </summary>
        public float BorderWidth
        {
            get => _borderWidth;
            set
            {
                // As with LineWidth, only an exactly different width is stored and reported.
                if (_borderWidth == value)
                {
                    return;
                }

                _borderWidth = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the shape of the thumb icon.
        /// </summary>
        public FTRangeNavigatorThumbShape Shape
        {
            get => _shape;
            set
            {
                // Shape values are compared as enum members, so reselecting the current shape is
                // ignored.
                if (_shape == value)
                {
                    return;
                }

                _shape = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the height of the thumb icon.
        /// </summary>
        public float Height
        {
            get => _height;
            set
            {
                // Height starts at 24 and Width at 13 from the constructor; the setters accept any
                // float, including zero or negative, without checking.
                if (_height == value)
                {
                    return;
                }

                _height = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the width of the thumb icon.
        /// </summary>
        public float Width
        {
            get => _width;
            set
            {
                if (_width == value)
                {
                    return;
                }

                _width = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region Events

        /// <inheritdoc/>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="FTRangeNavigatorThumbStyle"/> class.
        /// </summary>
        public FTRangeNavigatorThumbStyle()
        {
            // Defaults are written to the fields directly rather than through the properties, so
            // constructing an instance never raises PropertyChanged, and no handler could be
            // attached yet anyway.
            _lineWidth = 1f;
            // The channels are written as 0 to 255 values divided by 255 to give the 0 to 1 range
            // UIColor takes; line and border start with the same color.
            _lineColor = new UIColor(red: 0f / 255f, green: 113f / 255f, blue: 255f / 255f, alpha: 1);
            // The handle fill defaults to white, which contrasts with the colored contour and
            // border.
            _backgroundColor = UIColor.White;
            _borderColor = new UIColor(red: 0f / 255f, green: 113f / 255f, blue: 255f / 255f, alpha: 1);
            _borderWidth = 1f;
            // The shape starts as the Default member of FTRangeNavigatorThumbShape.
            _shape = FTRangeNavigatorThumbShape.Default;
            _height = 24f;
            _width = 13f;
        }

        #endregion

        #region Methods
        /// <summary>
        /// Every setter calls this with no argument, so CallerMemberName supplies the setter's
        /// property name, for example "BorderWidth" from the BorderWidth setter.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string callerName = "")
        {
            // The event is null while nobody is subscribed; returning here keeps the invocation
            // below from running on a null delegate.
            if (PropertyChanged == null)
            {
                return;
            }

            // The sender is this style object, so one handler can serve several style instances
            // and tell them apart.
            PropertyChanged(this, new PropertyChangedEventArgs(callerName));
        }
        #endregion
    }
}
