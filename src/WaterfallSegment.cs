/*
 * Draws a waterfall column and the connector line from the previous column to it.
 * DrawConnectorLine copies SegmentBounds into regionArea, computes LineX1 through LineY2 from the
 * previous segment's bounds, type and values, and draws the line with the series'
 * ConnectorLineStyle. The strings "Positive", "Negative" and "Sum", together with WaterfallSum or
 * YData, decide which edge of each bar the line touches. Axis inversion and transposition flip
 * those edges.
 */
using System;
using Foundation;
using UIKit;
using CoreGraphics;
using System.Drawing;

namespace BriteZo.iOS;

public class WaterfallSegment : FTColumnSegment
{
    /// <summary>
    /// Working copy of SegmentBounds. It is refreshed on every connector draw, so the shift applied
    /// to the last segment does not build up.
    /// </summary>
    private RectangleF regionArea;

    /// <summary>
    /// When null, the connector coordinates are not recomputed.
    /// </summary>
    internal WaterfallSegment? PreviousWaterfallSegment { get; set; }

    internal float LineX1 { get; set; }

    internal float LineX2 { get; set; }

    internal float LineY1 { get; set; }

    internal float LineY2 { get; set; }

    internal string SegmentType { get; set; } = "Positive";

    internal double YData { get; set; }

    internal double WaterfallSum { get; set; }

    internal double Sum { get; set; }

    internal override void OnDraw(Drawing drawing)
    {
        if (Empty)
        {
            return;
        }

        base.OnDraw(drawing);
    }

    internal void DrawConnectorLine(Drawing drawing)
    {
        regionArea = SegmentBounds;
        UpdateConnectorLine();

        var style = ((WaterfallSeries)Series).ConnectorLineStyle;
        // Without a style the coordinates are still computed, but nothing is drawn.
        if (style == null)
        {
            return;
        }

        var color = style.LineColor;
        var width = style.LineWidth.FloatValue;

        drawing.DrawLine(LineX1, LineY1, LineX2, LineY2, color, width);
    }

    /// <summary>
    /// Gives the current bar's top edge for negative-like segments and its bottom edge otherwise,
    /// swapped on an inversed y-axis. A Sum counts as negative-like when its total (with
    /// AllowAutoSum) or its own YData (without it) is at least 0. A Positive bar at Y 50 with
    /// height 30 gives 80.
    /// </summary>
    private float GetCurrentSegmentYValue()
    {
        var canAllowAutoSum = ((WaterfallSeries) Series).AllowAutoSum;
        var isNegativeValue = SegmentType.Equals("Negative") ||
                              (SegmentType.Equals("Sum") && WaterfallSum >= 0 && canAllowAutoSum) ||
                              (SegmentType.Equals("Sum") && YData >= 0 && !canAllowAutoSum);
        if (!Series.ActualYAxis.Inversed)
        {
            return isNegativeValue ? regionArea.Y : (regionArea.Y + regionArea.Height);
        }

        return isNegativeValue ? (regionArea.Y + regionArea.Height) : regionArea.Y;
    }

    /// <summary>
    /// The same rule applied to x edges, for transposed bars.
    /// </summary>
    private float GetCurrentSegmentXValue()
    {
        var canAllowAutoSum = ((WaterfallSeries) Series).AllowAutoSum;
        var isNegativeValue = SegmentType.Equals("Negative") ||
                              (SegmentType.Equals("Sum") && WaterfallSum >= 0 && canAllowAutoSum) ||
                              (SegmentType.Equals("Sum") && YData >= 0 && !canAllowAutoSum);
        if (!Series.ActualYAxis.Inversed)
        {
            return isNegativeValue ? (regionArea.X + regionArea.Width) : regionArea.X;
        }

        return isNegativeValue ? regionArea.X : (regionArea.X + regionArea.Width);
    }

    private void UpdateConnectorLine()
    {
        if (Series is not WaterfallSeries currentSeries)
        {
            return;
        }

        if (PreviousWaterfallSegment is not null && currentSeries.ShowConnectorLine)
        {
            var previousSegmentBounds = PreviousWaterfallSegment.SegmentBounds;
            var isIncreased = false;
            var isTransposed = Series.IsActualTransposed;
            var isInversed = Series.ActualXAxis.Inversed;
            var ySegmentInversed = Series.ActualYAxis.Inversed;
            var previousSegmentType = PreviousWaterfallSegment.SegmentType;
            var previousWaterfallSum = PreviousWaterfallSegment.WaterfallSum;
            var previousYData = PreviousWaterfallSegment.YData;
            var previousLeft = previousSegmentBounds.Width;
            var previousTop = previousSegmentBounds.Height;
            var currentLeft = regionArea.Width;
            // IndexOf scans the segment list, so the cost of this step grows with the number of
            // segments.
            var currentSegmentIndex = Series.Segments.IndexOf(this);
            // For the last segment, a bar with no length along its value direction is moved by its
            // own size across the other direction, in a direction set by x-axis inversion.
            if (currentSegmentIndex == Series.Segments.Count - 1)
            {
                if (isTransposed && currentLeft == 0)
                {
                    regionArea.Y = isInversed ? regionArea.Y + regionArea.Height : regionArea.Y - regionArea.Height;
                }
                else if (!isTransposed && regionArea.Height == 0)
                {
                    regionArea.X = isInversed ? regionArea.X - regionArea.Width : regionArea.X + regionArea.Width;
                }
            }

            // isIncreased picks the previous bar's edge where the line starts. For a previous Sum,
            // the total is used (YData at index 0); a negative value on a normal axis, or a
            // positive one on an inversed axis, counts as increased.
            if (previousSegmentType.Equals("Sum"))
            {
                var value = currentSegmentIndex != 0 ? previousWaterfallSum : previousYData;

                if ((value < 0 && !ySegmentInversed) || (value > 0 && ySegmentInversed))
                {
                    isIncreased = true;
                }
            }
            else if (!ySegmentInversed)
            {
                // On a normal y-axis, a previous non-Sum bar counts as increased only when its
                // YData is below zero.
                if (previousYData < 0)
                {
                    isIncreased = true;
                }
            }
            else if (ySegmentInversed)
            {
                if (previousSegmentType.Equals("Positive") || previousSegmentType.Equals("Sum"))
                {
                    isIncreased = true;
                }
            }

            // Transposed bars: the line starts at the previous bar's left or right edge and ends
            // on the current bar's bottom, or its top when the x-axis is inversed.
            if (isTransposed)
            {
                LineY1 = !isInversed
                    ? (previousLeft != 0 ? previousSegmentBounds.Y : (previousSegmentBounds.Y + previousTop))
                    : (previousLeft == 0 ? previousSegmentBounds.Y : (previousSegmentBounds.Y + previousTop));

                LineY2 = isInversed ? regionArea.Y : (regionArea.Y + regionArea.Height);

                LineX1 = isIncreased ? previousSegmentBounds.X : (previousSegmentBounds.X + previousLeft);
                LineX2 = GetCurrentSegmentXValue();
            }
            else
            {
                // Upright bars: the line starts at the previous bar's right edge, or its left edge
                // when the bar is flat, and these are swapped when inversed. For a previous bar at
                // X 10, width 20, Y 40 and not increased, the start is (30,40).
                LineX1 = !isInversed
                    ? (previousTop == 0 ? previousSegmentBounds.X : (previousSegmentBounds.X + previousLeft))
                    : (previousTop != 0 ? previousSegmentBounds.X : (previousSegmentBounds.X + previousLeft));
                LineX2 = isInversed ? (regionArea.X + regionArea.Width) : regionArea.X;
                LineY1 = isIncreased ? (previousSegmentBounds.Y + previousTop) : previousSegmentBounds.Y;
                LineY2 = GetCurrentSegmentYValue();
            }
        }
        else if (!currentSeries.ShowConnectorLine)
        {
            // Turning connectors off zeroes the coordinates, so any later draw is a zero-length
            // line at the origin.
            LineY1 = LineY2 = LineX1 = LineX2 = 0;
        }
    }
}
