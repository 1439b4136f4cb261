/*
 * Exercises the chart's legend, annotations, strip lines, touch behaviors, tooltips, data markers,
 * range navigator and series animation. Each test builds views in code, renders them through
 * UIHost into a recording CGContext and inspects the recorded draw commands. The numeric helper
 * chart is 400×300 and both axes span 0 to 100, so a value v lands at the fraction v/100 of
 * ActualSeriesClipRect, with y measured up from the bottom. Interaction tests render first so
 * layout and hit areas exist, then send taps or touches in chart coordinates and render again.
 * Timer-driven behavior is advanced by running NSRunLoop.Current for a set number of seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BriteZo.iOS;
using CoreGraphics;
using Foundation;
using UIKit;
using Xunit;

namespace BriteZo.iOS.Tests
{
    public class ChartInteractionTests
    {
        /// <summary>
        /// Collects the strings of every recorded "Text" command in drawing order, so assertions
        /// can check which labels were drawn.
        /// </summary>
        static string[] Texts(CGContext ctx) => ctx.Commands.Where(c => c.Kind == "Text").Select(c => c.Text).ToArray();

        /// <summary>
        /// Checks the view's direct children first and only then searches each child's subtree in
        /// order, so a shallow match wins over a deeper one; yields null when no descendant has
        /// type T.
        /// </summary>
        static T Find<T>(UIView view) where T : UIView =>
            view.Subviews.OfType<T>().FirstOrDefault() ?? view.Subviews.Select(Find<T>).FirstOrDefault(found => found != null);

        /// <summary>
        /// Converts the centre of a nested view into root coordinates so a synthetic tap can hit
        /// it.
        /// </summary>
        static CGPoint CenterIn(UIView view, UIView root)
        {
            // Starts from the view's own centre in its bounds, for example 50,20 for a 100×40
            // cell.
            double x = (double)view.Bounds.Width / 2, y = (double)view.Bounds.Height / 2;
            // Walks up the superview chain and stops before adding root's own frame, so the result
            // is relative to root; if root is not an ancestor, the walk runs to the top of the
            // hierarchy.
            for (var current = view; current != root && current != null; current = current.Superview)
            {
                // Adds each level's frame origin and subtracts its bounds origin, which accounts
                // for scrolled content; a cell at x 30 inside a container at x 10 gives 50 + 30 +
                // 10 = 90.
                x += (double)(current.Frame.X - current.Bounds.X);
                y += (double)(current.Frame.Y - current.Bounds.Y);
            }
            return new CGPoint(x, y);
        }

        public class Point { public double X { get; set; } public double Y { get; set; } }

        /// <summary>
        /// Builds the shared test chart and adds the given series in order, so legend items and hit
        /// testing follow argument order.
        /// </summary>
        static global::BriteZo.iOS.BriteZo NumericChart(params FTSeries[] series)
        {
            var chart = new global::BriteZo.iOS.BriteZo { Frame = new CGRect(0, 0, 400, 300) };
            // Fixing both axes to 0..100 keeps the value-to-pixel maths in the assertions
            // independent of the data.
            chart.PrimaryAxis = new FTNumericalAxis { Minimum = NSNumber.FromDouble(0), Maximum = NSNumber.FromDouble(100) };
            chart.SecondaryAxis = new FTNumericalAxis { Minimum = NSNumber.FromDouble(0), Maximum = NSNumber.FromDouble(100) };
            foreach (var s in series)
                chart.Series.Add(s);
            return chart;
        }

        /// <summary>
        /// Creates any XY series bound to the three sample points through the X and Y property
        /// names.
        /// </summary>
        static T Xy<T>() where T : FTXyDataSeries, new() => new T { ItemsSource = Points(), XBindingPath = "X", YBindingPath = "Y" };

        /// <summary>
        /// Y values 35, 65 and 45 total 145, which the percentage-label test relies on; the middle
        /// point at X 50 is the target of the tooltip taps.
        /// </summary>
        static List<Point> Points() => new List<Point> { new Point { X = 10, Y = 35 }, new Point { X = 50, Y = 65 }, new Point { X = 90, Y = 45 } };

        [Fact]
        public void LegendListsEachSeriesAndATapOnItsCellTogglesTheSeries()
        {
            var column = new FTColumnSeries { ItemsSource = Points(), XBindingPath = "X", YBindingPath = "Y", Label = "Column" };
            var line = new FTLineSeries { ItemsSource = Points(), XBindingPath = "X", YBindingPath = "Y", Label = "Line" };
            var chart = NumericChart(column, line);
            chart.Legend.Visible = true;
            chart.Legend.ToggleSeriesVisibility = true;
            ChartLegendItem clicked = null;
            chart.LegendItemClicked += (s, e) => clicked = e.LegendItem;

            // Rendering once lays out the legend and produces its cells before they are looked up
            // and tapped.
            var texts = Texts(UIHost.Render(chart));

            // Legend items follow the order the series were added.
            Assert.Equal(new FTSeries[] { column, line }, chart.LegendItems.Select(i => i.Series).ToArray());
            Assert.Contains("Column", texts);
            Assert.Contains("Line", texts);

            // Find returns the first legend cell, which belongs to the column series, the first
            // one added.
            UIHost.Tap(chart, CenterIn(Find<ChartLegendCell>(chart), chart));

            // With ToggleSeriesVisibility on, the tap hides only the tapped series, and the click
            // event still reports the item.
            Assert.False(column.Visible);
            Assert.True(line.Visible);
            Assert.Same(column, clicked.Series);
        }

        [Fact]
        public void ALegendIconWithNoSeriesOrTrendlineIsBlank()
        {
            // A bare icon has neither a series nor a trendline assigned.
            var icon = new LegendIconView { IconRect = new CGRect(0, 0, 20, 20) };
            var ctx = CGContext.CreateRecording(icon.IconRect);

            icon.DrawInContext(ctx);

            // Nothing at all may be recorded, not even a background fill.
            Assert.Empty(ctx.Commands);
        }

        [Fact]
        public void ALegendIconOfACustomGradientPaletteIsAPatternPaintedWithItsStops()
        {
            var gradient = new ChartGradientColor();
            gradient.GradientStops.Add(new ChartGradientStop { Color = UIColor.Red, Offset = 0 });
            gradient.GradientStops.Add(new ChartGradientStop { Color = UIColor.Green, Offset = 1 });
            var column = Xy<FTColumnSeries>();
            // The Custom palette makes the series take its colours from CustomGradientColors
            // rather than a built-in palette.
            column.ColorModel.Palette = BriteZoColorPalette.Custom;
            column.ColorModel.CustomGradientColors = new ChartGradientColorCollection { gradient };
            var chart = NumericChart(column);
            chart.Legend.Visible = true;

            // The legend icon is identified as the only command whose fill colour is a pattern
            // image.
            var icon = UIHost.Render(chart).Commands.Single(c => c.FillColor.PatternImage != null);

            // The pattern image is itself a recording, and it must contain exactly one command:
            // the linear gradient built from the two stops.
            var painted = icon.FillColor.PatternImage.Commands.Single();
            Assert.Equal("LinearGradient", painted.Kind);
            Assert.Equal(new[] { UIColor.Red.CGColor, UIColor.Green.CGColor }, painted.Gradient.Colors);
            // The pattern is rendered at the icon's size so it fills the icon rect exactly once.
            Assert.Equal(icon.Rect.Size, icon.FillColor.PatternImage.Size);
        }

        /// <summary>
        /// Without toggling, one tap only raises the event; with toggling, two taps hide and then
        /// show the series, so it is visible in both cases.
        /// </summary>
        [Theory]
        [InlineData(false, 1)]
        [InlineData(true, 2)]
        public void ALegendTapOnlyReportsWithoutToggleAndASecondToggleShowsTheSeriesAgain(bool toggle, int taps)
        {
            var column = new FTColumnSeries { ItemsSource = Points(), XBindingPath = "X", YBindingPath = "Y", Label = "Column" };
            var chart = NumericChart(column);
            chart.Legend.Visible = true;
            chart.Legend.ToggleSeriesVisibility = toggle;
            int clicks = 0;
            chart.LegendItemClicked += (s, e) => clicks++;

            for (int i = 0; i < taps; i++)
            {
                // Re-rendering before each tap rebuilds the legend so the cell lookup sees the
                // current layout.
                UIHost.Render(chart);
                UIHost.Tap(chart, CenterIn(Find<ChartLegendCell>(chart), chart));
            }

            // The series must end visible whether it was never toggled or toggled twice.
            Assert.True(column.Visible);
            Assert.Equal(taps, clicks);
            // A null colour makes Fills accept any non-FillRect fill, so this only checks that the
            // series is drawn again.
            Assert.NotEmpty(Fills(UIHost.Render(chart), null));
        }

        [Theory]
        [InlineData(ChartCoordinateUnit.Axis)]
        [InlineData(ChartCoordinateUnit.Pixels)]
        public void AnnotationsAreDrawnAtTheirCoordinatesInTheirUnit(ChartCoordinateUnit unit)
        {
            // A line series gives the chart a plot area for the annotations to be placed in.
            var chart = NumericChart(Xy<FTLineSeries>());
            // The red background makes the view annotation's fill easy to single out among the
            // recorded commands.
            var view = new UIView { Frame = new CGRect(0, 0, 20, 10), BackgroundColor = UIColor.Red };
            chart.Annotations.Add(new RectangleAnnotation { X1 = 20d, Y1 = 20d, X2 = 40d, Y2 = 60d, CoordinateUnit = unit });
            chart.Annotations.Add(new EllipseAnnotation { X1 = 60d, Y1 = 20d, X2 = 80d, Y2 = 60d, CoordinateUnit = unit });
            chart.Annotations.Add(new TextAnnotation { X1 = 50d, Y1 = 50d, Text = "Note", CoordinateUnit = unit });
            chart.Annotations.Add(new ViewAnnotation { X1 = 50d, Y1 = 80d, View = view, CoordinateUnit = unit });

            var commands = UIHost.Render(chart).Commands;

            // ActualSeriesClipRect is read after rendering, because layout sets it.
            var clip = chart.ActualSeriesClipRect;
            bool axis = unit == ChartCoordinateUnit.Axis;
            // In axis units a value v maps to v/100 of the plot width from the left; in pixel
            // units the value is used unchanged.
            Func<double, double> x = v => axis ? clip.X + clip.Width * v / 100 : v;
            // The vertical axis grows upwards, so y(20) lies below y(60); the rectangle's top is
            // therefore the smaller of the two.
            Func<double, double> y = v => axis ? clip.Y + clip.Height * (1 - v / 100) : v;
            // The rectangle and ellipse are expected as the first two FillStrokePath commands, in
            // the order they were added.
            var shapes = commands.Where(c => c.Kind == "FillStrokePath").Select(c => c.Rect).ToList();
            AssertRect(x(20), Math.Min(y(20), y(60)), x(40) - x(20), Math.Abs(y(20) - y(60)), shapes[0]);
            AssertRect(x(60), Math.Min(y(20), y(60)), x(80) - x(60), Math.Abs(y(20) - y(60)), shapes[1]);
            var note = commands.Single(c => c.Kind == "Text" && c.Text == "Note").Rect;
            // The text is expected to start at most 20 points left of and 15 points above its
            // anchor, so it sits around the anchor point.
            Assert.InRange((double)note.X, x(50) - 20, x(50));
            Assert.InRange((double)note.Y, y(50) - 15, y(50));
            // Colours are compared by their string form; the view's red background is the only red
            // FillRect.
            var red = commands.Single(c => c.Kind == "FillRect" && c.FillColor.ToString() == UIColor.Red.CGColor.ToString()).Rect;
            // The 20×10 view is centred on its anchor, so its origin is 10 left and 5 above it.
            AssertRect(x(50) - 10, y(80) - 5, 20, 10, red);
        }

        /// <summary>
        /// Both sides are rounded to one decimal, so sub-pixel differences in layout do not fail
        /// the comparison.
        /// </summary>
        static void AssertRect(double x, double y, double width, double height, CGRect actual) =>
            Assert.Equal(new[] { x, y, width, height }.Select(v => Math.Round(v, 1)), new[] { actual.X, actual.Y, actual.Width, actual.Height }.Select(v => Math.Round((double)v, 1)));

        [Fact]
        public void ATapRaisesAnnotationClickedForTheTopmostAnnotationUnderIt()
        {
            var chart = NumericChart(Xy<FTLineSeries>());
            // Annotation coordinates default to axis units here, because At below maps them
            // through the 0..100 axes.
            var below = new RectangleAnnotation { X1 = 10d, Y1 = 10d, X2 = 50d, Y2 = 50d };
            var above = new EllipseAnnotation { X1 = 20d, Y1 = 20d, X2 = 40d, Y2 = 40d };
            var view = new ViewAnnotation { X1 = 80d, Y1 = 80d, View = new UIView { Frame = new CGRect(0, 0, 20, 10) } };
            chart.Annotations.Add(below);
            chart.Annotations.Add(above);
            chart.Annotations.Add(view);
            var clicked = new List<ChartAnnotation>();
            chart.AnnotationClicked += (s, e) => clicked.Add(e.Annotation);
            UIHost.Render(chart);
            var clip = chart.ActualSeriesClipRect;
            // Maps an axis value pair to a tap point, with y measured up from the bottom of the
            // plot.
            Func<double, double, CGPoint> at = (vx, vy) => new CGPoint(clip.X + clip.Width * vx / 100, clip.Y + clip.Height * (1 - vy / 100));

            // 30,30 lies inside both the rectangle (10..50) and the ellipse (20..40); the ellipse
            // was added later, so it is on top and is the only one reported.
            UIHost.Tap(chart, at(30, 30));
            // 12,12 lies inside the rectangle but outside the ellipse's bounds, so only the lower
            // annotation is hit.
            UIHost.Tap(chart, at(12, 12));
            // 80,80 is the centre of the view annotation's frame.
            UIHost.Tap(chart, at(80, 80));
            // 70,30 lies outside every annotation and must raise no event, so exactly three clicks
            // are recorded.
            UIHost.Tap(chart, at(70, 30));

            Assert.Equal(new ChartAnnotation[] { above, below, view }, clicked);
        }

        static readonly DateTime Jan1 = new DateTime(2026, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Builds a chart whose date axis spans ten days, so each day is a tenth of the plot width,
        /// and whose value axis spans 0..100; a null strip line is simply not added.
        /// </summary>
        static global::BriteZo.iOS.BriteZo StripChart(BriteZoDateTimeStripLine onDates, BriteZoNumericalStripLine onValues)
        {
            var chart = new global::BriteZo.iOS.BriteZo { Frame = new CGRect(0, 0, 400, 300) };
            var dates = new FTDateTimeAxis { Minimum = (NSDate)Jan1, Maximum = (NSDate)Jan1.AddDays(10) };
            var values = new FTNumericalAxis { Minimum = NSNumber.FromDouble(0), Maximum = NSNumber.FromDouble(100) };
            if (onDates != null)
                dates.StripLines.Add(onDates);
            if (onValues != null)
                values.StripLines.Add(onValues);
            chart.PrimaryAxis = dates;
            chart.SecondaryAxis = values;
            // Two points inside the range give the line series data without affecting either axis
            // range.
            chart.Series.Add(new FTLineSeries { ItemsSource = new[] { new { D = Jan1.AddDays(1), Y = 30.0 }, new { D = Jan1.AddDays(9), Y = 60.0 } }, XBindingPath = "D", YBindingPath = "Y" });
            return chart;
        }

        /// <summary>
        /// Excludes FillRect commands so plain background fills are not counted as strip lines; a
        /// null colour matches any fill.
        /// </summary>
        static List<CGRect> Fills(CGContext ctx, UIColor color) =>
            ctx.Commands.Where(c => c.Kind.StartsWith("Fill") && c.Kind != "FillRect" && (color == null || c.FillColor.ToString() == color.CGColor.ToString())).Select(c => c.Rect).ToList();

        [Fact]
        public void StripLinesAreFilledFromTheirStartOverTheirWidthOnDateTimeAndNumericalAxes()
        {
            var chart = StripChart(
                new BriteZoDateTimeStripLine { Start = (NSDate)Jan1.AddDays(2), Width = 3, WidthType = BriteZoDateTimeIntervalType.Days, BackgroundColor = UIColor.Red },
                new BriteZoNumericalStripLine { Start = 20, Width = 30, BackgroundColor = UIColor.Green });

            var ctx = UIHost.Render(chart);

            var clip = chart.ActualSeriesClipRect;
            // The date strip starts two days in and lasts three, so it covers 0.2 to 0.5 of the
            // width over the full height.
            AssertRect(clip.X + clip.Width * 0.2, clip.Y, clip.Width * 0.3, clip.Height, Fills(ctx, UIColor.Red).Single());
            // The numeric strip covers values 20..50; its top edge is at value 50, half-way down,
            // and it is 0.3 of the height tall.
            AssertRect(clip.X, clip.Y + clip.Height * 0.5, clip.Width, clip.Height * 0.3, Fills(ctx, UIColor.Green).Single());
        }

        [Theory]
        [InlineData(true, 1, 7, new double[] { 1, 4 })]
        [InlineData(true, 8, 3, new double[] { 8, 5 })]
        [InlineData(true, 151, 3, new double[] { 151, 120, 90, 59, 31 }, BriteZoDateTimeIntervalType.Months)]
        [InlineData(false, 10, 70, new double[] { 10, 40 })]
        [InlineData(false, 80, 10, new double[] { 80, 50, 20 })]
        public void RepeatedStripLinesStepTowardsRepeatUntil(bool onDates, double start, double until, double[] starts, BriteZoDateTimeIntervalType every = BriteZoDateTimeIntervalType.Days)
        {
            var chart = onDates
                ? StripChart(new BriteZoDateTimeStripLine { Start = (NSDate)Jan1.AddDays(start), Width = 1, WidthType = BriteZoDateTimeIntervalType.Days, RepeatEvery = every == BriteZoDateTimeIntervalType.Days ? 3 : 1, RepeatEveryType = every, RepeatUntil = (NSDate)Jan1.AddDays(until), BackgroundColor = UIColor.Red }, null)
                : StripChart(null, new BriteZoNumericalStripLine { Start = start, Width = 10, RepeatEvery = 30, RepeatUntil = until, BackgroundColor = UIColor.Red });

            var fills = Fills(UIHost.Render(chart), UIColor.Red);

            var clip = chart.ActualSeriesClipRect;
            // Date strips are compared by their left edge at day/10 of the width; numeric strips
            // by their top edge, which sits at start + 10 because each strip is 10 wide.
            var expected = onDates
                ? starts.Select(d => (double)clip.X + clip.Width * d / 10)
                : starts.Select(v => (double)clip.Y + clip.Height * (1 - (v + 10) / 100));
            var actual = fills.Select(r => onDates ? (double)r.X : (double)r.Y);
            Assert.Equal(expected.Select(v => Math.Round(v, 1)), actual.Select(v => Math.Round(v, 1)));
        }

        [Fact]
        public void PolarStripLineRedrawsAtItsNewStartWithEverySavedStateRestored()
        {
            var chart = NumericChart(new FTPolarSeries { ItemsSource = Points(), XBindingPath = "X", YBindingPath = "Y" });
            var strip = new BriteZoNumericalStripLine { Start = 1, Width = 1, BackgroundColor = UIColor.Green };
            ((FTNumericalAxis)chart.PrimaryAxis).StripLines.Add(strip);
            // Before is the fill of the strip while it starts at 1.
            var before = Fills(UIHost.Render(chart), UIColor.Green).Single();

            // Moving Start must change the drawn strip on the next render without rebuilding the
            // chart.
            strip.Start = 40;
            var ctx = UIHost.Render(chart);

            Assert.NotEqual(before, Fills(ctx, UIColor.Green).Single());
            // Every SaveState must be paired with a RestoreState, so the polar clipping used by
            // the strip does not leak into later drawing.
            Assert.Equal(ctx.Commands.Count(c => c.Kind == "SaveState"), ctx.Commands.Count(c => c.Kind == "RestoreState"));
        }

        /// <summary>
        /// Counts how many times the chart passes a finger move on to the behavior.
        /// </summary>
        class MoveCounter : BriteZoBehavior
        {
            public int Moves;

            public override void TouchesMoved(NSSet touches, UIEvent uiEvent) => Moves++;
        }

        [Fact]
        public void BehaviorsHearEachFingerMoveOnce()
        {
            var counter = new MoveCounter();
            var chart = NumericChart(Xy<FTLineSeries>());
            chart.Behaviors.Add(counter);
            UIHost.Render(chart);
            var clip = chart.ActualSeriesClipRect;

            UIHost.TouchBegan(chart, new CGPoint(clip.X + 50, clip.Y + 50));
            UIHost.TouchMoved(chart, new CGPoint(clip.X + 60, clip.Y + 50));

            // One move must reach the behavior once, not once for each path the chart uses to
            // forward touches.
            Assert.Equal(1, counter.Moves);
        }

        [Fact]
        public void SelectingAnIndexPastThePointsOfAPieWithALegendIsIgnored()
        {
            var pie = new FTPieSeries { ItemsSource = Points(), XBindingPath = "X", YBindingPath = "Y", SelectedDataPointColor = UIColor.Red };
            var chart = NumericChart(pie);
            chart.Legend.Visible = true;
            // The selection behavior is what would paint the point in SelectedDataPointColor.
            chart.Behaviors.Add(new BriteZoSelectionBehavior());
            UIHost.Render(chart);

            // Index 5 is past the three pie points; it must be ignored, not throw or colour
            // anything.
            pie.SelectedDataPointIndex = 5;

            Assert.DoesNotContain(UIHost.Render(chart).Commands, c => c.FillColor?.ToString() == UIColor.Red.CGColor.ToString());
        }

        /// <summary>
        /// Taps the middle column (X 50, the middle of the plot width) at the given fraction of the
        /// plot height measured from the top.
        /// </summary>
        static global::BriteZo.iOS.BriteZo TapInTheMiddleColumn(bool enableTooltip, double down, double duration)
        {
            var chart = NumericChart(new FTColumnSeries { ItemsSource = Points(), XBindingPath = "X", YBindingPath = "Y", EnableTooltip = enableTooltip });
            // Duration is how long the tooltip stays up, in seconds, as the tooltip test shows.
            chart.Behaviors.Add(new BriteZoTooltipBehavior { Duration = duration });
            UIHost.Render(chart);
            var clip = chart.ActualSeriesClipRect;
            // The column rises to 65, so its top is 0.35 down the plot; 0.7 down (value 30) lands
            // on the column and 0.1 down (value 90) lands above it.
            UIHost.Tap(chart, new CGPoint(clip.X + clip.Width * 0.5, clip.Y + clip.Height * down));
            return chart;
        }

        [Fact]
        public void ATapOnAPointShowsItsTooltipUntilTheDurationRunsOut()
        {
            // A duration of 3 seconds means the tooltip is still there after 2 seconds and gone
            // after 4.
            var chart = TapInTheMiddleColumn(true, 0.7, 3);

            Assert.IsType<BriteZoTooltip>(chart.TooltipView);
            // The tooltip shows the tapped column's Y value, 65.
            Assert.Contains("65", Texts(UIHost.Render(chart)));
            // Running the run loop lets the tooltip's timer advance in real time.
            NSRunLoop.Current.RunUntil(NSDate.Now.AddSeconds(2));
            Assert.Contains("65", Texts(UIHost.Render(chart)));
            NSRunLoop.Current.RunUntil(NSDate.Now.AddSeconds(2));
            // Once the duration has passed the chart drops its tooltip view and stops drawing the
            // value.
            Assert.Null(chart.TooltipView);
            Assert.DoesNotContain("65", Texts(UIHost.Render(chart)));
        }

        [Theory]
        [InlineData(true, 0.1)]
        [InlineData(false, 0.7)]
        public void NoTooltipShowsForATapAwayFromThePointsOrOnASeriesWithoutTooltips(bool enableTooltip, double down)
        {
            // Covers a tap above the column with tooltips enabled and a tap on the column with
            // tooltips disabled on the series.
            var chart = TapInTheMiddleColumn(enableTooltip, down, 2);

            Assert.Null(chart.TooltipView);
            Assert.DoesNotContain("65", Texts(UIHost.Render(chart)));
        }

        [Fact]
        public void DataMarkersDrawAShapeOnEachPointAndALabelWithItsYValue()
        {
            var line = Xy<FTLineSeries>();
            line.DataMarker.ShowLabel = true;
            line.DataMarker.ShowMarker = true;
            var chart = NumericChart(line);

            var commands = UIHost.Render(chart).Commands;

            var clip = chart.ActualSeriesClipRect;
            // Only the three Y values are kept, in drawing order, which must follow the point
            // order.
            var labels = commands.Where(c => c.Kind == "Text" && new[] { "35", "65", "45" }.Contains(c.Text)).ToList();
            Assert.Equal(new[] { "35", "65", "45" }, labels.Select(c => c.Text));
            foreach (var (point, label) in Points().Zip(labels))
            {
                // Maps each data point to pixels through the 0..100 axes.
                double x = clip.X + clip.Width * point.X / 100, y = clip.Y + clip.Height * (1 - point.Y / 100);
                // A marker must be a shape of non-zero width centred within 0.1 of the point.
                Assert.Contains(commands, c => c.Kind == "FillStrokePath" && Math.Abs((double)c.Rect.GetMidX() - x) < 0.1 && Math.Abs((double)c.Rect.GetMidY() - y) < 0.1 && c.Rect.Width > 0);
                // The label starts within 20 points left of the point and within 40 points above
                // or below it.
                Assert.InRange((double)label.Rect.X, x - 20, x);
                Assert.InRange(Math.Abs((double)label.Rect.Y - y), 0, 40);
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void PercentageDataMarkerLabelsShowEachShareOfTheTotalTruncatedToTwoDecimals(bool withFormatter)
        {
            var line = Xy<FTLineSeries>();
            line.DataMarker.ShowLabel = true;
            line.DataMarker.LabelContent = BriteZoLabelContent.Percentage;
            if (!withFormatter)
            {
                // Clearing the formatter checks that the percentage format does not depend on a
                // formatter being set.
                line.DataMarker.LabelStyle.LabelFormatter = null;
            }

            var texts = Texts(UIHost.Render(NumericChart(line)));

            // Shares of the total 145 are truncated, not rounded: 35/145 = 24.1379…% gives 24.13
            // and 65/145 = 44.8275…% gives 44.82, where rounding would give 24.14 and 44.83.
            Assert.Equal(new[] { "24.13%", "44.82%", "31.03%" }, texts.Where(t => t.EndsWith("%")));
        }

        /// <summary>
        /// Records every range the navigator reports, as DateTime pairs, in call order.
        /// </summary>
        class RangeRecorder : FTRangeNavigatorDelegate
        {
            public readonly List<(DateTime Start, DateTime End)> Ranges = new List<(DateTime, DateTime)>();

            public override void RangeChanged(FTDateTimeRangeNavigator rangeNavigator, NSDate startDate, NSDate endDate) =>
                Ranges.Add(((DateTime)startDate, (DateTime)endDate));
        }

        /// <summary>
        /// Builds a 400×120 navigator over a month-long span with a one-week view range and renders
        /// it, so the thumb rects are laid out before a test touches them.
        /// </summary>
        static FTDateTimeRangeNavigator December(FTRangeNavigatorDelegate listener)
        {
            var navigator = new FTDateTimeRangeNavigator { Frame = new CGRect(0, 0, 400, 120) };
            navigator.Minimum = (NSDate)new DateTime(2026, 12, 1, 0, 0, 0, DateTimeKind.Utc);
            navigator.Maximum = (NSDate)new DateTime(2026, 12, 31, 0, 0, 0, DateTimeKind.Utc);
            navigator.ViewRangeStart = (NSDate)new DateTime(2026, 12, 8, 0, 0, 0, DateTimeKind.Utc);
            navigator.ViewRangeEnd = (NSDate)new DateTime(2026, 12, 15, 0, 0, 0, DateTimeKind.Utc);
            navigator.Delegate = listener;
            UIHost.Render(navigator);
            return navigator;
        }

        [Fact]
        public void DraggingTheLeftThumbMovesViewRangeStartAndTellsTheDelegate()
        {
            var listener = new RangeRecorder();
            var navigator = December(listener);
            var thumb = navigator.LeftThumbRect;
            var from = new CGPoint(thumb.GetMidX(), thumb.GetMidY());
            // Clears whatever the delegate heard during setup, so only the drag is checked.
            listener.Ranges.Clear();

            UIHost.TouchBegan(navigator, from);
            UIHost.TouchMoved(navigator, new CGPoint(from.X + 20, from.Y));
            UIHost.TouchMoved(navigator, new CGPoint(from.X + 40, from.Y));
            UIHost.TouchEnded(navigator, new CGPoint(from.X + 40, from.Y));
            UIHost.Render(navigator);

            // The thumbs sit seven days apart, so dividing seven by their pixel gap gives days per
            // point.
            var daysPerPoint = 7 / (double)(navigator.RightThumbRect.X - thumb.X);
            Assert.Equal((double)thumb.X + 40, (double)navigator.LeftThumbRect.X, 1);
            // The start moves by 40 points' worth of days; adding 1 to the days since the first of
            // the month turns the offset into a day of the month, to match the 8 the view range
            // started on.
            Assert.Equal(8 + 40 * daysPerPoint, ((DateTime)navigator.ViewRangeStart - new DateTime(2026, 12, 1)).TotalDays + 1, 2);
            // Only the dragged end may move.
            Assert.Equal(new DateTime(2026, 12, 15), (DateTime)navigator.ViewRangeEnd);
            // The delegate must have heard the final pair at some point during or after the drag.
            Assert.Contains(((DateTime)navigator.ViewRangeStart, new DateTime(2026, 12, 15)), listener.Ranges);
        }

        [Fact]
        public void WhileDraggingTheDelegateHearsOnlyOnceTheFingerRestsForTheDeferredDelay()
        {
            var listener = new RangeRecorder();
            var navigator = December(listener);
            var thumb = navigator.RightThumbRect;
            listener.Ranges.Clear();

            UIHost.TouchBegan(navigator, new CGPoint(thumb.GetMidX(), thumb.GetMidY()));
            UIHost.TouchMoved(navigator, new CGPoint(thumb.GetMidX() + 30, thumb.GetMidY()));
            // Moving the thumb must not call the delegate straight away; the report is deferred.
            Assert.Empty(listener.Ranges);
            // Waiting slightly longer than DeferredUpdateDelay while the finger rests lets the
            // deferred report fire.
            NSRunLoop.Current.RunUntil(NSDate.Now.AddSeconds(navigator.DeferredUpdateDelay + 0.1));

            // Exactly one report arrives, carrying the range as it stands after the move.
            Assert.Equal(((DateTime)navigator.ViewRangeStart, (DateTime)navigator.ViewRangeEnd), listener.Ranges.Single());
            Assert.True((DateTime)navigator.ViewRangeEnd > new DateTime(2026, 12, 15));
            // The touch is ended after the assertions so the drag is not finished while the
            // deferred report is checked.
            UIHost.TouchEnded(navigator, new CGPoint(thumb.GetMidX() + 30, thumb.GetMidY()));
        }

        [Fact]
        public void ADisposedNavigatorIsNotCalledBackByItsDeferredOrTooltipTimer()
        {
            var listener = new RangeRecorder();
            var navigator = December(listener);
            // This second navigator has no delegate; tapping it starts its tooltip timer, which
            // then runs out after it is disposed.
            var tapped = December(null);
            var thumb = navigator.RightThumbRect;
            UIHost.TouchBegan(navigator, new CGPoint(thumb.GetMidX(), thumb.GetMidY()));
            // Leaves a deferred update pending on the first navigator before disposal.
            UIHost.TouchMoved(navigator, new CGPoint(thumb.GetMidX() + 30, thumb.GetMidY()));
            UIHost.Tap(tapped, new CGPoint(300, 60));
            // Clears anything reported during setup so only callbacks after disposal would show
            // up.
            listener.Ranges.Clear();

            navigator.Dispose();
            tapped.Dispose();
            // 1.1 seconds gives the pending timers time to fire.
            NSRunLoop.Current.RunUntil(NSDate.Now.AddSeconds(1.1));

            Assert.Empty(listener.Ranges);
        }

        /// <summary>
        /// Drags horizontally along the thumbs' row in a single move, then lifts.
        /// </summary>
        static void DragRight(FTDateTimeRangeNavigator navigator, double fromX, double distance)
        {
            double y = (double)navigator.LeftThumbRect.GetMidY();
            UIHost.TouchBegan(navigator, new CGPoint(fromX, y));
            UIHost.TouchMoved(navigator, new CGPoint(fromX + distance, y));
            UIHost.TouchEnded(navigator, new CGPoint(fromX + distance, y));
        }

        [Theory]
        [InlineData(FTDateTimeRangeNavigatorIntervalType.Month, 1)] // Only the upper row has boundaries.
        [InlineData(FTDateTimeRangeNavigatorIntervalType.Hour, 11)] // Hours don't fit, so neither row has any.
        public void WithASingleIntervalAThumbSnapsToTheUpperRowOrStaysWhereItIsDropped(FTDateTimeRangeNavigatorIntervalType interval, int day)
        {
            var navigator = December(null);
            navigator.AllowSnapping = true;
            navigator.Intervals = new NSMutableArray();
            navigator.Intervals.Add(NSNumber.FromNInt((int)interval));
            UIHost.Render(navigator);

            // The left thumb is dragged 40 points right from its centre.
            DragRight(navigator, (double)navigator.LeftThumbRect.GetMidX(), 40);

            Assert.Equal(new DateTime(2026, 12, day), ((DateTime)navigator.ViewRangeStart).Date);
        }

        [Fact]
        public void ARangeThatEndsInWeekOneOfTheNextYearShowsAllItsWeeks()
        {
            var texts = Texts(UIHost.Render(December(null)));

            // Only labels starting with "Week" are compared, in drawing order, so exactly these
            // four must be drawn.
            Assert.Equal(new[] { "Week 49", "Week 50", "Week 51", "Week 52" }, texts.Where(t => t.StartsWith("Week")));
        }

        [Theory]
        [InlineData(0, 120)] // One move longer than the range is wide.
        [InlineData(60, 20)] // The track starts at the left inset.
        public void DraggingBetweenTheThumbsMovesTheRangeAndKeepsItsLength(int leftInset, int distance)
        {
            var navigator = December(null);
            // A left inset shifts the track; the drag must still be measured from where the track
            // begins.
            navigator.EdgeInsets = new UIEdgeInsets(0, leftInset, 0, 0);
            // SetNeedsLayout makes the next render apply the new insets to the thumb rects.
            navigator.SetNeedsLayout();
            UIHost.Render(navigator);

            // Starting 10 points left of the right thumb puts the finger between the thumbs, which
            // moves the whole range instead of one end.
            DragRight(navigator, (double)navigator.RightThumbRect.X - 10, distance);

            Assert.True((DateTime)navigator.ViewRangeStart > new DateTime(2026, 12, 9));
            // The range may shift but must stay seven days long to three decimals.
            Assert.Equal(7, ((DateTime)navigator.ViewRangeEnd - (DateTime)navigator.ViewRangeStart).TotalDays, 3);
        }

        [Fact]
        public void DraggingTheLeftThumbPastTheRightOneSwapsTheEndsAndKeepsTheRangeOrdered()
        {
            var navigator = December(null);
            var left = navigator.LeftThumbRect;
            var right = navigator.RightThumbRect;
            // Twice the thumb gap carries the left thumb one full range width past the right
            // thumb.
            double beyond = (double)(right.X - left.X) * 2;

            DragRight(navigator, (double)left.GetMidX(), beyond);

            // After the swap the old end becomes the start.
            Assert.Equal(new DateTime(2026, 12, 15), (DateTime)navigator.ViewRangeStart);
            // The dragged end moves 14 days from the 8th to the 22nd and becomes the new end;
            // adding 1 turns the offset into a day of the month.
            Assert.Equal(22, ((DateTime)navigator.ViewRangeEnd - new DateTime(2026, 12, 1)).TotalDays + 1, 1);
        }

        [Theory]
        [InlineData(typeof(FTAreaSeries))]
        [InlineData(typeof(FTColumnSeries))]
        [InlineData(typeof(FTBarSeries))]
        [InlineData(typeof(FTLineSeries))]
        [InlineData(typeof(FTScatterSeries))]
        [InlineData(typeof(FTBubbleSeries))]
        [InlineData(typeof(FTRangeColumnSeries))]
        public void AnAnimatedSeriesEndsDrawnAsItIsWithoutAnimation(Type type)
        {
            // Builds one series of the given type from the sample points, with or without
            // animation, and with markers shown so their shapes are compared too.
            Func<bool, FTCartesianSeries> make = animate =>
            {
                var series = (FTCartesianSeries)Activator.CreateInstance(type);
                (series.ItemsSource, series.XBindingPath, series.EnableAnimation) = (Points(), "X", animate);
                // Range series take high and low columns instead of a Y column; X is reused as the
                // low column so both are bound.
                if (series is FTRangeSeries range)
                {
                    (range.High, range.Low) = ("Y", "X");
                }
                else
                {
                    ((FTXyDataSeries)series).YBindingPath = "Y";
                }

                if (series is FTBubbleSeries bubble)
                {
                    // Bubbles also need a size column; Y serves here.
                    bubble.Size = "Y";
                }

                series.DataMarker.ShowMarker = true;
                return series;
            };
            // Reduces each path command to its bounds at one decimal, so drawings can be compared
            // as lists of strings.
            Func<CGContext, string[]> shapes = ctx => ctx.Commands.Where(c => c.Kind.EndsWith("Path"))
                .Select(c => string.Format("{0:0.0} {1:0.0} {2:0.0} {3:0.0}", (double)c.Rect.X, (double)c.Rect.Y, (double)c.Rect.Width, (double)c.Rect.Height)).ToArray();
            var stillChart = NumericChart(make(false));
            var still = shapes(UIHost.Render(stillChart));
            // Calling AnimateSeries on a series without animation must leave its drawing
            // unchanged.
            stillChart.AnimateSeries();
            Assert.Equal(still, shapes(UIHost.Render(stillChart)));
            var animated = make(true);
            var chart = NumericChart(animated);
            UIHost.Render(chart);

            // Right after the animation starts, the recorded drawing already equals the still one.
            chart.AnimateSeries();
            Assert.Equal(still, shapes(UIHost.Render(chart)));
            // Every segment must have an animation layer with animation keys while the animation
            // runs.
            Assert.All(animated.Segments, segment => Assert.NotNull(segment.ActualAnimationLayer.AnimationKeys));
            // Running past AnimationDuration lets the animation finish.
            NSRunLoop.Current.RunUntil(NSDate.Now.AddSeconds(animated.AnimationDuration + 0.1));

            Assert.Equal(still, shapes(UIHost.Render(chart)));
            // When it finishes, each segment's animation layer is removed and the drawing still
            // matches.
            Assert.All(animated.Segments, segment => Assert.Null(segment.ActualAnimationLayer));
        }
    }
}
