/*
 * Lays out the cartesian axes around the plot area in two phases. Measure sorts the chart's axes
 * into vertical and horizontal lists. MeasureAxis then measures them repeatedly, summing the
 * thickness each plot edge needs until the remaining plot rectangle stops changing, and that
 * rectangle and the edge thickness are written back to the chart. UpdateArrangeRect stacks each
 * non-crossed axis outward from the plot edges, and UpdateCrossingAxes moves crossed axes onto the
 * crossing value of their partner axis. The edge totals and per-side size lists are shared between
 * these steps, so they must run in this order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace BriteZo.iOS
{
    /// <summary>
    /// Measures and arranges the cartesian axes of the chart.
    /// </summary>
    internal class ChartCartesianAxisLayout : IAxisLayout
    {
        /// <summary>
        /// Chart whose axes are read and whose clip rectangle and axis thickness are written by
        /// Measure.
        /// </summary>
        internal readonly ChartBase Chart;
        /// <summary>
        /// Total thickness of each plot edge taken by non-crossed axes; rebuilt on every measuring
        /// pass and then used as the plot rectangle's offsets when arranging.
        /// </summary>
        private float left;
        private float bottom;
        private float right;
        private float top;
        private List<FTAxis>? verticalAxes;
        private List<FTAxis>? horizontalAxes;
        /// <summary>
        /// Thickness of each non-crossed axis on one side, in axis order. The first entry on a side
        /// has the axis's InsidePadding removed because that part lies inside the plot area.
        /// </summary>
        private List<float> leftSizes = new List<float>();
        private List<float> rightSizes = new List<float>();
        private List<float> topSizes = new List<float>();
        private List<float> bottomSizes = new List<float>();

        public ChartCartesianAxisLayout(ChartBase chart)
        {
            Chart = chart;
            Init();
        }

        /// <summary>
        /// Measure only clears these lists, so this call from the constructor is what gives the
        /// later null-forgiving accesses a list.
        /// </summary>
        private void Init()
        {
            leftSizes = new List<float>();
            topSizes = new List<float>();
            rightSizes = new List<float>();
            bottomSizes = new List<float>();
            verticalAxes = new List<FTAxis>();
            horizontalAxes = new List<FTAxis>();
        }

        /// <summary>
        /// Returns SizeF.Empty; the real results are the clip rectangle, the thickness and each
        /// axis's ArrangeRect, all set as side effects.
        /// </summary>
        public SizeF Measure(SizeF availableSize)
        {
            left = right = top = bottom = 0;
            verticalAxes!.Clear();
            horizontalAxes!.Clear();

            // Axes keep their order from Chart.Axes, which decides which axis on a side counts as
            // first and sits next to the plot.
            foreach (var axis in Chart.Axes)
            {
                if (axis.IsVertical)
                {
                    verticalAxes.Add(axis);
                }
                else
                {
                    horizontalAxes.Add(axis);
                }
            }

            leftSizes!.Clear();
            rightSizes!.Clear();
            topSizes!.Clear();
            bottomSizes!.Clear();

            // Arranging depends on the edge totals MeasureAxis leaves in left, top, right and
            // bottom, so this call must come first.
            Chart.ActualSeriesClipRect = MeasureAxis(availableSize);
            Chart.AxisThickness = new Thickness(left, top, right, bottom);
            UpdateArrangeRect(availableSize);
            // Runs last so that crossed axes get their real position in place of the placeholder
            // rectangles set above.
            UpdateCrossingAxes();

            return SizeF.Empty;
        }

        /// <summary>
        /// Stacks vertical axes outward from the plot's left edge (x = left) and right edge (x =
        /// width - right), and horizontal axes from its top and bottom edges. The first non-crossed
        /// axis on a side is pulled into the plot by its InsidePadding. Example: with left 40, a
        /// first left axis 50 wide with padding 10 gets width 40 and spans x 0 to 40.
        /// </summary>
        private void UpdateArrangeRect(SizeF availableSize)
        {
            var leftPosition = availableSize.Width - right;
            var rightPosition = left;
            var topPosition = top;
            var bottomPosition = availableSize.Height - bottom;

            var isLeft = true;
            var isBottom = true;
            var isOpposedVertical = true;
            var isOpposedHorizontal = true;

            SizeF size;

            foreach (var axis in verticalAxes!)
            {
                if (!axis.OpposedPosition)
                {
                    var desiredWidth = !isLeft ? axis.ComputedDesiredSize.Width : axis.ComputedDesiredSize.Width - axis.InsidePadding;
                    var width = (float)desiredWidth;
                    var height = axis.ComputedDesiredSize.Height;

                    // Crossed axes are not stacked and do not clear isLeft; their rectangle at x 0
                    // is replaced later by UpdateCrossingAxes.
                    if (!axis.IsCrossedAxis())
                    {
                        rightPosition -= width;
                        isLeft = false;
                    }

                    axis.ArrangeRect = axis.IsCrossedAxis() ? new RectangleF(0, top, width, height) : 
                                           new RectangleF(rightPosition, top, width, height);
                }
                else
                {
                    // Only the first non-crossed opposed axis starts InsidePadding to the left of
                    // the plot's right edge; later ones continue from where the previous one
                    // ended.
                    leftPosition -= (isOpposedVertical && !axis.IsCrossedAxis()) ? axis.InsidePadding : 0;
                    size = axis.ComputedDesiredSize;
                    var width = size.Width;
                    size = axis.ComputedDesiredSize;
                    var height = size.Height;

                    axis.ArrangeRect = axis.IsCrossedAxis() ? new RectangleF(0, top, width, height) : 
                                           new RectangleF(leftPosition, top, width, height);

                    if (!axis.IsCrossedAxis())
                    {
                        leftPosition += width;
                        isOpposedVertical = false;
                    }
                }
            }

            foreach (var axis in horizontalAxes!)
            {
                if (axis.OpposedPosition)
                {
                    size = axis.ComputedDesiredSize;
                    var width = size.Width;

                    var desiredheight = !isOpposedHorizontal ? axis.ComputedDesiredSize.Height : axis.ComputedDesiredSize.Height - axis.InsidePadding;
                    var height = (float)desiredheight;

                    if (!axis.IsCrossedAxis())
                    {
                        // Top axes grow upward, so the position moves before the rectangle is
                        // placed, whereas bottom axes are placed first and then advance downward.
                        topPosition -= height;
                        isOpposedHorizontal = false;
                    }

                    axis.ArrangeRect = axis.IsCrossedAxis() ? new RectangleF(left, 0, width, height) : 
                                           new RectangleF(left, topPosition, width, height);
                }
                else
                {
                    bottomPosition -= (isBottom && !axis.IsCrossedAxis()) ? axis.InsidePadding : 0;
                    size = axis.ComputedDesiredSize;
                    var width = size.Width;
                    size = axis.ComputedDesiredSize;
                    var height = size.Height;

                    axis.ArrangeRect = axis.IsCrossedAxis() ? new RectangleF(left, 0, width, height) : 
                                           new RectangleF(left, bottomPosition, width, height);

                    if (!axis.IsCrossedAxis())
                    {
                        bottomPosition += height;
                        isBottom = false;
                    }
                }
            }
        }

        /// <summary>
        /// Clamps the current axis's crossing value into the partner axis's visible range and
        /// converts it to a pixel coordinate on that axis. Example: with range 0 to 100, a crossing
        /// value of 150 gives 100 and -5 gives 0.
        /// </summary>
        private double ValidateMinMaxWithAxisCrossingValue(FTAxis associatedAxis, FTAxis currentAxis)
        {
            var associatedMin = associatedAxis.ActualRange.Start;
            var associatedMax = associatedAxis.ActualRange.End;
            var validatedCrossingValue = currentAxis.ActualCrossingValue >= associatedMin ? 
                                         (currentAxis.ActualCrossingValue <= associatedMax ? 
                                         currentAxis.ActualCrossingValue : associatedMax) : 
                                         associatedMin;
            return Chart.ValueToPoint(associatedAxis, validatedCrossingValue);
        }

        private void UpdateCrossingAxes()
        {
            foreach (var currentAxis in Chart.Axes)
            {
                var associatedAxis = currentAxis.GetCrossingAxis();
                // Only crossed axes that have a partner axis move; all others keep the rectangles
                // from UpdateArrangeRect.
                if (!currentAxis.IsCrossedAxis() || associatedAxis == null) continue;

                if (currentAxis.IsVertical)
                {
                    var validatedEdge = ValidateMinMaxWithAxisCrossingValue(associatedAxis, currentAxis);
                    var width = currentAxis.ComputedDesiredSize.Width;
                    var height = currentAxis.ComputedDesiredSize.Height;
                    // An opposed vertical axis starts at the crossing line and extends right;
                    // otherwise it ends at the line and lies to its left.
                    currentAxis.ArrangeRect = currentAxis.OpposedPosition ? 
                                           new RectangleF((float)validatedEdge, top, width, height) : 
                                           new RectangleF((float)validatedEdge - width, top, width, height);
                    continue;
                }

                var validated = ValidateMinMaxWithAxisCrossingValue(associatedAxis, currentAxis);
                var desiredWidth = currentAxis.ComputedDesiredSize.Width;
                var desiredHeight = currentAxis.ComputedDesiredSize.Height;
                // Likewise, an opposed horizontal axis sits above the crossing line and any other
                // sits below it.
                currentAxis.ArrangeRect = currentAxis.OpposedPosition ? 
                                       new RectangleF(left, (float)validated - desiredHeight, desiredWidth, desiredHeight) : 
                                       new RectangleF(left, (float)validated, desiredWidth, desiredHeight);
            }
        }

        /// <summary>
        /// Vertical widths change the width left for horizontal axes, and horizontal heights change
        /// the height left for vertical axes, so the two are measured in turn until both settle
        /// within half a point. Example: 400 by 300 with a 40 wide left axis leaves width 360. A 30
        /// high bottom axis then leaves height 270, which differs from 300, so the vertical axes
        /// are measured again at height 270. If the width stays 360, the loop ends.
        /// </summary>
        private RectangleF MeasureAxis(SizeF size)
        {
            var availableSize = RectangleF.Empty;
            var isValidatingDesiredSize = true;
            var shouldForceMeasure = true;

            availableSize = new RectangleF(0, 0, size.Width, size.Height);

            while (isValidatingDesiredSize)
            {
                top = bottom = left = right = 0;
                isValidatingDesiredSize = false;

                leftSizes!.Clear();
                rightSizes!.Clear();

                MeasureVerticalAxis(verticalAxes!, new SizeF(size.Width, availableSize.Height));
                left = leftSizes.Sum();
                right = rightSizes.Sum();
                // Top and bottom still hold the horizontal sizes from the previous pass (zero on
                // the first), so the width check uses the latest known heights.
                top = topSizes!.Count > 0 ? topSizes.Sum() : 0;
                bottom = bottomSizes!.Count > 0 ? bottomSizes.Sum() : 0;

                var thickness = new Thickness(left, top, right, bottom);
                var newWidth = ChartMath.SubtractThickness(new RectangleF(0, 0, size.Width, size.Height), thickness);

                // shouldForceMeasure makes the first pass measure the horizontal axes even when
                // the width did not change.
                if (Math.Abs(availableSize.Width - newWidth.Width) > 0.5 || shouldForceMeasure)
                {
                    topSizes!.Clear();
                    bottomSizes!.Clear();

                    var validateSize = newWidth;
                    MeasureHorizontalAxis(horizontalAxes!, new SizeF(validateSize.Width, size.Height));
                    top = bottom = 0;
                    top = topSizes.Sum();
                    bottom = bottomSizes!.Sum();

                    var finalValidateSize = ChartMath.SubtractThickness(new RectangleF(0, 0, size.Width, size.Height), new Thickness(left, top, right, bottom));
                    // Repeats only while the horizontal heights moved the plot height by more than
                    // half a point since the vertical axes were measured.
                    isValidatingDesiredSize = Math.Abs(validateSize.Height - finalValidateSize.Height) > 0.5;
                    availableSize = finalValidateSize;
                }

                shouldForceMeasure = false;
            }

            return availableSize;
        }

        /// <summary>
        /// Crossed axes are measured but add nothing to the edge sums, since they are placed inside
        /// the plot.
        /// </summary>
        private void MeasureHorizontalAxis(List<FTAxis> axes, SizeF size)
        {
            var isFirstTop = true;
            var isFirstBottom = true;
            foreach (var axis in axes)
            {
                axis.ComputeDesiredSize(size);
                if (axis.IsCrossedAxis()) continue;

                if (axis.OpposedPosition)
                {
                    // Only the first axis on each side loses its InsidePadding, the part that
                    // extends into the plot.
                    topSizes!.Add(!isFirstTop ? axis.ComputedDesiredSize.Height : (float)(axis.ComputedDesiredSize.Height - axis.InsidePadding));
                    isFirstTop = false;
                }
                else
                {
                    bottomSizes!.Add(!isFirstBottom ? axis.ComputedDesiredSize.Height : (float)(axis.ComputedDesiredSize.Height - axis.InsidePadding));
                    isFirstBottom = false;
                }
            }
        }

        /// <summary>
        /// Mirrors the horizontal pass using widths, with opposed axes on the right and all others
        /// on the left.
        /// </summary>
        private void MeasureVerticalAxis(List<FTAxis> axes, SizeF size)
        {
            var isFirstLeft = true;
            var isFirstRight = true;
            foreach (var axis in axes)
            {
                axis.ComputeDesiredSize(size);
                if (axis.IsCrossedAxis()) continue;

                if (axis.OpposedPosition)
                {
                    rightSizes!.Add(!isFirstRight ? axis.ComputedDesiredSize.Width : (float)(axis.ComputedDesiredSize.Width - axis.InsidePadding));
                    isFirstRight = false;
                }
                else
                {
                    leftSizes!.Add(!isFirstLeft ? axis.ComputedDesiredSize.Width : (float)(axis.ComputedDesiredSize.Width - axis.InsidePadding));
                    isFirstLeft = false;
                }
            }
        }
    }
}
