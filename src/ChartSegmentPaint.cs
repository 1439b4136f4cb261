/*
 * Resolves the paint values used to draw a chart segment: dash pattern, fill and stroke colors,
 * stroke width and corner radius. It does this by checking the segment's type, its series type and
 * its trendline. Each property is computed on read from the current segment, so changes to the
 * segment take effect on the next access.
 */
using System;
using Foundation;

namespace BriteZo.iOS
{
    /// <summary>
    /// Chart segment paint helper
    /// </summary>
    internal class ChartSegmentPaint
    {
        #region Properties
        internal BriteZoSegment Segment { get; set; }
        internal bool IsSelected { get; set; }
        internal bool EnableAntiAliasing { get; set; } = true;

        #endregion

        /// <summary>
        /// Initializes a new instance of the ChartSegmentPaint class
        /// </summary>
        public ChartSegmentPaint(BriteZoSegment segment)
        {
            Segment = segment;
        }

        /// <summary>
        /// Gets the dash line style of the line
        /// </summary>
        /// <returns>The dash line style</returns>
        internal NSArray Dashes
        {
            get
            {
                // A trendline's dashes take precedence over the series. The series types are
                // checked in order, the first match supplies the pattern, and any other series
                // gives null.
                if (Segment.Trendline != null)
                    return Segment.Trendline.Dashes;
                else if (Segment.Series is FTFastLineSeries)
                    return (Segment.Series as FTFastLineSeries).Dashes;
                else if (Segment.Series is FTSplineSeries)
                    return (Segment.Series as FTSplineSeries).Dashes;
                else if (Segment.Series is FTLineSeries)
                    return (Segment.Series as FTLineSeries).Dashes;
                else if (Segment.Series is FTPolarRadarSeriesBase)
                    return (Segment.Series as FTPolarRadarSeriesBase).Dashes;
                else if (Segment.Series is FTStackingLineSeries)
                    return (Segment.Series as FTStackingLineSeries).Dashes;
                else
                    return null;
            }
        }

        internal UIKit.UIColor Color
        {
            get
            {
                return GetColor();
            }
        }

        private UIKit.UIColor GetColor()
        {
            // An empty segment color is returned as it is, without selection or alpha applied.
            if (ChartColor.IsEmpty(Segment.Color))
                return Segment.Color;

            var color = IsSelected ? Segment.Series.SelectedDataPointColor : Segment.Color;
            // A non-clear color is returned unchanged when the segment is opaque or selected.
            if (!object.Equals(color, UIKit.UIColor.Clear) && (Segment.Alpha == 1.0 || Segment.IsSelected))
                return color;
            // Clear forces alpha 0; for example, a red segment with Alpha 0.5 that is not selected
            // comes back red at half opacity.
            nfloat alpha = object.Equals(color, UIKit.UIColor.Clear) ? 0 : (nfloat)Segment.Alpha;
            return color.ColorWithAlpha(alpha);
        }

        internal float StrokeWidth
        {
            // Scaled by ChartBase.Density, so a width of 2 at density 2 gives 4.
            get { return Segment.StrokeWidth * ChartBase.Density; }
        }

        internal UIKit.UIColor Stroke
        {
            get
            {
                return GetStrokeColor();
            }
        }

        private UIKit.UIColor GetStrokeColor()
        {
            // Box-and-whisker segments with an empty stroke color get their fill color darkened by
            // 0.6; every other segment uses its own stroke color.
            return ((Segment is FTBoxAndWhiskerSegment && Segment.StrokeColor == ChartColor.CreateEmtpy()) ? ChartColor.GetDarkenedColor(Color, 0.6) : Segment.StrokeColor);
        }

        internal ChartCornerRadius CornerRadius
        {
            get
            {
                if (Segment is FTColumnSegment)
                    return (Segment as FTColumnSegment).CornerRadius;
                else if (Segment is FTBarSegment)
                    return (Segment as FTBarSegment).CornerRadius;
                else if (Segment is FTRangeColumnSegment)
                    return (Segment as FTRangeColumnSegment).CornerRadius;
                // Segment types without a corner radius get an empty radius.
                return ChartCornerRadius.Empty();
            }
        }
    }
}
