using Foundation;

using System;

namespace BriteZo.iOS
{
    /// <summary>
    /// Specifies the data point class.
    /// </summary>
    public class BriteZoDataPoint : NSObject
    {
        #region Fields

        private NSObject xValue;

        private NSObject yValue;

        private NSObject open;

        private NSObject high;

        private NSObject low;

        private NSObject close;

        private NSObject size;

        private NSObject volume;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets or sets the XValue of the data point.
        /// </summary>
        public NSObject XValue
        {
            get
            {
                return this.xValue;
            }

            set
            {
                this.xValue = value;
                // A null XValue gives NaN; otherwise numbers become doubles, dates become DateTime
                // and strings stay strings, so ActualXValue is IComparable rather than double.
                this.ActualXValue = this.xValue == null ? double.NaN : ConvertNSObjectToActualValue(this.xValue);
            }
        }

        /// <summary>
        /// Gets or sets the YValue of the data point.
        /// </summary>
        public NSObject YValue
        {
            get
            {
                return this.yValue;
            }

            set
            {
                this.yValue = value;
                // A null YValue gives NaN. A value that is not an NSNumber makes the cast yield
                // null, and reading DoubleValue then throws.
                this.ActualYValue = this.yValue != null ? (this.yValue as NSNumber).DoubleValue : double.NaN;
            }
        }

        /// <summary>
        /// Gets or sets the Open value of the financial data point.
        /// </summary>
        public NSObject Open
        {
            get
            {
                return this.open;
            }

            set
            {
                this.open = value;
                // Same rule as YValue: null gives NaN, and a non-NSNumber value throws.
                this.ActualOpen = this.open != null ? (this.open as NSNumber).DoubleValue : double.NaN;
            }
        }

        /// <summary>
        /// Gets or sets the High value of the financial data point.
        /// </summary>
        public NSObject High
        {
            get
            {
                return this.high;
            }

            set
            {
                this.high = value;
                // Same rule as YValue: null gives NaN, and a non-NSNumber value throws.
                this.ActualHigh = this.high != null ? (this.high as NSNumber).DoubleValue : double.NaN;
            }
        }

        /// <summary>
        /// Gets or sets the Low value of the financial data point.
        /// </summary>
        public NSObject Low
        {
            get
            {
                return this.low;
            }

            set
            {
                this.low = value;
                // Same rule as YValue: null gives NaN, and a non-NSNumber value throws.
                this.ActualLow = this.low != null ? (this.low as NSNumber).DoubleValue : double.NaN;
            }
        }

        /// <summary>
        /// Gets or sets the Close value of the financial data point.
        /// </summary>
        public NSObject Close
        {
            get
            {
                return this.close;
            }

            set
            {
                this.close = value;
                // Same rule as YValue: null gives NaN, and a non-NSNumber value throws.
                this.ActualClose = this.close != null ? (this.close as NSNumber).DoubleValue : double.NaN;
            }
        }

        /// <summary>
        /// Gets or sets the Size value of the bubble data point.
        /// </summary>
        public NSObject Size
        {
            get
            {
                return this.size;
            }

            set
            {
                this.size = value;
                // Same rule as YValue: null gives NaN, and a non-NSNumber value throws.
                this.ActualSize = this.size != null ? (this.size as NSNumber).DoubleValue : double.NaN;
            }
        }

        /// <summary>
        /// Gets or sets the Volume of the data point.
        /// </summary>
        public NSObject Volume
        {
            get
            {
                return this.volume;
            }

            set
            {
                this.volume = value;
                // Same rule as YValue: null gives NaN, and a non-NSNumber value throws.
                this.ActualVolume = this.volume != null ? (this.volume as NSNumber).DoubleValue : double.NaN;
            }
        }

        /// <summary>
        /// Gets the actual value of the XValue of the data point.
        /// </summary>
        public IComparable ActualXValue { get; internal set; }

        /// <summary>
        /// Gets the actual value of the YValue of the data point.
        /// </summary>
        public double ActualYValue { get; internal set; }

        /// <summary>
        /// Gets the actual value of the Open value of the financial data point.
        /// </summary>
        public double ActualOpen { get; internal set; }

        /// <summary>
        /// Gets the actual value of the High value of the financial data point.
        /// </summary>
        public double ActualHigh { get; internal set; }

        /// <summary>
        /// Gets the actual value of the Low value of the financial data point.
        /// </summary>
        public double ActualLow { get; internal set; }

        /// <summary>
        /// Gets the actual value of the Close value of the financial data point.
        /// </summary>
        public double ActualClose { get; internal set; }

        /// <summary>
        /// Gets the actual value of the Size value of the bubble data point.
        /// </summary>
        public double ActualSize { get; internal set; }

        /// <summary>
        /// Gets the actual value of the Volume of the data point.
        /// </summary>
        public double ActualVolume { get; internal set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BriteZoDataPoint"/> class.
        /// </summary>
        public BriteZoDataPoint()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BriteZoDataPoint"/> class.
        /// </summary>
        /// <param name="valueX">x-axis value of the data point.</param>
        /// <param name="valueY">y-axis value of the data point.</param>
        public BriteZoDataPoint(NSObject valueX, NSObject valueY)
        {
            this.XValue = valueX;
            this.YValue = valueY;
            // Assigning null through the setters, not leaving the fields unset, is what sets every
            // unused Actual* value to NaN instead of the default 0.
            this.Size = null;
            this.Open = null;
            this.High = null;
            this.Low = null;
            this.Close = null;
            this.Volume = null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BriteZoDataPoint"/> class.
        /// </summary>
        /// <param name="valueX">x-axis value of the data point.</param>
        /// <param name="valueY">y-axis value of the data point.</param>
        /// <param name="size">size of the data point.</param>
        public BriteZoDataPoint(NSObject valueX, NSObject valueY, NSObject size)
        {
            this.XValue = valueX;
            this.YValue = valueY;
            // Bubble point: only X, Y and Size carry values, and the rest read back as NaN.
            this.Size = size;
            this.Open = null;
            this.High = null;
            this.Low = null;
            this.Close = null;
            this.Volume = null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BriteZoDataPoint"/> class.
        /// </summary>
        /// <param name="valueX">x-axis value of the data point.</param>
        /// <param name="high">high value of the data point.</param>
        /// <param name="low">low value of the data point.</param>
        public BriteZoDataPoint(NSObject valueX, NSValue high, NSValue low)
        {
            // Range point: Y, Open and Close are NaN, so consumers should use only ActualHigh and
            // ActualLow.
            this.XValue = valueX;
            this.YValue = null;
            this.Size = null;
            this.Open = null;
            this.High = high;
            this.Low = low;
            this.Close = null;
            this.Volume = null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BriteZoDataPoint"/> class.
        /// </summary>
        /// <param name="valueX">x-axis value of the data point.</param>
        /// <param name="open">open value of the data point.</param>
        /// <param name="high">high value of the data point.</param>
        /// <param name="low">low value of the data point.</param>
        /// <param name="close">close value of the data point.</param>
        public BriteZoDataPoint(NSObject valueX, NSObject open, NSObject high, NSObject low, NSObject close)
        {
            // Financial point: YValue is null, so ActualYValue is NaN and ActualOpen through
            // ActualClose hold the prices.
            this.XValue = valueX;
            this.YValue = null;
            this.Size = null;
            this.Open = open;
            this.High = high;
            this.Low = low;
            this.Close = close;
            this.Volume = null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BriteZoDataPoint"/> class.
        /// </summary>
        /// <param name="valueX">x-axis value of the data point.</param>
        /// <param name="open">open value of the data point.</param>
        /// <param name="high">high value of the data point.</param>
        /// <param name="low">low value of the data point.</param>
        /// <param name="close">close value of the data point.</param>
        /// <param name="volume">volume value of the data point.</param>
        public BriteZoDataPoint(NSObject valueX, NSObject open, NSObject high, NSObject low, NSObject close, NSObject volume)
        {
            this.XValue = valueX;
            this.YValue = null;
            this.Size = null;
            this.Open = open;
            this.High = high;
            this.Low = low;
            this.Close = close;
            this.Volume = volume;
        }

        #endregion Constructors

        #region Internal Methods

        internal static IComparable ConvertNSObjectToActualValue(NSObject val)
        {
            if (val == null)
            {
                return double.NaN;
            }

            return val switch
            {
                NSNumber => (val as NSNumber).DoubleValue,
                NSDate => ChartUtils.NSDateToDateTime(val as NSDate),
                NSString => val.ToString(),
                _ => Convert.ToDouble(val)
            };
        }

        #endregion Internal Methods
    }
}
