using System;
using System.Collections.Generic;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Base of the series that share one whole among their points (pie, doughnut, pyramid, funnel): the
    /// values are read through YBindingPath, and a point can be exploded (moved out from the whole), by index,
    /// all at once, or by a tap when ExplodeOnTouch is set.
    /// </summary>
    public abstract class FTAccumulationSeries : FTSeries
    {
        private string yBindingPath;

        private int explodeIndex = -1;

        private bool explodeAll;

        private bool explodeOnTouch;

        private UIColor strokeColor = ChartColor.CreateEmtpy();

        protected FTAccumulationSeries()
        {
            YValues = new List<double>();
            ColorModel.Palette = BriteZoColorPalette.Metro;
        }

        public string YBindingPath
        {
            get
            {
                return yBindingPath;
            }

            set
            {
                if (yBindingPath == value)
                {
                    return;
                }

                yBindingPath = value;
                UpdateIsLoadingProperties();
                OnBindingPathChanged();
            }
        }

        /// <summary>
        /// Gets or sets the index of the exploded point; -1 explodes none.
        /// </summary>
        public int ExplodeIndex
        {
            get
            {
                return explodeIndex;
            }

            set
            {
                if (explodeIndex == value)
                {
                    return;
                }

                explodeIndex = value;
                ScheduleUpdateArea();
            }
        }

        public bool ExplodeAll
        {
            get
            {
                return explodeAll;
            }

            set
            {
                if (explodeAll == value)
                {
                    return;
                }

                explodeAll = value;
                ScheduleUpdateArea();
            }
        }

        /// <summary>
        /// Gets or sets whether a tap on a point explodes it (and a second tap puts it back).
        /// </summary>
        public bool ExplodeOnTouch
        {
            get
            {
                return explodeOnTouch;
            }

            set
            {
                if (explodeOnTouch == value)
                {
                    return;
                }

                explodeOnTouch = value;
                if (explodeOnTouch)
                {
                    (Chart as BriteZo)?.AddTapGesture();
                }
                else
                {
                    (Chart as BriteZo)?.RemoveTapGesture();
                }
            }
        }

        /// <summary>
        /// Gets or sets the border colour of the points.
        /// </summary>
        public UIColor StrokeColor
        {
            get
            {
                return strokeColor;
            }

            set
            {
                if (strokeColor == value)
                {
                    return;
                }

                strokeColor = value;
                UpdateStrokeColor();
                InvalidateRender();
            }
        }

        internal IList<double> YValues { get; set; }

        /// <summary>
        /// The sum of the values, NaNs left out.
        /// </summary>
        internal float SumOfYValues()
        {
            float sum = 0f;
            foreach (double value in YValues)
            {
                if (!double.IsNaN(value))
                {
                    sum += (float)value;
                }
            }

            return sum;
        }

        internal override void SetStrokeColor(BriteZoSegment segment)
        {
            segment.StrokeColor = StrokeColor;
        }

        internal override void OnDataSourceChanged(object oldValue, object newValue)
        {
            YValues.Clear();
            GeneratePoints(new[] { YBindingPath }, new IList<double>[] { YValues });
            base.OnDataSourceChanged(oldValue, newValue);
        }

        internal override void GenerateDataPoints()
        {
            GeneratePoints(new[] { YBindingPath }, new IList<double>[] { YValues });
        }

        protected override void OnBindingPathChanged()
        {
            ResetData();
            GeneratePoints(new[] { YBindingPath }, new IList<double>[] { YValues });
            base.OnBindingPathChanged();
        }
    }
}
