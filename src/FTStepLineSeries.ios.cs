using System;
using Foundation;
using UIKit;
using System.Drawing;
using System.Linq;

namespace BriteZo.iOS
{
    /// <summary>
    /// Line series drawn as steps, with one FTStepLineSegment per pair of neighbouring points.
    /// </summary>
    public class FTStepLineSeries : FTLineSeries
    {
        #region Methods

        #region Overridden methods

        /// <summary>
        /// Create the line segments required for drawing the series.
        /// </summary>
        public override void CreateSegments()
        {
            var xValues = GetXValues();
            if (xValues == null)
                return;
            var yValues = YValues;

            // One point gives one segment with a NaN end. SetData then sets the ranges to that
            // single point.
            if (DataCount == 1)
                CreateSegment(new double[] { xValues[0], yValues[0], double.NaN, double.NaN });
            else
            {
                // Segment i joins point i to point i+1. Existing segments are reused through
                // SetData, and only the missing ones are created.
                for (int i = 0; i < DataCount - 1; i++)
                {
                    if (i < Segments.Count)
                        Segments[i].SetData(new double[] { xValues[i], yValues[i], xValues[i + 1], yValues[i + 1] });
                    else
                        CreateSegment(new double[] { xValues[i], yValues[i], xValues[i + 1], yValues[i + 1] });
                }
            }

            CreateTrendlineSegments();
        }

        void CreateSegment(double[] values)
        {
            var segment = CreateSegment() as FTStepLineSegment;
            if (segment == null)
                return;

            // Series must be set before SetData, which reads Series.DataCount and writes the
            // series ranges.
            segment.Series = this;
            segment.SetData(values);
            Segments.Add(segment);
        }

        /// <summary>
        /// Create the step line segment object.
        /// </summary>
        /// <returns>Segment object of step line segment</returns>
        protected override BriteZoSegment CreateSegment()
        {
            return new FTStepLineSegment();
        }

        /// <summary>
        /// Calculates the position of the data marker label.
        /// </summary>
        /// <param name="dataMarkerLabel">Data marker label.</param>
        /// <param name="labelSize">Size of the label.</param>
        /// <param name="labelPoint">Position of the label.</param>
        /// <param name="padding">Padding to be applied to the label position.</param>
        /// <returns>Modified position of the data marker label.</returns>
        internal override PointF CalculateDataMarkerLabelPosition(DataMarkerLabel dataMarkerLabel, SizeF labelSize, PointF labelPoint, float padding, bool isCustomView)
        {
            return CalculateDataMarkerLabelPositionForContinuousSeries(dataMarkerLabel, labelSize, labelPoint, padding, isCustomView);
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
