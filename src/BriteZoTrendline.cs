/*
 * Fits a least-squares trend curve to an XY series and turns it into line segments spanning the
 * data's X range. The exponential and power fits log-transform the data, fit a straight line, then
 * exponentiate the intercept. The logarithmic fit logs x only. The Type and PolynomialOrder
 * setters only ask the chart to schedule an area update. Coefficients and Segments change only
 * when CreateSegments runs. GetValue then evaluates the stored coefficients for the current Type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// A line fitted by least squares to the points of its series and drawn over them: linear y = a + bx,
    /// exponential y = a e^(bx), power y = a x^b, logarithmic y = a + b ln x, or polynomial of
    /// PolynomialOrder. The exponential and power fits take only points with y above 0 (and the power and
    /// logarithmic fits only x above 0).
    /// </summary>
    public class BriteZoTrendline
    {
        /// <summary>
        /// Number of chords for curved fits; over X 0..10 each chord is 0.5 wide.
        /// </summary>
        const int CurveSteps = 20;

        FTTrendlineType type;

        /// <summary>
        /// Defaults to a quadratic; the setter never lets it fall below 1.
        /// </summary>
        int polynomialOrder = 2;

        bool visible = true;

        public BriteZoTrendline()
        {
            Segments = new List<BriteZoSegment>();
        }

        public FTTrendlineType Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
                // Stores the type and requests a chart update; the fit itself happens in
                // CreateSegments.
                Refit();
            }
        }

        public int PolynomialOrder
        {
            get
            {
                return polynomialOrder;
            }
            set
            {
                // Zero or negative orders become 1, a straight-line fit.
                polynomialOrder = Math.Max(1, value);
                Refit();
            }
        }

        public string Label { get; set; } = "Trendline";

        public bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                visible = value;
                // Visibility needs only a redraw, not a refit; it does nothing until the trendline
                // is attached to a series.
                Series?.InvalidateRender();
            }
        }

        public bool VisibilityOnLegend { get; set; } = true;

        public UIColor LineColor { get; set; } = UIColor.Black;

        public float LineWidth { get; set; } = 1;

        public NSArray Dashes { get; set; }

        public BriteZoLegendIcon LegendIcon { get; set; } = BriteZoLegendIcon.SeriesType;

        /// <summary>
        /// The coefficients of the last fit, lowest power first (a, b for the two-term fits).
        /// </summary>
        internal double[] Coefficients { get; private set; }

        internal FTCartesianSeries Series { get; set; }

        internal ChartLegendItem LegendItem { get; set; }

        internal List<BriteZoSegment> Segments { get; }

        /// <summary>
        /// The fitted value at x.
        /// </summary>
        internal double GetValue(double x)
        {
            // NaN before any fit, or after a fit that returned null.
            if (Coefficients == null)
            {
                return double.NaN;
            }

            double a = Coefficients[0];
            double b = Coefficients.Length > 1 ? Coefficients[1] : 0;
            switch (Type)
            {
                case FTTrendlineType.Exponential:
                    return a * Math.Exp(b * x);
                case FTTrendlineType.Power:
                    return a * Math.Pow(x, b);
                case FTTrendlineType.Logarithmic:
                    return a + b * Math.Log(x);
                default:
                    // The coefficient index is its power: [1, 2, 3] at x = 2 gives 1 + 4 + 12 =
                    // 17. Linear fits also land here.
                    return Coefficients.Select((c, power) => c * Math.Pow(x, power)).Sum();
            }
        }

        internal void ClearSegments()
        {
            Segments.Clear();
        }

        /// <summary>
        /// Lays the segments out again on the series' axes.
        /// </summary>
        internal void Invalidate()
        {
            Segments.ForEach(segment => segment.OnLayout());
        }

        private void Refit()
        {
            // Both hops are null-conditional, so this is a no-op while the trendline is
            // unattached.
            Series?.Chart?.ScheduleUpdateArea();
        }

        /// <summary>
        /// Fits the line to the series' points and gives it line segments across their X range.
        /// </summary>
        internal void CreateSegments()
        {
            Segments.Clear();
            // Only FTXyDataSeries data is read; any other series leaves the trendline without
            // segments.
            var series = Series as FTXyDataSeries;
            List<double> xValues = series?.GetXValues();
            if (xValues == null || series.YValues == null)
            {
                return;
            }

            // Zip pairs values by index and stops at the shorter list; pairs with NaN in either
            // coordinate are dropped.
            var points = xValues.Zip(series.YValues, (x, y) => (x, y)).Where(p => !double.IsNaN(p.x) && !double.IsNaN(p.y)).ToList();
            Coefficients = Fit(points);
            if (Coefficients == null)
            {
                return;
            }

            // The span covers every non-NaN point, including those the exponential, power or
            // logarithmic filters left out of the fit.
            double start = points.Min(p => p.x);
            double end = points.Max(p => p.x);
            // A linear fit is exact as one straight segment; curves are approximated by chords.
            int steps = Type == FTTrendlineType.Linear ? 1 : CurveSteps;
            for (int i = 0; i < steps; i++)
            {
                // With start 0, end 10 and 20 steps, i = 3 gives 1.5 to 2.0; neighbouring chords
                // share endpoints.
                double x1 = start + (end - start) * i / steps;
                double x2 = start + (end - start) * (i + 1) / steps;
                // Colour and width are copied now, so later LineColor or LineWidth changes show
                // only after segments are rebuilt.
                var segment = new FTLineSegment { Series = series, Trendline = this, Color = LineColor, StrokeColor = LineColor, StrokeWidth = LineWidth };
                segment.Paint = new ChartSegmentPaint(segment);
                segment.SetData(new[] { x1, GetValue(x1), x2, GetValue(x2) });
                Segments.Add(segment);
            }
        }

        double[] Fit(List<(double x, double y)> points)
        {
            switch (Type)
            {
                case FTTrendlineType.Exponential:
                    // ln y = ln a + b x is linear in x. Points (0, 1) and (1, e) become (0, 0) and
                    // (1, 1), giving intercept 0 and b = 1, so a = e^0 = 1.
                    return Exponentiate(Polynomial(points.Where(p => p.y > 0).Select(p => (p.x, Math.Log(p.y))).ToList(), 1));
                case FTTrendlineType.Power:
                    // ln y = ln a + b ln x, fitted as a line through (ln x, ln y).
                    return Exponentiate(Polynomial(points.Where(p => p.x > 0 && p.y > 0).Select(p => (Math.Log(p.x), Math.Log(p.y))).ToList(), 1));
                case FTTrendlineType.Logarithmic:
                    // y is already linear in ln x, so no back-transform is needed.
                    return Polynomial(points.Where(p => p.x > 0).Select(p => (Math.Log(p.x), p.y)).ToList(), 1);
                case FTTrendlineType.Polynomial:
                    return Polynomial(points, PolynomialOrder);
                default:
                    return Polynomial(points, 1);
            }
        }

        static double[] Exponentiate(double[] coefficients)
        {
            // Only the intercept is exponentiated; the slope b is kept as fitted. A failed fit
            // stays null.
            return coefficients == null ? null : new[] { Math.Exp(coefficients[0]), coefficients[1] };
        }

        /// <summary>
        /// The least-squares polynomial of the order through the points, solving the normal equations by
        /// Gaussian elimination; null when there are too few points.
        /// </summary>
        static double[] Polynomial(List<(double x, double y)> points, int order)
        {
            // n unknowns need at least n points; a quadratic needs 3.
            int n = order + 1;
            if (points.Count < n)
            {
                return null;
            }

            var matrix = new double[n, n + 1];
            for (int row = 0; row < n; row++)
            {
                for (int column = 0; column < n; column++)
                {
                    // Normal equations: cell (row, column) is the sum of x^(row+column), and the
                    // right side is the sum of y·x^row. For points (0, 1) and (1, 3) this gives
                    // [[2, 1], [1, 1]] with right side [4, 3], so a = 1 and b = 2.
                    matrix[row, column] = points.Sum(p => Math.Pow(p.x, row + column));
                }

                matrix[row, n] = points.Sum(p => p.y * Math.Pow(p.x, row));
            }

            for (int pivot = 0; pivot < n; pivot++)
            {
                // Partial pivoting picks the row at or below the pivot with the largest absolute
                // entry in this column, which limits rounding error.
                int best = Enumerable.Range(pivot, n - pivot).OrderByDescending(r => Math.Abs(matrix[r, pivot])).First();
                // A near-zero pivot means the system is singular, for example when every point
                // shares one x, and the fit fails.
                if (Math.Abs(matrix[best, pivot]) < 1e-12)
                {
                    return null;
                }

                for (int column = 0; column <= n; column++)
                {
                    (matrix[pivot, column], matrix[best, column]) = (matrix[best, column], matrix[pivot, column]);
                }

                // Gauss-Jordan elimination clears the column in every other row, so the matrix
                // ends diagonal. Columns before the pivot are already zero in the pivot row.
                for (int row = 0; row < n; row++)
                {
                    if (row == pivot)
                    {
                        continue;
                    }

                    double factor = matrix[row, pivot] / matrix[pivot, pivot];
                    for (int column = pivot; column <= n; column++)
                    {
                        matrix[row, column] -= factor * matrix[pivot, column];
                    }
                }
            }

            // Each unknown is its right side divided by its diagonal entry, lowest power first, as
            // GetValue expects.
            return Enumerable.Range(0, n).Select(row => matrix[row, n] / matrix[row, row]).ToArray();
        }
    }
}
