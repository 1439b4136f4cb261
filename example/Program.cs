// Example: does the host app's part for a BriteZo chart (creates the view, hands it data, lays it out,
// draws it into the host stand-in's recording context, delivers a tap) and prints what was drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using BriteZo.iOS;
using CoreGraphics;
using Foundation;
using UIKit;

namespace BriteZo.iOS.Example
{
    /// <summary>
    /// Row type of the example data; the series bind to it through the strings "Month" and
    /// "Amount", which must match these property names.
    /// </summary>
    public class Sale
    {
        public string Month { get; set; }
        public double Amount { get; set; }
    }

    public static class Program
    {
        public static void Main()
        {
            var sales = new List<Sale>
            {
                new Sale { Month = "Jan", Amount = 2 },
                new Sale { Month = "Feb", Amount = 4 },
                new Sale { Month = "Mar", Amount = 8 },
            };

            // The full name picks out the chart class, which shares its name with the root
            // namespace.
            var chart = new global::BriteZo.iOS.BriteZo { Frame = new CGRect(0, 0, 400, 300) };
            chart.Title.Text = "Sales";
            chart.Legend.Visible = true;
            // Lets a tap on a legend item change a series' visibility, which the tap step below
            // prints.
            chart.Legend.ToggleSeriesVisibility = true;
            chart.PrimaryAxis = new FTCategoryAxis();
            chart.SecondaryAxis = new FTNumericalAxis();
            // Both series read the same list, so each shows the three months with values 2, 4 and
            // 8.
            var column = new FTColumnSeries { ItemsSource = sales, XBindingPath = "Month", YBindingPath = "Amount", Label = "Column" };
            var line = new FTLineSeries { ItemsSource = sales, XBindingPath = "Month", YBindingPath = "Amount", Label = "Line" };
            column.DataMarker.ShowLabel = true;
            line.DataMarker.ShowMarker = true;
            chart.Series.Add(column);
            chart.Series.Add(line);

            Console.WriteLine("== Chart 400x300: title, legend, category X, numerical Y, column and line series");
            Print(UIHost.Render(chart));

            // Null when the view tree holds no legend cell, and then the tap step is skipped.
            var legendItem = FindLegendItem(chart);
            if (legendItem != null)
            {
                // Tap takes a point in the chart's coordinates, so the cell's centre is converted
                // up through its ancestors first.
                var origin = CenterInRoot(legendItem, chart);
                UIHost.Tap(chart, origin);
                var after = UIHost.Render(chart);
                Console.WriteLine("== After a tap on the first legend item: column series visible = " + column.Visible);
                Print(after);
            }

            Console.WriteLine("== Date-time range navigator over December 2026");
            var navigator = new FTDateTimeRangeNavigator { Frame = new CGRect(0, 0, 400, 120) };
            // Utc kind fixes each instant whatever the device's time zone when it becomes an
            // NSDate.
            navigator.Minimum = (NSDate)new DateTime(2026, 12, 1, 0, 0, 0, DateTimeKind.Utc);
            navigator.Maximum = (NSDate)new DateTime(2026, 12, 31, 0, 0, 0, DateTimeKind.Utc);
            navigator.ViewRangeStart = (NSDate)new DateTime(2026, 12, 8, 0, 0, 0, DateTimeKind.Utc);
            navigator.ViewRangeEnd = (NSDate)new DateTime(2026, 12, 15, 0, 0, 0, DateTimeKind.Utc);
            var navigatorDrawing = UIHost.Render(navigator);
            // Only recorded Text commands carry label strings, so this lists the navigator's
            // labels in drawing order.
            Console.WriteLine("labels: " + string.Join(", ", navigatorDrawing.Commands.Where(c => c.Kind == "Text").Select(c => c.Text)));
            Console.WriteLine("thumbs: left at " + navigator.LeftThumbRect + ", right at " + navigator.RightThumbRect);

            Console.WriteLine("== A chart whose series has an empty items source");
            var empty = new global::BriteZo.iOS.BriteZo { Frame = new CGRect(0, 0, 400, 300) };
            empty.PrimaryAxis = new FTCategoryAxis();
            empty.SecondaryAxis = new FTNumericalAxis();
            var emptySeries = new FTColumnSeries { ItemsSource = new List<Sale>(), XBindingPath = "Month", YBindingPath = "Amount" };
            empty.Series.Add(emptySeries);
            // The drawing is discarded; only the segment count the render leaves on the series is
            // printed.
            UIHost.Render(empty);
            Console.WriteLine("series segments drawn: " + emptySeries.Segments.Count);
        }

        /// <summary>
        /// Depth-first, pre-order search: returns the first ChartLegendCell in subview order, or
        /// null.
        /// </summary>
        private static UIView FindLegendItem(UIView view)
        {
            foreach (var sub in view.Subviews)
            {
                if (sub is ChartLegendCell)
                    return sub;
                var found = FindLegendItem(sub);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// The middle of a view in the root view's coordinates, from the frames of the views between them.
        /// </summary>
        private static CGPoint CenterInRoot(UIView view, UIView root)
        {
            // Starts at the centre in the view's own bounds, e.g. (50, 10) for a 100 x 20 cell.
            double x = (double)view.Bounds.Width / 2, y = (double)view.Bounds.Height / 2;
            // Each level adds its frame origin less its bounds origin, stopping before root; a
            // cell framed at (10, 5) in a legend framed at (150, 270), all bounds origins zero,
            // gives (210, 285). A root that is not an ancestor ends the walk at null.
            for (var current = view; current != root && current != null; current = current.Superview)
            {
                x += (double)(current.Frame.X - current.Bounds.X);
                y += (double)(current.Frame.Y - current.Bounds.Y);
            }

            return new CGPoint(x, y);
        }

        private static void Print(CGContext context)
        {
            // State saves, restores and transform changes are skipped so only drawing commands
            // print.
            foreach (var c in context.Commands.Where(c => c.Kind != "SaveState" && c.Kind != "RestoreState" && c.Kind != "ConcatCTM"))
            {
                // Text and fill commands report their fill colour, every other kind its stroke
                // colour.
                var color = c.Kind == "Text" || c.Kind.StartsWith("Fill") ? c.FillColor : c.StrokeColor;
                Console.WriteLine(c.Kind.PadRight(14) + (c.Text != null ? "\"" + c.Text + "\" " : "") + "at " + Format(c.Rect) + (color != null ? " colour " + color : ""));
            }
        }

        private static string Format(CGRect r)
        {
            // At most one decimal: 12.34 prints as 12.3 and 5 as 5.
            return string.Format("({0:0.#}, {1:0.#}, {2:0.#} x {3:0.#})", (double)r.X, (double)r.Y, (double)r.Width, (double)r.Height);
        }
    }
}
