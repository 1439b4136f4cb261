using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using CoreAnimation;
using CoreGraphics;
using Foundation;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Conversions, geometry and view helpers that the chart's parts share.
    /// </summary>
    internal static class ChartUtils
    {
        internal const float DegToRadVal = (float)(Math.PI / 180);

        /// <summary>
        /// The value for iOS, the first of the three per-platform values.
        /// </summary>
        internal static T OnPlatform<T>(T iOS, T android, T windows)
        {
            return iOS;
        }

        #region Conversions

        /// <summary>
        /// A number, date or numeric text as a double (dates as OLE automation dates); NaN for anything else.
        /// </summary>
        internal static double ConvertToDouble(object value)
        {
            switch (value)
            {
                case null:
                    return double.NaN;
                case double d:
                    return d;
                case DateTime date:
                    return date.ToOADate();
                case TimeSpan span:
                    return span.TotalMilliseconds;
                case NSDate nsDate:
                    return NSDateToDateTime(nsDate).ToOADate();
                case NSNumber number:
                    return number.DoubleValue;
                case IConvertible convertible when !(value is string):
                    return convertible.ToDouble(System.Globalization.CultureInfo.InvariantCulture);
                default:
                    return double.TryParse(value.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double parsed) ? parsed : double.NaN;
            }
        }

        internal static double ObjectToDouble(object value)
        {
            return ConvertToDouble(value);
        }

        internal static double NSObjectToDouble(NSObject value)
        {
            return ConvertToDouble(value);
        }

        internal static DateTime NSDateToDateTime(NSDate date)
        {
            return (DateTime)date;
        }

        internal static NSDate DateTimeToNSDate(DateTime date)
        {
            return (NSDate)DateTime.SpecifyKind(date, date.Kind == DateTimeKind.Unspecified ? DateTimeKind.Utc : date.Kind);
        }

        /// <summary>
        /// The lengths of a dash array, or null when there is none.
        /// </summary>
        internal static nfloat[] NSArrayTonfloat(NSArray array)
        {
            if (array == null || array.Count == 0)
            {
                return null;
            }

            var values = new nfloat[array.Count];
            for (nuint i = 0; i < array.Count; i++)
            {
                values[i] = (nfloat)ConvertToDouble(array.GetItem<NSObject>(i));
            }

            return values;
        }

        internal static CGRect ConvertCGRect(RectangleF rect)
        {
            return rect;
        }

        internal static RectangleF ConvertRectangleF(CGRect rect)
        {
            return (RectangleF)rect;
        }

        internal static SizeF ConvertSizeF(CGSize size)
        {
            return (SizeF)size;
        }

        internal static PointF ConvertPointF(CGPoint point)
        {
            return (PointF)point;
        }

        internal static ChartValueType GetAxisDataType(object value)
        {
            switch (value)
            {
                case DateTime _:
                case NSDate _:
                    return ChartValueType.DateTime;
                case TimeSpan _:
                    return ChartValueType.TimeSpan;
                case string _:
                case NSString _:
                    return ChartValueType.String;
                default:
                    return ChartValueType.Double;
            }
        }

        internal static bool ColumnsContain(DataTable table, string[] paths)
        {
            return paths != null && paths.All(path => table.Columns.Contains(path));
        }

        /// <summary>
        /// The category label at a position: the series' grouped X value when the axis groups categories, else
        /// the X value at that index, through the formatter when one is set and gives text.
        /// </summary>
        internal static string GetString(double position, ChartBase chart, NSFormatter formatter, FTSeries series)
        {
            int index = (int)Math.Round(position);
            object value = position;
            bool byIndex = (chart?.PrimaryAxis as FTCategoryAxis)?.ArrangeByIndex ?? true;
            if (!byIndex && series?.GroupedXValues != null && index >= 0 && index < series.GroupedXValues.Count)
            {
                value = series.GroupedXValues[index];
            }
            else if (series?.ActualXValues is IList values && index >= 0 && index < values.Count)
            {
                value = values[index];
            }

            if (formatter != null)
            {
                NSObject nsValue = value is string text ? (NSObject)new NSString(text) : value is DateTime date ? (NSObject)DateTimeToNSDate(date) : NSNumber.FromDouble(ConvertToDouble(value));
                string formatted = formatter.StringFor(nsValue);
                if (formatted != null)
                {
                    return formatted;
                }
            }

            return value is double number ? number.ToString(System.Globalization.CultureInfo.InvariantCulture) : value?.ToString();
        }

        /// <summary>
        /// The date one interval of the given type after the date.
        /// </summary>
        internal static DateTime IncreaseInterval(DateTime date, double interval, BriteZoDateTimeIntervalType intervalType)
        {
            switch (intervalType)
            {
                case BriteZoDateTimeIntervalType.Years:
                    return date.AddYears((int)interval);
                case BriteZoDateTimeIntervalType.Months:
                    return date.AddMonths((int)interval);
                case BriteZoDateTimeIntervalType.Days:
                    return date.AddDays(interval);
                case BriteZoDateTimeIntervalType.Hours:
                    return date.AddHours(interval);
                case BriteZoDateTimeIntervalType.Minutes:
                    return date.AddMinutes(interval);
                case BriteZoDateTimeIntervalType.Seconds:
                    return date.AddSeconds(interval);
                case BriteZoDateTimeIntervalType.Milliseconds:
                    return date.AddMilliseconds(interval);
                default:
                    return date.AddDays(interval);
            }
        }

        #endregion

        #region Geometry

        internal static nfloat AngleToRadians(double angle)
        {
            return (nfloat)(angle * ChartMath.DegressToPI);
        }

        /// <summary>
        /// The point at the angle (degrees, clockwise from the positive X axis) on the circle of the radius
        /// around the centre.
        /// </summary>
        internal static PointF CalculateArcPoints(float radius, float angle, float centerX, float centerY)
        {
            double radians = angle * DegToRadVal;
            return new PointF((float)(centerX + radius * Math.Cos(radians)), (float)(centerY + radius * Math.Sin(radians)));
        }

        /// <summary>
        /// The angle in radians of the line from the first point to the second.
        /// </summary>
        internal static float CalculateAngleForPoints(PointF from, PointF to)
        {
            return (float)Math.Atan2(to.Y - from.Y, to.X - from.X);
        }

        /// <summary>
        /// The angle in degrees that an arc of the given length spans on a circle of the radius (as a share of
        /// the full circle of the given degrees).
        /// </summary>
        internal static float CalculateAngleDeviation(float radius, float length, float fullAngle = 360)
        {
            if (radius <= 0)
            {
                return 0;
            }

            return (float)(length / (2 * Math.PI * radius) * fullAngle);
        }

        internal static bool RectContain(RectangleF rect, PointF point)
        {
            return rect.Contains(point);
        }

        internal static bool EqualDoubleValues(double first, double second)
        {
            return Math.Abs(first - second) < double.Epsilon * 100 || first.Equals(second);
        }

        /// <summary>
        /// The size of the box that holds a rectangle of the size turned by the angle in degrees.
        /// </summary>
        internal static CGSize GetRotatedSize(SizeF size, float angle)
        {
            double radians = (double)AngleToRadians(angle);
            double cos = Math.Abs(Math.Cos(radians));
            double sin = Math.Abs(Math.Sin(radians));
            return new CGSize(size.Width * cos + size.Height * sin, size.Width * sin + size.Height * cos);
        }

        /// <summary>
        /// The four corners of the rectangle turned by the angle in degrees about the origin point.
        /// </summary>
        internal static CGPoint[] GetRotatedPoints(double angle, CGRect rect, nfloat originX, nfloat originY)
        {
            double radians = (double)AngleToRadians(angle);
            double cos = Math.Cos(radians);
            double sin = Math.Sin(radians);
            var corners = new[] { new CGPoint(rect.Left, rect.Top), new CGPoint(rect.Right, rect.Top), new CGPoint(rect.Right, rect.Bottom), new CGPoint(rect.Left, rect.Bottom) };
            return corners.Select(p =>
            {
                double dx = p.X - originX;
                double dy = p.Y - originY;
                return new CGPoint(originX + dx * cos - dy * sin, originY + dx * sin + dy * cos);
            }).ToArray();
        }

        /// <summary>
        /// Whether the point lies inside the polygon of the points.
        /// </summary>
        internal static bool CheckPointsInRect(CGPoint[] points, double x, double y)
        {
            bool inside = false;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
            {
                if (((points[i].Y > y) != (points[j].Y > y)) && (x < (points[j].X - points[i].X) * (y - points[i].Y) / (points[j].Y - points[i].Y) + points[i].X))
                {
                    inside = !inside;
                }
            }

            return inside;
        }

        /// <summary>
        /// The index between min and max of the value in the ascending values, or of the nearest one.
        /// </summary>
        internal static int BinarySearch(IList<double> values, double value, int min, int max)
        {
            if (values == null || values.Count == 0 || max < min)
            {
                return min;
            }

            int low = Math.Max(0, min);
            int high = Math.Min(max, values.Count - 1);
            while (low <= high)
            {
                int mid = (low + high) / 2;
                if (values[mid] == value)
                {
                    return mid;
                }

                if (values[mid] < value)
                {
                    low = mid + 1;
                }
                else
                {
                    high = mid - 1;
                }
            }

            if (low > Math.Min(max, values.Count - 1))
            {
                return Math.Min(max, values.Count - 1);
            }

            if (high < Math.Max(0, min))
            {
                return Math.Max(0, min);
            }

            return Math.Abs(values[low] - value) < Math.Abs(values[high] - value) ? low : high;
        }

        #endregion

        #region Views, layers and text

        internal static bool IsVisible(ChartAnnotation annotation)
        {
            return annotation != null && annotation.Visible;
        }

        internal static bool IsAxisVisible(FTAxis axis)
        {
            return axis != null && axis.Visible;
        }

        internal static bool IsSeriesVisible(FTSeries series)
        {
            return series != null && series.Visible;
        }

        internal static nfloat GetContentsScale()
        {
            return UIScreen.MainScreen.Scale;
        }

        /// <summary>
        /// The location of the first touch in the view it touched.
        /// </summary>
        internal static CGPoint GetTouchPoint(NSSet touches)
        {
            var touch = touches?.AnyObject as UITouch;
            return touch == null ? CGPoint.Empty : touch.LocationInView(touch.View);
        }

        internal static void RemoveSuperView(UIView view)
        {
            view?.RemoveFromSuperview();
        }

        internal static void AddView(UIView parent, UIView child)
        {
            if (child != null && child.Superview != parent)
            {
                parent.AddSubview(child);
            }
        }

        internal static void AddLayer(CALayer parent, CALayer child)
        {
            if (child != null && child.SuperLayer != parent)
            {
                parent.AddSublayer(child);
            }
        }

        /// <summary>
        /// Sets the layer's frame at once, with its running animations dropped.
        /// </summary>
        internal static void StopAnimationAndSetFrameForLayer(CALayer layer, CGRect frame)
        {
            if (layer == null)
            {
                return;
            }

            layer.RemoveAllAnimations();
            layer.Frame = frame;
        }

        internal static UIFont FromName(string name, nfloat size)
        {
            return UIFont.FromName(name, size) ?? UIFont.SystemFontOfSize(size);
        }

        internal static UIColor FromRGBA(int red, int green, int blue, int alpha)
        {
            return UIColor.FromRGBA(red, green, blue, alpha);
        }

        internal static UIColor FromRGBA(float red, float green, float blue, float alpha)
        {
            return UIColor.FromRGBA(red, green, blue, alpha);
        }

        internal static UIColor ColorWithAlpha(UIColor color, float alpha)
        {
            return color.ColorWithAlpha(alpha);
        }

        /// <summary>
        /// Black on light colours and white on dark ones, by the colour's perceived brightness.
        /// </summary>
        internal static UIColor ContrastColor(UIColor color)
        {
            if (color == null)
            {
                return UIColor.Black;
            }

            color.GetRGBA(out nfloat red, out nfloat green, out nfloat blue, out nfloat alpha);
            double brightness = (0.299 * red + 0.587 * green + 0.114 * blue) * alpha + (1 - alpha);
            return brightness > 0.5 ? UIColor.Black : UIColor.White;
        }

        internal static UILineBreakMode LineBreakMode(ChartTextWrapMode mode)
        {
            return UILineBreakMode.WordWrap;
        }

        internal static UITextAlignment TextAlignment(ChartAxisLabelAlignment alignment)
        {
            switch (alignment)
            {
                case ChartAxisLabelAlignment.Start:
                    return UITextAlignment.Left;
                case ChartAxisLabelAlignment.End:
                    return UITextAlignment.Right;
                default:
                    return UITextAlignment.Center;
            }
        }

        #endregion

        #region Design time

        /// <summary>
        /// Gives a chart opened in a designer a column series over sample categories.
        /// </summary>
        internal static void CreateDesignTimeChart(BriteZo chart, ChartSeriesCollection series)
        {
            if (series.Count > 0)
            {
                return;
            }

            chart.PrimaryAxis = new FTCategoryAxis();
            chart.SecondaryAxis = new FTNumericalAxis();
            var items = new List<DesignTimeChartModel>
            {
                new DesignTimeChartModel("A", 20), new DesignTimeChartModel("B", 35), new DesignTimeChartModel("C", 25), new DesignTimeChartModel("D", 40)
            };
            series.Add(new FTColumnSeries { ItemsSource = items, XBindingPath = "X", YBindingPath = "Y" });
        }

        /// <summary>
        /// Gives a range navigator opened in a designer the dates of a sample year.
        /// </summary>
        internal static void CreateDesignTimeRangeNavigator(FTDateTimeRangeNavigator navigator)
        {
            navigator.Minimum = DateTimeToNSDate(new DateTime(2000, 1, 1));
            navigator.Maximum = DateTimeToNSDate(new DateTime(2000, 12, 31));
        }

        #endregion
    }
}
