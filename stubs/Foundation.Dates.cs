// Stand-in for the iOS host API (Foundation): only the members that src/ calls, so the library runs off the device.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using ObjCRuntime;
namespace Foundation
{
    /// <summary>
    /// An instant, held as seconds since 2001-01-01 00:00:00 UTC.
    /// </summary>
    public class NSDate : NSObject
    {
        internal static readonly DateTime ReferenceDate = new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        const double SecondsFrom1970To2001 = 978307200;

        /// <summary>
        /// Virtual time set by NSRunLoop.RunUntil; null until the run loop is first run.
        /// </summary>
        internal static double? VirtualNow;

        NSDate(double secondsSinceReferenceDate)
        {
            SecondsSinceReferenceDate = secondsSinceReferenceDate;
        }

        public double SecondsSinceReferenceDate { get; }

        /// <summary>
        /// The current instant: the host run loop's virtual clock once it has run, the system clock before.
        /// </summary>
        public static NSDate Now => new NSDate(VirtualNow ?? (DateTime.UtcNow - ReferenceDate).TotalSeconds);

        public static NSDate FromTimeIntervalSince1970(double secs) => new NSDate(secs - SecondsFrom1970To2001);

        public NSDate AddSeconds(double seconds) => new NSDate(SecondsSinceReferenceDate + seconds);

        public NSComparisonResult Compare(NSDate other)
        {
            int order = SecondsSinceReferenceDate.CompareTo(other.SecondsSinceReferenceDate);
            return order < 0 ? NSComparisonResult.Ascending : order > 0 ? NSComparisonResult.Descending : NSComparisonResult.Same;
        }

        /// <summary>
        /// The instant as a UTC DateTime.
        /// </summary>
        public static explicit operator DateTime(NSDate date)
        {
            return ReferenceDate.AddTicks((long)Math.Round(date.SecondsSinceReferenceDate * TimeSpan.TicksPerSecond));
        }

        /// <summary>
        /// A local DateTime is converted to UTC first; an unspecified one is read as UTC.
        /// </summary>
        public static explicit operator NSDate(DateTime dateTime)
        {
            DateTime utc = dateTime.Kind == DateTimeKind.Local ? dateTime.ToUniversalTime() : dateTime;
            return new NSDate((double)(utc.Ticks - ReferenceDate.Ticks) / TimeSpan.TicksPerSecond);
        }

        internal DateTime ToUtcDateTime() => (DateTime)this;

        public override bool Equals(object obj) => obj is NSDate other && other.SecondsSinceReferenceDate == SecondsSinceReferenceDate;

        public override int GetHashCode() => SecondsSinceReferenceDate.GetHashCode();

        public override string ToString() => ToUtcDateTime().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + " +0000";
    }

    /// <summary>
    /// Calendar units, as flags.
    /// </summary>
    [Flags]
    public enum NSCalendarUnit : ulong
    {
        Year = 4,
        Month = 8,
        Day = 16,
        Hour = 32,
        Minute = 64,
        Second = 128,
        Weekday = 512,
        Quarter = 2048,
        WeekOfYear = 8192,
    }

    [Flags]
    public enum NSCalendarOptions : ulong
    {
        None = 0,
    }

    /// <summary>
    /// Fields of a date or of a span. A field that was never set is Undefined.
    /// </summary>
    public class NSDateComponents : NSObject
    {
        public static readonly nint Undefined = nint.MaxValue;

        public nint Year { get; set; } = Undefined;

        public nint Quarter { get; set; } = Undefined;

        public nint Month { get; set; } = Undefined;

        public nint Week { get; set; } = Undefined;

        public nint WeekOfYear { get; set; } = Undefined;

        public nint Weekday { get; set; } = Undefined;

        public nint Day { get; set; } = Undefined;

        public nint Hour { get; set; } = Undefined;

        public nint Minute { get; set; } = Undefined;

        public nint Second { get; set; } = Undefined;

        internal static long ValueOrZero(nint value) => value == Undefined ? 0 : value;
    }

    /// <summary>
    /// The Gregorian calendar in UTC (weeks start on Sunday, week 1 holds January 1).
    /// </summary>
    public class NSCalendar : NSObject
    {
        static NSCalendar current;

        NSCalendar()
        {
        }

        public static NSCalendar CurrentCalendar => current ?? (current = new NSCalendar());

        /// <summary>
        /// The requested fields of the date.
        /// </summary>
        public NSDateComponents Components(NSCalendarUnit unitFlags, NSDate fromDate)
        {
            DateTime date = fromDate.ToUtcDateTime();
            var components = new NSDateComponents();
            if ((unitFlags & NSCalendarUnit.Year) != 0)
            {
                components.Year = date.Year;
            }

            if ((unitFlags & NSCalendarUnit.Quarter) != 0)
            {
                components.Quarter = QuarterOf(date);
            }

            if ((unitFlags & NSCalendarUnit.Month) != 0)
            {
                components.Month = date.Month;
            }

            if ((unitFlags & NSCalendarUnit.WeekOfYear) != 0)
            {
                components.WeekOfYear = WeekOfYearOf(date);
            }

            if ((unitFlags & NSCalendarUnit.Weekday) != 0)
            {
                components.Weekday = (int)date.DayOfWeek + 1;
            }

            if ((unitFlags & NSCalendarUnit.Day) != 0)
            {
                components.Day = date.Day;
            }

            if ((unitFlags & NSCalendarUnit.Hour) != 0)
            {
                components.Hour = date.Hour;
            }

            if ((unitFlags & NSCalendarUnit.Minute) != 0)
            {
                components.Minute = date.Minute;
            }

            if ((unitFlags & NSCalendarUnit.Second) != 0)
            {
                components.Second = date.Second;
            }

            return components;
        }

        /// <summary>
        /// The span from one date to another in the requested units, the largest unit taking the most; whole
        /// units only (truncated toward zero), negative when toDate is earlier.
        /// </summary>
        public NSDateComponents Components(NSCalendarUnit unitFlags, NSDate fromDate, NSDate toDate, NSCalendarOptions opts)
        {
            DateTime from = fromDate.ToUtcDateTime();
            DateTime to = toDate.ToUtcDateTime();
            int sign = 1;
            if (to < from)
            {
                (from, to) = (to, from);
                sign = -1;
            }

            var components = new NSDateComponents();
            DateTime cursor = from;
            if ((unitFlags & NSCalendarUnit.Year) != 0)
            {
                int years = 0;
                while (cursor.AddYears(years + 1) <= to)
                {
                    years++;
                }

                cursor = cursor.AddYears(years);
                components.Year = sign * years;
            }

            if ((unitFlags & NSCalendarUnit.Quarter) != 0)
            {
                int quarters = 0;
                while (cursor.AddMonths((quarters + 1) * 3) <= to)
                {
                    quarters++;
                }

                cursor = cursor.AddMonths(quarters * 3);
                components.Quarter = sign * quarters;
            }

            if ((unitFlags & NSCalendarUnit.Month) != 0)
            {
                int months = (to.Year - cursor.Year) * 12 + to.Month - cursor.Month;
                while (months > 0 && cursor.AddMonths(months) > to)
                {
                    months--;
                }

                cursor = cursor.AddMonths(months);
                components.Month = sign * months;
            }

            if ((unitFlags & NSCalendarUnit.WeekOfYear) != 0)
            {
                long weeks = (to - cursor).Ticks / (TimeSpan.TicksPerDay * 7);
                cursor = cursor.AddDays(weeks * 7);
                components.WeekOfYear = (nint)(sign * weeks);
            }

            if ((unitFlags & NSCalendarUnit.Day) != 0)
            {
                long days = (to - cursor).Ticks / TimeSpan.TicksPerDay;
                cursor = cursor.AddDays(days);
                components.Day = (nint)(sign * days);
            }

            if ((unitFlags & NSCalendarUnit.Hour) != 0)
            {
                long hours = (to - cursor).Ticks / TimeSpan.TicksPerHour;
                cursor = cursor.AddHours(hours);
                components.Hour = (nint)(sign * hours);
            }

            if ((unitFlags & NSCalendarUnit.Minute) != 0)
            {
                long minutes = (to - cursor).Ticks / TimeSpan.TicksPerMinute;
                cursor = cursor.AddMinutes(minutes);
                components.Minute = (nint)(sign * minutes);
            }

            if ((unitFlags & NSCalendarUnit.Second) != 0)
            {
                long seconds = (to - cursor).Ticks / TimeSpan.TicksPerSecond;
                components.Second = (nint)(sign * seconds);
            }

            return components;
        }

        /// <summary>
        /// The date that the fields name; unset fields take their first value (year 1, January, day 1, 00:00:00).
        /// Out-of-range values roll over (month 13 is January of the next year).
        /// </summary>
        public NSDate DateFromComponents(NSDateComponents comps)
        {
            long year = comps.Year == NSDateComponents.Undefined ? 1 : comps.Year;
            long month = comps.Month == NSDateComponents.Undefined ? 1 : comps.Month;
            long day = comps.Day == NSDateComponents.Undefined ? 1 : comps.Day;
            DateTime date = new DateTime((int)year, 1, 1, 0, 0, 0, DateTimeKind.Utc)
                .AddMonths((int)(month - 1))
                .AddDays(day - 1)
                .AddHours(NSDateComponents.ValueOrZero(comps.Hour))
                .AddMinutes(NSDateComponents.ValueOrZero(comps.Minute))
                .AddSeconds(NSDateComponents.ValueOrZero(comps.Second));
            return (NSDate)date;
        }

        /// <summary>
        /// Adds the set fields to the date: years, quarters and months together (the day is clamped to the
        /// month's length), then weeks and days, then hours, minutes and seconds.
        /// </summary>
        public NSDate DateByAddingComponents(NSDateComponents comps, NSDate date, NSCalendarOptions opts)
        {
            long months = NSDateComponents.ValueOrZero(comps.Year) * 12
                + NSDateComponents.ValueOrZero(comps.Quarter) * 3
                + NSDateComponents.ValueOrZero(comps.Month);
            long days = (NSDateComponents.ValueOrZero(comps.Week) + NSDateComponents.ValueOrZero(comps.WeekOfYear)) * 7
                + NSDateComponents.ValueOrZero(comps.Day);
            double seconds = NSDateComponents.ValueOrZero(comps.Hour) * 3600.0
                + NSDateComponents.ValueOrZero(comps.Minute) * 60.0
                + NSDateComponents.ValueOrZero(comps.Second);
            DateTime start = date.ToUtcDateTime();
            DateTime result = start.AddMonths((int)months).AddDays(days);
            double shift = (double)(result.Ticks - start.Ticks) / TimeSpan.TicksPerSecond + seconds;
            return date.AddSeconds(shift);
        }

        internal static int QuarterOf(DateTime date) => (date.Month - 1) / 3 + 1;

        /// <summary>
        /// Week of the year, weeks starting on Sunday; the week that holds January 1 is week 1, also for the
        /// days of it that fall at the end of the previous year.
        /// </summary>
        internal static int WeekOfYearOf(DateTime date)
        {
            DateTime weekStart = date.Date.AddDays(-(int)date.DayOfWeek);
            if (weekStart.AddDays(6).Year > date.Year)
            {
                return 1;
            }

            return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(date, CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
        }
    }

    /// <summary>
    /// A timer that fires on the host run loop (NSRunLoop.RunUntil), once or repeatedly.
    /// </summary>
    public class NSTimer : NSObject
    {
        readonly Action<NSTimer> callback;

        NSTimer(double interval, bool repeats, Action<NSTimer> callback)
        {
            // The host clamps non-positive intervals to a tenth of a millisecond.
            TimeInterval = interval > 0 ? interval : 0.0001;
            Repeats = repeats;
            this.callback = callback;
            IsValid = true;
            FireDate = NSDate.Now.AddSeconds(TimeInterval);
        }

        internal double TimeInterval { get; }

        internal bool Repeats { get; }

        internal NSDate FireDate { get; set; }

        internal NSObject UserInfo { get; private set; }

        public bool IsValid { get; private set; }

        /// <summary>
        /// A one-shot timer, scheduled on the current run loop, that calls the block.
        /// </summary>
        public static NSTimer CreateScheduledTimer(double seconds, Action<NSTimer> block)
        {
            var timer = new NSTimer(seconds, false, block);
            NSRunLoop.Current.AddTimer(timer);
            return timer;
        }

        /// <summary>
        /// A timer, scheduled on the current run loop, that calls the target's method exported under the
        /// selector. The method gets the timer when it takes one; a method that takes another type gets the
        /// user info converted to that type.
        /// </summary>
        public static NSTimer CreateScheduledTimer(double seconds, NSObject target, Selector selector, NSObject userInfo, bool repeats)
        {
            MethodInfo method = NSObject.FindExported(target.GetType(), selector.Name);
            if (method == null)
            {
                throw new ArgumentException("The target does not respond to " + selector.Name, nameof(selector));
            }

            var timer = new NSTimer(seconds, repeats, t => InvokeExported(target, method, t));
            timer.UserInfo = userInfo;
            NSRunLoop.Current.AddTimer(timer);
            return timer;
        }

        static void InvokeExported(NSObject target, MethodInfo method, NSTimer timer)
        {
            ParameterInfo[] parameters = method.GetParameters();
            var args = new object[parameters.Length];
            if (parameters.Length > 0)
            {
                Type type = parameters[0].ParameterType;
                if (type.IsInstanceOfType(timer))
                {
                    args[0] = timer;
                }
                else if (type.IsInstanceOfType(timer.UserInfo))
                {
                    args[0] = timer.UserInfo;
                }
                else if (timer.UserInfo is IConvertible convertible)
                {
                    args[0] = convertible.ToType(type, CultureInfo.InvariantCulture);
                }
            }

            method.Invoke(target, args);
        }

        public void Invalidate()
        {
            IsValid = false;
        }

        internal void Fire()
        {
            callback(this);
        }
    }

    /// <summary>
    /// The host's run loop. Off the device nothing runs it by itself: RunUntil fires the due timers in time
    /// order and moves the virtual clock (NSDate.Now) along with them.
    /// </summary>
    public class NSRunLoop : NSObject
    {
        static NSRunLoop main;

        readonly List<NSTimer> timers = new List<NSTimer>();

        NSRunLoop()
        {
        }

        public static NSRunLoop Main => main ?? (main = new NSRunLoop());

        /// <summary>
        /// The library runs on one thread, so the current run loop is the main one.
        /// </summary>
        public static NSRunLoop Current => Main;

        internal void AddTimer(NSTimer timer)
        {
            if (!timers.Contains(timer))
            {
                timers.Add(timer);
            }
        }

        /// <summary>
        /// Fires every valid timer due at or before the date, earliest first (timers scheduled while running
        /// take part), then sets the clock to the date.
        /// </summary>
        public void RunUntil(NSDate date)
        {
            double limit = date.SecondsSinceReferenceDate;
            while (true)
            {
                timers.RemoveAll(t => !t.IsValid);
                NSTimer next = null;
                foreach (NSTimer timer in timers)
                {
                    if (next == null || timer.FireDate.SecondsSinceReferenceDate < next.FireDate.SecondsSinceReferenceDate)
                    {
                        next = timer;
                    }
                }

                if (next == null || next.FireDate.SecondsSinceReferenceDate > limit)
                {
                    break;
                }

                double fireTime = next.FireDate.SecondsSinceReferenceDate;
                if (NSDate.VirtualNow == null || NSDate.VirtualNow < fireTime)
                {
                    NSDate.VirtualNow = fireTime;
                }

                if (next.Repeats)
                {
                    next.FireDate = next.FireDate.AddSeconds(next.TimeInterval);
                    next.Fire();
                }
                else
                {
                    // A one-shot timer is still valid inside its callback and is invalidated after it fires.
                    next.Fire();
                    next.Invalidate();
                }
            }

            if (NSDate.VirtualNow == null || NSDate.VirtualNow < limit)
            {
                NSDate.VirtualNow = limit;
            }
        }
    }
}
