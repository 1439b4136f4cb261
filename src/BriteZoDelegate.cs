using CoreGraphics;
using Foundation;

using System.Collections.Generic;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Represents a class that is used to provide features to do changes in API events in the chart.
    /// </summary>
    public abstract class BriteZoDelegate
    {
        /// <summary>
        /// Invoked when data marker labels are formatted. Allowing the user to change the text in the data marker label.
        /// </summary>
        /// <param name="chart">The chart instance.</param>
        /// <param name="label">The label that will be shown in the data marker.</param>
        /// <param name="index">The data point index.</param>
        /// <returns>Returns changed string.</returns>
        public virtual NSString GetFormattedDataMarkerLabel(BriteZo chart, NSString label, nint index)
        {
            return label;
        }

        /// <summary>
        /// Overload that carries the series. By default it forwards to the three-argument version,
        /// so overriding only that older overload still takes effect.
        /// </summary>
        public virtual NSString GetFormattedDataMarkerLabel(BriteZo chart, NSString label, nint index, FTSeries series)
        {
            return GetFormattedDataMarkerLabel(chart, label, index);
        }
        /// <summary>
        /// Invoked when the view for the data marker label is initialized.
        /// </summary>
        public virtual UIView ViewForDataMarkerLabel(BriteZo chart, NSString label, nint index, FTSeries series)
        {
            // Returning null keeps the default text label; a non-null view is meant to replace it.
            return null;
        }

        /// <summary>
        /// Invoked when axis labels are formatted. Allowing the user to change the text in the axis label.
        /// </summary>
        /// <param name="chart">The chart instance.</param>
        /// <param name="label">The label that will be shown in the axis.</param>
        /// <param name="value">The actual value of the label.</param>
        /// <param name="axis">The current axis.</param>
        /// <returns>Returns changed string.</returns>
        public virtual NSString GetFormattedAxisLabel(BriteZo chart, NSString label, NSObject value, FTAxis axis)
        {
            // The label is returned unchanged by default. The value is passed as NSObject because
            // numeric and date axes supply different types.
            return label;
        }

        /// <summary>
        /// Triggers before chart zoom operation is triggered.
        /// </summary>
        /// <param name="chart">The chart instance.</param>
        /// <param name="info">The zooming info.</param>
        public virtual void WillZoom(BriteZo chart, BriteZoZoomingInfo info)
        {
        }

        /// <summary>
        /// Triggers after chart zoom operation is finished.
        /// </summary>
        /// <param name="chart">The chart instance.</param>
        /// <param name="info">The zooming info.</param>
        public virtual void DidZoom(BriteZo chart, BriteZoZoomInfo info)
        {
        }

        /// <summary>
        /// Triggers before chart pan operation is triggered.
        /// </summary>
        /// <param name="chart">The chart instance.</param>
        /// <param name="info">The pan info.</param>
        public virtual void WillPan(BriteZo chart, BriteZoPanningInfo info)
        {
        }

        /// <summary>
        /// Triggers after chart pan operation is finished.
        /// </summary>
        /// <param name="chart">The chart instance.</param>
        /// <param name="info">The pan info.</param>
        public virtual void DidPan(BriteZo chart, BriteZoPanInfo info)
        {
        }

        /// <summary>
        /// Triggers before chart selection zoom operation is triggered.
        /// </summary>
        /// <param name="chart">The chart instance.</param>
        /// <param name="info">The selectionzoom info.</param>
        public virtual void WillSelectionZoom(BriteZo chart, BriteZoSelectionZoomingInfo info)
        {
        }

        /// <summary>
        /// Triggers after chart selection zoom operation is finished.
        /// </summary>
        /// <param name="chart">The chart instance.</param>        
        /// <param name="info">The zooming info.</param>
        public virtual void DidSelectionZoom(BriteZo chart, BriteZoSelectionZoomInfo info)
        {
        }

        /// <summary>
        /// Triggered when chart is reset zoom.
        /// </summary>
        /// <param name="chart">The chart instance.</param>        
        /// <param name="info">The reset zoom info.</param>
        public virtual void DidResetZoom(BriteZo chart, BriteZoResetZoomInfo info)
        {
        }

        /// <summary>
        /// Triggers when the range of the axis is changed.
        /// </summary>
        /// <param name="chart">The chart instance.</param>
        /// <param name="axis">The axis instance.</param>
        /// <param name="info">The info.</param>
        public virtual void DidActualRangeChange(BriteZo chart, FTAxis axis, FTAxisRangeInfo info)
        {
        }

        /// <summary>
        /// Invoked when selection happens in chart using which you can perform an action during the selection processs is trigger.
        /// </summary>
        /// <param name="chart">The chart instance.</param>
        /// <param name="info">The data point when selected for a cartesian series.</param>
        public virtual void WillDataPointSelect(BriteZo chart, BriteZoSelectionChangingInfo info)
        {
        }

        /// <summary>
        /// Invoked after the selection has completed in the chart using which you can perform an action during the after selection processs is trigger.
        /// </summary>
        /// <param name="chart">The chart instance.</param>
        /// <param name="info">The data point index when selected for a cartesian series.</param>
        public virtual void DidDataPointSelect(BriteZo chart, BriteZoSelectionInfo info)
        {
        }

        /// <summary>
        /// Invoked when trackball label is formatted. Allowing the user to change the text in the point info.
        /// </summary>
        /// <param name="chart">The chart instance.</param>
        /// <param name="pointsInfo">pointsInfo is the label and point information of the trackball.</param>
        public virtual void DidTrackballLabelsGenerate(BriteZo chart, List<BriteZoPointInfo> pointsInfo)
        {
        }

        /// <summary>
        /// Invoked when axes trackball label is formatted. Allowing the user to change the text in the point info.
        /// </summary>
        /// <param name="chart">The chart instance.</param>
        /// <param name="pointsInfo">pointsInfo is the label and point information of the trackball label of axes.</param>
        public virtual void DidAxisTrackballLabelsGenerate(BriteZo chart, List<BriteZoPointInfo> pointsInfo)
        {
        }

        /// <summary>
        /// Invoked before the show tool tip method call. 
        /// </summary>
        /// <param name="chart">The chart instance.</param>
        /// <param name="tooltipView">tooltipView is BriteZoTooltip view instance.</param>
        public virtual void WillShowTooltip(BriteZo chart, BriteZoTooltip tooltipView)
        {
        }

        /// <summary>
        /// Invoked after the show tool tip method call.
        /// </summary>
        /// <param name="chart">The chart instance.</param>
        /// <param name="tooltipView">tooltipView is BriteZoTooltip view instance.</param>
        public virtual void DidShowTooltip(BriteZo chart, BriteZoTooltip tooltipView)
        {
        }

        /// <summary>
        /// Invoked before the hide tool tip method call.
        /// </summary>
        /// <param name="chart">The chart instance.</param>
        /// <param name="tooltipView">tooltipView is BriteZoTooltip view instance.</param>
        public virtual void WillHideTooltip(BriteZo chart, BriteZoTooltip tooltipView)
        {
        }

        /// <summary>
        /// Invoked after the hide tool tip method call.
        /// </summary>
        /// <param name="chart">The chart instance.</param>
        /// <param name="tooltipView">tooltipView is BriteZoTooltip view instance.</param>
        public virtual void DidHideTooltip(BriteZo chart, BriteZoTooltip tooltipView)
        {
        }
    }
}
