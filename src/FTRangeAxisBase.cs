/*
 * Shared base for numeric, date and logarithmic axes that adds minor ticks, minor grid lines, an
 * edge-label mode and user-set Minimum/Maximum. The constructor builds default minor styles and
 * subscribes to their change events. Tick-style changes are forwarded as axis property changes and
 * grid-line-style changes as grid-line changes. Minimum and Maximum keep the raw NSObject and push
 * a converted value into the concrete subclass's ActualMinimum/ActualMaximum. AddSmallTicksPoint
 * takes one major interval at a time and collects minor tick positions in SmallTickPoints; when
 * that list is empty it also fills the gap before the first major tick.
 */
using CoreGraphics;
using Foundation;
using System;
using System.Collections.Generic;
using UIKit;

namespace BriteZo.iOS
{
	public abstract class FTRangeAxisBase : FTAxis
	{
		public FTRangeAxisBase()
		{
			SmallTickPoints = new List<double>();
			MinorGridLineStyle = new FTAxisGridLineStyle();
			MinorGridLineStyle.PropertyChanged += MinorGridLineStyle_PropertyChanged;
			MinorGridLineStyle.StrokeColor = UIColor.LightGray;
			MinorGridLineStyle.StrokeWidth = 0.1f;
			MinorTickStyle = new FTAxisTickStyle((NSNumber)1, (NSNumber)2.5f);
			MinorTickStyle.PropertyChanged += MinorTickStyle_PropertyChanged;
		}

		/// <summary>
		/// Only ChartPropertyChangedEventArgs are forwarded; plain PropertyChangedEventArgs raised
		/// by the style are ignored.
		/// </summary>
		private void MinorTickStyle_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (!(e is ChartPropertyChangedEventArgs chartArgs))
			{
				return;
			}
			OnPropertyChanged(chartArgs);
		}

		/// <summary>
		/// Grid-line style edits go through OnGridLinePropertyChanged rather than
		/// OnPropertyChanged, keeping them on the grid-line path; non-chart args are ignored.
		/// </summary>
		private void MinorGridLineStyle_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (!(e is ChartPropertyChangedEventArgs chartArgs))
			{
				return;
			}
			OnGridLinePropertyChanged(chartArgs);
		}

		private int minorTicksPerInterval;
		private FTAxisTickStyle minorTickStyle;
		private FTAxisGridLineStyle minorGridLineStyle;
		private BriteZoAxisEdgeLabelsVisibilityMode edgeLabelsVisibilityMode;

		internal List<double> SmallTickPoints { get; }

		/// <summary>
		/// Specifies minor ticks count per interval. By using this property you can  configure the number of minor ticks between each interval
		/// </summary>
		public int MinorTicksPerInterval
		{
			get
			{
				return this.minorTicksPerInterval;
			}

			set
			{
				if (this.minorTicksPerInterval == value)
				{
					return;
				}

				this.minorTicksPerInterval = value;

				// SmallTickRequired follows the count: zero or a negative count turns minor ticks
				// off, and a count such as 4 turns them on.
				SmallTickRequired = (this.minorTicksPerInterval > 0);
				this.OnPropertyChanged();
			}
		}

		/// <summary>
		/// Specifies the edge labels visibility mode in the chart axis
		/// </summary>
		public BriteZoAxisEdgeLabelsVisibilityMode EdgeLabelsVisibilityMode
		{
			get
			{
				return this.edgeLabelsVisibilityMode;
			}

			set
			{
				if (this.edgeLabelsVisibilityMode == value)
				{
					return;
				}

				this.edgeLabelsVisibilityMode = value;
				this.OnPropertyChanged();
			}
		}

		/// <summary>
		/// minor line style of chart axis
		/// </summary>
		public FTAxisGridLineStyle MinorGridLineStyle
		{
			get
			{
				return this.minorGridLineStyle;
			}

			internal set
			{
				if (this.minorGridLineStyle == value)
				{
					return;
				}

				this.minorGridLineStyle = value;
				this.OnPropertyChanged();
			}
		}

		/// <summary>
		/// style of the small tick in chart axis
		/// </summary>
		public FTAxisTickStyle MinorTickStyle
		{
			get
			{
				return this.minorTickStyle;
			}

			internal set
			{
				if (this.minorTickStyle == value)
				{
					return;
				}

				this.minorTickStyle = value;
				this.OnPropertyChanged();
			}
		}

		private bool showMinorGridLines = true;

		/// <summary>
		/// Specifies the visibility of minor grid lines in chart axis
		/// </summary>
		public bool ShowMinorGridLines
		{
			get { return this.showMinorGridLines; }
			set
			{
				if (this.showMinorGridLines == value)
				{
					return;
				}
				this.showMinorGridLines = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Indicates minimum value for the axis
		/// </summary>
		private NSObject minimum;

		public NSObject Minimum
		{
			get
			{
				return this.minimum;
			}
		
			set
			{
				if (this.minimum == value)
				{
					return;
				}
				this.minimum = value;
				// The axis type decides the conversion. A date axis gets a DateTime, or null for a
				// non-NSDate value. Numeric and logarithmic axes get a double, or NaN for a
				// non-NSNumber value, and then run OnMinMaxChanged; the date case does not call
				// it.
				switch (this)
				{
					case FTDateTimeAxis _:
						(this as FTDateTimeAxis).ActualMinimum = value is NSDate ? ChartUtils.NSDateToDateTime(value as NSDate) : null;
						break;
					case FTNumericalAxis _:
						(this as FTNumericalAxis).ActualMinimum = value is NSNumber ? (value as NSNumber).DoubleValue : double.NaN;
						(this as FTNumericalAxis).OnMinMaxChanged();
						break;
					default:
						(this as FTLogarithmicAxis).ActualMinimum = value is NSNumber ? (value as NSNumber).DoubleValue : double.NaN;
						(this as FTLogarithmicAxis).OnMinMaxChanged();
						break;
				}
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Indicates maximum value for the axis
		/// </summary>
		private NSObject maximum;
		public NSObject Maximum
		{
			get
			{
				return this.maximum;
			}

			set
			{
				if (this.maximum == value)
				{
					return;
				}
				this.maximum = value;
				// Same per-type conversion as Minimum, applied to ActualMaximum.
				switch (this)
				{
					case FTDateTimeAxis _:
						(this as FTDateTimeAxis).ActualMaximum = value is NSDate ? ChartUtils.NSDateToDateTime(value as NSDate) : null;
						break;
					case FTNumericalAxis _:
						(this as FTNumericalAxis).ActualMaximum = value is NSNumber ? (value as NSNumber).DoubleValue : double.NaN;
						(this as FTNumericalAxis).OnMinMaxChanged();
						break;
					default:
						(this as FTLogarithmicAxis).ActualMaximum = value is NSNumber ? (value as NSNumber).DoubleValue : double.NaN;
						(this as FTLogarithmicAxis).OnMinMaxChanged();
						break;
				}
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Adds minor tick positions strictly between position and position + interval, stepping by
		/// interval / (MinorTicksPerInterval + 1). For example, position 0, interval 10 and 4 minor
		/// ticks give a step of 2 and ticks 2, 4, 6, 8. With 0 minor ticks the step equals the
		/// interval and nothing is added.
		/// </summary>
		protected internal virtual void AddSmallTicksPoint(double position, double interval)
		{
			double actualSmallIntervalValue = interval / (this.MinorTicksPerInterval + 1);
			double end = position + interval;
			double tempPos = position;
			// On a call with an empty list, ticks before the first major tick are back-filled by
			// walking down from position while the value stays inside the visible range; position
			// itself is skipped because a major tick sits there.
			if (this.SmallTickPoints.Count == 0 && tempPos > this.VisibleRange.Start)
			{
				for (double i = position; i > this.VisibleRange.Start && i < this.VisibleRange.End; i -= actualSmallIntervalValue)
				{
					if (i != position)
						this.SmallTickPoints.Add(i);
				}
			}

			while (tempPos < end && tempPos < this.VisibleRange.End)
			{
				// The major tick at position is skipped, and values outside VisibleRange are not
				// added.
				if (tempPos != position && this.VisibleRange.Inside(tempPos))
				{
					this.SmallTickPoints.Add(tempPos);
				}

				tempPos = tempPos + actualSmallIntervalValue;
				// Rounding to eight decimals snaps a value that floating-point drift left just
				// below end onto end. The loop then stops instead of adding a tick a hair before
				// the next major tick.
				if (Math.Round(tempPos * 100000000) / 100000000 >= end)
					tempPos = end;
			}
		}

		/// <summary>
		/// The label style's number formatter formats the value; without one the shortest
		/// round-trip text is used, so 2.5 shows as "2.5" and 10 as "10".
		/// </summary>
		internal NSString GetLabelContent(double value)
		{
			if (LabelStyle?.LabelFormatter is NSNumberFormatter formatter)
			{
				var text = formatter.StringFromNumber(NSNumber.FromDouble(value));
				if (text != null)
				{
					return new NSString(text);
				}
			}

			return new NSString(value.ToString());
		}
	}
}
