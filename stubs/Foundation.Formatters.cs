// Stand-in for the iOS host API (Foundation): only the members that src/ calls, so the library runs off the device.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
namespace Foundation
{
    /// <summary>
    /// A locale, by identifier such as "en_US".
    /// </summary>
    public class NSLocale : NSObject
    {
        NSLocale(string identifier)
        {
            LocaleIdentifier = identifier.Replace('-', '_');
        }

        public static NSLocale FromLocaleIdentifier(string ident) => new NSLocale(ident ?? string.Empty);

        internal string LocaleIdentifier { get; }

        /// <summary>
        /// The language part of the identifier ("en" of "en_US"), or null when there is none.
        /// </summary>
        public string LanguageCode
        {
            get
            {
                string language = LocaleIdentifier.Split('_')[0];
                return language.Length == 0 ? null : language;
            }
        }

        /// <summary>
        /// The matching .NET culture; the invariant culture when there is none.
        /// </summary>
        internal CultureInfo Culture
        {
            get
            {
                try
                {
                    return CultureInfo.GetCultureInfo(LocaleIdentifier.Replace('_', '-'));
                }
                catch (CultureNotFoundException)
                {
                    return CultureInfo.InvariantCulture;
                }
            }
        }
    }

    /// <summary>
    /// A folder of resources. The main bundle is the application's base directory.
    /// </summary>
    public class NSBundle : NSObject
    {
        static NSBundle main;

        NSBundle(string path)
        {
            BundlePath = path;
        }

        public static NSBundle MainBundle => main ?? (main = new NSBundle(AppContext.BaseDirectory));

        internal string BundlePath { get; }

        /// <summary>
        /// The bundle at the path, or null when there is no such folder.
        /// </summary>
        public static NSBundle FromPath(string path) => Directory.Exists(path) ? new NSBundle(path) : null;

        /// <summary>
        /// Full path of the resource "name.ofType" in the bundle, or null when it does not exist.
        /// </summary>
        public string PathForResource(string name, string ofType)
        {
            string path = Path.Combine(BundlePath, string.IsNullOrEmpty(ofType) ? name : name + "." + ofType);
            return File.Exists(path) || Directory.Exists(path) ? path : null;
        }

        /// <summary>
        /// The key's text in the bundle's Localizable.strings ("key" = "text"; lines). A missing key gives
        /// the value, or the key itself when the value is empty.
        /// </summary>
        public NSString GetLocalizedString(string key, string value)
        {
            string file = Path.Combine(BundlePath, "Localizable.strings");
            if (File.Exists(file))
            {
                var entry = new Regex("^\\s*\"((?:[^\"\\\\]|\\\\.)*)\"\\s*=\\s*\"((?:[^\"\\\\]|\\\\.)*)\"\\s*;");
                foreach (string line in File.ReadLines(file))
                {
                    Match match = entry.Match(line);
                    if (match.Success && Regex.Unescape(match.Groups[1].Value) == key)
                    {
                        return new NSString(Regex.Unescape(match.Groups[2].Value));
                    }
                }
            }

            return new NSString(string.IsNullOrEmpty(value) ? key : value);
        }
    }

    /// <summary>
    /// Base of the formatters that turn values into text.
    /// </summary>
    public class NSFormatter : NSObject
    {
        /// <summary>
        /// The value as text, or null when this formatter cannot format it.
        /// </summary>
        public virtual string StringFor(NSObject value)
        {
            return null;
        }
    }

    /// <summary>
    /// Formats numbers with a pattern for positive and one for negative values ("#.##", "-#.##"). Without a
    /// pattern the number is rounded to a whole number.
    /// </summary>
    public class NSNumberFormatter : NSFormatter
    {
        public string PositiveFormat { get; set; }

        public string NegativeFormat { get; set; }

        public string StringFromNumber(NSNumber number)
        {
            if (number == null)
            {
                return null;
            }

            double value = number.DoubleValue;
            CultureInfo culture = CultureInfo.CurrentCulture;
            string pattern = value < 0 ? NegativeFormat ?? "-" + PositiveFormat : PositiveFormat;
            if (string.IsNullOrEmpty(pattern))
            {
                return Math.Round(value, MidpointRounding.ToEven).ToString("0", culture);
            }

            // The negative pattern carries its own sign, so it is given the magnitude.
            string text = Math.Abs(value).ToString(pattern, culture);
            if (!ContainsDigit(text))
            {
                // The pattern shows at least one integer digit, as "#.##" gives "0" for zero.
                int point = pattern.IndexOf('.');
                int last = (point < 0 ? pattern : pattern.Substring(0, point)).LastIndexOf('#');
                if (last >= 0)
                {
                    text = Math.Abs(value).ToString(pattern.Remove(last, 1).Insert(last, "0"), culture);
                }
            }

            return text;
        }

        public override string StringFor(NSObject value)
        {
            return value is NSNumber number ? StringFromNumber(number) : null;
        }

        static bool ContainsDigit(string text)
        {
            foreach (char c in text)
            {
                if (char.IsDigit(c))
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Formats dates in UTC with a Unicode date pattern ("MM/dd/yy", "MMM-yyyy", "hh:mm:ss aa", "QQQ"),
    /// translated to a .NET custom format.
    /// </summary>
    public class NSDateFormatter : NSFormatter
    {
        public string DateFormat { get; set; } = string.Empty;

        public NSLocale Locale { get; set; }

        public string ToString(NSDate date)
        {
            if (date == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(DateFormat))
            {
                return string.Empty;
            }

            DateTime utc = (DateTime)date;
            CultureInfo culture = Locale?.Culture ?? CultureInfo.CurrentCulture;
            return utc.ToString(Translate(DateFormat, utc, culture), culture);
        }

        public override string StringFor(NSObject value)
        {
            return value is NSDate date ? ToString(date) : null;
        }

        /// <summary>
        /// The .NET custom format for the pattern. Fields that .NET has no specifier for (quarter, week of
        /// year, narrow names) are put in as literal text for the given date.
        /// </summary>
        static string Translate(string pattern, DateTime date, CultureInfo culture)
        {
            var format = new StringBuilder();
            int i = 0;
            while (i < pattern.Length)
            {
                char c = pattern[i];
                if (c == '\'')
                {
                    // 'text' is literal; '' is one quote.
                    int end = i + 1;
                    var literal = new StringBuilder();
                    if (end < pattern.Length && pattern[end] == '\'')
                    {
                        AppendLiteral(format, "'");
                        i += 2;
                        continue;
                    }

                    while (end < pattern.Length)
                    {
                        if (pattern[end] == '\'')
                        {
                            if (end + 1 < pattern.Length && pattern[end + 1] == '\'')
                            {
                                literal.Append('\'');
                                end += 2;
                                continue;
                            }

                            break;
                        }

                        literal.Append(pattern[end]);
                        end++;
                    }

                    AppendLiteral(format, literal.ToString());
                    i = end + 1;
                    continue;
                }

                if (!(c >= 'a' && c <= 'z') && !(c >= 'A' && c <= 'Z'))
                {
                    AppendLiteral(format, c.ToString());
                    i++;
                    continue;
                }

                int n = 1;
                while (i + n < pattern.Length && pattern[i + n] == c)
                {
                    n++;
                }

                i += n;
                switch (c)
                {
                    case 'G':
                        format.Append("gg");
                        break;
                    case 'y':
                        format.Append(n == 2 ? "yy" : new string('y', Math.Max(n, 4)));
                        break;
                    case 'Q':
                    case 'q':
                        int quarter = NSCalendar.QuarterOf(date);
                        string[] ordinals = { "1st", "2nd", "3rd", "4th" };
                        AppendLiteral(format, n == 1 ? quarter.ToString(CultureInfo.InvariantCulture)
                            : n == 2 ? quarter.ToString("00", CultureInfo.InvariantCulture)
                            : n == 3 ? "Q" + quarter.ToString(CultureInfo.InvariantCulture)
                            : ordinals[quarter - 1] + " quarter");
                        break;
                    case 'M':
                    case 'L':
                        if (n >= 5)
                        {
                            AppendLiteral(format, culture.DateTimeFormat.GetMonthName(date.Month).Substring(0, 1));
                        }
                        else
                        {
                            format.Append('M', n);
                        }

                        break;
                    case 'w':
                        AppendLiteral(format, NSCalendar.WeekOfYearOf(date).ToString(n >= 2 ? "00" : "0", CultureInfo.InvariantCulture));
                        break;
                    case 'd':
                        format.Append('d', Math.Min(n, 2));
                        break;
                    case 'D':
                        AppendLiteral(format, date.DayOfYear.ToString(new string('0', n), CultureInfo.InvariantCulture));
                        break;
                    case 'E':
                        if (n >= 5)
                        {
                            AppendLiteral(format, culture.DateTimeFormat.GetDayName(date.DayOfWeek).Substring(0, 1));
                        }
                        else
                        {
                            format.Append(n == 4 ? "dddd" : "ddd");
                        }

                        break;
                    case 'a':
                        format.Append("tt");
                        break;
                    case 'h':
                    case 'H':
                    case 'm':
                    case 's':
                        format.Append(c, Math.Min(n, 2));
                        break;
                    case 'K':
                        AppendLiteral(format, (date.Hour % 12).ToString(new string('0', Math.Min(n, 2)), CultureInfo.InvariantCulture));
                        break;
                    case 'k':
                        AppendLiteral(format, (date.Hour == 0 ? 24 : date.Hour).ToString(new string('0', Math.Min(n, 2)), CultureInfo.InvariantCulture));
                        break;
                    case 'S':
                        format.Append('f', Math.Min(n, 7));
                        break;
                    case 'Z':
                        AppendLiteral(format, n >= 5 ? "Z" : n == 4 ? "GMT" : "+0000");
                        break;
                    case 'z':
                        AppendLiteral(format, n >= 4 ? "Coordinated Universal Time" : "UTC");
                        break;
                    default:
                        // Other pattern letters have no counterpart here and give no text.
                        break;
                }
            }

            string result = format.ToString();

            // A lone specifier would be read by .NET as a standard format.
            return result.Length == 1 ? "%" + result : result;
        }

        static void AppendLiteral(StringBuilder format, string text)
        {
            foreach (char c in text)
            {
                format.Append('\\').Append(c);
            }
        }
    }
}
