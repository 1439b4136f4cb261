using System;

namespace BriteZo.iOS
{
    /// <summary>
    /// Represents a class that provides features to customize the striplines with DateTime values in the chart.
    /// <code>
    /// // Initialize Chart instance...
    /// BriteZo chart = new BriteZo();
    /// //Create Axis..
    /// chart.View =  new UIView();
    /// chart.View.Frame = new CGRect(0, 40, 375, 400);
    /// FTDateTimeAxis primaryAxis = new FTDateTimeAxis(); 
    /// ObservableCollection stripLines = new ObservableCollection();
    /// //Initializing Datetime StripLine
    /// BriteZoDateTimeStripLine stripLine = new BriteZoDateTimeStripLine();
    /// stripLine.Width = 2000;
    /// stripLine.Text = "Recession Periods";
    /// stripLine.StripLineAlignment = BriteZoAlignment.Far;
    /// stripLine.WidthType = BriteZoDateTimeIntervalType.Days;
    /// stripLine.Start = NSDateExtensionMethods.getNSDate(2007, 12, 1);
    /// stripLine.Color = UIColor.FromRGBA(129, 181, 221, 102);
    /// stripLine.TextColor = UIColor.LightGray;
    /// //Adding Datetime Stripline to stripline collection
    /// stripLines.Add(stripLine);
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
    public class BriteZoDateTimeStripLine : BriteZoStripLine
    {
        #region Fields

        private BriteZoDateTimeIntervalType repeatEveryType;
        private BriteZoDateTimeIntervalType widthType;
        private Foundation.NSDate start;
        private Foundation.NSDate repeatUntil;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets or sets the type of the repeat interval.
        /// </summary>
        public BriteZoDateTimeIntervalType RepeatEveryType
        {
            get
            {
                return this.repeatEveryType;
            }

            set
            {
                // An unchanged value skips the strip recalculation and the change notification.
                if (this.repeatEveryType == value)
                {
                    return;
                }

                this.repeatEveryType = value;
                // The strip is recomputed before listeners are notified, so handlers see the
                // updated layout.
                this.UpdateStripLine();
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the type of the width based datetime.
        /// </summary>
        public BriteZoDateTimeIntervalType WidthType
        {
            get
            {
                return this.widthType;
            }

            set
            {
                // An unchanged value skips the strip recalculation and the change notification.
                if (this.widthType == value)
                {
                    return;
                }

                this.widthType = value;
                this.UpdateStripLine();
                this.OnPropertyChanged();
            }
        }
        #endregion Properties

        #region Internal Methods

        /// <summary>
        /// Returns the OA date where a strip beginning at startStrip ends, which is an absolute end
        /// point rather than a span. Width is truncated to whole units, so 2.7 days adds 2 days.
        /// </summary>
        internal double GetWidth(double startStrip)
        {
            var intervalType = this.widthType;
            // Auto is resolved from the axis range and size, which requires Axis to be an
            // FTDateTimeAxis.
            if (intervalType == BriteZoDateTimeIntervalType.Auto)
            {
                (this.Axis as FTDateTimeAxis).CalculateDateTimeIntervalType(this.Axis.ActualRange, this.Axis.AvailableSize, ref intervalType);
            }

            var dateTime = DateTime.FromOADate(startStrip);
            switch (intervalType)
            {
                case BriteZoDateTimeIntervalType.Days:
                    return dateTime.AddDays((int)this.Width).ToOADate();
                case BriteZoDateTimeIntervalType.Hours:
                    return dateTime.AddHours((int)this.Width).ToOADate();
                case BriteZoDateTimeIntervalType.Minutes:
                    return dateTime.AddMinutes((int)this.Width).ToOADate();
                case BriteZoDateTimeIntervalType.Months:
                    // Month and year steps follow the calendar. For example, Jan 31 plus 1 month
                    // gives Feb 28 or 29, so widths are not uniform.
                    return dateTime.AddMonths((int)this.Width).ToOADate();
                case BriteZoDateTimeIntervalType.Seconds:
                    return dateTime.AddSeconds((int)this.Width).ToOADate();
                case BriteZoDateTimeIntervalType.Milliseconds:
                    return dateTime.AddMilliseconds((int)this.Width).ToOADate();
                case BriteZoDateTimeIntervalType.Years:
                    return dateTime.AddYears((int)this.Width).ToOADate();

                default:
                    // An interval type not listed here returns 0 as the end position.
                    return 0;
            }
        }

        /// <summary>
        /// Returns the repeat period as a span in OA days measured from ActualStart. For example,
        /// Months with RepeatEvery 1 starting Jan 1 gives 31, and starting Feb 1 gives 28 or 29.
        /// </summary>
        internal double GetPeriodStrip()
        {
            var intervalType = this.repeatEveryType;
            if (intervalType == BriteZoDateTimeIntervalType.Auto)
            {
                (this.Axis as FTDateTimeAxis).CalculateDateTimeIntervalType(this.Axis.ActualRange, this.Axis.AvailableSize, ref intervalType);
            }

            var dateTime = DateTime.FromOADate(this.ActualStart);
            switch (intervalType)
            {
                case BriteZoDateTimeIntervalType.Days:
                    return dateTime.AddDays((int)this.RepeatEvery).ToOADate() - this.ActualStart;
                case BriteZoDateTimeIntervalType.Hours:
                    return dateTime.AddHours((int)this.RepeatEvery).ToOADate() - this.ActualStart;
                case BriteZoDateTimeIntervalType.Minutes:
                    return dateTime.AddMinutes((int)this.RepeatEvery).ToOADate() - this.ActualStart;
                case BriteZoDateTimeIntervalType.Months:
                    return dateTime.AddMonths((int)this.RepeatEvery).ToOADate() - this.ActualStart;
                case BriteZoDateTimeIntervalType.Seconds:
                    return dateTime.AddSeconds((int)this.RepeatEvery).ToOADate() - this.ActualStart;
                case BriteZoDateTimeIntervalType.Milliseconds:
                    return dateTime.AddMilliseconds((int)this.RepeatEvery).ToOADate() - this.ActualStart;
                case BriteZoDateTimeIntervalType.Years:
                    return dateTime.AddYears((int)this.RepeatEvery).ToOADate() - this.ActualStart;
                default:
                    // An unrecognized interval type gives a 0 period.
                    return 0;
            }
        }

        protected override double GetActualPeriodStrip()
        {
            return this.GetPeriodStrip();
        }

        protected override double GetActualWidth(double startStrip)
        {
            return this.GetWidth(startStrip);
        }
        #endregion Internal methods

        #region Internal properties

        /// <summary>
        /// Gets or sets the start position as DateTime value.
        /// </summary>
        public Foundation.NSDate Start
        {
            get
            {
                return this.start;
            }

            set
            {
                // Compares by reference, so a different NSDate instance holding the same instant
                // is still treated as a change.
                if (ReferenceEquals(this.start, value))
                {
                    return;
                }

                this.start = value;
                // Stored as an OA date double so it can be compared with the numeric axis range;
                // null gives NaN.
                this.ActualStart = this.start == null ? double.NaN : ChartUtils.NSDateToDateTime(this.start).ToOADate();
            }
        }

        /// <summary>
        /// Gets or sets the RepeatUntil as DateTime value.
        /// </summary>
        public Foundation.NSDate RepeatUntil
        {
            get
            {
                return this.repeatUntil;
            }

            set
            {
                if (ReferenceEquals(this.repeatUntil, value))
                {
                    return;
                }

                this.repeatUntil = value;
                // Null gives NaN, which is the same encoding ActualStart uses when unset.
                this.ActualRepeatUntil = this.repeatUntil == null ? double.NaN : ChartUtils.NSDateToDateTime(this.repeatUntil).ToOADate();
            }
        }

        /// <summary>
        /// Like GetPeriodStrip, but takes the start as a parameter and returns the next repeat as a
        /// DateTime rather than a span; a negative direction returns the previous repeat. An unknown interval
        /// type returns the start itself.
        /// </summary>
        internal DateTime GetsPeriodStrip(double actualStart, int direction = 1)
        {
            var every = direction * (int)this.RepeatEvery;
            var intervalType = this.repeatEveryType;
            if (intervalType == BriteZoDateTimeIntervalType.Auto)
            {
                (this.Axis as FTDateTimeAxis).CalculateDateTimeIntervalType(this.Axis.ActualRange, this.Axis.AvailableSize, ref intervalType);
            }

            var dateTime = DateTime.FromOADate(actualStart);
            switch (intervalType)
            {
                case BriteZoDateTimeIntervalType.Days:
                    return dateTime.AddDays(every);
                case BriteZoDateTimeIntervalType.Hours:
                    return dateTime.AddHours(every);
                case BriteZoDateTimeIntervalType.Minutes:
                    return dateTime.AddMinutes(every);
                case BriteZoDateTimeIntervalType.Months:
                    return dateTime.AddMonths(every);
                case BriteZoDateTimeIntervalType.Seconds:
                    return dateTime.AddSeconds(every);
                case BriteZoDateTimeIntervalType.Milliseconds:
                    return dateTime.AddMilliseconds(every);
                case BriteZoDateTimeIntervalType.Years:
                    return dateTime.AddYears(every);
                default:
                    return dateTime;
            }
        }
        #endregion Internal property
    }
}
