using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using Foundation;
using UIKit;

using Color = UIKit.UIColor;

namespace BriteZo.iOS;

/// <summary>
/// Represents a <see cref="FTBoxAndWhiskerSeries"/> chart type.
/// </summary>
public class FTBoxAndWhiskerSeries : FTXyDataSeries
{
	#region Fields

	/// <summary>
	/// Specifies the percentile value.
	/// </summary>
	private double percentile = 0.25;

	/// <summary>
	/// Gets or sets a value that indicates the shape of the symbol in a series.
	/// </summary>
	private ChartSymbolType symbolType = ChartSymbolType.Ellipse;

	/// <summary>
	/// Specifies the stroke.
	/// </summary>
	private Color strokeColor = ChartColor.CreateEmtpy();

	/// <summary>
	/// Specifies the width.
	/// </summary>
	private double width = 0.8;

	/// <summary>
	/// Specifies the show outlier.
	/// </summary>
	private bool showOutlier = true;

	/// <summary>
	/// Specifies the box plot mode.
	/// </summary>
	private BoxPlotMode boxPlotMode;

	/// <summary>
	/// Specifies the show median.
	/// </summary>
	private bool showMedian;

	/// <summary>
	/// Specifies the spacing.
	/// </summary>
	private double spacing ;

	/// <summary>
	/// Specifies whether the current value list has an even count.
	/// </summary>
#pragma warning disable IDE0044 // Add readonly modifier
	private bool isEvenList;
#pragma warning restore IDE0044 // Add readonly modifier

	/// <summary>
	/// Localized captions, read once in the constructor and used for the tooltip lines.
	/// </summary>
	string? localizedMaximumLabelFormat;
	string? localizedMinimumLabelFormat;
	string? localizedUpperQuartileLabelFormat;
	string? localizedLowerQuartileLabelFormat;
	string? localizeMedianLabelFormat;

    #endregion
    #region Properties

    /// <summary>
    /// Gets or sets the value that specifies the percentile value to get the mean range and percentile value.
    /// </summary>
    /// <value> The double value that specifies the percentile value.</value>
    /// <remarks>
    /// The value of percentile ranges between 0 to 1. The default value is 0.25.
    /// </remarks>
    public double Percentile
    {
		get { return this.percentile; }
		set
		{
			if (this.percentile == value)
			{
				return;
			}
			this.percentile = value;
		}
	}

	/// <summary>
	/// Gets or sets the value that determines the method that used to calculate the median, upper, and lower quartile values. 
	/// </summary>
	/// <value>The <see cref="BoxPlotMode"/> value that represents the method used to calculate the median, upper, and lower quartile values.</value>
	/// <remarks>
	/// <para>
	/// You can decide how the median, upper, and lower quartile values should be computed using this property.
	/// If the BoxPlotMode is set to Exclusive , the median, upper, and lower quartile will be calculated by the Exclusive method on all modes. 
	/// If sit is set to Inclusive , the median, upper, and lower quartile will be calculated by the Inclusive method on all modes. 
	/// If it is set to Normal , the median values will be calculated through it’s ordinary method, the upper and lower quartiles will be calculated by the Inclusive method on Exclusive mode, 
	/// and the upper and lower quartiles will be calculated by the Exclusive method on Inclusive mode.
	/// The default value is <see cref="BoxPlotMode"/>.<see cref="BoxPlotMode.Exclusive"/>
	/// </para>
	/// </remarks>
	public BoxPlotMode BoxPlotMode
	{
		get { return this.boxPlotMode; }
		set
		{
			if (this.boxPlotMode == value)
			{
				return;
			}

			this.boxPlotMode = value;
			// The quartile method changes every computed value, so segments and labels are rebuilt
			// rather than just redrawn.
			SegmentsCreated = false;
			ScheduleUpdateArea();
            InvalidateRender();
		}
	}

	/// <summary>
	/// Gets or sets a value that indicates the shape of the symbol in a series.
	/// </summary>
	/// <value>
	/// A<see cref="ChartSymbolType"/> that specifies the symbol type of a series.
	/// </value>
	/// <remarks>
	/// <para>Symbol type can be changed by using the SymbolType property.</para>
	/// <para>By default <see cref="ChartSymbolType.Ellipse"/>.</para>
    /// </remarks>
    public ChartSymbolType SymbolType
    {
		get => this.symbolType;
		set
        {
			if (this.symbolType == value)
			{
				return;
			}
			this.symbolType = value;
			SegmentsCreated = false;
			ScheduleUpdateArea();
            InvalidateRender();
        }
	}

	/// <summary>
	/// Gets or sets the value that indicates whether the median symbol should be rendered or not.
	/// </summary>
	/// <value>
	/// It can has a value <b>true</b> shows the median symbol; otherwise <b>false</b> does not show the median symbol.
	/// </value>
	/// <remarks>
	/// To set the ShowMedian in series level, you have to get suspend property value by datapoints level.
	/// </remarks>
	public bool ShowMedian
	{
		get { return this.showMedian; }
		set
		{
			if (this.showMedian == value)
			{
				return;
			}

			this.showMedian = value;
            // The median symbol does not change any computed value, so a redraw is enough.
            InvalidateRender();
		}
	}

	/// <summary>
	/// Gets or sets the double value that determines the spacing between the series.
	/// </summary>
	/// <value>
	/// It can be a double value; the default is 0.
	/// </value>
	/// <remarks>
	/// <para>
	/// The value of spacing ranges from 0 to 1; 0 represents no space, and 1 represents maximum space.
	/// </para>
	/// <para>
	/// To set the Spacing in series level, you have to get suspend property value by datapoints level.
	/// </para> 
	/// </remarks>
	public double Spacing
	{
		get { return this.spacing; }
		set
		{
			if (this.spacing == value)
			{
				return;
			}

			this.spacing = value;
			// Spacing affects the side-by-side slot offsets of all such series, not only this one.
			UpdateSbsSeries();
		}
	}

	/// <summary>
	/// Gets or sets the color of the stroke of the series.
	/// </summary>
	/// <value>
	/// The color that defines the stroke. The default value is an empty color.
	/// </value>
	/// <remarks>
	/// To set the StrokeColor in series level, you have to get suspend property value by datapoints level.
	/// </remarks>
	/// <example>
	/// <code language="C#">
	/// <![CDATA[
	/// //Create a FTBoxAndWhiskerSeries instance.
	/// FTBoxAndWhiskerSeries series = new FTBoxAndWhiskerSeries();
	/// series.StrokeColor = {StrokeColor };
	/// ]]>
	/// </code>
	/// <code lang="VB.NET">
	/// <![CDATA[
	/// 'Create a FTBoxAndWhiskerSeries instance.
	/// Dim series As FTBoxAndWhiskerSeries
	/// series.StrokeColor = { StrokeColor }
	/// ]]>
	/// </code>
	/// </example>
	public UIColor StrokeColor
	{
		get { return this.strokeColor; }
		set
		{
			if (this.strokeColor == value)
			{
				return;
			}

			this.strokeColor = value;
			// Pushes the colour to existing segments before the redraw.
			UpdateStrokeColor();
            InvalidateRender();
        }
	}

	/// <summary>
	/// Gets or sets the double value that determines the width of the series.
	/// </summary>
	/// <value>
	/// It can be a double value; the default is 0.8.
	/// </value>
	/// <remarks>
	/// <para>
	/// The value of width ranges from 0 to 1; 0 represents zero width of the series, 
	/// and 1 represents that the width of the series touches the other series.
	/// </para>
	/// <para>
	/// To set the Width in series level, you have to get suspend property value by datapoints level.
	/// </para>
	/// </remarks>
	/// <example>
	/// <code language="C#">
	/// <![CDATA[
	/// //Create a FTBoxAndWhiskerSeries instance.
	/// FTBoxAndWhiskerSeries series = new FTBoxAndWhiskerSeries();
	/// series.Width = 0.8;
	/// ]]>
	/// </code>
	/// <code lang="VB.NET">
	/// <![CDATA[
	/// 'Create a FTBoxAndWhiskerSeries instance.
	/// Dim series As FTBoxAndWhiskerSeries
	/// series.Width = 0.8
	/// ]]>
	/// </code>
	/// </example>
	public double Width
	{
		get { return this.width; }
		set
		{
			if (this.width == value)
			{
				return;
			}

			this.width = value;
			UpdateSbsSeries();
		}
	}

	/// <summary>
	/// Gets or sets the value that allows to highlight the outliers that is outside maximum or minimum value of series on the plot area.
	/// </summary>
	/// <value>
	/// It can be either true or false; by default it is true.
	/// </value>
	/// <remarks>
	/// To set the ShowOutlier in series level, you have to get suspend property value by datapoints level.
	/// </remarks>
	public bool ShowOutlier
	{
		get { return this.showOutlier; }
		set
		{
			if (this.showOutlier == value)
			{
				return;
			}

			this.showOutlier = value;
			// Toggling outliers changes the whisker ends and the outlier value, so segments are
			// rebuilt.
			SegmentsCreated = false;
			ScheduleUpdateArea();
            InvalidateRender();
        }
	}

	/// <summary>
	/// Gets or sets a value indicating whether the outlier is touched.
	/// </summary>
	/// <value><c>true</c> if this instance is outlier touch; otherwise, <c>false</c>.</value>
	internal bool IsOutlierTouch { get; set; }

	/// <summary>
	/// Gets or sets the value of Y collection.
	/// </summary>
	/// <value>
	/// The list contains the minimum values.
	/// </value>
	internal IList<double>? MinimumValues { get; set; }

	/// <summary>
	/// Gets or sets the value of Y collection.
	/// </summary>
	/// <value>
	/// The list contains the maximum values.
	/// </value>
	internal IList<double>? MaximumValues { get; set; }

	/// <summary>
	/// Gets or sets the value of Y collection.
	/// </summary>
	/// <value>
	/// The list contains the upper quartile values.
	/// </value>
	internal IList<double>? UpperQuartileValues { get; set; }

	/// <summary>
	/// Gets or sets the value of Y collection.
	/// </summary>
	/// <value>
	/// The list contains the lower quartile values.
	/// </value>
	internal IList<double>? LowerQuartileValues { get; set; }

	/// <summary>
	/// Gets or sets the value of Y collection.
	/// </summary>
	/// <value>
	/// The list contains the median values.
	/// </value>
	internal IList<double>? MedianValues { get; set; }

	/// <summary>
	/// Gets or sets the value of Y collection.
	/// </summary>
	/// <value>
	/// The list contains the outlier values.
	/// </value>
	internal IList<double>? OutliersValues { get; set; }

    #endregion

    #region Internal Properties
    protected internal List<IList<double>>? YCollection { get; set; }

    /// <summary>
    /// Boxes share each category slot with other side-by-side series through SbsInfo.
    /// </summary>
    internal override bool IsSideBySide => true;

    #endregion
    #region Constructor


    /// <summary>
    /// Initializes a new instance of the <see cref="FTBoxAndWhiskerSeries"/> class.
    /// </summary>
    public FTBoxAndWhiskerSeries()
    {
        this.localizedMaximumLabelFormat = BriteZoResources.Maximum;
		this.localizedMinimumLabelFormat = BriteZoResources.Minimum;
		this.localizedUpperQuartileLabelFormat = BriteZoResources.Q3;
		this.localizedLowerQuartileLabelFormat = BriteZoResources.Q1;
		this.localizeMedianLabelFormat = BriteZoResources.Median;
    }

	/// <summary>
	/// Any data source change goes through the same full rebuild as a binding path change.
	/// </summary>
	internal override void OnDataSourceChanged(object? oldValue, object? newValue) => this.OnBindingPathChanged();

    protected override void OnBindingPathChanged()
    {
        ResetData();
		this.YCollection = [];
        // Without a Y path or a source, the series is left with an empty Y collection.
        if (YBindingPath == null || ItemsSource == null)
        {
			return;
        } 
        GeneratePropertyPoints();
    }

    internal override void GenerateDataPoints()
    {
        this.YCollection!.Clear();
		this.YCollection = [];
		GeneratePropertyPoints();
    }
    #endregion

    #region Overrides

    protected override BriteZoSegment CreateSegment()
    {
        return new FTBoxAndWhiskerSegment() { Series = this };
    }

    internal override double GetActualWidth()
    {
        return this.Width;
    }

    internal override double GetActualSpacing()
    {
        return this.Spacing;
    }

    internal override void SetStrokeColor(BriteZoSegment segment)
    {
        segment.StrokeColor = this.StrokeColor;
    }

    public override void CreateSegments()
    {
		// SbsInfo holds offsets relative to each x value. With Start -0.4 and End 0.4, an x of 2
		// gives a box from 1.6 to 2.4.
		var rectRange = SbsInfo!;
		var left = rectRange.Start;
		var right = rectRange.End;
		var mid = rectRange.Median;
		List<double>? xVals = GetXValues();
		if (this.YCollection == null || this.YCollection.Count == 0)
		{
			return;
		}
		this.MaximumValues = new List<double>();
		this.MinimumValues = new List<double>();
		this.UpperQuartileValues = new List<double>();
		this.LowerQuartileValues = new List<double>();
		this.MedianValues = new List<double>();
		this.OutliersValues = new List<double>();

		for (int i = 0; i < DataCount; i++)
		{
			double average = 0;
			List<double> outliers = new List<double>();
			// NaN entries are dropped and the rest sorted ascending; every quartile helper and
			// GetMinMaxAndOutlier index into this array assuming ascending order.
			var currentCollection = this.YCollection[i].Where(x => !double.IsNaN(x)).ToArray();
			// The average stays 0 for an empty category.
			if (currentCollection.Count() > 0)
			{
				Array.Sort(currentCollection);
				average = currentCollection.Average();
			}

			int count = currentCollection.Length;
			// GetQuartileValues reads this flag to decide where the upper half starts, so it must
			// be set from the current count before the Normal-mode branch runs.
			this.isEvenList = count % 2 == 0;
			double sbsLeft = xVals![i] + left;
			double sbsRight = xVals[i] + right;

			//check for empty collection.
			if (count == 0)
			{
				// An empty category still gets a segment and NaN entries in every value list, so
				// list index i keeps matching Segments[i] and the data index.
				if (i < Segments.Count)
				{
					((FTBoxAndWhiskerSegment)Segments[i]).SetData(new double[] { sbsLeft, sbsRight, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, xVals[i] + mid, double.NaN, i });
				}
				else
				{
					var segment = CreateSegment() as FTBoxAndWhiskerSegment;
					segment!.SetData(new double[] { sbsLeft, sbsRight, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, xVals[i] + mid, double.NaN, i });
					this.MaximumValues.Add(double.NaN);
					this.MinimumValues.Add(double.NaN);
					this.UpperQuartileValues.Add(double.NaN);
					this.LowerQuartileValues.Add(double.NaN);
					this.MedianValues.Add(double.NaN);
					this.OutliersValues.Add(double.NaN);
					Segments.Add(segment);
				}
			}
			else
			{
				double lowerQuartile;
				double upperQuartile;
				double median;
				if (this.BoxPlotMode == BoxPlotMode.Exclusive)
				{
					lowerQuartile = GetExclusiveQuartileValue(currentCollection, count, 0.25);
					upperQuartile = GetExclusiveQuartileValue(currentCollection, count, 0.75);
					median = GetExclusiveQuartileValue(currentCollection, count, 0.5);
				}
				else if (this.BoxPlotMode == BoxPlotMode.Inclusive)
				{
					lowerQuartile = GetInclusiveQuartileValue(currentCollection, count, 0.25);
					upperQuartile = GetInclusiveQuartileValue(currentCollection, count, 0.75);
					median = GetInclusiveQuartileValue(currentCollection, count, 0.5);
				}
				else
				{
					// Normal mode takes the median of the whole set and the quartiles from its
					// halves.
					median = GetMedianValue(currentCollection);
					GetQuartileValues(currentCollection, count, out lowerQuartile, out upperQuartile);
				}

				double minimum;
				double maximum;
				if (ShowOutlier)
				{ 
					GetMinMaxAndOutlier(lowerQuartile, upperQuartile, currentCollection, out minimum, out maximum, outliers);
				}
				else
				{
					// Without outlier detection the whiskers span the full data range.
					minimum = currentCollection.Min();
					maximum = currentCollection.Max();
				}

				// The drawn range is widened to the farthest outlier. With ShowOutlier off the
				// list stays empty, so these equal minimum and maximum.
				double minOutlier2 = minimum;
				double maxOutlier2 = maximum;
				if (outliers.Count > 0)
				{
					minOutlier2 = Math.Min(outliers.Min(), minOutlier2);
					maxOutlier2 = Math.Max(outliers.Max(), maxOutlier2);
				}

				// Existing segments are refreshed in place. The value lists were recreated above
				// and are only appended to when a new segment is created.
				if (i < Segments.Count)
				{
					((FTBoxAndWhiskerSegment)Segments[i]).SetData(new double[] { sbsLeft, sbsRight, minOutlier2, minimum, lowerQuartile, median, upperQuartile, maximum, maxOutlier2, xVals[i] + mid, average });
				}
				else
				{
					var segment = CreateSegment() as FTBoxAndWhiskerSegment;

					double outlier2;
					// Only one outlier value is kept per category. It is the farthest low outlier
					// if any exists, otherwise the farthest high one, otherwise NaN. Labels and
					// tooltips read this single value.
					if (minOutlier2 != minimum)
					{
						OutliersValues.Add(minOutlier2);
						outlier2 = minOutlier2;
					}
					else if (maxOutlier2 != maximum)
					{
						OutliersValues.Add(maxOutlier2);
						outlier2 = maxOutlier2;
					}
					else
					{
						OutliersValues.Add(double.NaN);
						outlier2 = double.NaN;
					}
					// Layout is left, right, outlier, minimum, Q1, median, Q3, maximum, centre x,
					// then average.
					segment!.SetData(new double[] { sbsLeft, sbsRight, outlier2, minimum, lowerQuartile, median, upperQuartile, maximum, xVals[i] + mid, average });

					this.MaximumValues.Add(maximum);
					this.MinimumValues.Add(minimum);
					this.UpperQuartileValues.Add(upperQuartile);
					this.LowerQuartileValues.Add(lowerQuartile);
					this.MedianValues.Add(median);
					Segments.Add(segment);
				}
				// Reset after each category so a parity left from one category never reaches a
				// later call.
				this.isEvenList = false;
			}
		}
	}
    #endregion

    #region Methods

	/// <summary>
	/// Gets the exclusive quartile value.
	/// </summary>
	/// <param name="ylist"></param>
	/// <param name="count"></param>
	/// <param name="percentile"></param>
	/// <returns></returns>
	static double GetExclusiveQuartileValue(double[] ylist, int count, double percentile)
	{
		if (count == 0)
        {
            return 0;
        }

        if (count == 1)
		{
			return ylist[0];
		}

		// Exclusive position is p*(n+1), 1-based. For {1,2,3,4,5} and p=0.25: val=1.5, intIndex=1,
		// quartMul=0.5, giving 0.5*(2-1)+1 = 1.5.
		double val = percentile * (count + 1);
		int intIndex = (int)Math.Abs(val);
		double quartMul = val - intIndex;
		// A position below 1 has no lower neighbour, so it clamps to the smallest value. For n=2
		// and p=0.25, val=0.75 and the result is ylist[0].
		if (intIndex == 0)
		{
			return ylist[0];
		}

		// A position past n-1 would need ylist[n], so it clamps to the largest value. For n=3 and
		// p=0.75, val=3 and the result is ylist[2].
		if (intIndex > count - 1)
		{
			return ylist[count - 1];
		}

		return quartMul * (ylist[intIndex] - ylist[intIndex - 1]) + ylist[intIndex - 1];
	}

	/// <summary>
	/// Gets the inclusive quartile value.
	/// </summary>
	/// <param name="ylist"></param>
	/// <param name="count"></param>
	/// <param name="percentile"></param>
	/// <returns></returns>
	static double GetInclusiveQuartileValue(double[] ylist, int count, double percentile)
	{
		if (count == 0)
		{
			return 0;
		}

		if (count == 1)
		{
			return ylist[0];
		}

		// Inclusive position is p*(n-1), 0-based. For {1,2,3,4,5} and p=0.25, val=1 and the result
		// is ylist[1]=2. The percentile must stay below 1 so that intIndex+1 is at most n-1.
		double val = percentile * (count - 1);
		int intIndex = (int)Math.Abs(val);
		return (val - intIndex) * (ylist[intIndex + 1] - ylist[intIndex]) + ylist[intIndex];
	}

	/// <summary>
	/// Gets the quartile values.
	/// </summary>
	/// <param name="ylist"></param>
	/// <param name="count"></param>
	/// <param name="lowerQuartile"></param>
	/// <param name="upperQuartile"></param>
	void GetQuartileValues(double[] ylist, int count, out double lowerQuartile, out double upperQuartile)
	{
		if (count == 1)
		{
			lowerQuartile = ylist[0];
			upperQuartile = ylist[0];
		}
		else
		{
			// Normal-mode quartiles are medians of the lower and upper halves. For an odd count
			// the middle element belongs to neither half: for {1,2,3,4,5}, mid=2, lower={1,2},
			// upper={4,5}, so Q1=1.5 and Q3=4.5.
			var mid = count / 2;
			var lowerHalf = new double[mid];
			var upperHalf = new double[mid];
			Array.Copy(ylist, 0, lowerHalf, 0, mid);
			// For an even count the upper half starts at mid. For n=6 it starts at index 3, for
			// n=5 at index 3 as well, skipping index 2.
			Array.Copy(ylist, isEvenList ? mid : mid + 1, upperHalf, 0, mid);
			lowerQuartile = GetMedianValue(lowerHalf);
			upperQuartile = GetMedianValue(upperHalf);
		}
	}

	/// <summary>
	/// Gets the median value.
	/// </summary>
	/// <param name="ylist"></param>
	/// <returns></returns>
	static double GetMedianValue(double[] ylist)
	{
		var length = ylist.Length;
		switch (length)
		{
			case 0:
				// An empty half yields 0 rather than NaN.
				return 0;
			case 1:
				return ylist[0];
			default:
				// Length 4 gives intIndex=2, averaging ylist[1] and ylist[2]. Length 5 rounds 2.5
				// up to 3 and returns ylist[2].
				int intIndex = (int)Math.Round(length / 2.0, MidpointRounding.AwayFromZero);
				if (length % 2 == 0)
				{
					return (ylist[intIndex - 1] + ylist[intIndex]) / 2;
				}
				else
				{
					return ylist[intIndex - 1];
				}
		}
	}

	/// <summary>
	/// Gets the minimum and maximum, also outlier.
	/// </summary>
	/// <param name="lowerQuartile"></param>
	/// <param name="upperQuartile"></param>
	/// <param name="ylist"></param>
	/// <param name="minimum"></param>
	/// <param name="maximum"></param>
	/// <param name="outliers"></param>
	static void GetMinMaxAndOutlier(double lowerQuartile, double upperQuartile, double[] ylist, out double minimum, out double maximum, List<double> outliers)
	{
		minimum = 0;
		maximum = 0;
		// This is the fence distance, 1.5 times the interquartile range, not the range itself.
		// With Q1=2 and Q3=4 the fences are -1 and 7.
		var iqr = 1.5 * (upperQuartile - lowerQuartile);
		// Minimum point and outlier calculation
		for (int i = 0; i < ylist.Length; i++)
		{
			var value = ylist[i];
			if (value < (lowerQuartile - iqr))
			{
				outliers.Add(value);
			}
			else
			{
				minimum = value;
				break;
			}
		}

		// Maximum point and outlier calculation
		for (int i = ylist.Length - 1; i >= 0; i--)
		{
			if (ylist[i] > (upperQuartile + iqr))
			{
				outliers.Add(ylist[i]);
			}
			else
			{
				maximum = ylist[i];
				break;
			}
		}
	}

	/// <summary>
	/// Generates the property points.
	/// </summary>
	private void GeneratePropertyPoints()
	{
		if (ActualData == null)
        {
			this.ActualData = new List<object>();
        }

		// The first item resolves both property accessors. The do-while loops below therefore
		// start on it without another MoveNext.
		var enumerator = (ItemsSource as IEnumerable)!.GetEnumerator();
		if (!enumerator.MoveNext())
        {
            return;
        } 

		var xProperty = ChartDataUtils.GetPropertyInfo(enumerator.Current, XBindingPath);
		IPropertyAccessor? xPropertyAccessor = null;
		if (xProperty != null)
		{
			xPropertyAccessor = FastReflectionCaches.PropertyAccessorCache.Get(xProperty);
		}

		if (xPropertyAccessor == null)
		{
			return;
		}

		var getxValue = xPropertyAccessor.GetMethod!;
		XAxisValueType = GetDataType(xPropertyAccessor, (ItemsSource as IEnumerable)!);
		if (XAxisValueType == ChartValueType.String)
		{
			if (ActualXValues is not List<string>)
			{
				ActualXValues = XValues = new List<string>();
			}
		}
		else if (ActualXValues is not List<double>)
            {
			ActualXValues = XValues = new List<double>();
		}

		var yProerty = ChartDataUtils.GetPropertyInfo(enumerator.Current, YBindingPath);
		IPropertyAccessor? yPropertyAccessor = null;
		if (yProerty != null)
		{
			yPropertyAccessor = FastReflectionCaches.PropertyAccessorCache.Get(yProerty);
		}

		if (yPropertyAccessor == null)
		{
			return;
		}

		var getyValue = yPropertyAccessor.GetMethod!;

		switch (this.XAxisValueType)
		{
			case ChartValueType.String:
			{
					IList<string>? xValues = (XValues as List<string>)!;
					do
	                {
	                    var xobj = getxValue(enumerator.Current);
	                    var obj = getyValue(enumerator.Current);
	                    // A null x becomes an empty category name.
	                    xValues.Add(xobj != null ? ((string?)xobj)! : string.Empty);
						// A null y becomes an empty array, which produces an all-NaN segment for
						// that category.
						this.YCollection!.Add((IList<double>?)obj ?? new double[0]);
						ActualData.Add(enumerator.Current);
					} while (enumerator.MoveNext());
					this.DataCount = xValues.Count;
				}
				break;
			case ChartValueType.Double:
			case ChartValueType.Logarithmic:
				{
					IList<double>? values = (XValues as List<double>)!;
					do
					{
						var xobj = getxValue(enumerator.Current);
						var obj = getyValue(enumerator.Current);
						XData = Convert.ToDouble(xobj ?? double.NaN);
						values.Add(XData);
						this.YCollection!.Add((IList<double>?)obj ?? new double[0]);
						ActualData.Add(enumerator.Current);
					} while (enumerator.MoveNext());
					this.DataCount = values.Count;
				}
				break;
			case ChartValueType.DateTime:
				{
					IList<double>? values = (XValues as List<double>)!;
					do
					{
						var xobj = getxValue(enumerator.Current);
						var yobj = getyValue(enumerator.Current);
						// DateTime x values are stored as OLE Automation dates so they share the
						// double axis code. A null x here throws.
						XData = ((DateTime)xobj!).ToOADate();
						values.Add(XData);
						this.YCollection!.Add((IList<double>?)yobj ?? new double[0]);
						ActualData.Add(enumerator.Current);
					} while (enumerator.MoveNext());
					this.DataCount = values.Count;
				}
				break;
		}
    }

    static ChartValueType GetDataType(IPropertyAccessor xPropertyAccessor, IEnumerable itemsSource)
	{
		if (itemsSource == null)
		{
			return ChartValueType.Double;
		}

		var enumerator = itemsSource.GetEnumerator();
		object? value = null;
		if (enumerator.MoveNext())
		{
			// The axis type comes from the first non-null x value. If every x is null, null is
			// passed on.
			do
			{
				value = xPropertyAccessor.GetValue(enumerator.Current);
			} while (enumerator.MoveNext() && value == null);
		}

        return FTSeries.GetDataType(value);
    }

    #endregion

    #region DataMarker
    internal override void CreateDataMarkerLabels()
    {
        // When segments are rebuilt, old label views are removed and the list cleared, so the
        // six-per-point layout restarts from index 0.
        if (!SegmentsCreated)
        {
            RemoveDataMarkerViewsFromSuperView();
            DataMarkerLabels.Clear();
		}

		// Labels are built only when labels or markers are shown and both axes exist.
		if (((!DataMarker.ShowLabel && !DataMarker.ShowMarker)) || ActualXAxis == null || ActualYAxis == null)
		{
			return;
		}

		List<double>? xValues = GetXValues();

		for (int i = 0; i < this.DataCount; i++)
		{
			if (this.DataMarkerLabels != null)
			{
				double xValue = xValues != null ? xValues[i] : 0;
				double? lowerQuartile = this.LowerQuartileValues?[i];
				double? upperQuartile = this.UpperQuartileValues?[i];
				double? median = this.MedianValues?[i];
				double? minimum = this.MinimumValues?[i];
				double? maximum = this.MaximumValues?[i];
				double? outlier = this.OutliersValues?[i];
				var segment = (FTBoxAndWhiskerSegment?)Segments[i];

				double xPos;
				double yPos;
                // When transposed, the value axis runs horizontally. The label takes the value's X
                // and the box centre's Y.
                if (this.IsActualTransposed)
                {
					xPos = segment!.MaximumPoint.X;
					yPos = segment!.AveragePoint.Y;
				}
                else
                {
					xPos = segment!.AveragePoint.X;
					yPos = segment!.MaximumPoint.Y;
				}

				// Each data point owns six consecutive labels: maximum, minimum, lower quartile,
				// upper quartile, median, symbol. lastIndex is 1-based, so point 2 uses
				// DataMarkerLabels[12] to [17].
				int lastIndex = 6 * i + 1;
				// A label is created and appended only when its slot does not exist yet; otherwise
				// the existing label is re-initialised in place.
				if (lastIndex > this.DataMarkerLabels.Count)
				{
					var dataMarkerLabel = CreateDataMarkerInstance(i);
					InitializeDataMarkerLabels(dataMarkerLabel, i, xValue, xPos, yPos, "maximum", lastIndex);
					this.DataMarkerLabels.Add(dataMarkerLabel);
				}
				else
				{
					InitializeDataMarkerLabels(this.DataMarkerLabels[lastIndex - 1], i, xValue, xPos, yPos, "maximum", lastIndex);
				}

				double min_x;
				double min_y;
				if (this.IsActualTransposed)
				{
					min_x = segment!.MinimumPoint.X;
					min_y = segment!.AveragePoint.Y;
				}
				else
				{
					min_x = segment!.AveragePoint.X;
					min_y = segment!.MinimumPoint.Y;
				}
				var index = lastIndex + 1;
				if (index > this.DataMarkerLabels.Count)
				{
					var dataMarkerLabel = CreateDataMarkerInstance(i);
					InitializeDataMarkerLabels(dataMarkerLabel, i, xValue, min_x, min_y, "minimum", index);
					this.DataMarkerLabels.Add(dataMarkerLabel);
				}
				else
				{
					InitializeDataMarkerLabels(this.DataMarkerLabels[index - 1], i, xValue, min_x, min_y, "minimum", index);
				}

				double lq_x;
				double lq_y;
				if (this.IsActualTransposed)
				{
					lq_x = segment!.Right;
					lq_y = segment!.AveragePoint.Y;
				}
				else
				{
					lq_x = segment!.AveragePoint.X;
					lq_y = segment!.Bottom;
				}
				index = index + 1;
				if (index > this.DataMarkerLabels.Count)
				{
					var dataMarkerLabel = CreateDataMarkerInstance(i);
					InitializeDataMarkerLabels(dataMarkerLabel, i, xValue, lq_x, lq_y, "lowerQuartile", index);
					this.DataMarkerLabels.Add(dataMarkerLabel);
				}
				else
				{
					InitializeDataMarkerLabels(this.DataMarkerLabels[index - 1], i, xValue, lq_x, lq_y, "lowerQuartile", index);
				}

				double uq_x;
				double uq_y;
				if (this.IsActualTransposed)
				{
					uq_x = segment!.Left;
					uq_y = segment!.AveragePoint.Y;
				}
				else
				{
					uq_x = segment!.AveragePoint.X;
					uq_y = segment!.Top;
				}
				index = index + 1;
				if (index > this.DataMarkerLabels.Count)
				{
					var dataMarkerLabel = CreateDataMarkerInstance(i);
					InitializeDataMarkerLabels(dataMarkerLabel, i, xValue, uq_x, uq_y, "upperQuartile", index);
					this.DataMarkerLabels.Add(dataMarkerLabel);
				}
				else
				{
					InitializeDataMarkerLabels(this.DataMarkerLabels[index - 1], i, xValue, uq_x, uq_y, "upperQuartile", index);
				}

				double m_x;
				double m_y;
				if (this.IsActualTransposed)
				{
					m_x = segment!.MedianPoint.X;
					m_y = segment!.AveragePoint.Y;
				}
				else
				{
					m_x = segment!.AveragePoint.X;
					m_y = segment!.MedianPoint.Y;
				}
				index = index + 1;
				if (index > this.DataMarkerLabels.Count)
				{
					var dataMarkerLabel = CreateDataMarkerInstance(i);
					InitializeDataMarkerLabels(dataMarkerLabel, i, xValue, m_x, m_y, "median", index);
					this.DataMarkerLabels.Add(dataMarkerLabel);
				}
				else
				{
					InitializeDataMarkerLabels(this.DataMarkerLabels[index - 1], i, xValue, m_x, m_y, "median", index);
				}

				var o_x = segment!.OutlierPoint.X;
				var o_y = segment!.OutlierPoint.Y;
				index = index + 1;
				if (index > this.DataMarkerLabels.Count)
				{
					var dataMarkerLabel = CreateDataMarkerInstance(i);
					InitializeDataMarkerLabels(dataMarkerLabel, i, xValue, o_x, o_y, "symbol", index);
					this.DataMarkerLabels.Add(dataMarkerLabel);
				}
				else
				{
					InitializeDataMarkerLabels(this.DataMarkerLabels[index - 1], i, xValue, o_x, o_y, "symbol", index);
				}

			}
		}
	}

	void InitializeDataMarkerLabels(DataMarkerLabel dataMarkerLabel, int index, double xValue, double xPos, double yPos, string valueType, int labelIndex)
	{
        #region data marker label

        dataMarkerLabel.Series = this;
        dataMarkerLabel.SetData(xPos, yPos);
        var actualLabelStyle = DataMarker.LabelStyle;
        PointF labelPoint = new((float)xPos, (float)yPos);
        PointF end = labelPoint;
        dataMarkerLabel.LineStartPoint = labelPoint;
        var yValue = GetFormattedLabelContent(dataMarkerLabel, valueType, index);

        // If any of the five statistics is NaN, the category is empty and its labels are flagged
        // empty.
        if (double.IsNaN(this.MinimumValues![index]) || double.IsNaN(this.MaximumValues![index]) || double.IsNaN(this.LowerQuartileValues![index]) || double.IsNaN(this.UpperQuartileValues![index]) || double.IsNaN(this.MedianValues![index]))
        {
            dataMarkerLabel.IsEmpty = true;
        }
        dataMarkerLabel.InVisibleRange = IsDataInVisibleRange(xValue, yValue);
        dataMarkerLabel.Index = index;
        dataMarkerLabel.Data = this.ActualData[dataMarkerLabel.Index];
		#endregion

		#region Connector Line

		var connectorLineStyle = this.DataMarker.ConnectorLineStyle;
		if (connectorLineStyle != null && connectorLineStyle.ConnectorHeight > 0)
        {
            double radius = connectorLineStyle.ConnectorHeight;

            // An explicit connector colour wins. Otherwise the segment colour is used when
            // UseSeriesPalette is set, else the empty style colour.
            dataMarkerLabel.ConnectorLineColor = !ChartColor.IsEmpty(connectorLineStyle.StrokeColor) ? connectorLineStyle.StrokeColor :
                this.DataMarker.UseSeriesPalette ? this.Segments[index].Color! : connectorLineStyle.StrokeColor;
            var rotationAngle = connectorLineStyle.ActualConnectorRotationAngle;

            var rotAngleInRadians = ChartMath.DegreeToRadian(rotationAngle);
            // Y is subtracted because screen Y grows downward. A 90 degree angle with height 10
            // moves the end point from (x, y) to (x, y-10).
            end.X = (float)(xPos + Math.Cos(rotAngleInRadians) * radius);
            end.Y = (float)(yPos - Math.Sin(rotAngleInRadians) * radius);
            dataMarkerLabel.LineEndPoint = end;
        }

		#endregion

		#region Data Label
		// This holds only for a label being created, since the caller appends it after this call.
		// The delegate hooks and OnDataMarkerLabelCreated therefore run once per new label, not on
		// every refresh.
		if (labelIndex > DataMarkerLabels.Count)
		{
			if (Chart is BriteZo chart && chart.Delegate != null)
			{
				dataMarkerLabel.View = chart.Delegate.ViewForDataMarkerLabel(chart, new NSString(dataMarkerLabel.Label!), index, this);
				if (dataMarkerLabel.View == null)
				{
					var formatLabel =(string)( new NSString((string)chart.Delegate.GetFormattedDataMarkerLabel(chart, new NSString(dataMarkerLabel.Label!), index, this)));
					// When the delegate changes the text, it is stored as CustomLabel, and
					// GetFormattedLabelContent then leaves it untouched on later refreshes.
					if (!formatLabel.Equals(dataMarkerLabel.Label))
					{
						dataMarkerLabel.CustomLabel = dataMarkerLabel.Label = formatLabel;
					}

				}

			}
            
            OnDataMarkerLabelCreated(dataMarkerLabel);
		}

		#endregion

		var labelContent = GetFormattedLabelContent(dataMarkerLabel, valueType, index);
        bool isCustomSizedView = false;
        SizeF labelSize;

        if (dataMarkerLabel.View == null && dataMarkerLabel.ActualLabelStyle != null)
        {
            labelSize = dataMarkerLabel.ActualLabelStyle.MeasureLabel(dataMarkerLabel.Label!);

        }
        else
        {
            isCustomSizedView = true;
            labelSize = GetCustomViewSize(dataMarkerLabel.View);
            // A custom view is measured by its own size, and the end point moves up and left by
            // half of it.
            end.X -= labelSize.Width / 2;
            end.Y -= labelSize.Height / 2;
        }

        if (actualLabelStyle != null)
        {
            var padding = (float)(actualLabelStyle.GetLabelPadding());
            dataMarkerLabel.LabelPositionPoint = CalculateDataMarkerLabelPositionForBoxPlot(dataMarkerLabel, labelSize, end, padding, valueType, isCustomSizedView);
        }
    }
    PointF CalculateDataMarkerLabelPositionForBoxPlot(DataMarkerLabel dataMarkerLabel, SizeF labelSize, PointF labelPoint, float padding, string valueType, bool isCustomView)
    {
        var index = dataMarkerLabel.Index;
        var labelStyle = dataMarkerLabel.ActualLabelStyle!;
        var strokeBy2 = labelStyle.StrokeWidth / 2;
        float xPos = labelPoint.X;
        float yPos = labelPoint.Y;
        float finalX = xPos + (float)labelStyle.OffsetX;
        float finalY = yPos + (float)labelStyle.OffsetY;

        var lowQ = this.LowerQuartileValues![index];
        var uppQ = this.UpperQuartileValues![index];
        var med = this.MedianValues![index];
        var min = this.MinimumValues![index];
        var max = this.MaximumValues![index];
        var outlier = this.OutliersValues![index];

        switch (valueType)
		{
			case "maximum":
				// Outer pushes the maximum label away from the box along the value axis by half
				// the label size plus padding plus half the stroke. With height 20, padding 5 and
				// stroke 2 that is 16. The side flips when max does not exceed min, as with a
				// single value.
				if (labelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Outer)
				{
					if (IsActualTransposed)
					{
						finalX = (max > min) ? finalX + labelSize.Width / 2 + padding + strokeBy2 : finalX - labelSize.Width / 2 - padding - strokeBy2;
					}
					else
					{
						finalY = (max > min) ? finalY - labelSize.Height / 2 - padding - strokeBy2 : finalY + labelSize.Height / 2 + padding + strokeBy2;
					}
				}
				else if (labelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Inner)
				{
					if (IsActualTransposed)
					{
						finalX = (max > min) ? finalX - labelSize.Width / 2 - padding - strokeBy2 : finalX + labelSize.Width / 2 + padding + strokeBy2;
					}
					else
					{
						finalY = (max > min) ? finalY + labelSize.Height / 2 + padding + strokeBy2 : finalY - labelSize.Height / 2 - padding - strokeBy2;
					}
				}
				break;
			case "minimum":
				if (labelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Outer)
				{
					if (IsActualTransposed)
					{
						finalX = (max > min) ? finalX - labelSize.Width / 2 - padding - strokeBy2 : finalX + labelSize.Width / 2 + padding + strokeBy2;
					}
					else
					{
						finalY = (max > min) ? finalY + labelSize.Height / 2 + padding + strokeBy2 : finalY - labelSize.Height / 2 - padding - strokeBy2;
					}
				}
				else if (labelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Inner)
				{
					if (IsActualTransposed)
					{
						finalX = (max > min) ? finalX + labelSize.Width / 2 + padding + strokeBy2 : finalX - labelSize.Width / 2 - padding - strokeBy2;
					}
					else
					{
						finalY = (max > min) ? finalY - labelSize.Height / 2 - padding - strokeBy2 : finalY + labelSize.Height / 2 + padding + strokeBy2;
					}
				}
				break;
			case "upperQuartile":
				if (labelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Outer)
				{
					if (IsActualTransposed)
					{
						finalX = (uppQ > lowQ) ? finalX + labelSize.Width / 2 + padding + strokeBy2 : finalX - labelSize.Width / 2 - padding - strokeBy2;
					}
					else
					{
						finalY = (uppQ > lowQ) ? finalY - labelSize.Height / 2 - padding - strokeBy2 : finalY + labelSize.Height / 2 + padding + strokeBy2;
					}
				}
				else if (labelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Inner)
				{
					if (IsActualTransposed)
					{
						finalX = (uppQ > lowQ) ? finalX - labelSize.Width / 2 - padding - strokeBy2 : finalX + labelSize.Width / 2 + padding + strokeBy2;
					}
					else
					{
						finalY = (uppQ > lowQ) ? finalY + labelSize.Height / 2 + padding + strokeBy2 : finalY - labelSize.Height / 2 - padding - strokeBy2;
					}
				}
				break;
			case "lowerQuartile":
				if (labelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Outer)
				{
					if (IsActualTransposed)
					{
						finalX = (lowQ > uppQ) ? finalX + labelSize.Width / 2 + padding + strokeBy2 : finalX - labelSize.Width / 2 - padding - strokeBy2;
					}
					else
					{
						finalY = (lowQ > uppQ) ? finalY - labelSize.Height / 2 - padding - strokeBy2 : finalY + labelSize.Height / 2 + padding + strokeBy2;
					}
				}
				else if (labelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Inner)
				{
					if (IsActualTransposed)
					{
						finalX = (lowQ > uppQ) ? finalX - labelSize.Width / 2 + padding + strokeBy2 : finalX + labelSize.Width / 2 + padding + strokeBy2;
					}
					else
					{
						finalY = (lowQ > uppQ) ? finalY + labelSize.Height / 2 + padding + strokeBy2 : finalY - labelSize.Height / 2 - padding - strokeBy2;
					}
				}
				break;
			// The median label is offset by half the label height even when transposed.
			case "median":
				if (labelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Outer)
				{
					if (IsActualTransposed)
					{
						finalX = finalX + labelSize.Height / 2 + padding + strokeBy2;
					}
					else
					{
						finalY = finalY - labelSize.Height / 2 - padding - strokeBy2;
					}

				}
				else if ((labelStyle).LabelPosition == BriteZoDataMarkerLabelPosition.Inner)
				{
					if (IsActualTransposed)
					{
						finalX = finalX - labelSize.Height / 2 - padding - strokeBy2;
					}
					else
					{
						finalY = finalY + labelSize.Height / 2 + padding + strokeBy2;
					}
				}
				break;
			case "symbol":
				if (labelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Outer)
				{
					if (IsActualTransposed)
					{
						finalX = finalX + labelSize.Height / 1 + padding + strokeBy2;
					}
					else
					{
						finalY = finalY - labelSize.Height / 1 - padding - strokeBy2;
					}

				}
				else if (labelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Inner)
				{
					if (IsActualTransposed)
					{
						finalX = finalX - labelSize.Height / 1 - padding - strokeBy2;
					}
					else
					{
						finalY = finalY + labelSize.Height / 1 + padding + strokeBy2;
					}

				}
				break;
		}

		// Auto placement starts from the offsets already applied above, including OffsetX and
		// OffsetY.
		if (labelStyle.LabelPosition == BriteZoDataMarkerLabelPosition.Auto)
		{
			var resultPoint = CalculateAutoPositionForDataMarkerLabels(finalX, finalY, labelSize, padding, isCustomView, strokeBy2);
			finalX = resultPoint.X;
			finalY = resultPoint.Y;
		}
        return new PointF(finalX, finalY);
    }

	private double GetFormattedLabelContent(DataMarkerLabel dataMarkerLabel, string valueType, int index)
    {
        double yValue = 0;
        // A per-label style overrides the series style, and ActualLabelStyle is set here before
        // any measuring.
        dataMarkerLabel.ActualLabelStyle = (dataMarkerLabel.LabelStyle == null) ? this.DataMarker.LabelStyle : dataMarkerLabel.LabelStyle;
        if (dataMarkerLabel.CustomLabel == null)
		{
			double value;
			switch (valueType)
			{
				case "maximum":
					value = this.MaximumValues![index];
					break;
				case "minimum":
					value = this.MinimumValues![index];
					break;
				case "lowerQuartile":
					value = this.LowerQuartileValues![index];
					break;
				case "upperQuartile":
					value = this.UpperQuartileValues![index];
					break;
				case "median":
					value = this.MedianValues![index];
					break;
				default:
					value = this.OutliersValues![index];
					break;
			}

			var actYVal = value;
			// Percentage content divides by the sum of the same statistic across all categories.
			dataMarkerLabel.Label = this.DataMarker.LabelContent == BriteZoLabelContent.Percentage
				? GetDataMarkerLabelContent(value, (double)SumOfValues(valueType), dataMarkerLabel)
				: GetDataMarkerLabelContent(value, double.NaN, dataMarkerLabel);
			yValue = actYVal;

		}
		return yValue;
    }

    /// <summary>
    /// NaN entries from empty categories are skipped. The total is accumulated in float, so large
    /// sums lose precision.
    /// </summary>
    internal float SumOfValues(string valueType)
    {
        var sumOfValues = 0f;
        var yCrossValues = valueType switch
        {
            "maximum" => this.MaximumValues,
            "minimum" => this.MinimumValues,
            "lowerQuartile" => this.LowerQuartileValues,
            "upperQuartile" => this.UpperQuartileValues,
            "median" => this.MedianValues,
            _ => this.OutliersValues,
        };

        if (yCrossValues != null)
        {
            foreach (var value in yCrossValues)
            {
                if (!double.IsNaN(value))
                {
                    sumOfValues += (float)value;
                }
            }
        }
        return sumOfValues;
    }
    #endregion
    #region overrides
    protected override void SetIndividualPoint(int index, object value, bool replace)
    {
		if (this.YCollection == null || ItemsSource == null)
		{
			return;
		}

		var xProperty = ChartDataUtils.GetPropertyInfo(value, XBindingPath);
		IPropertyAccessor? xPropertyAccessor = null;
		if (xProperty != null)
		{
			xPropertyAccessor = FastReflectionCaches.PropertyAccessorCache.Get(xProperty);
		}

		if (xPropertyAccessor == null)
		{
			return;
		}

		var getxValue = xPropertyAccessor.GetMethod!;
		var yProperty = ChartDataUtils.GetPropertyInfo(value, YBindingPath);
		IPropertyAccessor? yPropertyAccessor = null;
		if (yProperty != null)
		{
			yPropertyAccessor = FastReflectionCaches.PropertyAccessorCache.Get(yProperty);
		}

		if (yPropertyAccessor == null)
		{
			return;
		}

		var getyValue = yPropertyAccessor.GetMethod!;
		XAxisValueType = GetDataType(xPropertyAccessor, (ItemsSource as IEnumerable)!);

		
		object item = value;
		// The y property must return an IList<double> of raw values for the category.
		var yObj = (IList<double>)getyValue(item)!;
		switch (this.XAxisValueType)
        {
			case ChartValueType.Double:
			case ChartValueType.Logarithmic:
				IList<double> xValues = (XValues as List<double>)!;
				var xObj = getxValue(value);
				// Replace overwrites only when the index already exists; otherwise the point is
				// inserted, shifting later points. X and Y lists are kept at the same length.
				if (replace && (xValues.Count > index))
                {
					// The x property must return a boxed double here, since an unboxing cast from
					// any other numeric type throws.
					xValues[index] = (double)xObj!;
                }
                else
                {
					xValues.Insert(index, (double)xObj!);
                }

				if (replace && (YCollection.Count > index))
				{
					YCollection[index] = yObj;
				}
				else
				{
					YCollection.Insert(index, yObj);
				}
				DataCount = xValues.Count;
				break;
			case ChartValueType.DateTime:
				IList<double> dtValues = (XValues as List<double>)!;
				var dateTimeObj = getxValue(value);
				if (replace && (dtValues.Count > index))
				{
					dtValues[index] = ((DateTime)dateTimeObj!).ToOADate();
				}
				else
				{
					dtValues.Insert(index, ((DateTime)dateTimeObj!).ToOADate());
				}

				if (replace && (YCollection.Count > index))
				{
					YCollection[index] = yObj;
				}
				else
				{
					YCollection.Insert(index, yObj);
				}
				DataCount = dtValues.Count;
				break;
			case ChartValueType.String:
				IList<string> stringValues = (XValues as List<string>)!;
				var strObj = getxValue(value);
				if (replace && (stringValues.Count > index))
				{
					stringValues[index] = Convert.ToString(strObj)!;
				}
				else
				{
					stringValues.Insert(index, Convert.ToString(strObj)!);
				}

				if (replace && (YCollection.Count > index))
				{
					YCollection[index] = yObj;
				}
				else
				{
					YCollection.Insert(index, yObj);
				}
				DataCount = stringValues.Count;
				break;
			default:
				return;
		}

		// ActualData follows the same insert-or-replace rule, so item positions match the value
		// lists.
		if (replace && (ActualData.Count > index))
		{
			ActualData[index] = value;
		}
		else
		{
			ActualData.Insert(index, value);
		}
	}

	/// <summary>
	/// X values, Y collection and ActualData are removed at the same index to stay aligned.
	/// DataCount drops only when XValues is one of the two list types.
	/// </summary>
	internal override void RemoveData(int index)
    {
        if (XValues is IList<double>)
        {
            ((IList<double>)XValues).RemoveAt(index);
            --DataCount;
        }
        else if (XValues is IList<string>)
        {
            ((IList<string>)XValues).RemoveAt(index);
            --DataCount;
        }
        YCollection!.RemoveAt(index);
        ActualData.RemoveAt(index);
    }
    #endregion

    #region IChartSeries
    public Color BorderColor
    {
        get
        {
            return StrokeColor;
        }
        set
        {
            StrokeColor = value;
        }
    }

    /// <summary>
    /// Width is narrowed from nfloat to float when stored.
    /// </summary>
    public nfloat BorderWidth
    {
        get
        {
            return (nfloat)StrokeWidth;
        }
        set
        {
            StrokeWidth = (float)(nfloat)value;
        }
    }

    #endregion

    #region Touch interaction - Event
    internal override NSString TooltipLabel(NSNumberFormatter formatter)
    {
        // Any missing statistics list, or a negative index, produces an empty tooltip.
        if (MaximumValues == null
            || MinimumValues == null
            || UpperQuartileValues == null
            || LowerQuartileValues == null
            || MedianValues == null
            || (TooltipDataPointIndex < 0)
            || (TooltipDataPointIndex >= MaximumValues.Count)
            || (TooltipDataPointIndex >= MinimumValues.Count)
            || (TooltipDataPointIndex >= UpperQuartileValues.Count)
            || (TooltipDataPointIndex >= LowerQuartileValues.Count)
            || (TooltipDataPointIndex >= MedianValues.Count)
           )
        {
            return NSString.Empty;
        }

        var max = MaximumValues[TooltipDataPointIndex];
        var min = MinimumValues[TooltipDataPointIndex];
        var lowerQuartile = LowerQuartileValues[TooltipDataPointIndex];
        var upperQuartile = UpperQuartileValues[TooltipDataPointIndex];
        var median = MedianValues[TooltipDataPointIndex];
        var outlier = OutliersValues![TooltipDataPointIndex];
        string? maxLabel = string.Empty;
        string? minLabel = string.Empty;
        string? lowerQuartileLabel = string.Empty;
        string? upperQuartileLabel = string.Empty;
        string? medianLabel = string.Empty;
        string? outlierLabel = string.Empty;

        if (formatter != null)
        {
            maxLabel = formatter.StringFromNumber((NSNumber)max);
            minLabel = formatter.StringFromNumber((NSNumber)min);
            lowerQuartileLabel = formatter.StringFromNumber((NSNumber)lowerQuartile);
            upperQuartileLabel = formatter.StringFromNumber((NSNumber)upperQuartile);
            medianLabel = formatter.StringFromNumber((NSNumber)median);
            outlierLabel = formatter.StringFromNumber((NSNumber)outlier);

        }
        else
        {
            // Without a formatter, values use the current culture's default double formatting.
            maxLabel = max.ToString() ?? "";
            minLabel = min.ToString() ?? "";
            lowerQuartileLabel = lowerQuartile.ToString() ?? "";
            upperQuartileLabel = upperQuartile.ToString() ?? "";
            medianLabel = median.ToString() ?? "";
            outlierLabel = outlier.ToString() ?? "";
        }

        if (!IsOutlierTouch)
        {
            // The tabs line up the colons after the shorter captions.
            return new($"{this.localizedMaximumLabelFormat} : {maxLabel}\n" +
            $"{localizedUpperQuartileLabelFormat} \t\t: {upperQuartileLabel}\n" +
            $"{localizeMedianLabelFormat} \t: {medianLabel}\n" +
            $"{localizedLowerQuartileLabelFormat} \t\t: {lowerQuartileLabel}\n" +
            $"{localizedMinimumLabelFormat} : {minLabel}");

        }
        else
        {
            // An outlier value of exactly zero produces an empty tooltip.
            if (outlier == 0)
            {
                return NSString.Empty;
            }

            return new(outlierLabel ?? "");
        }
    }
    #endregion
}
