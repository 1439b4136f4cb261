/*
 * Holds the text and styling of a chart or legend title and pushes each change back to the owning
 * chart. Every setter returns early when the new value equals the current one. Text, font,
 * alignment, insets, opacity and line break mode copy all settings onto the matching alias label
 * and schedule a chart area update. Text color, border and background instead relayout the legend
 * view or redraw the chart. SetLabel is the one place where these settings are copied onto a
 * UILabel.
 */
using UIKit;
using CoreGraphics;

namespace BriteZo.iOS
{
    public class BriteZoTitle
    {
        #region Public Properties

        private string text;
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                // The early return keeps a repeated assignment from copying the settings onto the
                // label again and rescheduling the chart area.
                if (text == value)
                {
                    return;
                }

                text = value;

                UpdateTitle();
            }
        }

        private UIColor textColor;
        public UIColor TextColor
        {
            get
            {
                return textColor;
            }
            set
            {
                if (textColor == value)
                {
                    return;
                }

                textColor = value;

                // Passing false asks for a relayout or redraw without copying settings onto any
                // label or scheduling an area update.
                UpdateTitle(false);
            }
        }

        private UIFont font = ChartUtils.FromName("Helvetica neue", 13);
        public UIFont Font
        {
            get
            {
                return font;
            }
            set
            {
                if (value == font)
                {
                    return;
                }

                font = value;

                UpdateTitle();
            }
        }

        /// <summary>
        /// Equality here is an exact float comparison, so only a bit-identical width is treated as
        /// unchanged.
        /// </summary>
        private float borderWidth = 0;
        public float BorderWidth
        {
            get
            {
                return this.borderWidth;
            }
            set
            {
                if (this.borderWidth == value)
                {
                    return;
                }

                this.borderWidth = value;

                UpdateTitle(false);
            }
        }

        private UIColor borderColor = UIColor.Clear;
        public UIColor BorderColor
        {
            get
            {
                return borderColor;
            }
            set
            {
                if (borderColor == value)
                {
                    return;
                }

                borderColor = value;

                UpdateTitle(false);
            }
        }

        private UITextAlignment textAlignment = UITextAlignment.Center;
        public UITextAlignment TextAlignment
        {
            get
            {
                return textAlignment;
            }
            set
            {
                if (value == textAlignment)
                {
                    return;
                }

                textAlignment = value;

                UpdateTitle();
            }
        }

        private UIEdgeInsets edgeInsets = new UIEdgeInsets(5, 10, 5, 10);
        public UIEdgeInsets EdgeInsets
        {
            get
            {
                return edgeInsets;
            }
            set
            {
                // The insets are compared edge by edge; a value differing on any single edge
                // counts as a change and triggers an area update.
                if (value.Left == edgeInsets.Left &&
                    value.Top == edgeInsets.Top &&
                    value.Right == edgeInsets.Right &&
                    value.Bottom == edgeInsets.Bottom)
                {
                    return;
                }

                edgeInsets = value;

                UpdateTitle();
            }
        }

        private UIColor backgroundColor = UIColor.Clear;
        public UIColor BackgroundColor
        {
            get
            {
                return backgroundColor;
            }
            set
            {
                if (backgroundColor == value)
                {
                    return;
                }

                backgroundColor = value;

                UpdateTitle(false);
            }
        }

        private float opacity = 0;
        public float Opacity
        {
            get
            {
                return opacity;
            }
            set
            {
                if (value == opacity)
                {
                    return;
                }

                opacity = value;

                UpdateTitle();
            }
        }

        private UILineBreakMode lineBreakMode = UILineBreakMode.Clip;
        public UILineBreakMode LineBreakMode
        {
            get
            {
                return lineBreakMode;
            }
            set
            {
                if (lineBreakMode == value)
                {
                    return;
                }

                lineBreakMode = value;

                UpdateTitle();
            }
        }

        #endregion

        #region Internal Properties
        /// <summary>
        /// Chart stays null until it is assigned; while it is null, every setter only stores its
        /// value and UpdateTitle returns at once.
        /// </summary>
        internal ChartBase Chart { get; set; }
        internal ChartLegendView LegendView { get; set; }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Null Text or TextColor leaves the label's existing value in place rather than clearing
        /// it. Clip limits the label to one line, and any other break mode allows int.MaxValue
        /// lines, so the text may wrap as far as it needs.
        /// </summary>
        internal void SetLabel(UILabel label)
        {
            label.Font = Font;
            if (Text != null)
            {
                label.Text = Text;
            }
            label.TextAlignment = TextAlignment;
            if (TextColor != null)
            {
                label.TextColor = TextColor;
            }
            label.LineBreakMode = LineBreakMode;
            if (LineBreakMode == UILineBreakMode.Clip)
            {
                label.Lines = 1;
            }
            else
            {
                label.Lines = int.MaxValue;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The same title type serves both the chart title and the legend title, so reference
        /// comparison decides which alias label to refresh. If one instance is both titles, both
        /// labels are updated before the area update is scheduled.
        /// </summary>
        private void UpdateTitle(bool isScheduleUpdateArea = true)
        {
            if (Chart == null)
                return;

            // The cast assumes Chart is a BriteZo; any other ChartBase would make chart null and
            // the next access would throw.
            var chart = Chart as BriteZo;
            if (isScheduleUpdateArea)
            {
                if (chart.Legend.Title == this)
                {
                    SetLabel(chart.Legend.TitleAlias);
                }
                if (chart.Title == this)
                {
                    SetLabel(chart.TitleAlias);
                }
                chart.ScheduleUpdateArea();
            }
            else
            {
                // On this path the change is not tied to the title that raised it: the legend view
                // is relaid out whenever the legend is visible, and the chart redraws whenever its
                // own title has non-empty text.
                if (chart.Legend.Visible)
                {
                    chart.LegendView.SetNeedsLayout();
                }
                if (chart.Title.Text != null && chart.Title.Text.Length > 0)
                {
                    chart.SetNeedsDisplay();
                }
            }
        }

        #endregion
    }
}
