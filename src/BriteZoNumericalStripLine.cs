namespace BriteZo.iOS
{
    /// <summary>
    /// Represents a class that provides features to customize the striplines with numerical values in the chart.
    /// <code>
    /// // Initialize Chart instance...
    /// BriteZo chart = new BriteZo();
    /// //Create Axis..
    /// chart.View =  new UIView();
    /// chart.View.Frame = new CGRect(0, 40, 375, 400);
    /// FTNumericalAxis primaryAxis = new FTNumericalAxis(); 
    /// ObservableCollection stripLines = new ObservableCollection();
    /// //Initializing numerical StripLine
    /// BriteZoNumericalStripLine stripLine1 = new BriteZoNumericalStripLine();
    /// stripLine1.Start = 525;
    /// stripLine1.Width = 60;          
    /// stripLine1.Color = UIColor.FromRGBA(129, 181, 221, 102);
    ///
    /// //Adding numerical Stripline to stripline collection
    /// stripLines.Add(stripLine1);
    /// primaryAxis.StripLines = stripLines;
    /// ///Creating series instance and set the required values.
    /// FTSplineSeries series = new FTSplineSeries();
    /// series.ItemsSource = viewModel.InternetUsersList;          
    /// series.XBindingPath = "XValue";
    /// series.YBindingPath = "YValue";
    /// series.Color = UIColor.Red;
    /// //Set Axis to chart...
    /// chart.PrimaryAxis = primaryAxis;
    /// //Add Series to Chart...
    /// chart.Series.Add(series);        
    /// </code>
    /// </summary>
    public class BriteZoNumericalStripLine : BriteZoStripLine
    {
        #region Properties

        /// <summary>
        /// Gets or sets the start position as double value.
        /// </summary>
        public double Start
        {
            get
            {
                return this.start;
            }

            set
            {
                // Both Start and RepeatUntil are plain doubles; Actual* mirrors them directly,
                // with no date conversion as in the DateTime strip line.
                if (this.start == value)
                {
                    return;
                }

                this.start = value;
                this.ActualStart = this.start;
                this.UpdateStripLine();
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the RepeatUntil as double value.
        /// </summary>
        public double RepeatUntil
        {
            get
            {
                return this.repeatUntil;
            }

            set
            {
                if (this.repeatUntil == value)
                {
                    return;
                }

                this.repeatUntil = value;
                this.ActualRepeatUntil = this.repeatUntil;
                this.UpdateStripLine();
                this.OnPropertyChanged();
            }
        }

        #endregion Properties

        #region Protected Methods

        protected override double GetActualWidth(double startStrip)
        {
            // Returns the absolute end position. For example, Start 525 with Width 60 ends at 585.
            return startStrip + this.Width;
        }

        protected override double GetActualPeriodStrip()
        {
            // The period is RepeatEvery itself. For example, RepeatEvery 100 starting at 525
            // places strips at 525, 625, 725.
            return this.RepeatEvery;
        }

        #endregion Protected Methods
        #region Private fields
        /// <summary>
        /// The value until which the strip line repeats.
        /// </summary>
        private double repeatUntil;
        /// <summary>
        /// Start defaults to NaN, so an unset strip has no start position, while RepeatUntil
        /// defaults to 0.
        /// </summary>
        private double start = double.NaN;
        #endregion Private fields
    }
}
