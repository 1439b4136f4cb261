/*
 * Turns bound X and Y data into error-bar extents and hands them to a single error-bar segment for
 * drawing. GenerateDataPoints fills YValues together with optional horizontal and vertical error
 * lists, whose order matches the data items. CreateSegments then chooses a spread for each point
 * from the error type: a fixed value, a percentage, a custom per-point value, a standard deviation
 * or a standard error. It applies mode and direction to that spread and builds four aligned left,
 * right, top and bottom lists. Each property setter either redraws only, rebuilds the segments, or
 * rebinds and regenerates the bound lists.
 */
using CoreGraphics;
using Foundation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UIKit;

namespace BriteZo.iOS
{
    public class FTErrorBarSeries : FTXyDataSeries
    {
        #region Private fileds

        private string horizontalErrorPath;

        private string verticalErrorPath;

        private ErrorBarLineStyle horizontalLineStyle;

        private ErrorBarLineStyle verticalLineStyle;

        private ErrorBarCapLineStyle horizontalCapLineStyle;

        private ErrorBarCapLineStyle verticalCapLineStyle;

        private double horizontalErrorValue;

        private double verticalErrorValue;

        /// <summary>
        /// Starts as Both, so unless it is changed CreateSegments fills all four extent lists and
        /// adds no NaN placeholders.
        /// </summary>
        private ErrorBarMode mode = ErrorBarMode.Both;

        private ErrorBarType type;

        private ErrorBarDirection horizontalDirection;

        private ErrorBarDirection verticalDirection;

        #endregion

        #region Properties

        public string HorizontalErrorPath
        {
            get
            {
                return horizontalErrorPath;
            }

            // Changing a path clears and regenerates every bound list through
            // OnBindingPathChanged, which also marks segments for rebuild; setting the same value
            // returns early and skips that work.
            set
            {
                if (horizontalErrorPath == value)
                {
                    return;
                }

                horizontalErrorPath = value;

                UpdateIsLoadingProperties();
                OnBindingPathChanged();
            }
        }

        public string VerticalErrorPath
        {
            get
            {
                return verticalErrorPath;
            }

            set
            {
                if (verticalErrorPath == value)
                {
                    return;
                }

                verticalErrorPath = value;

                UpdateIsLoadingProperties();
                OnBindingPathChanged();
            }
        }

        public ErrorBarLineStyle HorizontalLineStyle
        {
            get
            {
                return horizontalLineStyle;
            }

            // Style changes only need a redraw, so they call InvalidateRender and leave the
            // computed extents and segments in place.
            set
            {
                if (horizontalLineStyle == value)
                {
                    return;
                }

                horizontalLineStyle = value;
                InvalidateRender();
            }
        }

        public ErrorBarLineStyle VerticalLineStyle
        {
            get
            {
                return verticalLineStyle;
            }

            set
            {
                if (verticalLineStyle == value)
                {
                    return;
                }

                verticalLineStyle = value;
                InvalidateRender();
            }
        }

        public ErrorBarCapLineStyle HorizontalCapLineStyle
        {
            get
            {
                return horizontalCapLineStyle;
            }

            set
            {
                if (horizontalCapLineStyle == value)
                {
                    return;
                }

                horizontalCapLineStyle = value;
                InvalidateRender();
            }
        }

        public ErrorBarCapLineStyle VerticalCapLineStyle
        {
            get
            {
                return verticalCapLineStyle;
            }

            set
            {
                if (verticalCapLineStyle == value)
                {
                    return;
                }

                verticalCapLineStyle = value;
                InvalidateRender();
            }
        }

        public double HorizontalErrorValue
        {
            get
            {
                return horizontalErrorValue;
            }

            // Error values feed the extent arithmetic in CreateSegments, so a change sets
            // SegmentsCreated to false and schedules an area update to rebuild the segments rather
            // than just redraw.
            set
            {
                if (horizontalErrorValue == value)
                {
                    return;
                }

                horizontalErrorValue = value;
                SegmentsCreated = false;
                ScheduleUpdateArea();
            }
        }

        public double VerticalErrorValue
        {
            get
            {
                return verticalErrorValue;
            }

            set
            {
                if (verticalErrorValue == value)
                {
                    return;
                }

                verticalErrorValue = value;
                SegmentsCreated = false;
                ScheduleUpdateArea();
            }
        }

        public ErrorBarMode Mode
        {
            get
            {
                return mode;
            }

            set
            {
                if (mode == value)
                {
                    return;
                }

                mode = value;
                SegmentsCreated = false;
                ScheduleUpdateArea();
            }
        }

        public ErrorBarType Type
        {
            get
            {
                return type;
            }

            set
            {
                if (type == value)
                {
                    return;
                }

                // Type also decides whether bars centre on the mean or on each point, so it takes
                // the same rebuild path as the error values.
                type = value;
                SegmentsCreated = false;
                ScheduleUpdateArea();
            }
        }

        public ErrorBarDirection HorizontalDirection
        {
            get
            {
                return horizontalDirection;
            }

            set
            {
                if (horizontalDirection == value)
                {
                    return;
                }

                horizontalDirection = value;
                SegmentsCreated = false;
                ScheduleUpdateArea();
            }
        }

        public ErrorBarDirection VerticalDirection
        {
            get
            {
                return verticalDirection;
            }

            set
            {
                if (verticalDirection == value)
                {
                    return;
                }

                verticalDirection = value;
                SegmentsCreated = false;
                ScheduleUpdateArea();
            }
        }

        /// <summary>
        /// Filled by GenerateDataPoints from the error paths, with entries in the same order as
        /// YValues; read only when Type is Custom, and left empty when the matching path is null.
        /// </summary>
        internal IList<double> HorizontalErrorPathValues { get; set; }

        internal IList<double> VerticalErrorPathValues { get; set; }

        /// <summary>
        /// True for this series, which may bind up to three value paths (Y and two error paths) at
        /// once.
        /// </summary>
        internal override bool IsMultipleYPathRequired
        {
            get
            {
                return true;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The lists start empty rather than null so Custom mode can test Count and the data
        /// handlers can Clear them; the style objects are assigned through their setters.
        /// </summary>
        public FTErrorBarSeries()
        {
            HorizontalErrorPathValues = new List<double>();
            VerticalErrorPathValues = new List<double>();
            HorizontalLineStyle = new ErrorBarLineStyle();
            VerticalLineStyle = new ErrorBarLineStyle();
            HorizontalCapLineStyle = new ErrorBarCapLineStyle();
            VerticalCapLineStyle = new ErrorBarCapLineStyle();
        }

        #endregion

        #region Public Methods
        
        /// <summary>
        /// Adds one entry per data point to each of four lists (left, right, top, bottom), so index
        /// i of every list describes the bar for point i, then wraps them with the raw X and Y
        /// values in one segment.
        /// </summary>
        public override void CreateSegments()
        {
            var xValues = GetXValues();

            // Returns only when there are no X values and no data; the check reads the XValues
            // property, while the loop below uses the local xValues list.
            if (XValues == null && DataCount == 0)
            {
                return;
            }

            // Each result is a two-element array: index 0 is the mean, index 1 is the standard
            // deviation or the standard error depending on Type.
            var standardDevValuesX = CalculateStandardDeviationErrorValue(xValues);
            var standardDevValuesY = CalculateStandardDeviationErrorValue(YValues);
            var topValues = new List<double>();
            var bottomValues = new List<double>();
            var leftValues = new List<double>();
            var rightValues = new List<double>();

            for (var i = 0; i < DataCount; i++)
            {
                double errorValueX, errorValueY;

                // For both statistical types the spread is the same for every point: the standard
                // deviation or standard error of all X values or of all Y values.
                if (Type == ErrorBarType.StandardDeviation || Type == ErrorBarType.StandardErrors)
                {
                    standardDevValuesX = CalculateStandardDeviationErrorValue(xValues);
                    standardDevValuesY = CalculateStandardDeviationErrorValue(YValues);
                    errorValueX = standardDevValuesX[1];
                    errorValueY = standardDevValuesY[1];
                }
                else
                {
                    errorValueX = HorizontalErrorValue;
                    errorValueY = VerticalErrorValue;
                }

                // Percentage scales the spread to each value and overrides the fixed value set
                // just above, e.g. x = 50 with HorizontalErrorValue 10 gives 50 * 0.1 = 5.
                if (Type == ErrorBarType.Percentage)
                {
                    errorValueX = CalculatePercentageErrorBarValue(xValues[i], HorizontalErrorValue);
                    errorValueY = CalculatePercentageErrorBarValue(YValues[i], VerticalErrorValue);
                }
                else if (Type == ErrorBarType.Custom)
                {
                    // Custom takes the i-th bound error value, or 0 when that error path produced
                    // no values, which gives a zero-length bar.
                    errorValueX = HorizontalErrorPathValues.Count > 0 ? HorizontalErrorPathValues[i] : 0;
                    errorValueY = VerticalErrorPathValues.Count > 0 ? VerticalErrorPathValues[i] : 0;
                }

                // Only StandardDeviation centres bars on the mean instead of on the point, so
                // every point gets an identical bar; StandardErrors falls through to the per-point
                // branch below.
                if (Type == ErrorBarType.StandardDeviation)
                {
                    if (Mode == ErrorBarMode.Horizontal)
                    {
                        // NaN fills the unused pair so all four lists stay the same length and
                        // index-aligned with the data.
                        topValues.Add(double.NaN);
                        bottomValues.Add(double.NaN);
                        // Plus draws from the centre outward only, Minus only inward, and any
                        // other direction both ways, e.g. mean 10 with spread 2 gives 10..12,
                        // 8..10 or 8..12.
                        if (HorizontalDirection == ErrorBarDirection.Plus)
                        {
                            leftValues.Add(standardDevValuesX[0]);
                            rightValues.Add(standardDevValuesX[0] + errorValueX);
                        }
                        else if (HorizontalDirection == ErrorBarDirection.Minus)
                        {
                            leftValues.Add(standardDevValuesX[0] - errorValueX);
                            rightValues.Add(standardDevValuesX[0]);
                        }
                        else
                        {
                            leftValues.Add(standardDevValuesX[0] - errorValueX);
                            rightValues.Add(standardDevValuesX[0] + errorValueX);
                        }
                    }
                    else if (Mode == ErrorBarMode.Vertical)
                    {
                        leftValues.Add(double.NaN);
                        rightValues.Add(double.NaN);
                        if (VerticalDirection == ErrorBarDirection.Plus)
                        {
                            topValues.Add(standardDevValuesY[0] + errorValueY);
                            bottomValues.Add(standardDevValuesY[0]);
                        }
                        else if (VerticalDirection == ErrorBarDirection.Minus)
                        {
                            topValues.Add(standardDevValuesY[0]);
                            bottomValues.Add(standardDevValuesY[0] - errorValueY);
                        }
                        else
                        {
                            topValues.Add(standardDevValuesY[0] + errorValueY);
                            bottomValues.Add(standardDevValuesY[0] - errorValueY);
                        }
                    }
                    else
                    {
                        // In Both mode no NaN is added; the horizontal and the vertical extents
                        // are both computed for the same point.
                        if (HorizontalDirection == ErrorBarDirection.Plus)
                        {
                            leftValues.Add(standardDevValuesX[0]);
                            rightValues.Add(standardDevValuesX[0] + errorValueX);
                        }
                        else if (HorizontalDirection == ErrorBarDirection.Minus)
                        {
                            leftValues.Add(standardDevValuesX[0] - errorValueX);
                            rightValues.Add(standardDevValuesX[0]);
                        }
                        else
                        {
                            leftValues.Add(standardDevValuesX[0] - errorValueX);
                            rightValues.Add(standardDevValuesX[0] + errorValueX);
                        }

                        if (VerticalDirection == ErrorBarDirection.Plus)
                        {
                            topValues.Add(standardDevValuesY[0] + errorValueY);
                            bottomValues.Add(standardDevValuesY[0]);
                        }
                        else if (VerticalDirection == ErrorBarDirection.Minus)
                        {
                            topValues.Add(standardDevValuesY[0]);
                            bottomValues.Add(standardDevValuesY[0] - errorValueY);
                        }
                        else
                        {
                            topValues.Add(standardDevValuesY[0] + errorValueY);
                            bottomValues.Add(standardDevValuesY[0] - errorValueY);
                        }
                    }
                }
                else
                {
                    // Fixed, Percentage, Custom and StandardErrors bars all bracket the point
                    // itself, using the spread chosen above.
                    if (Mode == ErrorBarMode.Horizontal)
                    {
                        topValues.Add(double.NaN);
                        bottomValues.Add(double.NaN);
                        if (HorizontalDirection == ErrorBarDirection.Plus)
                        {
                            leftValues.Add(xValues[i]);
                            rightValues.Add(xValues[i] + errorValueX);
                        }
                        else if (HorizontalDirection == ErrorBarDirection.Minus)
                        {
                            leftValues.Add(xValues[i] - errorValueX);
                            rightValues.Add(xValues[i]);
                        }
                        else
                        {
                            leftValues.Add(xValues[i] - errorValueX);
                            rightValues.Add(xValues[i] + errorValueX);
                        }
                    }
                    else if (Mode == ErrorBarMode.Vertical)
                    {
                        leftValues.Add(double.NaN);
                        rightValues.Add(double.NaN);
                        if (VerticalDirection == ErrorBarDirection.Plus)
                        {
                            // Vertical Plus runs from the point upward, e.g. y = 20 with spread 3
                            // gives top 23 and bottom 20; Minus would give 20 and 17.
                            topValues.Add(YValues[i] + errorValueY);
                            bottomValues.Add(YValues[i]);
                        }
                        else if (VerticalDirection == ErrorBarDirection.Minus)
                        {
                            topValues.Add(YValues[i]);
                            bottomValues.Add(YValues[i] - errorValueY);
                        }
                        else
                        {
                            topValues.Add(YValues[i] + errorValueY);
                            bottomValues.Add(YValues[i] - errorValueY);
                        }
                    }
                    else
                    {
                        if (HorizontalDirection == ErrorBarDirection.Plus)
                        {
                            leftValues.Add(xValues[i]);
                            rightValues.Add(xValues[i] + errorValueX);
                        }
                        else if (HorizontalDirection == ErrorBarDirection.Minus)
                        {
                            leftValues.Add(xValues[i] - errorValueX);
                            rightValues.Add(xValues[i]);
                        }
                        else
                        {
                            leftValues.Add(xValues[i] - errorValueX);
                            rightValues.Add(xValues[i] + errorValueX);
                        }

                        if (VerticalDirection == ErrorBarDirection.Plus)
                        {
                            topValues.Add(YValues[i] + errorValueY);
                            bottomValues.Add(YValues[i]);
                        }
                        else if (VerticalDirection == ErrorBarDirection.Minus)
                        {
                            topValues.Add(YValues[i]);
                            bottomValues.Add(YValues[i] - errorValueY);
                        }
                        else
                        {
                            topValues.Add(YValues[i] + errorValueY);
                            bottomValues.Add(YValues[i] - errorValueY);
                        }
                    }
                }
            }

            // All points share this one segment, which matches IsIndividualSegment returning
            // false.
            FTErrorBarSegment errorBarSegment = (FTErrorBarSegment)CreateSegment();
            errorBarSegment.Series = this;
            errorBarSegment.SetData(xValues, YValues, leftValues, rightValues, topValues,bottomValues);
            Segments.Add(errorBarSegment);

            // Trendline segments are created only after the error-bar segment has been added.
            this.CreateTrendlineSegments();
        }

        protected override BriteZoSegment CreateSegment()
        {
            return new FTErrorBarSegment();
        }

        #endregion

        #region Data and Data Points

        internal override void OnDataSourceChanged(object oldValue, object newValue)
        {
            // Old bound values are cleared first so regeneration starts from empty lists for the
            // new source.
            HorizontalErrorPathValues.Clear();
            VerticalErrorPathValues.Clear();
            YValues.Clear();

            GenerateDataPoints();
        }

        internal override void GenerateDataPoints()
        {
            // The most complete path combination wins; each path array is matched by position with
            // its target list, so their orders must agree. Without YBindingPath nothing is
            // generated.
            if (YBindingPath != null && HorizontalErrorPath != null && VerticalErrorPath != null)
            {
                GeneratePoints(
                    new[] { YBindingPath, HorizontalErrorPath, VerticalErrorPath },
                    new[] { YValues, HorizontalErrorPathValues, VerticalErrorPathValues }
                );
            }
            else if (YBindingPath != null && HorizontalErrorPath != null)
            {
                GeneratePoints(new[] { YBindingPath, HorizontalErrorPath }, new[] { YValues, HorizontalErrorPathValues });
            }
            else if (YBindingPath != null && VerticalErrorPath != null)
            {
                GeneratePoints(new[] { YBindingPath, VerticalErrorPath }, new[] { YValues, VerticalErrorPathValues });
            }
            else if (YBindingPath != null)
            {
                GeneratePoints(new[] { YBindingPath }, new[] { YValues });
            }
        }

        protected override void OnBindingPathChanged()
        {
            // ResetData runs before the lists are cleared and refilled; SegmentsCreated then
            // forces CreateSegments to rebuild from the new values on the scheduled update.
            ResetData();
            HorizontalErrorPathValues.Clear();
            VerticalErrorPathValues.Clear();
            YValues.Clear();
            GenerateDataPoints();
            SegmentsCreated = false;
            this.ScheduleUpdateArea();
        }

        #endregion

        #region Implementation


        /// <summary>
        /// Returns { mean, spread } for a list using the sample standard deviation (n - 1 divisor);
        /// the spread is the standard error for every Type other than StandardDeviation.
        /// </summary>
        private double[] CalculateStandardDeviationErrorValue(IList<double> values)
        {
            // An empty list gives 0 / 0, so the mean is NaN.
            var mean = values.Sum() / values.Count;
            List<double> residuals = new List<double>();
            List<double> powerOfResiduals = new List<double>();
            double[] calculatedValues = new double[2];

            for (var i = 0; i < values.Count; i++)
            {
                residuals.Add(values[i] - mean);
                powerOfResiduals.Add(residuals[i] * residuals[i]);
            }

            var sumOfResiduals = powerOfResiduals.Sum(x => x);
            // Example: values 2, 4, 6 give mean 4, squared residuals 4, 0, 4, sum 8, and 8 / 2 =
            // 4, so stdDev is 2. A single value divides 0 by 0 and yields NaN.
            var degreeOfFreedom = values.Count - 1;
            var stdDev = Math.Sqrt(sumOfResiduals / degreeOfFreedom);
            // Standard error divides by the square root of the series' DataCount, not of
            // values.Count; e.g. stdDev 2 with 4 points gives 1.
            var stdError = stdDev / Math.Sqrt(this.DataCount);

            calculatedValues[0] = mean;
            calculatedValues[1] = Type == ErrorBarType.StandardDeviation ? stdDev : stdError;

            return calculatedValues;
        }

        private static double CalculatePercentageErrorBarValue(double value, double errorValue)
        {
            // Returns errorValue percent of value, e.g. 200 at 5 gives 10; negative values give
            // negative spreads.
            return value * (errorValue / 100.0d);
        }

        #endregion
        #region Virtual Methods
        /// <summary>
        /// Left empty, so this series adds no data marker labels.
        /// </summary>
        internal override void CreateDataMarkerLabels()
        {
            
        }

        /// <summary>
        /// False because CreateSegments draws every point through one shared segment.
        /// </summary>
        internal override bool IsIndividualSegment()
        {
            return false;
        }

        #endregion
    }
}
