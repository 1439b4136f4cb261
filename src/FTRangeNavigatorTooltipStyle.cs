/*
 * Holds the look of the start and end date labels: font, text and background colors, border,
 * margins and the date formatter that turns each date into label text. Each property setter stores
 * a new value only when it differs and then raises PropertyChanged with that property's name. The
 * label layer reads this style twice per draw: once to measure each label from its font and
 * margins, and once to paint its background, border and text. It also overwrites the formatter's
 * locale with the navigator's locale before each measurement, so a locale set directly on the
 * formatter does not persist.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Foundation;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Represents a class used to customize the style of the tooltip labels.
    /// </summary>
    public class FTRangeNavigatorTooltipStyle : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Member variable declaration for the property <see cref="Font"/>.
        /// </summary>
        private UIFont _font;

        /// <summary>
        /// Member variable declaration for the property <see cref="TextColor"/>.
        /// </summary>
        private UIColor _textColor;

        /// <summary>
        /// Member variable declaration for the property <see cref="BackgroundColor"/>.
        /// </summary>
        private UIColor _backgroundColor;

        /// <summary>
        /// Member variable declaration for the property <see cref="BorderColor"/>.
        /// </summary>
        private UIColor _borderColor;

        /// <summary>
        /// Member variable declaration for the property <see cref="BorderWidth"/>.
        /// </summary>
        private float _borderWidth;

        /// <summary>
        /// Member variable declaration for the property <see cref="LabelFormatter"/>.
        /// </summary>
        private NSDateFormatter _labelFormatter;

        /// <summary>
        /// Member variable declaration for the property <see cref="Margin"/>.
        /// </summary>
        private UIEdgeInsets _margin;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the text color of the tooltip label.
        /// </summary>
        public UIColor TextColor
        {
            get => _textColor;
            set
            {
                // An equal color returns early, so reassigning the current text color raises no
                // event.
                if (_textColor == value)
                {
                    return;
                }

                _textColor = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the background color of the tooltip label.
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
        /// Gets or sets the color of the border in tooltip label.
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
        /// Gets or sets the width of the border in tooltip label.
        /// </summary>
        public float BorderWidth
        {
            get => _borderWidth;
            set
            {
                // Border width floats are compared exactly; only a different value is stored and
                // reported.
                if (_borderWidth == value)
                {
                    return;
                }

                _borderWidth = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the value of Font.
        /// </summary>
        public UIFont Font
        {
            get => _font;
            set
            {
                // The same font is used to measure the label and to draw its text, so changing it
                // changes both the label size and the glyphs.
                if (_font == value)
                {
                    return;
                }

                _font = value;
                OnPropertyChanged();
            }
        }       

        /// <summary>
        /// Gets or sets the value of LabelFormatter.
        /// </summary>
        public NSDateFormatter LabelFormatter
        {
            get => _labelFormatter;
            set
            {
                // Replacing the formatter changes the date pattern of the labels; its locale is
                // still replaced by the navigator's locale at every measurement.
                if (_labelFormatter == value)
                {
                    return;
                }

                _labelFormatter = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the value of Margin.
        /// </summary>
        public UIEdgeInsets Margin
        {
            get => _margin;
            set
            {
                // UIEdgeInsets is a struct, so Equals compares all four insets by value; only a
                // change in at least one of them raises the event.
                if (_margin.Equals(value))
                {
                    return;
                }

                _margin = value;
                OnPropertyChanged();
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Occurs when any tooltip style property value is modified.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="FTRangeNavigatorTooltipStyle"/> class.
        /// </summary>
        public FTRangeNavigatorTooltipStyle()
        {
            // The default formatter uses the "MM/dd/yy" pattern: two-digit month, day and year
            // separated by slashes.
            NSDateFormatter dateFormet = new NSDateFormatter();
            dateFormet.DateFormat = "MM/dd/yy";
            // The default font is size 10 and is looked up by family name.
            _font = UIFont.FromName("Helvetica neue", 10);
            // White text is set on a background and border that share the same color built from 0
            // to 255 channel values divided by 255.
            _textColor = UIColor.White;
            _backgroundColor = new UIColor(red: 0f/255f, green: 113f/255f, blue: 255f/255f, alpha: 1);
            _borderColor = new UIColor(red: 0f/255f, green: 113f/255f, blue: 255f/255f, alpha: 1);
            _borderWidth = 1f;
            // The insets are top 0, left 2, bottom 0, right 2, so a label is 4 points wider than
            // its text and exactly as tall; the text is drawn offset by the left and top insets.
            _margin = new UIEdgeInsets(0, 2, 0, 2);
            _labelFormatter = dateFormet;
        }

        #endregion

        #region Methods
        /// <summary>
        /// CallerMemberName fills in the setter's property name, for example "Margin" when the
        /// Margin setter calls this.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string callerName = "")
        {
            if (PropertyChanged == null)
            {
                // With no subscribers the event is null, and this early return keeps it from being
                // invoked.
                return;
            }

            PropertyChanged(this, new PropertyChangedEventArgs(callerName));
        }
        #endregion
    }
}
