using Foundation;
using System.Collections;

namespace BriteZo.iOS
{
    /// <summary>
    /// Provides features to provide the Chart data binding support.
    /// </summary>
    /// <example>
    /// <code>
    /// public partial class CollectionViewController : UICollectionViewController
    /// {
    ///     BriteZo chart = new BriteZo();
    ///     ////Create data source
    ///     public class ChartDataSourceModel : BriteZoDataSource
    ///     {
    ///         // Returns the number of series in the chart
    ///         public override nint NumberOfSeriesInChart(BriteZo chart)
    ///         {
    ///             return 1;
    ///         }
    ///         // Returns the series for the given index
    ///         public override FTSeries GetSeries (BriteZo chart, nint index)
    ///         {
    ///             return new FTBarSeries(){ItemsSource = ViewModel.DataSource, XBindingPath ="XValue", YBindingPath = "YValue"};
    ///         }
    ///     }
    ///     
    ///
    ///     public override void ViewDidLoad()
    ///     {
    ///         base.ViewDidLoad();
    ///         //data source assigned to chart
    ///         chart.DataSource = new ChartDataSourceModel();
    ///     }
    /// }
    /// </code>
    /// </example>
    public class BriteZoDataSource : NSObject
    {
        #region Series method

        /// <summary>
        /// Called at the start of the drawing of chart, this method is used to provide the total number of series visible in chart through data source.
        /// </summary>
        /// <param name="chart">The chart instance.</param>
        public virtual nint NumberOfSeriesInChart(BriteZo chart)
        {
            // Base implementation: reports the chart's own Series count, or 0 when there is no
            // chart or collection. Override it to supply series from elsewhere.
            return (chart == null || chart.Series == null) ? 0 : chart.Series.Count;
        }

        /// <summary>
        /// Called when chart requires series instance for the specific index, this method is used to provide the required series through data source.
        /// </summary>
        /// <param name="chart">The chart instance.</param>
        /// <param name="index">Index of the required series.</param>
        /// <returns>It returns required series.</returns>
        public virtual FTSeries GetSeries(BriteZo chart, nint index)
        {
            // Only guards against an empty collection. An index outside the range of a non-empty
            // collection still throws from the indexer.
            if (chart != null && chart.Series != null && chart.Series.Count > 0)
            {
                // nint is narrowed to int for the list indexer.
                return chart.Series[(int)index];
            }

            return null;
        }

        /// <summary>
        /// Called when chart needs to get the series data points of binding collection through data source, this method returns the total number of data points available in the binding collection.
        /// </summary>
        /// <param name="chart">The chart instance.</param>
        /// <param name="index">Index of the FTSeries.</param>
        /// <returns>Returns the length of data points.</returns>
        public virtual nint GetNumberOfDataPoints(BriteZo chart, nint index)
        {
            // Same guard as GetSeries: an out-of-range index on a non-empty collection throws.
            if (chart != null && chart.Series != null && chart.Series.Count > 0)
            {
                var itemCollection = chart.Series[(int)index].ItemsSource;
                if (itemCollection != null)
                {
                    // ItemsSource must implement IList. Any other type makes the cast yield null,
                    // and reading Count then throws.
                    return (itemCollection as IList).Count;
                }
            }

            return 0;
        }

        /// <summary>
        /// Called when chart requires data for the given index, this method is used to provide the data points of the FTSeries through data source.
        /// </summary>
        /// <param name="chart">The chart instance.</param>
        /// <param name="index">Index of the FTSeries.</param>
        /// <param name="seriesIndex">Index of data point of the series.</param>
        /// <returns>Returns data point.</returns>
        public virtual BriteZoDataPoint GetDataPoint(BriteZo chart, nint index, nint seriesIndex)
        {
            // Base returns null; subclasses override this to supply single points by index.
            return null;
        }

        /// <summary>
        /// Called when chart requires the multiple data points for the given index, this method is used to provide the data points of the FTSeries through data source.
        /// </summary>
        /// <param name="chart">The chart instance.</param>
        /// <param name="index">Index of the FTSeries.</param>
        /// <returns>Returns the data point.</returns>
        public virtual NSArray GetDataPoints(BriteZo chart, nint index)
        {
            // Base returns null; subclasses override this to hand over all points at once.
            return null;
        }

        #endregion Series method

        #region Indicator method

        /// <summary>
        /// Called at the start of the drawing of chart, this method is used to provide the total number of technical indicators in chart through data source.
        /// </summary>
        /// <param name="chart">The chart instance.</param>
        public virtual nint NumberOfIndicatorsInChart(BriteZo chart)
        {
            // Indicator counterpart of NumberOfSeriesInChart, returning 0 when there is no chart
            // or collection.
            return (chart == null || chart.TechnicalIndicators == null) ? 0 : chart.TechnicalIndicators.Count;
        }

        /// <summary>
        /// Called when chart requires technical indicator instance for the specific index, this method is used to provide the required indicator through data source.
        /// </summary>
        /// <param name="chart">The chart instance.</param>
        /// <param name="index">Index of the required indicator.</param>
        /// <returns>Returns FTTechnicalIndicator.</returns>
        public virtual FTTechnicalIndicator GetIndicator(BriteZo chart, nint index)
        {
            if (chart != null && chart.TechnicalIndicators != null && chart.TechnicalIndicators.Count > 0)
            {
                // Only guards against an empty collection. An index outside the range of a
                // non-empty collection still throws.
                return chart.TechnicalIndicators[(int)index];
            }

            return null;
        }

        /// <summary>
        /// Called when chart needs to get the data points count of binding collection through data source, this method returns the total number of data points available in the binding collection.
        /// </summary>
        /// <param name="chart">The chart instance.</param>
        /// <param name="index">Index of the technical indicator.</param>
        /// <returns>Returns the length of the data points.</returns>
        public virtual nint GetNumberOfDataPointsForIndicator(BriteZo chart, nint index)
        {
            if (chart != null && chart.TechnicalIndicators != null && chart.TechnicalIndicators.Count > 0)
            {
                var itemCollection = chart.TechnicalIndicators[(int)index].ItemsSource;
                if (itemCollection != null)
                {
                    // The indicator ItemsSource must implement IList, or the cast yields null and
                    // reading Count throws.
                    return (itemCollection as IList).Count;
                }
            }

            return 0;
        }

        /// <summary>
        /// Called when chart requires data for the given index, this method is used to provide the data points of the technical indicator through data source.
        /// </summary>
        /// <param name="chart">The chart instance.</param>
        /// <param name="index">Index of the technical indicator.</param>
        /// <param name="indicatorIndex">Index of data point of the indicator.</param>
        /// <returns>Returns the data points.</returns>
        public virtual BriteZoDataPoint GetDataPointForIndicator(BriteZo chart, nint index, nint indicatorIndex)
        {
            // Base returns null; subclasses override this to supply indicator points.
            return null;
        }

        /// <summary>
        /// Called when chart requires the multiple data points for the given index, this method is used to provide the data points of the technical indicator through data source.
        /// </summary>
        /// <param name="chart">The chart instance.</param>
        /// <param name="index">Index of the technical indicator.</param>
        /// <returns>Returns the list of data point.</returns>
        public virtual NSArray GetDataPointsForIndicator(BriteZo chart, nint index)
        {
            // Base returns null; subclasses override this to hand over all indicator points at
            // once.
            return null;
        }
        #endregion

    }
}
