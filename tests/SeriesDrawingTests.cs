/*
 * Renders charts through the host's recording context, then checks the recorded draw commands or
 * the values that series expose afterwards. Most tests build items with Items and wrap the series
 * in a red 400 by 300 chart with Chart. They call UIHost.Render and then either filter the series'
 * own output with RedDrawing or read series properties. Px and Py map data values to screen
 * coordinates through the chart's axes, so expected positions follow the axis ranges rather than
 * fixed pixels. The polar and radar tests find the centre from the spoke grid and compare angles
 * with a three-degree tolerance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BriteZo.iOS;
using CoreGraphics;
using Foundation;
using UIKit;
using Xunit;

namespace BriteZo.iOS.Tests
{
    public class SeriesDrawingTests
    {
        /// <summary>
        /// One data point with a property for each binding path the families use: Y, High/Low,
        /// Open/High/Low/Close, Size, Sum for waterfall summaries and Values for box plots.
        /// </summary>
        public class Item
        {
            public double X { get; set; }
            public double Y { get; set; }
            public double High { get; set; }
            public double Low { get; set; }
            public double Open { get; set; }
            public double Close { get; set; }
            public double Size { get; set; }
            public bool Sum { get; set; }
            public List<double> Values { get; set; }
        }

        /// <summary>
        /// One item per y, with X counting from 1 and the other fields placed around y. For y = 5
        /// at index 1 this gives X = 2, High = 7, Low = 3, Open = 4, Close = 6, Size = 2 and Values
        /// = {3, 4, 5, 6, 8}, so every financial item rises from Open to Close.
        /// </summary>
        private static List<Item> Items(params double[] ys)
        {
            return ys.Select((y, i) => new Item
            {
                X = i + 1, Y = y, High = y + 2, Low = y - 2, Open = y - 1, Close = y + 1, Size = i + 1,
                Values = new List<double> { y - 2, y - 1, y, y + 1, y + 3 },
            }).ToList();
        }

        /// <summary>
        /// The global-qualified name is needed because inside BriteZo.iOS.Tests the bare name
        /// BriteZo resolves to the namespace; both axes are numerical unless a test replaces them
        /// afterwards.
        /// </summary>
        private static global::BriteZo.iOS.BriteZo Chart(params FTSeries[] series)
        {
            var chart = new global::BriteZo.iOS.BriteZo { Frame = new CGRect(0, 0, 400, 300) };
            chart.PrimaryAxis = new FTNumericalAxis();
            chart.SecondaryAxis = new FTNumericalAxis();
            foreach (var s in series)
            {
                // Painting every series red is what lets RedDrawing and IsRed pick out series
                // output.
                s.Color = UIColor.Red;
                chart.Series.Add(s);
            }

            return chart;
        }

        private static bool IsRed(CGColor color)
        {
            // Red means the first three components are exactly 1, 0 and 0 and alpha is above zero;
            // a null colour never counts.
            return color != null && (double)color.Components[0] == 1 && (double)color.Components[1] == 0 && (double)color.Components[2] == 0 && (double)color.Alpha > 0;
        }

        private static List<DrawCommand> RedDrawing(CGContext context)
        {
            // A command counts when it has points and either a Fill kind with a red fill or a
            // Stroke kind with a red stroke, so a FillStrokePath qualifies through either colour.
            return context.Commands.Where(c => c.Points.Length > 0 && (
                (c.Kind.StartsWith("Fill") && IsRed(c.FillColor)) ||
                (c.Kind.Contains("Stroke") && IsRed(c.StrokeColor)))).ToList();
        }

        /// <summary>
        /// Screen coordinate of x on the primary axis; Py does the same for y on the secondary
        /// axis.
        /// </summary>
        private static double Px(global::BriteZo.iOS.BriteZo chart, double x)
        {
            return chart.ValueToPoint(chart.PrimaryAxis, x);
        }

        private static double Py(global::BriteZo.iOS.BriteZo chart, double y)
        {
            return chart.ValueToPoint(chart.SecondaryAxis, y);
        }

        /// <summary>
        /// Each row is one test case over a family of series types that share a binding setup, and
        /// failure messages carry the type name.
        /// </summary>
        [Theory]
        [InlineData(typeof(FTLineSeries), typeof(FTFastLineSeries), typeof(FTSplineSeries), typeof(FTStepLineSeries))]
        [InlineData(typeof(FTAreaSeries), typeof(FTSplineAreaSeries), typeof(FTStepAreaSeries), typeof(FTRangeAreaSeries), typeof(FTSplineRangeAreaSeries))]
        [InlineData(typeof(FTColumnSeries), typeof(FTBarSeries), typeof(FTRangeColumnSeries), typeof(FTHistogramSeries))]
        [InlineData(typeof(FTScatterSeries), typeof(FTFastScatterSeries), typeof(FTBubbleSeries))]
        [InlineData(typeof(FTCandleSeries), typeof(FTOHLCSeries))]
        [InlineData(typeof(FTBoxAndWhiskerSeries))]
        [InlineData(typeof(FTErrorBarSeries))]
        [InlineData(typeof(WaterfallSeries))]
        [InlineData(typeof(FTStackingLineSeries), typeof(FTStackingAreaSeries), typeof(FTStackingColumnSeries), typeof(FTStackingBarSeries),
            typeof(FTStackingLine100Series), typeof(FTStackingArea100Series), typeof(FTStackingColumn100Series), typeof(FTStackingBar100Series))]
        [InlineData(typeof(FTPieSeries), typeof(FTDoughnutSeries))]
        [InlineData(typeof(FTPyramidSeries), typeof(FTFunnelSeries))]
        [InlineData(typeof(FTPolarSeries), typeof(FTRadarSeries))]
        public void FamilyDrawsItsSegmentsInsideThePlotArea(params Type[] types)
        {
            foreach (var type in types)
            {
                var series = (FTSeries)Activator.CreateInstance(type);
                series.ItemsSource = Items(3, 5, 4, 6);
                series.XBindingPath = "X";
                // A switch takes the first case that matches, so the specific range, financial,
                // box, bubble and error-bar cases must stay above the general XY, polar and
                // accumulation ones. Error bars also get a red line style so that their strokes
                // count as red.
                switch (series)
                {
                    case FTRangeSeries range: range.High = "High"; range.Low = "Low"; break;
                    case FTFinancialSeries financial: financial.Open = "Open"; financial.High = "High"; financial.Low = "Low"; financial.Close = "Close"; break;
                    case FTBoxAndWhiskerSeries box: box.YBindingPath = "Values"; break;
                    case FTBubbleSeries bubble: bubble.YBindingPath = "Y"; bubble.Size = "Size"; break;
                    case FTErrorBarSeries error:
                        error.YBindingPath = "Y";
                        error.VerticalErrorValue = 1;
                        error.VerticalLineStyle.LineColor = UIColor.Red;
                        break;
                    case FTXyDataSeries xy: xy.YBindingPath = "Y"; break;
                    case FTPolarRadarSeriesBase polar: polar.YBindingPath = "Y"; break;
                    case FTAccumulationSeries accumulation: accumulation.YBindingPath = "Y"; break;
                }

                var chart = Chart(series);
                var drawing = RedDrawing(UIHost.Render(chart));

                RectangleF plot = chart.ActualSeriesClipRect;
                // RectangleF.Contains excludes the right and bottom edges, and float rounding can
                // put a centre just outside, so the plot grows by one point on each side.
                plot.Inflate(1, 1);
                Assert.True(series.Segments.Count > 0, type.Name + " has no segments");
                Assert.True(drawing.Count > 0, type.Name + " drew nothing");
                // Only the centre of each command's bounds is tested, so a stroke may reach past
                // the clip as long as its middle lies inside.
                Assert.All(drawing, c => Assert.True(plot.Contains((float)c.Rect.GetMidX(), (float)c.Rect.GetMidY()), type.Name + " drew outside the plot at " + c.Rect));
                // A zero-width or zero-height fill would be a degenerate shape, so fills must have
                // positive width and height.
                Assert.All(drawing.Where(c => c.Kind.StartsWith("Fill")), c => Assert.True(c.Rect.Width > 0 && c.Rect.Height > 0, type.Name + " filled an empty shape at " + c.Rect));
            }
        }

        [Fact]
        public void ColumnsFromZeroAreAsHighAsTheirValues()
        {
            // Values 2, 4 and 8 from a zero baseline should give heights in the ratio 1:2:4, with
            // every column's bottom at Py(0).
            var series = new FTColumnSeries { ItemsSource = Items(2, 4, 8), XBindingPath = "X", YBindingPath = "Y" };
            var chart = Chart(series);

            // Sorting by left edge lines column i up with item i.
            var columns = RedDrawing(UIHost.Render(chart)).Where(c => c.Kind == "FillPath").OrderBy(c => c.Rect.X).Select(c => c.Rect).ToList();

            Assert.Equal(3, columns.Count);
            Assert.All(columns, r => Assert.Equal(Py(chart, 0), (double)r.Bottom, 1));
            Assert.Equal(2, (double)(columns[1].Height / columns[0].Height), 2);
            Assert.Equal(4, (double)(columns[2].Height / columns[0].Height), 2);
        }

        [Fact]
        public void PieSlicesSweepTheirShareOfTheCircle()
        {
            // Values 1 and 3 take a quarter and three quarters of 360 degrees. The slices start at
            // 0 and 90, their EndAngle values equal their sweeps of 90 and 270, and the second
            // slice's rim runs from 90 round to 360, which RimAngles reports as 0.
            var series = new FTPieSeries { ItemsSource = Items(1, 3), XBindingPath = "X", YBindingPath = "Y" };
            var chart = Chart(series);

            var slices = RedDrawing(UIHost.Render(chart)).Where(c => c.Kind == "FillPath").ToList();

            var segments = series.Segments.Cast<FTPieSegment>().ToList();
            Assert.Equal(new[] { 0d, 90d }, segments.Select(s => s.StartAngle));
            Assert.Equal(new[] { 90d, 270d }, segments.Select(s => s.EndAngle));
            Assert.Equal(2, slices.Count);
            Assert.Equal(new[] { 0d, 90d }, RimAngles(slices[0]));
            Assert.Equal(new[] { 90d, 0d }, RimAngles(slices[1]));
        }

        [Fact]
        public void PieSlicesAndTheirLegendIconsTakeEachItsOwnPaletteColour()
        {
            // Clearing Color after Chart lets each slice take its own palette colour. Slices are
            // the FillPath commands and legend icons are the FillStrokePath ones. The five icons
            // must repeat the five distinct slice colours in the same order, compared as component
            // strings.
            var series = new FTPieSeries { ItemsSource = Items(1, 2, 3, 4, 5), XBindingPath = "X", YBindingPath = "Y" };
            var chart = Chart(series);
            series.Color = null;
            chart.Legend.Visible = true;

            // Zero-width and fully transparent fills are dropped so that only visible shapes are
            // compared.
            var fills = UIHost.Render(chart).Commands.Where(c => c.Kind.StartsWith("Fill") && c.Rect.Width > 0 && (double)c.FillColor.Alpha > 0).ToList();

            var slices = fills.Where(c => c.Kind == "FillPath").Select(c => string.Join(",", c.FillColor.Components)).ToList();
            var icons = fills.Where(c => c.Kind == "FillStrokePath").Select(c => string.Join(",", c.FillColor.Components)).ToList();
            Assert.Equal(5, slices.Distinct().Count());
            Assert.Equal(slices, icons);
        }

        [Theory]
        [InlineData(typeof(FTPyramidSeries))]
        [InlineData(typeof(FTFunnelSeries))]
        public void TriangularSeriesLabelEachSliceWithItsValueInsideIt(Type type)
        {
            var series = (FTTriangularSeries)Activator.CreateInstance(type);
            // Labels must appear in item order with each value as plain text, for example 12
            // rather than 12.0.
            series.ItemsSource = Items(12, 30, 6, 24, 18);
            series.XBindingPath = "X";
            series.YBindingPath = "Y";
            series.DataMarker.ShowLabel = true;

            var drawing = UIHost.Render(Chart(series));

            var slices = RedDrawing(drawing).Where(c => c.Kind == "FillPath").Select(c => c.Rect).ToList();
            var labels = drawing.Commands.Where(c => c.Kind == "Text").ToList();
            Assert.Equal(new[] { "12", "30", "6", "24", "18" }, labels.Select(c => c.Text));
            // Slices and labels are paired by index, so both must be drawn in item order; each
            // label's centre has to fall inside its slice and on the slice's horizontal middle, to
            // one decimal.
            for (int i = 0; i < slices.Count; i++)
            {
                CGPoint centre = TextCentre(labels[i]);
                Assert.True(slices[i].Contains(centre), labels[i].Text + " at " + centre + " is not in its slice " + slices[i]);
                Assert.Equal((double)slices[i].GetMidX(), (double)centre.X, 1);
            }
        }

        [Fact]
        public void PolarPointsOnAnAxisFromTenSitAtTheirLabelsAngles()
        {
            var items = Items(3, 5, 4, 6, 2, 3, 4, 5, 1);
            // X shifts from 1..9 to 10..18; the filter keeps labels from 10 to 17, which must be
            // 10, 12, 14 and 16, and label n is compared with the point of item n - 10, the one
            // whose X is n.
            items.ForEach(item => item.X += 9);
            var series = new FTPolarSeries { ItemsSource = items, XBindingPath = "X", YBindingPath = "Y" };

            var drawing = UIHost.Render(Chart(series));

            // The first spoke point is the centre, because Spokes only matches a stroke whose
            // even-indexed points all coincide.
            CGPoint centre = Spokes(drawing).Points[0];
            var points = RedDrawing(drawing).Select(c => c.Points[0]).ToList();
            var labels = drawing.Commands.Where(c => c.Kind == "Text" && int.Parse(c.Text) >= 10 && int.Parse(c.Text) < 18).ToList();
            Assert.Equal(new[] { "10", "12", "14", "16" }, labels.Select(c => c.Text));
            Assert.All(labels, label => AssertSameAngle(Angle(centre, TextCentre(label)), Angle(centre, points[int.Parse(label.Text) - 10])));
        }

        [Fact]
        public void RadarOverFiveCategoriesSpreadsThemAFifthOfTheCircleApartWithASpokeAndALabelEach()
        {
            var series = new FTRadarSeries { ItemsSource = ChartAxesTests.Points(("Speed", 3), ("Power", 5), ("Range", 4), ("Cost", 6), ("Comfort", 2)), XBindingPath = "X", YBindingPath = "Y" };
            var chart = Chart(series);
            chart.PrimaryAxis = new FTCategoryAxis();
            // Fixes the radial axis to start at 0, so its range does not depend on the data.
            chart.SecondaryAxis = new FTNumericalAxis { Minimum = NSNumber.FromDouble(0) };

            var drawing = UIHost.Render(chart);

            var spokes = Spokes(drawing).Points;
            CGPoint centre = spokes[0];
            // Angles are rounded to whole degrees. Starting at 270, each of the five categories
            // adds 72, and 342 + 72 = 414 wraps to 54.
            var angles = RedDrawing(drawing).Select(c => Math.Round(Angle(centre, c.Points[0]))).ToList();
            Assert.Equal(new[] { 270d, 342, 54, 126, 198 }, angles);
            // Odd-indexed spoke points are the rim ends, one per category, and must sit at the
            // same angles as the data points.
            Assert.Equal(angles, spokes.Where((p, i) => i % 2 == 1).Select(p => Math.Round(Angle(centre, p))));
            // Keeping only texts that begin with a letter leaves the category names and drops the
            // numeric axis labels.
            var labels = drawing.Commands.Where(c => c.Kind == "Text" && char.IsLetter(c.Text[0])).ToList();
            Assert.Equal(new[] { "Speed", "Power", "Range", "Cost", "Comfort" }, labels.Select(c => c.Text));
            for (int i = 0; i < labels.Count; i++)
            {
                AssertSameAngle(angles[i], Angle(centre, TextCentre(labels[i])));
            }
        }

        /// <summary>
        /// The angular axis' grid: a stroke from the centre to the rim for each tick.
        /// </summary>
        private static DrawCommand Spokes(CGContext drawing)
        {
            // The even-indexed points must all be one point, the centre, while the odd ones lie on
            // the rim; Single fails if no stroke or several strokes match.
            return drawing.Commands.Single(c => c.Kind == "StrokePath" && c.Points.Length > 2 && c.Points.Where((p, i) => i % 2 == 0).Distinct().Count() == 1);
        }

        /// <summary>
        /// The middle of a drawn text, by the host stand-in's text metrics (0.6 of the font size per character
        /// wide, 1.2 high).
        /// </summary>
        private static CGPoint TextCentre(DrawCommand text)
        {
            return new CGPoint(text.Points[0].X + 0.3 * text.FontSize * text.Text.Length, text.Points[0].Y + 0.6 * text.FontSize);
        }

        private static double Angle(CGPoint centre, CGPoint point)
        {
            // Degrees from 0 up to 360, measured from the positive x axis; adding 360 before the
            // modulo folds atan2's negative half into range, so -90 becomes 270.
            return (Math.Atan2((double)(point.Y - centre.Y), (double)(point.X - centre.X)) * 180 / Math.PI + 360) % 360;
        }

        private static void AssertSameAngle(double expected, double actual)
        {
            // Adding 540, taking the result modulo 360 and subtracting 180 gives the shortest
            // signed difference. For 359 against 1 this is (358 + 540) % 360 - 180 = -2, within
            // the 3-degree tolerance.
            Assert.True(Math.Abs((expected - actual + 540) % 360 - 180) < 3, actual + " is not at " + expected);
        }

        private static double[] RimAngles(DrawCommand slice)
        {
            // The first point is the slice's centre, while the second and last points are the two
            // ends of its rim arc; angles are rounded to whole degrees before being folded into
            // 0..359.
            CGPoint centre = slice.Points[0];
            return new[] { slice.Points[1], slice.Points.Last() }
                .Select(p => (Math.Round(Math.Atan2((double)(p.Y - centre.Y), (double)(p.X - centre.X)) * 180 / Math.PI) + 360) % 360)
                .ToArray();
        }

        [Fact]
        public void StackingSeriesStackOnTheSumsOfTheSeriesBelowAndNegativesApart()
        {
            var first = new FTStackingColumnSeries { ItemsSource = Items(1, 2, 3), XBindingPath = "X", YBindingPath = "Y" };
            var second = new FTStackingColumnSeries { ItemsSource = Items(3, 4, -2), XBindingPath = "X", YBindingPath = "Y" };
            // The stacking line series is of another kind and must not stack on the columns.
            var otherKind = new FTStackingLineSeries { ItemsSource = Items(10, 10, 10), XBindingPath = "X", YBindingPath = "Y" };

            UIHost.Render(Chart(first, second, otherKind));

            Assert.Equal(new[] { 0d, 0, 0 }, first.BottomValues);
            Assert.Equal(new[] { 1d, 2, 3 }, first.TopValues);
            // The second series' bottoms are the first series' tops for positive values (1, 2),
            // but its -2 starts from 0 because negatives stack apart from positives, so its top is
            // -2.
            Assert.Equal(new[] { 1d, 2, 0 }, second.BottomValues);
            Assert.Equal(new[] { 4d, 6, -2 }, second.TopValues);
            Assert.Equal(new[] { 0d, 0, 0 }, otherKind.BottomValues);
        }

        [Fact]
        public void HundredPercentStackingReachesHundred()
        {
            // Both x positions total 4, so the first series reaches 1/4 = 25 and 3/4 = 75 percent,
            // and the second stacks from there up to 100.
            var first = new FTStackingArea100Series { ItemsSource = Items(1, 3), XBindingPath = "X", YBindingPath = "Y" };
            var second = new FTStackingArea100Series { ItemsSource = Items(3, 1), XBindingPath = "X", YBindingPath = "Y" };

            UIHost.Render(Chart(first, second));

            Assert.Equal(new[] { 25d, 75 }, first.TopValues);
            Assert.Equal(new[] { 25d, 75 }, second.BottomValues);
            Assert.Equal(new[] { 100d, 100 }, second.TopValues);
        }

        [Theory]
        [InlineData(true, 3)]
        [InlineData(false, 10)]
        public void WaterfallStepsFromTheRunningSum(bool allowAutoSum, double summaryTop)
        {
            // Item 2 is a summary. With AllowAutoSum it shows the running sum 5 - 2 = 3 and
            // ignores its own 10; without it, it shows 10. The last step then adds 4 from there.
            var items = Items(5, -2, 10, 4);
            items[2].Sum = true;
            var series = new WaterfallSeries { ItemsSource = items, XBindingPath = "X", YBindingPath = "Y", SummaryBindingPath = "Sum", AllowAutoSum = allowAutoSum };

            UIHost.Render(Chart(series));

            var steps = series.Segments.Cast<WaterfallSegment>().Select(s => (s.Bottom, s.Top)).ToList();
            Assert.Equal(new[] { (0d, 5d), (5d, 3d), (0d, summaryTop), (summaryTop, summaryTop + 4) }, steps);
        }

        [Theory]
        [InlineData(BoxPlotMode.Exclusive, 2.25, 6.75)]
        [InlineData(BoxPlotMode.Inclusive, 2.75, 6.25)]
        [InlineData(BoxPlotMode.Normal, 2.5, 6.5)]
        public void BoxAndWhiskerShowsTheQuartilesOfItsModeAndTheMedian(BoxPlotMode mode, double lower, double upper)
        {
            var items = Items(0);
            // Sorted, the values are 1 to 8 and the median is 4.5. Exclusive takes positions 9 ×
            // 0.25 = 2.25 and 6.75, giving 2.25 and 6.75. Inclusive takes 7 × 0.25 + 1 = 2.75 and
            // 6.25. Normal takes the medians of the halves {1..4} and {5..8}: 2.5 and 6.5.
            items[0].Values = new List<double> { 5, 1, 8, 3, 7, 2, 6, 4 };
            var series = new FTBoxAndWhiskerSeries { ItemsSource = items, XBindingPath = "X", YBindingPath = "Values", BoxPlotMode = mode };

            UIHost.Render(Chart(series));

            Assert.Equal(lower, series.LowerQuartileValues.Single(), 6);
            Assert.Equal(4.5, series.MedianValues.Single(), 6);
            Assert.Equal(upper, series.UpperQuartileValues.Single(), 6);
        }

        [Fact]
        public void HistogramCountsTheValuesInEachIntervalFromTheFloorOfTheSmallest()
        {
            // Bins are 2 wide and start at 0. The first bin holds 1; the second holds 2.5, 3 and
            // 3.5; the third is empty; the fourth holds 7. That gives counts of 1, 3, 0 and 1.
            var series = new FTHistogramSeries { ItemsSource = Items(1, 2.5, 3, 3.5, 7), XBindingPath = "X", YBindingPath = "Y", HistogramInterval = 2 };

            UIHost.Render(Chart(series));

            Assert.Equal(new[] { 1d, 3, 0, 1 }, series.YDatas);
        }

        [Fact]
        public void SplinePassesSmoothlyThroughItsPoints()
        {
            var items = Items(3, 5, 4, 6);
            var series = new FTSplineSeries { ItemsSource = items, XBindingPath = "X", YBindingPath = "Y" };
            var chart = Chart(series);

            var paths = RedDrawing(UIHost.Render(chart)).Select(c => c.Path).ToList();

            // Each red path between neighbouring points must end in a cubic curve; the first
            // path's first point and the three curve ends must be the four data points in screen
            // space.
            var curves = paths.Select(p => p.Elements.Last()).ToList();
            Assert.Equal(3, curves.Count);
            Assert.All(curves, e => Assert.Equal(CGPathElementType.AddCurveToPoint, e.Type));
            var ends = curves.Select(e => e.Point3).ToList();
            var through = new[] { paths[0].Elements[0].Point1 }.Concat(ends).ToList();
            for (int i = 0; i < items.Count; i++)
            {
                Assert.Equal(Px(chart, items[i].X), (double)through[i].X, 1);
                Assert.Equal(Py(chart, items[i].Y), (double)through[i].Y, 1);
            }

            for (int i = 1; i < curves.Count; i++)
            {
                CGPoint before = curves[i - 1].Point2, at = ends[i - 1], after = curves[i].Point1;
                // The incoming control point, the shared end point and the outgoing control point
                // must be collinear, with a cross product under 1, so the tangent does not jump at
                // each interior point.
                double cross = (double)((at.X - before.X) * (after.Y - at.Y) - (at.Y - before.Y) * (after.X - at.X));
                Assert.True(Math.Abs(cross) < 1, "the spline bends at point " + i);
            }
        }

        [Fact]
        public void OhlcDrawsHighLowLineWithOpenTickBeforeAndCloseTickAfter()
        {
            var series = new FTOHLCSeries { ItemsSource = Items(4, 6, 5), XBindingPath = "X", Open = "Open", High = "High", Low = "Low", Close = "Close" };
            var chart = Chart(series);

            // The second item has Open 5, High 8, Low 4 and Close 7; only commands within 30
            // points of its x are kept.
            var lines = RedDrawing(UIHost.Render(chart)).Where(c => Math.Abs(c.Rect.GetMidX() - Px(chart, 2)) < 30).ToList();

            double centre = Px(chart, 2);
            // The high-low line runs down from Py(8) to Py(4) at the centre; the open tick is a
            // flat line at 5 ending at the centre from the left, and the close tick is a flat line
            // at 7 starting there and going right.
            Assert.Contains(lines, c => Math.Abs(c.Rect.X - centre) < 0.5 && Math.Abs(c.Rect.Y - Py(chart, 8)) < 0.5 && Math.Abs(c.Rect.Bottom - Py(chart, 4)) < 0.5);
            Assert.Contains(lines, c => c.Rect.Height == 0 && Math.Abs(c.Rect.Y - Py(chart, 5)) < 0.5 && c.Rect.X < centre - 1 && Math.Abs(c.Rect.Right - centre) < 0.5);
            Assert.Contains(lines, c => c.Rect.Height == 0 && Math.Abs(c.Rect.Y - Py(chart, 7)) < 0.5 && c.Rect.Right > centre + 1 && Math.Abs(c.Rect.X - centre) < 0.5);
        }

        [Fact]
        public void CandleDrawsBodyFromOpenToCloseAndWicksToHighAndLow()
        {
            var series = new FTCandleSeries { ItemsSource = Items(4, 6, 5), XBindingPath = "X", Open = "Open", High = "High", Low = "Low", Close = "Close" };
            var chart = Chart(series);

            var shapes = RedDrawing(UIHost.Render(chart)).Where(c => Math.Abs(c.Rect.GetMidX() - Px(chart, 2)) < 30).ToList();

            // The second item rises, so the body spans from Close 7 at its top to Open 5 at its
            // bottom, with one wick up to High 8 and one down to Low 4.
            var body = shapes.Single(c => c.Kind == "FillStrokePath").Rect;
            Assert.True(body.Width > 10);
            Assert.Equal(Py(chart, 7), (double)body.Y, 1);
            Assert.Equal(Py(chart, 5), (double)body.Bottom, 1);
            Assert.Contains(shapes, c => c.Kind == "StrokePath" && Math.Abs(c.Rect.Y - Py(chart, 8)) < 0.5 && Math.Abs(c.Rect.Bottom - body.Y) < 0.5);
            Assert.Contains(shapes, c => c.Kind == "StrokePath" && Math.Abs(c.Rect.Y - body.Bottom) < 0.5 && Math.Abs(c.Rect.Bottom - Py(chart, 4)) < 0.5);
        }

        [Fact]
        public void CandleWicksReachTheBodyWhenOpenAndCloseLieOutsideHighAndLow()
        {
            // The segments widen high and low to take in open and close: the first item's High
            // becomes its Open of 12, and the second item's Low becomes its Close of 3.
            var items = new List<Item> { new Item { X = 1, Open = 12, High = 9, Low = 5, Close = 10 }, new Item { X = 2, Open = 5, High = 9, Low = 7, Close = 3 } };
            var series = new FTCandleSeries { ItemsSource = items, XBindingPath = "X", Open = "Open", High = "High", Low = "Low", Close = "Close" };

            UIHost.Render(Chart(series));

            Assert.Equal(12, ((FTCandleSegment)series.Segments[0]).High);
            Assert.Equal(3, ((FTCandleSegment)series.Segments[1]).Low);
        }

        [Fact]
        public void StepLineZoomedInsideOneStepStillDrawsIt()
        {
            var items = Items(2, 8);
            items[1].X = 10;
            var series = new FTStepLineSeries { ItemsSource = items, XBindingPath = "X", YBindingPath = "Y" };
            var chart = Chart(series);
            // The visible range 4 to 6 lies inside the single step between x = 1 and x = 10, yet
            // some command with no NaN x coordinate must still be drawn.
            chart.PrimaryAxis = new FTNumericalAxis { Minimum = NSNumber.FromDouble(4), Maximum = NSNumber.FromDouble(6) };

            Assert.Contains(RedDrawing(UIHost.Render(chart)), c => c.Points.All(p => !double.IsNaN((double)p.X)));
        }

        [Fact]
        public void StackingColumnsKeepOneSegmentForEachPointOfARepeatedCategory()
        {
            var items = new[] { new { X = "A", Y = 1.0 }, new { X = "A", Y = 2.0 }, new { X = "B", Y = 3.0 } };
            var column = new FTStackingColumnSeries { ItemsSource = items, XBindingPath = "X", YBindingPath = "Y" };
            var bar = new FTStackingBarSeries { ItemsSource = items, XBindingPath = "X", YBindingPath = "Y" };
            foreach (var series in new FTSeries[] { column, bar })
            {
                var chart = Chart(series);
                // With ArrangeByIndex off, both "A" points share one category; each must still
                // keep its own segment, giving 3 segments.
                chart.PrimaryAxis = new FTCategoryAxis { ArrangeByIndex = false };
                UIHost.Render(chart);
                Assert.Equal(3, series.Segments.Count);
            }
        }

        [Fact]
        public void BubblesOfNegativeSizeStayWithinTheMaximumRadius()
        {
            var items = Items(3, 5);
            (items[0].Size, items[1].Size) = (-20, 5);
            var series = new FTBubbleSeries { ItemsSource = items, XBindingPath = "X", YBindingPath = "Y", Size = "Size" };

            UIHost.Render(Chart(series));

            Assert.All(series.Segments, s => Assert.InRange(((FTBubbleSegment)s).Radius, 0, (float)series.MaximumRadius * ChartBase.Density));
        }

        [Fact]
        public void SingleValueRangeColumnIsCentredOnTheVisibleRange()
        {
            // Only High is bound, and the visible range is 2 to 10, so the column is expected to
            // centre on the middle of that range, Py(6).
            var series = new FTRangeColumnSeries { ItemsSource = Items(3, 5), XBindingPath = "X", High = "Y" };
            var chart = Chart(series);
            chart.SecondaryAxis = new FTNumericalAxis { Minimum = NSNumber.FromDouble(2), Maximum = NSNumber.FromDouble(10) };

            var column = RedDrawing(UIHost.Render(chart)).First().Rect;

            Assert.Equal(Py(chart, 6), (double)column.GetMidY(), 0);
        }

        [Theory]
        [InlineData(ErrorBarType.Fixed, 1, 3, 5)]
        [InlineData(ErrorBarType.Percentage, 50, 2, 6)]
        public void ErrorBarSpansItsFixedOrPercentageError(ErrorBarType type, double error, double low, double high)
        {
            // The item at x = 1 has y 4. A fixed error of 1 gives bounds 3 to 5, and a 50 percent
            // error of 4 gives 2 to 6. The tallest red command whose left edge is at x = 1 is
            // taken as the vertical bar.
            var series = new FTErrorBarSeries { ItemsSource = Items(4, 0, 8), XBindingPath = "X", YBindingPath = "Y", Type = type, Mode = ErrorBarMode.Vertical, VerticalErrorValue = error };
            series.VerticalLineStyle.LineColor = UIColor.Red;
            var chart = Chart(series);

            var bar = RedDrawing(UIHost.Render(chart)).Where(c => Math.Abs(c.Rect.X - Px(chart, 1)) < 0.5).OrderByDescending(c => c.Rect.Height).First().Rect;

            Assert.Equal(Py(chart, high), (double)bar.Y, 1);
            Assert.Equal(Py(chart, low), (double)bar.Bottom, 1);
        }
    }
}
