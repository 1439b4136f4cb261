/*
 * Checks the values computed by the technical indicators (EMA, ATR, A/D, MACD, RSI, stochastic)
 * and the trendline fits, then follows selection, trackball and line annotations through
 * rendering. Indicator tests bind a candle series and the indicator to the same bar list on a
 * chart with auto-ranged numerical axes, compare the computed point lists to hand-worked values
 * rounded to six decimals, and look up the drawn lines by their stroke colour. Screen positions
 * are derived with At, which adds each axis's ValueToPoint to the SeriesClipRect origin, so every
 * check needs a prior render for layout. Interaction tests drive UIHost taps and touches and read
 * the results from the next render and from a recording delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BriteZo.iOS;
using CoreGraphics;
using Foundation;
using UIKit;
using Xunit;
using Chart = global::BriteZo.iOS.BriteZo;

namespace BriteZo.iOS.Tests
{
    public class IndicatorBehaviorTests
    {
        /// <summary>
        /// One OHLC bar with its X position and volume, bound to the series by property name.
        /// </summary>
        public record Bar(double X, double Open, double High, double Low, double Close, double Volume);

        public record Point(double X, double Y);

        /// <summary>
        /// Logs each selection callback as "will" or "did" with the old and new index, where -1
        /// means nothing selected; it also renames trackball axis labels.
        /// </summary>
        class RecordingDelegate : BriteZoDelegate
        {
            public readonly List<string> Calls = new List<string>();

            public bool Cancel;

            public override void WillDataPointSelect(Chart chart, BriteZoSelectionChangingInfo info)
            {
                Calls.Add($"will {info.PreviousSelectedIndex}->{info.SelectedDataPointIndex}");
                // Copying Cancel into the info lets a test veto the selection before it happens.
                info.Cancel = Cancel;
            }

            public override void DidDataPointSelect(Chart chart, BriteZoSelectionInfo info) =>
                Calls.Add($"did {info.PreviousSelectedIndex}->{info.SelectedDataPointIndex}");

            public override void DidAxisTrackballLabelsGenerate(Chart chart, List<BriteZoPointInfo> pointsInfo) =>
                pointsInfo.ForEach(info => { Calls.Add(info.Label); info.Label = "Day " + info.Label; });
        }

        /// <summary>
        /// The closes alternate between rising by 2 or 3 and falling by 1, which gives the EMA and
        /// MACD tests values that are easy to work out by hand.
        /// </summary>
        static readonly double[] Closes = { 10, 12, 11, 14, 13, 16, 15, 18 };

        /// <summary>
        /// Uses the index as X and builds each bar around its close: open 1 below, high 2 above and
        /// low 2 below, so every bar is 4 high, with volume 100.
        /// </summary>
        static List<Bar> Bars(params double[] closes) =>
            closes.Select((c, i) => new Bar(i, c - 1, c + 2, c - 2, c, 100)).ToList();

        static Chart NewChart() =>
            new Chart { Frame = new CGRect(0, 0, 400, 300), PrimaryAxis = new FTNumericalAxis(), SecondaryAxis = new FTNumericalAxis() };

        /// <summary>
        /// Puts a candle series and the indicator on one chart over the same data and column names;
        /// the chart comes back through the out parameter and the indicator is returned for its
        /// computed points.
        /// </summary>
        static T Indicate<T>(List<Bar> data, T indicator, out Chart chart) where T : FTTechnicalIndicator
        {
            chart = NewChart();
            chart.Series.Add(new FTCandleSeries { ItemsSource = data, XBindingPath = "X", Open = "Open", High = "High", Low = "Low", Close = "Close" });
            (indicator.ItemsSource, indicator.XBindingPath) = (data, "X");
            (indicator.Open, indicator.High, indicator.Low, indicator.Close) = ("Open", "High", "Low", "Close");
            chart.TechnicalIndicators.Add(indicator);
            return indicator;
        }

        static Chart XyChart<T>(T series, params (double x, double y)[] points) where T : FTXyDataSeries
        {
            var chart = NewChart();
            (series.ItemsSource, series.XBindingPath, series.YBindingPath) = (points.Select(p => new Point(p.x, p.y)).ToList(), "X", "Y");
            chart.Series.Add(series);
            return chart;
        }

        /// <summary>
        /// Converts axis values to view coordinates; this only works after a render has laid out
        /// the clip rect and axes.
        /// </summary>
        static CGPoint At(Chart chart, double x, double y) =>
            new CGPoint(chart.SeriesClipRect.X + chart.PrimaryAxis.ValueToPoint(x), chart.SeriesClipRect.Y + chart.SecondaryAxis.ValueToPoint(y));

        /// <summary>
        /// Colours are matched by their string form, so each test gives every line a colour of its
        /// own.
        /// </summary>
        static List<DrawCommand> Strokes(CGContext ctx, UIColor color) =>
            ctx.Commands.Where(c => c.Kind == "StrokePath" && c.StrokeColor.ToString() == color.CGColor.ToString()).ToList();

        static List<DrawCommand> Fills(CGContext ctx, UIColor color, string kind = "FillPath") =>
            ctx.Commands.Where(c => c.Kind == kind && c.FillColor.ToString() == color.CGColor.ToString()).ToList();

        static List<string> Texts(CGContext ctx) => ctx.Commands.Where(c => c.Kind == "Text").Select(c => c.Text).ToList();

        /// <summary>
        /// Allows a difference of one decimal place on each coordinate.
        /// </summary>
        static void Near(CGPoint expected, CGPoint actual)
        {
            Assert.Equal((double)expected.X, (double)actual.X, 1);
            Assert.Equal((double)expected.Y, (double)actual.Y, 1);
        }

        /// <summary>
        /// Rounds both sides to six decimals so floating-point noise does not fail exact
        /// hand-worked values.
        /// </summary>
        static void Equal(IEnumerable<double> expected, IEnumerable<double> actual) =>
            Assert.Equal(expected.Select(v => Math.Round(v, 6)), actual.Select(v => Math.Round(v, 6)));

        [Fact]
        public void EmaOfPeriodThreeWeighsEachCloseByHalfAndStrokesOneLineOverTheCandles()
        {
            var ema = Indicate(Bars(Closes), new FTEMAIndicator { Period = 3, SignalLineColor = UIColor.Red }, out var chart);

            var ctx = UIHost.Render(chart);

            // With period 3, the first EMA is the plain average of the first three closes, (10 +
            // 12 + 11) / 3 = 11.
            var expected = new List<double> { (10 + 12 + 11) / 3.0 };
            for (int i = 3; i < Closes.Length; i++)
            {
                // Each later value moves toward the close by 2 / (3 + 1) = 0.5: with close 14, 11
                // + (14 − 11) × 0.5 = 12.5.
                expected.Add(expected.Last() + (Closes[i] - expected.Last()) * 2 / (3 + 1.0));
            }

            Equal(expected, ema.YPoints);
            var line = Strokes(ctx, UIColor.Red).Single();
            Assert.Equal(expected.Count, line.Points.Length);
            for (int i = 0; i < expected.Count; i++)
            {
                // The first EMA belongs to the third bar, so point i is plotted at X i + 2.
                Near(At(chart, i + 2, expected[i]), line.Points[i]);
            }
        }

        [Fact]
        public void AtrAveragesTheTrueRangeOfEachBar()
        {
            var atr = Indicate(Bars(10, 12, 11, 13, 12, 14, 13, 15), new FTATRIndicator { Period = 3, SignalLineColor = UIColor.Red }, out var chart);

            var ctx = UIHost.Render(chart);

            // With period 3 the first average lands on the third bar, X 2.
            Assert.Equal(new double[] { 2, 3, 4, 5, 6, 7 }, atr.XPoints);
            // Every bar's high minus low is 4, and each close moves by at most 2, so neither high
            // nor low is more than 4 from the previous close; every true range is therefore 4, and
            // so is their average.
            Assert.All(atr.YPoints, y => Assert.Equal(4, y, 6));
            Assert.Equal(atr.YPoints.Count, Strokes(ctx, UIColor.Red).Single().Points.Length);
        }

        [Fact]
        public void AdAccumulatesVolumeWeightedByTheCloseWithinTheRangeAndSkipsFlatBars()
        {
            // The third bar has high equal to low, so its range is zero.
            var data = new List<Bar> { new Bar(0, 7, 10, 6, 9, 100), new Bar(1, 9, 12, 8, 8, 200), new Bar(2, 11, 11, 11, 11, 300), new Bar(3, 11, 14, 10, 14, 50) };
            var ad = Indicate(data, new FTADIndicator { Volume = "Volume", SignalLineColor = UIColor.Red }, out var chart);

            var ctx = UIHost.Render(chart);

            // The first bar adds ((9 − 6) − (10 − 9)) / 4 × 100 = 50 and the second adds −1 × 200
            // = −200, giving −150; the flat bar adds nothing and the last adds +50, ending at
            // −100.
            Equal(new double[] { 50, -150, -150, -100 }, ad.YPoints);
            var line = Strokes(ctx, UIColor.Red).Single();
            // The line ends at the last bar's accumulated value.
            Near(At(chart, 3, -100), line.Points.Last());
        }

        [Theory]
        [InlineData(BriteZoMACDType.Both, 2, 5)]
        [InlineData(BriteZoMACDType.Line, 2, 0)]
        [InlineData(BriteZoMACDType.Histogram, 0, 5)]
        public void MacdDrawsItsLinesAndHistogramByType(BriteZoMACDType type, int lines, int bars)
        {
            // Both EMA periods are short so the MACD can be worked by hand from the eight closes.
            var macd = Indicate(Bars(Closes), new FTMACDIndicator { ShortPeriod = 2, LongPeriod = 3, Trigger = 2, MACDType = type, MACDLineColor = UIColor.Red, SignalLineColor = UIColor.Green, HistogramColor = UIColor.White }, out var chart);

            var ctx = UIHost.Render(chart);

            // MACD is EMA(2) minus EMA(3), starting where EMA(3) first exists: 11 − 11 = 0, then
            // 13 − 12.5 = 0.5, and so on.
            Equal(new[] { 0, 0.5, 0.25, 0.625, 0.3125, 0.65625 }, macd.YPoints);
            // The signal is an EMA of period 2 over the MACD values: seeded with (0 + 0.5) / 2 =
            // 0.25 and then moved by 2/3 of each difference.
            Equal(new[] { 0.25, 0.25, 0.5, 0.375, 0.5625 }, macd.SignalEMA);
            // Each histogram value is MACD minus signal at the same bar, e.g. 0.625 − 0.5 = 0.125.
            Equal(new[] { 0.25, 0, 0.125, -0.0625, 0.09375 }, macd.HistogramPoints);
            // The type selects which of the two lines and five histogram bars are drawn; the
            // values are computed either way.
            Assert.Equal(lines, Strokes(ctx, UIColor.Red).Count + Strokes(ctx, UIColor.Green).Count);
            Assert.Equal(bars, Fills(ctx, UIColor.White, "FillRect").Count);
        }

        [Theory]
        [InlineData("EMA")]
        [InlineData("MACD")]
        [InlineData("RSI")]
        [InlineData("ATR")]
        public void IndicatorWithAPeriodLongerThanTheDataDrawsNoLine(string kind)
        {
            // Each period is set too long for the four bars used below to produce any value.
            FTTechnicalIndicator indicator = kind switch
            {
                "EMA" => new FTEMAIndicator { Period = 5 },
                "MACD" => new FTMACDIndicator { ShortPeriod = 2, LongPeriod = 4 },
                "ATR" => new FTATRIndicator { Period = 14 },
                _ => new FTRSIIndicator { Period = 4 },
            };
            indicator.SignalLineColor = UIColor.White;
            Indicate(Bars(10, 12, 11, 14), indicator, out var chart);

            var ctx = UIHost.Render(chart);

            // With no computed points, nothing may be stroked in the indicator's colour.
            Assert.Empty(indicator.YPoints);
            Assert.Empty(Strokes(ctx, UIColor.White));
        }

        /// <summary>
        /// The first row's changes are +2, −1, +2: initial averages gain 1 and loss 0.5 give RS 2
        /// and RSI 200/3; smoothing gives gain (1 + 2) / 2 = 1.5 and loss 0.5 / 2 = 0.25, RS 6 and
        /// RSI 600/7. The second row never falls, so RSI is 100.
        /// </summary>
        [Theory]
        [InlineData(new double[] { 10, 12, 11, 13 }, new[] { 200 / 3.0, 600 / 7.0 })]
        [InlineData(new double[] { 10, 11, 12, 13 }, new double[] { 100, 100 })]
        public void RsiSmoothsGainsAndLossesTheWilderWayAndGivesHundredWithoutLosses(double[] closes, double[] expected)
        {
            var rsi = Indicate(Bars(closes), new FTRSIIndicator { Period = 2, SignalLineColor = UIColor.White, UpperLineColor = UIColor.Red, LowerLineColor = UIColor.Green }, out var chart);

            var ctx = UIHost.Render(chart);

            Equal(expected, rsi.YPoints);
            Assert.Equal(2, Strokes(ctx, UIColor.White).Single().Points.Length);
            // The upper and lower guide lines sit at 70 and 30 on the value axis.
            Assert.Equal((double)At(chart, 0, 70).Y, (double)Strokes(ctx, UIColor.Red).Single().Points[0].Y, 1);
            Assert.Equal((double)At(chart, 0, 30).Y, (double)Strokes(ctx, UIColor.Green).Single().Points[0].Y, 1);
        }

        [Fact]
        public void StochasticAveragesPercentKOverKPeriodAndPercentDOverDPeriod()
        {
            var stochastic = Indicate(Bars(10, 12, 11, 14, 13), new FTStochasticIndicator { Period = 3, KPeriod = 2, DPeriod = 2, PeriodLineColor = UIColor.Red, SignalLineColor = UIColor.Green, UpperLineColor = UIColor.Gray, LowerLineColor = UIColor.Gray }, out var chart);

            var ctx = UIHost.Render(chart);

            // %K is where the close sits between the lowest low and the highest high of the last
            // three bars: the third bar's close 11 in 8..14 gives 50, the fourth's 14 in 9..16
            // gives 500/7, and the fifth's 13 in 9..16 gives 400/7.
            double k2 = 50, k3 = 500 / 7.0, k4 = 400 / 7.0;
            // KPeriod 2 averages neighbouring %K values, giving two points.
            Equal(new[] { (k2 + k3) / 2, (k3 + k4) / 2 }, stochastic.YPoints);
            // DPeriod 2 averages those two again, leaving one signal value.
            Equal(new[] { (k2 + 2 * k3 + k4) / 4 }, stochastic.SignalLineValues);
            Assert.Equal(2, Strokes(ctx, UIColor.Red).Single().Points.Length);
            Assert.Single(Strokes(ctx, UIColor.Green).Single().Points);
        }

        [Theory]
        [InlineData("Stochastic")]
        [InlineData("RSI")]
        public void HiddenIndicatorDrawsNoLines(string kind)
        {
            FTTechnicalIndicator indicator = kind == "RSI"
                ? new FTRSIIndicator { Period = 2, UpperLineColor = UIColor.Red, LowerLineColor = UIColor.Red }
                : new FTStochasticIndicator { Period = 3, KPeriod = 2, DPeriod = 2, PeriodLineColor = UIColor.Red, UpperLineColor = UIColor.Red, LowerLineColor = UIColor.Red };
            indicator.SignalLineColor = UIColor.Red;
            Indicate(Bars(Closes), indicator, out var chart);
            // The first render draws the indicator, so the next render shows the effect of hiding
            // it.
            UIHost.Render(chart);

            // Every line uses red, so any leftover line, guide or signal, would be caught.
            indicator.Visible = false;

            Assert.Empty(Strokes(UIHost.Render(chart), UIColor.Red));
        }

        [Fact]
        public void TransposedIndicatorsPlotValuesAcrossAndBarsDown()
        {
            var ema = Indicate(Bars(Closes), new FTEMAIndicator { Period = 3, SignalLineColor = UIColor.Red }, out var chart);
            var macd = Indicate(Bars(Closes), new FTMACDIndicator { ShortPeriod = 2, LongPeriod = 3, Trigger = 2, MACDType = BriteZoMACDType.Histogram, HistogramColor = UIColor.White }, out var macdChart);
            // Both charts' series and indicators are transposed together, so the axes swap for all
            // of them.
            foreach (var series in new FTCartesianSeries[] { (FTCartesianSeries)chart.Series[0], ema, (FTCartesianSeries)macdChart.Series[0], macd })
                series.IsTransposed = true;

            var line = Strokes(UIHost.Render(chart), UIColor.Red).Single();
            var bars = Fills(UIHost.Render(macdChart), UIColor.White, "FillRect");

            var clip = chart.SeriesClipRect;
            // Transposed, the value maps along the secondary axis horizontally and the first EMA's
            // X of 2 maps along the primary axis vertically.
            Near(new CGPoint(clip.X + chart.SecondaryAxis.ValueToPoint(ema.YPoints[0]), clip.Y + chart.PrimaryAxis.ValueToPoint(2)), line.Points[0]);
            Assert.Equal(5, bars.Count);
            // Histogram bars now run along the other axis, so each is taller than it is wide yet
            // shorter than a fifth of the plot height.
            Assert.All(bars, bar => Assert.True(bar.Rect.Height > bar.Rect.Width && bar.Rect.Height < clip.Height / 5, "bar " + bar.Rect));
        }

        [Fact]
        public void LinearTrendlineThroughDoublingPointsDrawsYEqualsTwoX()
        {
            var trendline = new BriteZoTrendline { LineColor = UIColor.Red };
            // A trendline of the default type is checked here against points lying on y = 2x.
            var series = new FTScatterSeries { Color = UIColor.White, Trendlines = new ChartTrendlineCollection { trendline } };
            var chart = XyChart(series, (1, 2), (2, 4), (3, 6));

            var ctx = UIHost.Render(chart);

            var line = Strokes(ctx, UIColor.Red).Single();
            // The line runs from the first data point to the last.
            Near(At(chart, 1, 2), line.Points.First());
            Near(At(chart, 3, 6), line.Points.Last());
        }

        [Theory]
        [InlineData(FTTrendlineType.Exponential, new[] { 2, 0.5 })]
        [InlineData(FTTrendlineType.Power, new[] { 3, 2.0 })]
        [InlineData(FTTrendlineType.Logarithmic, new[] { 1, 2.0 })]
        [InlineData(FTTrendlineType.Polynomial, new[] { 1, 2.0, 3 })]
        public void CurvedTrendlinesRecoverTheFunctionTheirPointsCameFrom(FTTrendlineType type, double[] coefficients)
        {
            double a = coefficients[0], b = coefficients[1];
            Func<double, double> f = type switch
            {
                FTTrendlineType.Exponential => x => a * Math.Exp(b * x),
                FTTrendlineType.Power => x => a * Math.Pow(x, b),
                FTTrendlineType.Logarithmic => x => a + b * Math.Log(x),
                _ => x => a + b * x + coefficients[2] * x * x,
            };
            var trendline = new BriteZoTrendline { Type = type, LineColor = UIColor.Red };
            var series = new FTScatterSeries { Trendlines = new ChartTrendlineCollection { trendline } };
            // Samples the function at x = 1..5, so an exact fit gives back the coefficients it was
            // built from.
            var chart = XyChart(series, Enumerable.Range(1, 5).Select(x => ((double)x, f(x))).ToArray());

            var ctx = UIHost.Render(chart);

            Equal(coefficients, trendline.Coefficients);
            Assert.NotEmpty(Strokes(ctx, UIColor.Red));
        }

        [Fact]
        public void PolynomialTrendlineWithFewerPointsThanTermsFitsAndDrawsNothing()
        {
            // Order 2 needs three coefficients, but only two points are given.
            var trendline = new BriteZoTrendline { Type = FTTrendlineType.Polynomial, PolynomialOrder = 2, LineColor = UIColor.Red };
            var chart = XyChart(new FTScatterSeries { Trendlines = new ChartTrendlineCollection { trendline } }, (1, 2), (2, 4));

            var ctx = UIHost.Render(chart);

            Assert.Empty(Strokes(ctx, UIColor.Red));
        }

        [Fact]
        public void TapSelectsAColumnInTheSelectionColourAndTellsTheDelegateThenASecondTapDeselects()
        {
            var series = new FTColumnSeries { Color = UIColor.White, SelectedDataPointColor = UIColor.Green, EnableDataPointSelection = true };
            var chart = XyChart(series, (1, 2), (2, 4), (3, 6));
            var recorder = new RecordingDelegate();
            chart.Delegate = recorder;
            UIHost.Render(chart);

            // At(2, 2) lies inside the middle column, which rises to 4.
            UIHost.Tap(chart, At(chart, 2, 2));
            var selected = UIHost.Render(chart);
            UIHost.Tap(chart, At(chart, 2, 2));
            var deselected = UIHost.Render(chart);

            // Selecting goes from -1 to index 1 and the second tap goes back to -1, each as a
            // will/did pair.
            Assert.Equal(new[] { "will -1->1", "did -1->1", "will 1->-1", "did 1->-1" }, recorder.Calls);
            // The selected column is filled in the selection colour and covers the tapped point.
            Assert.True(Fills(selected, UIColor.Green).Single().Rect.Contains(At(chart, 2, 2)));
            Assert.Empty(Fills(deselected, UIColor.Green));
            // After deselection all three columns are back in the series colour.
            Assert.Equal(3, Fills(deselected, UIColor.White).Count);
        }

        [Fact]
        public void DelegateCancellingTheSelectionKeepsTheColumnUnselected()
        {
            var series = new FTColumnSeries { Color = UIColor.White, SelectedDataPointColor = UIColor.Green, EnableDataPointSelection = true };
            var chart = XyChart(series, (1, 2), (2, 4), (3, 6));
            var recorder = new RecordingDelegate { Cancel = true };
            chart.Delegate = recorder;
            UIHost.Render(chart);

            UIHost.Tap(chart, At(chart, 2, 2));

            // A cancelled selection raises only the "will" call and leaves the index at -1.
            Assert.Equal(new[] { "will -1->1" }, recorder.Calls);
            Assert.Equal(-1, series.SelectedDataPointIndex);
            Assert.Empty(Fills(UIHost.Render(chart), UIColor.Green));
        }

        [Fact]
        public void TrackballFollowsTheTouchWithLineMarkerAndLabelAndHidesOnLift()
        {
            var chart = XyChart(new FTLineSeries { Color = UIColor.White }, (1, 2.2), (2, 4.4), (3, 6.6));
            var trackball = new BriteZoTrackballBehavior();
            trackball.LineStyle.LineColor = UIColor.Red;
            chart.Behaviors.Add(trackball);
            UIHost.Render(chart);

            // X 1.1 is nearest to the first point, whose value 2.2 is labelled.
            UIHost.TouchBegan(chart, At(chart, 1.1, 3));
            var began = UIHost.Render(chart);
            // X 2.9 snaps the trackball to the third point.
            UIHost.TouchMoved(chart, At(chart, 2.9, 3));
            var moved = UIHost.Render(chart);
            UIHost.TouchEnded(chart, At(chart, 2.9, 3));
            var ended = UIHost.Render(chart);

            var plot = chart.SeriesClipRect;
            var line = Strokes(moved, UIColor.Red).Single();
            // The trackball line runs the full plot height at the snapped point's X, not at the
            // touch's X.
            Near(new CGPoint(At(chart, 3, 6.6).X, plot.Top), line.Points.First());
            Near(new CGPoint(At(chart, 3, 6.6).X, plot.Bottom), line.Points.Last());
            // The marker is filled in the series colour and covers the snapped point.
            Assert.Contains(Fills(moved, UIColor.White), c => c.Rect.Contains(At(chart, 3, 6.6)));
            Assert.Contains("2.2", Texts(began));
            Assert.Contains("6.6", Texts(moved));
            // Lifting the finger removes the label and the line.
            Assert.DoesNotContain("6.6", Texts(ended));
            Assert.Empty(Strokes(ended, UIColor.Red));
        }

        [Fact]
        public void TrackballTouchOutsideThePlotAreaShowsNothing()
        {
            var chart = XyChart(new FTLineSeries(), (1, 2.2), (2, 4.4), (3, 6.6));
            var trackball = new BriteZoTrackballBehavior();
            trackball.LineStyle.LineColor = UIColor.Red;
            chart.Behaviors.Add(trackball);
            UIHost.Render(chart);
            UIHost.TouchBegan(chart, At(chart, 2, 4.4));

            // Moving off the right edge of the plot hides the trackball even though the touch
            // began on a point.
            UIHost.TouchMoved(chart, new CGPoint(chart.SeriesClipRect.Right + 5, 5));

            var ctx = UIHost.Render(chart);
            Assert.Empty(Strokes(ctx, UIColor.Red));
            Assert.DoesNotContain("4.4", Texts(ctx));
        }

        /// <summary>
        /// Builds two line series over four weekday categories on a 0..30 value axis, with a
        /// trackball added and an optional delegate.
        /// </summary>
        static Chart Week(BriteZoDelegate listener = null)
        {
            var chart = ChartAxesTests.Chart(new FTCategoryAxis(), new FTNumericalAxis { Minimum = NSNumber.FromDouble(0), Maximum = NSNumber.FromDouble(30) },
                new FTLineSeries { ItemsSource = ChartAxesTests.Points(("Mon", 12.1), ("Tue", 14.2), ("Wed", 21.3), ("Thu", 17.4)), XBindingPath = "X", YBindingPath = "Y" },
                new FTLineSeries { ItemsSource = ChartAxesTests.Points(("Mon", 4.1), ("Tue", 6.2), ("Wed", 9.3), ("Thu", 7.4)), XBindingPath = "X", YBindingPath = "Y" });
            (chart.Frame, chart.Delegate) = (new CGRect(0, 0, 420, 320), listener);
            chart.Behaviors.Add(new BriteZoTrackballBehavior());
            return chart;
        }

        [Fact]
        public void TrackballShowsThePointsNearestTheTouch()
        {
            var chart = Week();
            UIHost.Render(chart);

            // X 1.7 is nearest the third category, index 2, so only its two values are shown.
            UIHost.TouchBegan(chart, At(chart, 1.7, 5));

            var texts = Texts(UIHost.Render(chart));
            Assert.Contains("21.3", texts);
            Assert.Contains("9.3", texts);
            Assert.DoesNotContain("14.2", texts);
        }

        [Fact]
        public void TrackballLabelsTheCategoryUnderItOnTheAxisAsTheDelegateNamesIt()
        {
            var recorder = new RecordingDelegate();
            var chart = Week(recorder);
            chart.PrimaryAxis.TrackballLabelStyle.Visible = true;
            UIHost.Render(chart);

            // X 2.2 also resolves to the category at index 2.
            UIHost.TouchBegan(chart, At(chart, 2.2, 5));

            var ctx = UIHost.Render(chart);
            var label = Fills(ctx, UIColor.Black, "FillRect").Single().Rect;
            // The delegate sees the category text before it is renamed.
            Assert.Equal(new[] { "Wed" }, recorder.Calls);
            // The renamed text is drawn inside the label's background.
            Assert.True(label.Contains(ctx.Commands.Single(c => c.Text == "Day Wed").Rect.Location));
            // The label is centred on the category, not on the touch at 2.2.
            Assert.Equal((double)At(chart, 2, 0).X, (double)label.GetMidX(), 1);
            // The label sits below the plot, on the primary axis.
            Assert.True(label.Y > chart.SeriesClipRect.Bottom);
        }

        [Fact]
        public void LineAnnotationsDrawAtTheirAxisValuesAndLabelThemBesideTheAxes()
        {
            var chart = XyChart(new FTColumnSeries(), (1, 2), (2, 4), (3, 6));
            chart.Annotations.Add(new HorizontalLineAnnotation { Y1 = 4.7, ShowAxisLabel = true, StrokeColor = UIColor.Red });
            chart.Annotations.Add(new VerticalLineAnnotation { X1 = 2.2, ShowAxisLabel = true, StrokeColor = UIColor.Green });

            var ctx = UIHost.Render(chart);

            var plot = chart.SeriesClipRect;
            var horizontal = Strokes(ctx, UIColor.Red).Single();
            // The horizontal line keeps the same Y at 4.7 along its length and spans the whole
            // plot width.
            Assert.All(horizontal.Points, p => Assert.Equal((double)At(chart, 0, 4.7).Y, (double)p.Y, 1));
            Assert.Equal((double)plot.Width, (double)horizontal.Rect.Width, 1);
            var vertical = Strokes(ctx, UIColor.Green).Single();
            // The vertical line stays at X 2.2 and spans the whole plot height.
            Assert.All(vertical.Points, p => Assert.Equal((double)At(chart, 2.2, 0).X, (double)p.X, 1));
            Assert.Equal((double)plot.Height, (double)vertical.Rect.Height, 1);
            var yLabel = ctx.Commands.Single(c => c.Kind == "Text" && c.Text == "4.7").Points[0];
            // The value label sits left of the plot and within 15 points of the line's height.
            Assert.True(yLabel.X < plot.Left && Math.Abs(yLabel.Y - At(chart, 0, 4.7).Y) < 15);
            var xLabel = ctx.Commands.Single(c => c.Kind == "Text" && c.Text == "2.2").Points[0];
            // The category-axis label sits at or below the plot's bottom within 20 points of the
            // line.
            Assert.True(xLabel.Y >= plot.Bottom && Math.Abs(xLabel.X - At(chart, 2.2, 0).X) < 20);
        }

        [Fact]
        public void LineAnnotationsStayUprightWhenTheAxesSwapAndGoBackWhenTheySwapBack()
        {
            var chart = XyChart(new FTColumnSeries(), (1, 2), (2, 4), (3, 6));
            var horizontal = new HorizontalLineAnnotation { Y1 = 4.7, ShowAxisLabel = true, StrokeColor = UIColor.Red };
            // Moving the horizontal line's label inside the plot makes its position change along
            // with the axes.
            horizontal.AxisLabelStyle.LabelsPosition = BriteZoAxisElementPosition.Inside;
            chart.Annotations.Add(horizontal);
            chart.Annotations.Add(new VerticalLineAnnotation { X1 = 2.2, ShowAxisLabel = true, StrokeColor = UIColor.Green });
            // Joins the start points of both axis labels into one string so the layout before and
            // after can be compared.
            Func<CGContext, string> labels = ctx => string.Join(" ", ctx.Commands.Where(c => c.Text == "4.7" || c.Text == "2.2").Select(c => c.Points[0]));
            var before = labels(UIHost.Render(chart));
            var series = (FTCartesianSeries)chart.Series[0];

            series.IsTransposed = true;
            var swapped = Strokes(UIHost.Render(chart), UIColor.Red).Single();
            series.IsTransposed = false;

            // Transposed, the horizontal-value line is drawn with both points at the same X, i.e.
            // vertically.
            Assert.Equal((double)swapped.Points[0].X, (double)swapped.Points[1].X, 1);
            // Swapping back restores the labels exactly where they were first drawn.
            Assert.Equal(before, labels(UIHost.Render(chart)));
        }

        [Fact]
        public void LineAnnotationsInPixelsNeedOnlyTheCoordinatesTheyUse()
        {
            var chart = XyChart(new FTColumnSeries(), (1, 2), (2, 4), (3, 6));
            // The vertical line needs only X1, and its Y1 and Y2 do not shift it; it is drawn at
            // pixel 100.
            chart.Annotations.Add(new VerticalLineAnnotation { CoordinateUnit = ChartCoordinateUnit.Pixels, X1 = 100d, Y1 = 10, Y2 = 200, StrokeColor = UIColor.Green });
            // The horizontal line needs only Y1, and is drawn at pixel 50 whatever its X range.
            chart.Annotations.Add(new HorizontalLineAnnotation { CoordinateUnit = ChartCoordinateUnit.Pixels, X1 = 10d, X2 = 200d, Y1 = 50, StrokeColor = UIColor.Red });

            var ctx = UIHost.Render(chart);

            Assert.All(Strokes(ctx, UIColor.Green).Single().Points, p => Assert.Equal(100, (double)p.X, 1));
            Assert.All(Strokes(ctx, UIColor.Red).Single().Points, p => Assert.Equal(50, (double)p.Y, 1));
        }
    }
}
