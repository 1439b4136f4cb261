using CoreGraphics;
using Foundation;
using System.Collections.Generic;
using System.Drawing;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Step area series split into one segment per run of non-NaN y values.
    /// </summary>
    public class FTStepAreaSeries : FTAreaSeries
    {
        #region Methods

        #region Overridden methods

        /// <summary>
        /// Creates the area segments.
        /// </summary>
        public override void CreateSegments()
        {
            var data = GetXValues();
            if (data == null)
                return;

            List<double> xValues = null;
            List<double> yValues = null;

            // A run ends at a NaN y or at the last index, and each finished run becomes one
            // segment. For y 1,2,NaN,4: segments for indexes 0–1 and 3.
            for (int i = 0; i < DataCount; i++)
            {
                if (!double.IsNaN(YValues[i]))
                {
                    if (xValues == null)
                    {
                        xValues = new List<double>();
                        yValues = new List<double>();
                    }

                    xValues.Add(data[i]);
                    yValues.Add(YValues[i]);
                }
                if (double.IsNaN(YValues[i]) || i == DataCount - 1)
                {
                    if (xValues != null)
                    {
                        var segment = CreateSegment() as FTStepAreaSegment;
                        if (segment != null)
                        {
                            // Series is assigned before SetData, because SetData reads the series'
                            // axis and writes its ranges.
                            segment.Series = this;
                            segment.SetData(xValues, yValues);
                            Segments.Add(segment);
                        }
                        xValues = null;
                        yValues = null;
                    }
                    if (double.IsNaN(YValues[i]))
                    {
                        // For a NaN point, SetData still runs and widens the series ranges with
                        // its x. The segment is not added to Segments, so nothing is drawn for it.
                        var xseries = new List<double>();
                        var start = new List<double>();
                        xseries.Add(data[i]);
                        start.Add(YValues[i]);
                        var segment = CreateSegment() as FTStepAreaSegment;
                        if (segment != null)
                        {
                            segment.Series = this;
                            segment.SetData(xseries, start);
                        }
                        xValues = null;
                        yValues = null;
                    }
                }
            }
            CreateTrendlineSegments();
        }

        /// <summary>
        /// Create the step area segment object.
        /// </summary>
        /// <returns>Segment object of step area</returns>
        protected override BriteZoSegment CreateSegment()
        {
            return new FTStepAreaSegment();
        }

        /// <summary>
        /// Called to set the stroke color in the segment.
        /// </summary>
        /// <param name="segment">Current segment object</param>
        internal override void SetStrokeColor(BriteZoSegment segment)
        {
            // The series stroke colour is copied into the segment as is.
            segment.StrokeColor = StrokeColor;
        }

        /// <summary>
        /// Calculates the position of the data marker label.
        /// </summary>
        /// <param name="dataMarkerLabel">Data marker label.</param>
        /// <param name="labelSize">Size of the label.</param>
        /// <param name="labelPoint">Position of the label.</param>
        /// <param name="padding">Padding to be applied to the label position.</param>
        /// <param name="isCustomView">Denotes whether the label has been cutomized by the user.</param>
        /// <returns>Modified position of the data marker label.</returns>
        internal override PointF CalculateDataMarkerLabelPosition(DataMarkerLabel dataMarkerLabel, SizeF labelSize, PointF labelPoint, float padding, bool isCustomView)
        {
            return CalculateDataMarkerLabelPositionForAreaSeries(dataMarkerLabel, labelSize, labelPoint, padding, isCustomView);
        }
        /// <summary>
        /// Returns true if series segments should be updated individually.
        /// </summary>
        /// <returns>A boolean value representing whether/if series segments should be updated individually.</returns>
        internal override bool IsIndividualSegment()
        {
            return false;
        }

        #endregion
        #endregion
    }
}
