/*
 * A candlestick series built on the OHLC series that supplies candle segments, a per-series stroke
 * color and a switch for solid candles. CreateSegment(values, isBull, isFill) builds each candle
 * from the values passed in by the base class. It attaches the candle to this series and appends
 * it to Segments.
 */
using System;
using System.Linq;
using ObjCRuntime;
using CoreGraphics;
using UIKit;
using BriteZo.iOS;

namespace BriteZo.iOS
{
    /// <summary>
    /// Represents series that points will be created using OHLC data as points.
    /// </summary>
    public class FTCandleSeries : FTOHLCSeries
    {
        #region Fields
        private UIColor strokeColor = ChartColor.CreateEmtpy();

        /// <summary>
        /// Changing this marks segments stale and schedules an update, so candles are recreated
        /// rather than just repainted.
        /// </summary>
        private bool enableSolidCandles;
        #endregion

        #region Internal Properties
        /// <summary>
        /// Gets or sets the stroke color of the segment.
        /// </summary>
        internal UIColor StrokeColor
        {
            get { return this.strokeColor; }
            set
            {
                if (this.strokeColor == value)
                    return;

                this.strokeColor = value;
                // This is a color-only change, so segments are recolored and redrawn without being
                // recreated. BorderColor is a public alias for this property.
                this.UpdateStrokeColor();
                this.InvalidateRender();
            }
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the stroke color of the marker.
        /// </summary>
        /// <value>
        /// The color of the border.
        /// </value>
        public UIColor BorderColor { get => StrokeColor; set => StrokeColor = value; }

        /// <summary>
        /// Gets or sets the width of the marker border.
        /// </summary>
        /// <value>
        /// The width of the border.
        /// </value>
        public nfloat BorderWidth
        {
            // BorderWidth maps onto the inherited StrokeWidth, converting between nfloat and
            // float.
            get
            {
                return StrokeWidth;
            }
            set
            {
                StrokeWidth = (float)value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to enable solid candles.
        /// </summary>
        public bool EnableSolidCandles
        {
            get { return this.enableSolidCandles; }
            set
            {
                if (enableSolidCandles == value)
                    return;

                enableSolidCandles = value;
                SegmentsCreated = false;
                ScheduleUpdateArea();
            }
        }

        #endregion

        #region Internal Methods

        internal override void SetStrokeColor(BriteZoSegment segment)
        {
            // Each candle takes the series stroke color.
            segment.StrokeColor = this.StrokeColor;
        }

        /// <summary>
        /// Method implemented from CandleBasedSeries
        /// </summary>
        /// <param name="values">Values passed from CandleBasedSeries</param>
        /// <param name="isBull">Flag to differentiate IsBull Or IsBear</param>
        /// <param name="isFill">Flag to hold the fill style</param>
        protected override void CreateSegment(double[] values, bool isBull, bool isFill)
        {
            // The cast requires CreateSegment() to return an FTCandleSegment, and an override
            // returning another type would throw here.
            FTCandleSegment segment = (FTCandleSegment)this.CreateSegment();
            // The series is attached before SetData so the segment can reach it from its layout
            // and drawing code.
            segment.Series = this;
            segment.SetData(values, isBull, isFill);
            this.Segments.Add(segment);
        }

        /// <summary>
        /// Creates new chart segment 
        /// </summary>
        /// <returns>ChartSegment object</returns>
        protected override BriteZoSegment CreateSegment()
        {
            return new FTCandleSegment();
        }

        #endregion
    }
}
