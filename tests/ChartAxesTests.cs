/*
 * Renders charts with category, numerical, logarithmic and date-time axes and line or column
 * series, then checks the recorded drawing commands and the axes' computed properties. Each test
 * builds a chart through Chart, feeds it items from Points or a data source, calls UIHost.Render,
 * and filters the returned commands by Kind ("Text", "FillPath", "StrokePath") to find labels,
 * columns and axis lines. Assertions compare label texts in drawing order, and the positions and
 * sizes of their rectangles, against the chart's SeriesClipRect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;
using UIKit;
using Xunit;

// UIKit runs on one thread: the host stand-in and the chart keep per-thread UI state (the current graphics
// context, the run loop) in statics, so the tests run one at a time as on the device.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BriteZo.iOS.Tests
{
    public class ChartAxesTests
    {
        /// <summary>
        /// X is typed object so the same item class can carry string categories, numbers or
        /// DateTime values, bound through XBindingPath "X" and YBindingPath "Y".
        /// </summary>
        public class Point
        {
            public object X { get; set; }

            public double Y { get; set; }
        }

        /// <summary>
        /// Builds a 400 by 300 chart with the X axis as PrimaryAxis and the Y axis as
        /// SecondaryAxis, then adds the series in argument order; the palette test relies on that
        /// order to map series to colour indices 0 and 1.
        /// </summary>
        internal static global::BriteZo.iOS.BriteZo Chart(FTAxis xAxis, FTRangeAxisBase yAxis, params FTSeries[] series)
        {
            var chart = new global::BriteZo.iOS.BriteZo { Frame = new CGRect(0, 0, 400, 300) };
            chart.PrimaryAxis = xAxis;
            chart.SecondaryAxis = yAxis;
            foreach (FTSeries item in series)
            {
                chart.Series.Add(item);
            }

            return chart;
        }

        /// <summary>
        /// Turns tuples into Point items, so a test writes ("A", 3) instead of object initialisers.
        /// </summary>
        internal static List<Point> Points(params (object X, double Y)[] points)
        {
            return points.Select(p => new Point { X = p.X, Y = p.Y }).ToList();
        }

        /// <summary>
        /// Keeps text commands in the order they were drawn, which is the order the label
        /// assertions compare against.
        /// </summary>
        static List<string> Texts(CGContext context)
        {
            return context.Commands.Where(c => c.Kind == "Text").Select(c => c.Text).ToList();
        }

        [Fact]
        public void ChartDrawsItsTitlePlotAreaAndAxes()
        {
            var line = new FTLineSeries { ItemsSource = Points(("A", 3), ("B", 7)), XBindingPath = "X", YBindingPath = "Y" };
            var chart = Chart(new FTCategoryAxis(), new FTNumericalAxis(), line);
            chart.Title.Text = "Sales";

            var drawing = UIHost.Render(chart);

            // Single throws if "Sales" is drawn more than once or not at all, so the title must
            // appear exactly once.
            var title = drawing.Commands.Single(c => c.Text == "Sales");
            // A smaller Y means higher on screen, so the title must sit above the plot area.
            Assert.True(title.Rect.Y < chart.SeriesClipRect.Y);
            Assert.True(chart.SeriesClipRect.Width > 300 && chart.SeriesClipRect.Height > 150);
            // A stroke with zero width that spans the plot height (allowing one point of slack) is
            // the vertical axis line; the next assertion finds the horizontal one the same way.
            Assert.Contains(drawing.Commands, c => c.Kind == "StrokePath" && c.Rect.Width == 0 && c.Rect.Height >= chart.SeriesClipRect.Height - 1);
            Assert.Contains(drawing.Commands, c => c.Kind == "StrokePath" && c.Rect.Height == 0 && c.Rect.Width >= chart.SeriesClipRect.Width - 1);
        }

        [Fact]
        public void CategoryAxisShowsOneLabelPerCategoryInOrder()
        {
            var column = new FTColumnSeries { ItemsSource = Points(("Jan", 1), ("Feb", 2), ("Mar", 3)), XBindingPath = "X", YBindingPath = "Y" };

            var drawing = UIHost.Render(Chart(new FTCategoryAxis(), new FTNumericalAxis(), column));

            // Filtering on a letter as the first character keeps the category labels and drops the
            // numeric Y-axis labels.
            var labels = drawing.Commands.Where(c => c.Kind == "Text" && char.IsLetter(c.Text[0])).ToList();
            Assert.Equal(new[] { "Jan", "Feb", "Mar" }, labels.Select(c => c.Text));
            Assert.True(labels[0].Rect.X < labels[1].Rect.X && labels[1].Rect.X < labels[2].Rect.X);
        }

        [Fact]
        public void NumericalAxisRoundsTheDataRangeOutToANiceInterval()
        {
            var axis = new FTNumericalAxis();
            var line = new FTLineSeries { ItemsSource = Points(("A", 3), ("B", 7), ("C", 12)), XBindingPath = "X", YBindingPath = "Y" };

            var drawing = UIHost.Render(Chart(new FTCategoryAxis(), axis, line));

            // The data spans 3 to 12, and the test expects interval 2 with the range widened out
            // to 2..12, which gives six labels: 2, 4, 6, 8, 10 and 12.
            Assert.Equal(2, axis.ActualInterval);
            Assert.Equal(new DoubleRange(2, 12), axis.VisibleRange);
            Assert.Equal(new[] { "2", "4", "6", "8", "10", "12" }, Texts(drawing).Where(t => char.IsDigit(t[0])));
        }

        [Fact]
        public void NiceIntervalIsTheLargestOneTwoFiveStepWithinTheDesiredCount()
        {
            var axis = new FTNumericalAxis { MaximumLabels = 3 };
            var line = new FTLineSeries { ItemsSource = Points(("A", 0), ("B", 100)), XBindingPath = "X", YBindingPath = "Y" };
            UIHost.Render(Chart(new FTCategoryAxis(), axis, line));
            // With data from 0 to 100 and MaximumLabels 3, the expected automatic interval is 20.
            Assert.Equal(20, axis.ActualInterval);

            // An explicit Interval replaces the computed one, so after re-rendering the same chart
            // the actual interval is 25.
            axis.Interval = NSNumber.FromDouble(25);
            UIHost.Render(axis.Chart as global::BriteZo.iOS.BriteZo);
            Assert.Equal(25, axis.ActualInterval);
        }

        [Fact]
        public void LogarithmicAxisLabelsEachPowerOfItsBase()
        {
            var line = new FTLineSeries { ItemsSource = Points(("A", 1), ("B", 1000)), XBindingPath = "X", YBindingPath = "Y" };

            var drawing = UIHost.Render(Chart(new FTCategoryAxis(), new FTLogarithmicAxis(), line));

            var labels = drawing.Commands.Where(c => c.Kind == "Text" && char.IsDigit(c.Text[0])).ToList();
            Assert.Equal(new[] { "1", "10", "100", "1000" }, labels.Select(c => c.Text));
            // Labels run upward, so each earlier label has the larger Y. Equal gaps between 1→10
            // and 100→1000 (compared to whole points) show that every power of ten gets the same
            // height.
            double step = (double)(labels[0].Rect.Y - labels[1].Rect.Y);
            Assert.Equal(step, (double)(labels[2].Rect.Y - labels[3].Rect.Y), 0);
        }

        [Theory]
        [InlineData(31, 1, BriteZoDateTimeIntervalType.Days)]
        [InlineData(200, 1, BriteZoDateTimeIntervalType.Months)]
        [InlineData(1, 24, BriteZoDateTimeIntervalType.Hours)]
        public void DateTimeAxisPicksItsIntervalTypeFromTheSpan(int days, int pointsPerDay, BriteZoDateTimeIntervalType expected)
        {
            var axis = new FTDateTimeAxis();
            var start = new DateTime(2026, 12, 1);
            // Spaces the points 24 / pointsPerDay hours apart. With 24 points per day, point 5
            // falls five hours after the start, so the data spans one day; the other cases span 31
            // and 200 days.
            var points = Enumerable.Range(0, days * pointsPerDay).Select(i => (X: (object)start.AddHours(24.0 * i / pointsPerDay), Y: (double)i)).ToArray();
            var line = new FTLineSeries { ItemsSource = Points(points), XBindingPath = "X", YBindingPath = "Y" };

            UIHost.Render(Chart(axis, new FTNumericalAxis(), line));

            Assert.Equal(expected, axis.ActualIntervalType);
        }

        [Fact]
        public void DateTimeCategoryAxisShowsOneLabelPerDateGiven()
        {
            var column = new FTColumnSeries { ItemsSource = Points((new DateTime(2026, 12, 1), 1), (new DateTime(2026, 12, 5), 2), (new DateTime(2026, 12, 20), 3)), XBindingPath = "X", YBindingPath = "Y" };

            var drawing = UIHost.Render(Chart(new FTDateTimeCategoryAxis(), new FTNumericalAxis(), column));

            // Each label is a given date in day/month/year form, with no dates filled in between,
            // even across the 5th to 20th gap.
            Assert.Equal(new[] { "01/Dec/2026", "05/Dec/2026", "20/Dec/2026" }, Texts(drawing).Where(t => t.Contains("Dec")));
        }

        [Fact]
        public void EachSeriesTakesTheNextColourOfTheChartPalette()
        {
            var first = new FTColumnSeries { ItemsSource = Points(("A", 1)), XBindingPath = "X", YBindingPath = "Y" };
            var second = new FTColumnSeries { ItemsSource = Points(("A", 2)), XBindingPath = "X", YBindingPath = "Y" };
            var chart = Chart(new FTCategoryAxis(), new FTNumericalAxis(), first, second);

            var fills = UIHost.Render(chart).Commands.Where(c => c.Kind == "FillPath").Select(c => c.FillColor.ToString()).ToList();

            // Colours are compared through their string forms, in series order, against palette
            // entries 0 and 1.
            Assert.Equal(new[] { chart.ColorModel.GetColor(0).CGColor.ToString(), chart.ColorModel.GetColor(1).CGColor.ToString() }, fills);
            Assert.NotEqual(fills[0], fills[1]);
        }

        /// <summary>
        /// Supplies one column series of Count points. Point i has X equal to i and Y of 2 for
        /// index 0, otherwise Last, so the defaults give values 2 and 4.
        /// </summary>
        class PointSource : BriteZoDataSource
        {
            public double Last { get; set; } = 4;

            public nint Count { get; set; } = 2;

            public override nint NumberOfSeriesInChart(global::BriteZo.iOS.BriteZo chart) => 1;

            public override FTSeries GetSeries(global::BriteZo.iOS.BriteZo chart, nint index) => new FTColumnSeries();

            public override nint GetNumberOfDataPoints(global::BriteZo.iOS.BriteZo chart, nint index) => Count;

            public override BriteZoDataPoint GetDataPoint(global::BriteZo.iOS.BriteZo chart, nint index, nint seriesIndex)
            {
                return new BriteZoDataPoint(NSNumber.FromDouble(index), NSNumber.FromDouble(index == 0 ? 2 : Last));
            }
        }

        [Fact]
        public void DataSourceSuppliesTheSeriesAndReloadDataRedrawsIt()
        {
            var source = new PointSource();
            var chart = Chart(new FTNumericalAxis(), new FTNumericalAxis());
            chart.DataSource = source;
            chart.ReloadData();

            // Column heights before the reload are kept as doubles so their ratio can be checked
            // after the source changes.
            var before = UIHost.Render(chart).Commands.Where(c => c.Kind == "FillPath").Select(c => (double)c.Rect.Height).ToList();
            source.Last = 8;
            source.Count = 3;
            // ReloadData is needed for the chart to read the new Count and Last; rendering alone
            // is not used for that here.
            chart.ReloadData();
            var drawing = UIHost.Render(chart);
            var columns = drawing.Commands.Where(c => c.Kind == "FillPath").ToList();

            Assert.Equal(2, before.Count);
            // Values 2 and 4 give a height ratio of 2, checked to one decimal place.
            Assert.Equal(2, before[1] / before[0], 1);
            // After the reload the values are 2, 8 and 8, so the second column is four times the
            // first.
            Assert.Equal(4, columns[1].Rect.Height / columns[0].Rect.Height, 1);
            // The chart's own axes survive the reload: they are drawn for the new data, and all three
            // columns sit on the new scale.
            Assert.Equal(new[] { "0", "2", "4", "6", "8", "-1", "0", "1", "2", "3" }, Texts(drawing));
            // Count 3 after the reload means a third column is drawn.
            Assert.Equal(3, columns.Count);
            Assert.All(columns, c => Assert.True(c.Rect.Width > 0 && c.Rect.Y >= 0));
        }

        [Theory]
        [InlineData("X", 2)]
        [InlineData("Missing", 0)]
        public void ASeriesIsDrawnOnlyWhenItsBindingPathNamesAPropertyOfItsItems(string xPath, int columns)
        {
            var column = new FTColumnSeries { ItemsSource = Points(("A", 5), ("B", 6)), XBindingPath = xPath, YBindingPath = "Y" };

            var drawing = UIHost.Render(Chart(new FTCategoryAxis(), new FTNumericalAxis(), column));

            // A binding path that names no property of the items yields no columns rather than a
            // failure, so zero FillPath commands are expected.
            Assert.Equal(columns, drawing.Commands.Count(c => c.Kind == "FillPath"));
        }
    }
}
