/*
 * A date-time chart axis that keeps every position as an OLE Automation date, a double counting
 * days, so the numeric range logic of FTRangeAxisBase can work with dates. The base class drives
 * the layout hooks overridden here, and the date unit chosen while computing the interval feeds
 * padding, start snapping and label stepping. The unit is picked either from IntervalType or, when
 * that is Auto, by trying years, then months, days, hours, minutes, seconds and milliseconds until
 * a nice interval of at least one unit appears. Two pieces of state are shared: the working
 * dateTimeIntervalType field, which is passed by ref and overwritten, and the published
 * ActualIntervalType. CalculateNiceInterval must therefore run before ApplyDateRagePadding,
 * NiceStart or GenerateVisibleLabels read that unit. ActualMinimum and ActualMaximum pin either
 * end of ActualRange, and padding is then applied only to an end that is not pinned.
 */
namespace BriteZo.iOS
{
	using CoreAnimation;
	using CoreGraphics;
	using Foundation;
	using System;
	using System.Drawing;
	using System.Linq;
	using UIKit;

	public partial class FTDateTimeAxis : FTRangeAxisBase
	{
		#region Fields
		/// <summary>
		/// Unit requested by the user; Auto lets CalculateDateTimeIntervalType choose one from the
		/// span of the range.
		/// </summary>
		private BriteZoDateTimeIntervalType intervalType;
		/// <summary>
		/// Collection whose CollectionChanged handler is moved over whenever the StripLines
		/// property is replaced.
		/// </summary>
		private DateTimeStripLinesCollection stripLines;
		private BriteZoDateTimePadding rangePadding;
		private BriteZoDateTimeDeltaType autoScrollingDeltaType;
		/// <summary>
		/// Working unit passed by ref to CalculateDateTimeIntervalType; it is reset from
		/// intervalType or to Auto before each calculation, and the resolved unit is written back
		/// into it when it was Auto.
		/// </summary>
		private BriteZoDateTimeIntervalType dateTimeIntervalType;
		/// <summary>
		/// Null means this end comes from the data; a value pins the end through OnMinMaxChanged
		/// and CalculateActualRange.
		/// </summary>
		private DateTime? actualMinimum;
		private DateTime? actualMaximum;
		#endregion

		#region Public Properties
		public BriteZoDateTimeIntervalType IntervalType
		{
			get { return intervalType; }
			set
			{
				if (intervalType == value)
					return;

				intervalType = value;
				// ActualIntervalType changes at once, so padding and label stepping use the new
				// unit even before the next interval calculation.
				ActualIntervalType = value;
				OnPropertyChanged();
			}
		}

		public DateTimeStripLinesCollection StripLines
		{
			get { return stripLines; }
			set
			{
				// Static object.Equals also treats two nulls as equal, so assigning null twice
				// does nothing.
				if (Equals(value, stripLines))
					return;

				OnStripLinesPropertyChanged(stripLines, value);

				stripLines = value;
			}
		}

		/// <summary>
		/// Keeps at most one collection subscribed: the old one is detached, and a null new value
		/// leaves the axis with no collection hooked up.
		/// </summary>
		private void OnStripLinesPropertyChanged(DateTimeStripLinesCollection oldValue, DateTimeStripLinesCollection newValue)
		{
			if (oldValue != null)
				oldValue.CollectionChanged -= StripLines_CollectionChanged;

			if (newValue == null)
				return;

			newValue.CollectionChanged += StripLines_CollectionChanged;
		}

		public BriteZoDateTimePadding RangePadding
		{
			get { return rangePadding; }

			set
			{
				if (RangePadding == value)
					return;

				rangePadding = value;

				OnPropertyChanged();
			}
		}

		public BriteZoDateTimeDeltaType AutoScrollingDeltaType
		{
			get { return autoScrollingDeltaType; }
			set
			{
				if (autoScrollingDeltaType == value)
					return;

				autoScrollingDeltaType = value;
				// Any change of the delta unit turns auto scrolling on, even if it was off.
				CanAutoScroll = true;
				OnPropertyChanged();
			}
		}
		#endregion
		#region Internal Methods
		/// <summary>
		/// Writes the pinned bounds into ActualRange as OA dates, filling a missing end with
		/// DateTime.MinValue or MaxValue. CalculateActualRange later replaces that filler side with
		/// the data range. When both ends are null it returns early, so ActualRange keeps its last
		/// value.
		/// </summary>
		internal void OnMinMaxChanged()
		{
			if (!ActualMinimum.HasValue && !ActualMaximum.HasValue)
				return;

			double start = (ActualMinimum ?? DateTime.MinValue).ToOADate();
			double end = (ActualMaximum ?? DateTime.MaxValue).ToOADate();

			ActualRange = new DoubleRange(start, end);
		}
		#endregion

		#region Internal Property

		/// <summary>
		/// Resolved unit used for padding, NiceStart, label stepping and label formats; it starts
		/// as Auto until an interval has been calculated.
		/// </summary>
		public BriteZoDateTimeIntervalType ActualIntervalType { get; internal set; } = BriteZoDateTimeIntervalType.Auto;

		#endregion
		#region Constructor
		public FTDateTimeAxis()
		{
			// An empty DateFormat tells GenerateVisibleLabels to pick a format from
			// ActualIntervalType instead of using this formatter.
			LabelStyle.LabelFormatter = new NSDateFormatter() { DateFormat = string.Empty };
			TrackballLabelStyle.LabelFormatter = new NSDateFormatter() { DateFormat = string.Empty };

			// Goes through the property setter so that the CollectionChanged handler gets
			// attached.
			StripLines = new DateTimeStripLinesCollection();
		}
		#endregion

		#region Internal Overrides
		/// <summary>
		/// An empty ActualRange means nothing is pinned, so the data range is used. With both ends
		/// pinned, the pinned range is used as is. With one end pinned, the data supplies the other
		/// end, and if that end is NaN (no data) it falls one day away from the pinned end: a
		/// pinned minimum of 44000 gives 44000 to 44001.
		/// </summary>
		protected override DoubleRange CalculateActualRange()
		{
			if (ActualRange.IsEmpty)
				return base.CalculateActualRange();

			if (ActualMinimum.HasValue && ActualMaximum.HasValue)
				return ActualRange;

			var range = base.CalculateActualRange();

			if (ActualMinimum.HasValue)
				return new DoubleRange(ActualRange.Start, double.IsNaN(range.End) ? ActualRange.Start + 1 : range.End);
			else if (ActualMaximum.HasValue)
				return new DoubleRange(double.IsNaN(range.Start) ? ActualRange.End - 1 : range.Start, ActualRange.End);

			return range;
		}

		/// <summary>
		/// A start of zero gets a fixed range one day wide instead of the base default; any other
		/// start goes to the base.
		/// </summary>
		internal override DoubleRange AddDefaultRange(double start)
		{
			if (start == 0)
				return new DoubleRange(25569.2291666667, 25570.2291666667);

			return base.AddDefaultRange(start);
		}

		/// <summary>
		/// An explicit delta unit is returned as is. For Auto, the unit is resolved from
		/// ActualRange as a side effect of CalculateDateTimeIntervalType, which writes it into the
		/// dateTimeIntervalType field, and is then mapped to the delta unit of the same name.
		/// </summary>
		private BriteZoDateTimeDeltaType GetActualAutoScrollingDeltaType()
		{
			if (AutoScrollingDeltaType != BriteZoDateTimeDeltaType.Auto)
			{
				return AutoScrollingDeltaType;
			}

			CalculateDateTimeIntervalType(ActualRange, AvailableSize, ref dateTimeIntervalType);
			switch (dateTimeIntervalType)
			{
				case BriteZoDateTimeIntervalType.Days:
					return BriteZoDateTimeDeltaType.Days;
				case BriteZoDateTimeIntervalType.Hours:
					return BriteZoDateTimeDeltaType.Hours;
				case BriteZoDateTimeIntervalType.Minutes:
					return BriteZoDateTimeDeltaType.Minutes;
				case BriteZoDateTimeIntervalType.Months:
					return BriteZoDateTimeDeltaType.Months;
				case BriteZoDateTimeIntervalType.Seconds:
					return BriteZoDateTimeDeltaType.Seconds;
				case BriteZoDateTimeIntervalType.Milliseconds:
					return BriteZoDateTimeDeltaType.Milliseconds;
				case BriteZoDateTimeIntervalType.Years:
					return BriteZoDateTimeDeltaType.Years;
				default:
					return BriteZoDateTimeDeltaType.Auto;
			}
		}

		/// <summary>
		/// Converts AutoScrollingDelta, a count of the resolved unit, into a width in days before
		/// the base applies it. Years and months are measured back from the end date on the
		/// calendar, so their width varies: 1 month back from 15 March 2021 reaches 15 February and
		/// gives 28. Fixed units scale directly, so 6 hours gives 0.25. An Auto result leaves the
		/// incoming autoScrollingDelta unchanged.
		/// </summary>
		internal override void UpdateAutoScrollingDelta(DoubleRange actualRange, double autoScrollingDelta)
		{
			DateTime endDate = ChartExtensionUtils.FromOADate(actualRange.End);
			switch (GetActualAutoScrollingDeltaType())
			{
				case BriteZoDateTimeDeltaType.Years:
					DateTime yearDiff = endDate.AddYears((int)-AutoScrollingDelta);
					autoScrollingDelta = actualRange.End - yearDiff.ToOADate();
					break;
				case BriteZoDateTimeDeltaType.Months:
					DateTime monthDiff = endDate.AddMonths((int)-AutoScrollingDelta);
					autoScrollingDelta = actualRange.End - monthDiff.ToOADate();
					break;
				case BriteZoDateTimeDeltaType.Days:
					autoScrollingDelta = AutoScrollingDelta;
					break;
				case BriteZoDateTimeDeltaType.Hours:
					autoScrollingDelta = TimeSpan.FromHours(AutoScrollingDelta).TotalDays;
					break;
				case BriteZoDateTimeDeltaType.Minutes:
					autoScrollingDelta = TimeSpan.FromMinutes(AutoScrollingDelta).TotalDays;
					break;
				case BriteZoDateTimeDeltaType.Seconds:
					autoScrollingDelta = TimeSpan.FromSeconds(AutoScrollingDelta).TotalDays;
					break;
				case BriteZoDateTimeDeltaType.Milliseconds:
					autoScrollingDelta = TimeSpan.FromMilliseconds(AutoScrollingDelta).TotalDays;
					break;
			}

			base.UpdateAutoScrollingDelta(actualRange, autoScrollingDelta);
		}

		/// <summary>
		/// Restores the requested unit before computing the interval, so an earlier Auto resolution
		/// does not stick.
		/// </summary>
		protected override double CalculateActualInterval(DoubleRange range, SizeF availableSize)
		{
			dateTimeIntervalType = intervalType;
			// A NaN or zero AxisInterval means no explicit interval was set, so a nice interval is
			// derived from the range.
			if (double.IsNaN(AxisInterval) || AxisInterval == 0)
			{
				return CalculateNiceInterval(range, availableSize);
			}
			else
			{
				// validating interval type
				if (IntervalType == BriteZoDateTimeIntervalType.Auto)
					CalculateNiceInterval(range, availableSize);

				// The explicit interval is returned as is. Under Auto, the nice-interval call
				// above is made only for its side effect of setting ActualIntervalType; its result
				// is thrown away.
				return AxisInterval;
			}
		}

		/// <summary>
		/// Runs after the base has set VisibleRange, then chooses VisibleInterval in the date unit.
		/// </summary>
		protected override void CalculateVisibleRange(SizeF availableSize)
		{
			base.CalculateVisibleRange(availableSize);

			// The axis counts as zoomed when ZoomFactor is below 1 or ZoomPosition is above 0.
			if (ZoomFactor < 1 || ZoomPosition > 0)
			{
				if (AutoIntervalOnZoomingEnabled)
				{
					// With auto interval on zoom enabled, the unit is resolved again for the
					// zoomed span, so a year-wide view zoomed into a few days can switch to days.
					dateTimeIntervalType = BriteZoDateTimeIntervalType.Auto;
				}

				if (AxisInterval != 0 || !double.IsNaN(AxisInterval))
				{
					VisibleInterval = AutoIntervalOnZoomingEnabled ? CalculateNiceInterval(VisibleRange, availableSize) : ActualInterval;
				}
				else
				{
					VisibleInterval = CalculateNiceInterval(VisibleRange, availableSize);
				}
			}
			else
			{
				// When not zoomed, the requested unit is restored; Auto leaves ActualIntervalType
				// at whatever CalculateNiceInterval last chose.
				dateTimeIntervalType = IntervalType;
				if (IntervalType != BriteZoDateTimeIntervalType.Auto)
					ActualIntervalType = IntervalType;

				if ((AxisInterval != 0 || !double.IsNaN(AxisInterval)))
				{
					VisibleInterval = ActualInterval;
				}
				else
				{
					VisibleInterval = CalculateNiceInterval(VisibleRange, availableSize);
				}
			}
		}

		/// <summary>
		/// Padding is never applied to a pinned end. With one end pinned, that end is taken from
		/// the unpadded range and only the other end is taken from the padded result.
		/// </summary>
		protected override DoubleRange ApplyRangePadding(DoubleRange range, double interval)
		{
			if (!ActualMinimum.HasValue && !ActualMaximum.HasValue)
				return ApplyDateRagePadding(range, interval);
			else if (ActualMinimum.HasValue && ActualMaximum.HasValue)
				return range;

			var newRange = ApplyDateRagePadding(range, interval);
			if (ActualMinimum.HasValue)
				return new DoubleRange(range.Start, newRange.End);
			else
				return new DoubleRange(newRange.Start, range.End);
		}

		/// <summary>
		/// Auto and None leave the range untouched, and so does an ActualIntervalType of Auto,
		/// which has no case here. Each unit helper builds two sets of bounds: rounded bounds
		/// snapped to a multiple of the interval, and additional bounds extended by one interval.
		/// The mode-based overload then picks between them.
		/// </summary>
		private DoubleRange ApplyDateRagePadding(DoubleRange range, double interval)
		{
			if (RangePadding != BriteZoDateTimePadding.Auto && RangePadding != BriteZoDateTimePadding.None)
			{
				var startDate = DateTime.FromOADate(range.Start);
				var endDate = DateTime.FromOADate(range.End);

				switch (ActualIntervalType)
				{
					case BriteZoDateTimeIntervalType.Days:
						return ApplyRangePaddingForDays(interval, startDate, endDate);
					case BriteZoDateTimeIntervalType.Hours:
						return ApplyRangePaddingForHours(interval, startDate, endDate);
					case BriteZoDateTimeIntervalType.Minutes:
						return ApplyRangePaddingForMinutes(range, interval, startDate, endDate);
					case BriteZoDateTimeIntervalType.Months:
						return ApplyRangePaddingForMonths(range, interval, startDate, endDate);
					case BriteZoDateTimeIntervalType.Seconds:
						return ApplyRangePaddingForSeconds(range, interval, startDate, endDate);
					case BriteZoDateTimeIntervalType.Milliseconds:
						return ApplyRangePaddingForMillis(range, interval, startDate, endDate);
					case BriteZoDateTimeIntervalType.Years:
						return ApplyRangePaddingYears(interval, startDate, endDate);
				}
			}

			return range;
		}

		/// <summary>
		/// Rounds the start millisecond down to a multiple of the interval and shifts the end
		/// millisecond by the same amount, clamped at 999. For example, a start of .237 with an
		/// interval of 50 gives 200, a shift of 37, and an end of .980 becomes 1017, clamped to
		/// 999.
		/// </summary>
		private DoubleRange ApplyRangePaddingForMillis(DoubleRange range, double interval, DateTime startDate, DateTime endDate)
		{
			var roundStartMs = (int)((int)(startDate.Millisecond / interval) * interval);
			var roundEndMs = DateTime.FromOADate(range.End).Millisecond + (startDate.Millisecond - roundStartMs);

			if (roundEndMs > 999)
			{
				roundEndMs = 999;
			}

			var paddingStartDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, startDate.Hour, startDate.Minute, startDate.Second, roundStartMs);
			var paddingEndDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, endDate.Hour, endDate.Minute, endDate.Second, roundEndMs);

			// The additional bounds are the exact start and end moved out by one interval, with no
			// truncation at this unit.
			return ApplyRangePadding(startDate.AddMilliseconds(-interval), endDate.AddMilliseconds(interval), paddingStartDate, paddingEndDate, startDate, endDate);
		}

		/// <summary>
		/// A start second of 47 with an interval of 10 rounds to 40 (a shift of 7), and an end
		/// second of 55 becomes 62, clamped to 59 because DateTime rejects a second of 60 or more.
		/// </summary>
		private DoubleRange ApplyRangePaddingForSeconds(DoubleRange range, double interval, DateTime startDate, DateTime endDate)
		{
			var roundStartSecond = (int)((int)(startDate.Second / interval) * interval);
			var roundEndSecond = DateTime.FromOADate(range.End).Second + (startDate.Second - roundStartSecond);

			if (roundEndSecond > 59)
			{
				roundEndSecond = 59;
			}

			var paddingStartDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, startDate.Hour, startDate.Minute, roundStartSecond, 0);
			var paddingEndDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, endDate.Hour, endDate.Minute, roundEndSecond, 999);

			// The additional bounds first trim to whole seconds (ms 0 at the start, 999 at the
			// end) and then step out by the interval in seconds.
			return ApplyRangePadding(new DateTime(startDate.Year, startDate.Month, startDate.Day, startDate.Hour, startDate.Minute, startDate.Second, 0).AddSeconds(-interval),
				new DateTime(endDate.Year, endDate.Month, endDate.Day, endDate.Hour, endDate.Minute, endDate.Second, 999).AddSeconds(interval), paddingStartDate, paddingEndDate, startDate, endDate);
		}

		/// <summary>
		/// The same scheme at minute level: the round end is clamped to 59, and the end bounds are
		/// filled out to second 59.
		/// </summary>
		private DoubleRange ApplyRangePaddingForMinutes(DoubleRange range, double interval, DateTime startDate, DateTime endDate)
		{
			var roundStartMinute = (int)((int)(startDate.Minute / interval) * interval);
			var roundEndMinute = DateTime.FromOADate(range.End).Minute + (startDate.Minute - roundStartMinute);

			if (roundEndMinute > 59)
			{
				roundEndMinute = 59;
			}

			var paddingStartDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, startDate.Hour, roundStartMinute, 00);
			var paddingEndDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, endDate.Hour, roundEndMinute, 59);

			return ApplyRangePadding(new DateTime(startDate.Year, startDate.Month, startDate.Day, startDate.Hour, startDate.Minute, 00).AddMinutes(-interval),
				new DateTime(endDate.Year, endDate.Month, endDate.Day, endDate.Hour, endDate.Minute, 59).AddMinutes(interval), paddingStartDate, paddingEndDate, startDate, endDate);
		}

		/// <summary>
		/// A start hour of 7 with an interval of 3 rounds to 6 (a shift of 1), and an end hour of
		/// 22 becomes 23. The additional bounds step by the interval truncated to whole hours.
		/// </summary>
		private DoubleRange ApplyRangePaddingForHours(double interval, DateTime startDate, DateTime endDate)
		{
			var roundStartHour = (int)((int)(startDate.Hour / interval) * interval);
			var roundEndHour = endDate.Hour + (startDate.Hour - roundStartHour);

			if (roundEndHour > 23)
			{
				roundEndHour = 23;
			}

			var paddingStartDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, roundStartHour, 0, 0);
			var paddingEndDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, roundEndHour, 59, 59);

			return ApplyRangePadding(new DateTime(startDate.Year, startDate.Month, startDate.Day, startDate.Hour, 00, 00).AddHours((int)-interval), new DateTime(endDate.Year, endDate.Month, endDate.Day, endDate.Hour, 59, 59).AddHours((int)interval),
				paddingStartDate, paddingEndDate, startDate, endDate);
		}

		/// <summary>
		/// Day numbers start at 1, so a zero from the rounding is raised to 1: day 3 with an
		/// interval of 5 gives 0, which becomes 1.
		/// </summary>
		private DoubleRange ApplyRangePaddingForDays(double interval, DateTime startDate, DateTime endDate)
		{
			var roundStartDay = (int)((int)(startDate.Day / interval) * interval);
			if (roundStartDay <= 0)
			{
				roundStartDay = 1;
			}

			// Both dates are moved by the rounding offset: start day 17 with an interval of 5
			// gives 15 and an offset of 2, so the start moves 2 days earlier and the end 2 days
			// later. Every padding mode sees these moved dates, including RoundStart, RoundEnd and
			// the unpadded default.
			int temp = startDate.Day - roundStartDay;
			startDate = startDate.AddDays(-temp);
			endDate = endDate.AddDays(temp);

			var paddingStartDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, 0, 0, 0);
			var paddingEndDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59);

			return ApplyRangePadding(new DateTime(startDate.Year, startDate.Month, startDate.Day, 00, 00, 00).AddDays((int)-interval),
				new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59).AddDays((int)interval), paddingStartDate, paddingEndDate, startDate, endDate);
		}

		/// <summary>
		/// The rounded months are clamped to 1 through 12 because the DateTime constructor throws
		/// outside that range.
		/// </summary>
		private DoubleRange ApplyRangePaddingForMonths(DoubleRange range, double interval, DateTime startDate, DateTime endDate)
		{
			var roundStartMonth = (int)((int)(startDate.Month / interval) * interval);
			if (roundStartMonth <= 0)
			{
				roundStartMonth = 1;
			}

			var roundEndMonth = DateTime.FromOADate(range.End).Month + (startDate.Month - roundStartMonth);
			if (roundEndMonth <= 0)
			{
				roundEndMonth = 1;
			}

			if (roundEndMonth > 12)
			{
				roundEndMonth = 12;
			}

			var paddingStartDate = new DateTime(startDate.Year, roundStartMonth, 1, 0, 0, 0);
			// The rounded end falls on day 28 for February and on day 30 for every other month,
			// always at midnight.
			var paddingEndDate = new DateTime(endDate.Year, roundEndMonth, roundEndMonth == 2 ? 28 : 30, 0, 0, 0);

			return ApplyRangePadding(new DateTime(startDate.Year, roundStartMonth, 1, 00, 00, 00).AddMonths((int)-interval), new DateTime(endDate.Year, roundEndMonth, roundEndMonth == 2 ? 28 : 30, 00, 00, 00).AddMonths((int)interval),
				paddingStartDate, paddingEndDate, startDate, endDate);
		}

		/// <summary>
		/// A start year of 2013 with an interval of 5 rounds to 2010 (a shift of 3), and an end
		/// year of 2021 becomes 2024. Round then gives 1 Jan 2010 to 31 Dec 2024, and Additional
		/// gives 1 Jan 2005 to 31 Dec 2029.
		/// </summary>
		private DoubleRange ApplyRangePaddingYears(double interval, DateTime startDate, DateTime endDate)
		{
			var roundStartYear = (int)((int)(startDate.Year / interval) * interval);
			var roundEndYear = endDate.Year + (startDate.Year - roundStartYear);

			if (roundStartYear <= 0)
			{
				roundStartYear = 1;
			}

			if (roundEndYear <= 0)
			{
				roundEndYear = 1;
			}

			return ApplyRangePadding(new DateTime(roundStartYear - (int)interval, 1, 1, 00, 00, 00), new DateTime(roundEndYear + (int)interval, 12, 31, 23, 59, 59),
				new DateTime(roundStartYear, 1, 1, 0, 0, 0), new DateTime(roundEndYear, 12, 31, 23, 59, 59), startDate, endDate);
		}

		/// <summary>
		/// Picks the bounds by mode. Round uses both snapped bounds, Additional uses both extended
		/// bounds, RoundStart and RoundEnd snap one side, PrependInterval and AppendInterval extend
		/// one side, and any other mode returns the dates unchanged.
		/// </summary>
		private DoubleRange ApplyRangePadding(DateTime additionalStartDate, DateTime additionalEndDate, DateTime roundStartDate, DateTime roundEndDate, DateTime startDate, DateTime endDate)
		{
			switch (rangePadding)
			{
				case BriteZoDateTimePadding.Round:
					return new DoubleRange(roundStartDate.ToOADate(), roundEndDate.ToOADate());
				case BriteZoDateTimePadding.Additional:
					return new DoubleRange(additionalStartDate.ToOADate(), additionalEndDate.ToOADate());
				case BriteZoDateTimePadding.RoundStart:
					return new DoubleRange(roundStartDate.ToOADate(), endDate.ToOADate());
				case BriteZoDateTimePadding.RoundEnd:
					return new DoubleRange(startDate.ToOADate(), roundEndDate.ToOADate());
				case BriteZoDateTimePadding.PrependInterval:
					return new DoubleRange(additionalStartDate.ToOADate(), endDate.ToOADate());
				case BriteZoDateTimePadding.AppendInterval:
					return new DoubleRange(startDate.ToOADate(), additionalEndDate.ToOADate());
				default:
					return new DoubleRange(startDate.ToOADate(), endDate.ToOADate());
			}
		}

		/// <summary>
		/// Clamps negative values to 0 before they are turned into DateTime.
		/// </summary>
		double ValidateFromOADate(double value)
		{
			return value < 0 ? 0 : value;
		}


		/// <summary>
		/// Rebuilds the major labels, tick positions and minor ticks for the visible range. It
		/// returns early when the range is empty, when there is no interval, or when either end is
		/// negative.
		/// </summary>
		protected override void GenerateVisibleLabels()
		{
			SmallTickPoints.Clear();
			if (VisibleRange.IsEmpty || VisibleInterval == 0 || VisibleRange.Start < 0 || VisibleRange.End < 0)
				return;

			SetRangeForAxisStyle();
			var isTrackBallLabel = false;

			var visibleLabels = isTrackBallLabel ? ActualVisibleLabels : VisibleLabels;

			// A custom DateFormat takes priority; otherwise a formatter chosen for the resolved
			// unit is used.
			var labelFormat = !string.IsNullOrEmpty(((NSDateFormatter)LabelStyle.LabelFormatter).DateFormat) ?
								(NSDateFormatter)LabelStyle.LabelFormatter : GetSpecificFormatedLabel(ActualIntervalType);

			// Validate from OA date
			double validatedStart = ValidateFromOADate(VisibleRange.Start);

			// The width in days of one interval step from the visible start. It serves as the
			// minor-tick span for every major step, even when calendar steps such as months vary
			// in length.
			double endPoint = ChartUtils.IncreaseInterval(DateTime.FromOADate(validatedStart), VisibleInterval, ActualIntervalType).ToOADate();
			var intervalFromEndPoint = endPoint - VisibleRange.Start;

			var date = GetStartPosition();
			var dateTime = date.ToOADate();

			var visibleStart = DateTime.FromOADate(validatedStart);
			double visibleStartInOADate = visibleStart.ToOADate();

			// Adds a label at the exact visible start when the snapped first position differs from
			// it under AlwaysVisible, or whenever Visible mode is used at zoom factor 1.
			if (((dateTime != visibleStartInOADate) && EdgeLabelsVisibilityMode == BriteZoAxisEdgeLabelsVisibilityMode.AlwaysVisible) ||
						(EdgeLabelsVisibilityMode == BriteZoAxisEdgeLabelsVisibilityMode.Visible && ZoomFactor == 1))
			{
				var rangeStartLabel = GetFormattedAxisLabel(labelFormat, visibleStart);

				var chartLabel = new FTAxis.ChartAxisLabel(visibleStartInOADate, rangeStartLabel);
				visibleLabels.Add(chartLabel);

				// If the label still holds the generated text and its own style has a formatter,
				// that formatter overrides the axis format.
				if (chartLabel.LabelContent.ToString() == rangeStartLabel.ToString() && chartLabel.LabelStyle?.LabelFormatter != null)
				{
					var formatter = (NSDateFormatter)chartLabel.LabelStyle.LabelFormatter;
					chartLabel.LabelContent = GetFormattedAxisLabel(formatter, visibleStart);
				}

				if (!isTrackBallLabel)
					TickPositions.Add(visibleStartInOADate);
			}

			// Steps on the calendar from the snapped start, but only positions inside VisibleRange
			// get a label and tick. Minor ticks are added for every step, including one before the
			// range start.
			while (dateTime <= VisibleRange.End)
			{
				if (VisibleRange.Inside(dateTime))
				{
					var valueAsStr = GetFormattedAxisLabel(labelFormat, DateTime.FromOADate(dateTime));

					var chartLabel = new FTAxis.ChartAxisLabel(dateTime, valueAsStr);
					visibleLabels.Add(chartLabel);

					if (chartLabel.LabelContent.ToString() == valueAsStr.ToString() && chartLabel.LabelStyle?.LabelFormatter != null)
					{
						var formatter = (NSDateFormatter)chartLabel.LabelStyle.LabelFormatter;
						chartLabel.LabelContent = GetFormattedAxisLabel(formatter, DateTime.FromOADate(dateTime));
					}

					if (!isTrackBallLabel)
						TickPositions.Add(dateTime);
				}

				if (!isTrackBallLabel && SmallTickRequired)
					AddSmallTicksPoint(dateTime, intervalFromEndPoint);

				date = ChartUtils.IncreaseInterval(date, VisibleInterval, ActualIntervalType);
				dateTime = date.ToOADate();
			}

			// Under AlwaysVisible, an end label is still needed whenever the last label does not
			// sit exactly on the visible end.
			var lastLabelBeforeEnd = VisibleLabels.Count > 0
				&& VisibleLabels[VisibleLabels.Count - 1].Position != VisibleRange.End
				&& EdgeLabelsVisibilityMode == BriteZoAxisEdgeLabelsVisibilityMode.AlwaysVisible;

			// Stops unless an end label is required, either by the check above or by Visible mode
			// at zoom factor 1.
			if (!lastLabelBeforeEnd && (EdgeLabelsVisibilityMode != BriteZoAxisEdgeLabelsVisibilityMode.Visible || ZoomFactor != 1))
				return;

			var pt = DateTime.FromOADate(ValidateFromOADate(VisibleRange.End));
			var valueLabel = pt.ToOADate();

			var visibleLabelCount = GetFormattedAxisLabel(labelFormat, pt);

			var visibleChartLabel = new FTAxis.ChartAxisLabel(valueLabel, visibleLabelCount);
			visibleLabels.Add(visibleChartLabel);

			if (visibleChartLabel.LabelContent.ToString() == visibleLabelCount.ToString() && visibleChartLabel.LabelStyle?.LabelFormatter != null)
			{
				var formatter = (NSDateFormatter)visibleChartLabel.LabelStyle.LabelFormatter;
				visibleChartLabel.LabelContent = GetFormattedAxisLabel(formatter, pt);
			}

			if (isTrackBallLabel)
				return;

			TickPositions.Add(valueLabel);
		}

		/// <summary>
		/// The visible start snapped by NiceStart to a whole multiple of the interval counted from
		/// ActualRange.Start.
		/// </summary>
		internal DateTime GetStartPosition()
		{
			var start = DateTime.FromOADate(VisibleRange.Start);
			NiceStart(ref start);

			return start;
		}

		/// <summary>
		/// Splits one major step into MinorTicksPerInterval + 1 parts: a 1-day step with 3 minor
		/// ticks adds ticks at +0.25, +0.5 and +0.75. Comparing at hundredths of a day keeps a
		/// value just short of the next major position, such as 44000.9999, from becoming an extra
		/// tick there.
		/// </summary>
		protected internal override void AddSmallTicksPoint(double position, double interval)
		{
			var smallInterval = interval / (MinorTicksPerInterval + 1);
			var tempPosition = position + smallInterval;
			var end = VisibleRange.End;
			position += interval;

			while (Math.Round(tempPosition * 100) / 100 < position && tempPosition <= end)
			{
				if (VisibleRange.Inside(tempPosition))
				{
					SmallTickPoints.Add(tempPosition);
				}
				tempPosition += smallInterval;
			}
		}

		/// <summary>
		/// Counts whole intervals of the unit from ActualRange.Start to the date, adds them to that
		/// base, and then clears the smaller fields. For example, a base of 1 Jan 10:00, a start of
		/// 8 Jan 15:00 and a 3-day interval give 7.2 days, so 6 days, so 7 Jan 10:00, then 7 Jan
		/// 00:00. Auto leaves the date unchanged.
		/// </summary>
		private void NiceStart(ref DateTime startDate)
		{
			if (ActualIntervalType == BriteZoDateTimeIntervalType.Auto)
				return;

			var baseDate = DateTime.FromOADate(ActualRange.Start);
			var timeSpan = startDate - baseDate;
			switch (ActualIntervalType)
			{
				case BriteZoDateTimeIntervalType.Days:
					int days = (int)((int)(timeSpan.TotalDays / VisibleInterval) * VisibleInterval);
					// Days and months are clamped to zero so the result cannot fall before the
					// base.
					if (days < 0)
					{
						days = 0;
					}

					startDate = baseDate.AddDays(days);
					startDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, 0, 0, 0);

					break;
				case BriteZoDateTimeIntervalType.Hours:
					int hour = (int)((int)(timeSpan.TotalHours / VisibleInterval) * VisibleInterval);

					startDate = baseDate.AddHours(hour);
					startDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, startDate.Hour, 0, 0);

					break;
				case BriteZoDateTimeIntervalType.Minutes:
					int min = (int)((int)(timeSpan.TotalMinutes / VisibleInterval) * VisibleInterval);

					startDate = baseDate.AddMinutes(min);
					startDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, startDate.Hour, startDate.Minute, 0);

					break;
				case BriteZoDateTimeIntervalType.Months:
					int months = (int)((int)(timeSpan.TotalDays / 30.436875 / VisibleInterval) * VisibleInterval);
					if (months < 0)
					{
						months = 0;
					}

					startDate = baseDate.AddMonths(months);
					startDate = new DateTime(startDate.Year, startDate.Month, 1, 0, 0, 0);

					break;
				case BriteZoDateTimeIntervalType.Seconds:
					int second = (int)((int)(timeSpan.TotalSeconds / VisibleInterval) * VisibleInterval);

					startDate = baseDate.AddSeconds(second);
					startDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, startDate.Hour, startDate.Minute, startDate.Second);

					break;
				case BriteZoDateTimeIntervalType.Milliseconds:
					int millis = (int)((int)(timeSpan.TotalMilliseconds / VisibleInterval) * VisibleInterval);

					startDate = baseDate.AddMilliseconds(millis);
					startDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, startDate.Hour, startDate.Minute, startDate.Second, startDate.Millisecond);

					break;
				case BriteZoDateTimeIntervalType.Years:
					// Years ignore the base and snap the calendar year down to a multiple of the
					// interval, with a minimum of year 1.
					var startYear = (int)((int)(startDate.Year / VisibleInterval) * VisibleInterval);
					if (startYear <= 0)
					{
						startYear = 1;
					}

					startDate = new DateTime(startYear, 1, 1, 0, 0, 0);

					break;
			}
		}

		/// <summary>
		/// Resolves the unit through the shared working field and publishes it as
		/// ActualIntervalType.
		/// </summary>
		protected override double CalculateNiceInterval(DoubleRange actualRange, SizeF availableSize)
		{
			var interval = CalculateDateTimeIntervalType(actualRange, availableSize, ref dateTimeIntervalType);
			ActualIntervalType = dateTimeIntervalType;
			return interval;
		}

		/// <summary>
		/// Expresses the span as a count of each unit, using 365 days per year and 30 per month,
		/// and asks the base for a nice interval over 0 to that count. Under Auto the largest unit
		/// whose nice interval is at least 1 wins and is written back through the ref parameter;
		/// milliseconds are the fallback with no minimum. A fixed unit only gets its interval
		/// computed, and the ref value is left as it is.
		/// </summary>
		internal double CalculateDateTimeIntervalType(DoubleRange actualRange, SizeF availableSize, ref BriteZoDateTimeIntervalType dateTimeAxisIntervalType)
		{
			DateTime startDate = DateTime.FromOADate(actualRange.Start);
			var endDate = DateTime.FromOADate(actualRange.End);
			var timeSpan = endDate.Subtract(startDate);
			double interval = 0;

			switch (dateTimeAxisIntervalType)
			{
				case BriteZoDateTimeIntervalType.Auto:
					var years = base.CalculateNiceInterval(new DoubleRange(0, timeSpan.TotalDays / 365), availableSize);
					if (years >= 1)
					{
						dateTimeAxisIntervalType = BriteZoDateTimeIntervalType.Years;
						return years;
					}

					var months = base.CalculateNiceInterval(new DoubleRange(0, timeSpan.TotalDays / 30), availableSize);
					if (months >= 1)
					{
						dateTimeAxisIntervalType = BriteZoDateTimeIntervalType.Months;
						return months;
					}

					var days = base.CalculateNiceInterval(new DoubleRange(0, timeSpan.TotalDays), availableSize);
					if (days >= 1)
					{
						dateTimeAxisIntervalType = BriteZoDateTimeIntervalType.Days;
						return days;
					}

					var hours = base.CalculateNiceInterval(new DoubleRange(0, timeSpan.TotalHours), availableSize);
					if (hours >= 1)
					{
						dateTimeAxisIntervalType = BriteZoDateTimeIntervalType.Hours;
						return hours;
					}

					var minutes = base.CalculateNiceInterval(new DoubleRange(0, timeSpan.TotalMinutes), availableSize);
					if (minutes >= 1)
					{
						dateTimeAxisIntervalType = BriteZoDateTimeIntervalType.Minutes;
						return minutes;
					}

					var seconds = base.CalculateNiceInterval(new DoubleRange(0, timeSpan.TotalSeconds), availableSize);
					if (seconds >= 1)
					{
						dateTimeAxisIntervalType = BriteZoDateTimeIntervalType.Seconds;
						return seconds;
					}

					interval = base.CalculateNiceInterval(new DoubleRange(0, timeSpan.TotalMilliseconds), availableSize);
					dateTimeAxisIntervalType = BriteZoDateTimeIntervalType.Milliseconds;

					break;
				case BriteZoDateTimeIntervalType.Days:

					interval = base.CalculateNiceInterval(new DoubleRange(0, timeSpan.TotalDays), availableSize);

					break;
				case BriteZoDateTimeIntervalType.Hours:

					interval = base.CalculateNiceInterval(new DoubleRange(0, timeSpan.TotalHours), availableSize);

					break;
				case BriteZoDateTimeIntervalType.Minutes:

					interval = base.CalculateNiceInterval(new DoubleRange(0, timeSpan.TotalMinutes), availableSize);

					break;
				case BriteZoDateTimeIntervalType.Months:

					interval = base.CalculateNiceInterval(new DoubleRange(0, timeSpan.TotalDays / 30), availableSize);

					break;
				case BriteZoDateTimeIntervalType.Seconds:

					interval = base.CalculateNiceInterval(new DoubleRange(0, timeSpan.TotalSeconds), availableSize);

					break;
				case BriteZoDateTimeIntervalType.Milliseconds:

					interval = base.CalculateNiceInterval(new DoubleRange(0, timeSpan.TotalMilliseconds), availableSize);

					break;
				case BriteZoDateTimeIntervalType.Years:

					interval = base.CalculateNiceInterval(new DoubleRange(0, timeSpan.TotalDays / 365), availableSize);

					break;
			}

			return interval;
		}

		/// <summary>
		/// With either end pinned, the width is the pinned range's delta rounded to 4 decimals;
		/// otherwise it is a fixed count per resolved unit, with 1 used for Auto.
		/// </summary>
		internal double GetMinWidthForSingleDataPoint()
		{
			if (ActualMinimum.HasValue || ActualMaximum.HasValue)
				return Math.Round(ActualRange.Delta, 4);

			switch (ActualIntervalType)
			{
				case BriteZoDateTimeIntervalType.Days:
					return 1;
				case BriteZoDateTimeIntervalType.Hours:
					return 24;
				case BriteZoDateTimeIntervalType.Minutes:
				case BriteZoDateTimeIntervalType.Seconds:
					return 60;
				case BriteZoDateTimeIntervalType.Months:
					return 30;
				case BriteZoDateTimeIntervalType.Milliseconds:
					return 1000;
				case BriteZoDateTimeIntervalType.Years:
					return 365;
				default:
					return 1;
			}
		}

		internal DateTime? ActualMinimum
		{
			get { return actualMinimum; }
			set
			{
				// Assigning an equal value does nothing, so ActualRange is not recomputed and no
				// change is raised.
				if (actualMinimum == value)
					return;

				actualMinimum = value;
				// ActualRange is updated before listeners are notified, so handlers already see
				// the pinned range.
				OnMinMaxChanged();
				OnPropertyChanged();
			}
		}

		internal DateTime? ActualMaximum
		{
			get { return actualMaximum; }
			set
			{
				if (actualMaximum == value)
					return;

				actualMaximum = value;
				OnMinMaxChanged();
				OnPropertyChanged();
			}
		}

		#endregion

		/// <summary>
		/// Null strip lines and ones already in StripLines are ignored, so the base registration
		/// happens only once for each strip line. Adding to the collection also raises its
		/// CollectionChanged handler.
		/// </summary>
		public override void AddStripLine(BriteZoStripLine stripLine)
		{
			if (stripLine == null)
				return;

			var dateStripLine = stripLine as BriteZoDateTimeStripLine;
			if (StripLines.Contains(dateStripLine))
				return;

			StripLines.Add(dateStripLine);
			base.AddStripLine(stripLine);
		}
	}
}
