/*
 * Sizes, positions and paints one cartesian axis built from layout calculators (labels first,
 * ticks second) and an optional title. ComputeSize sums the calculators' desired sizes and the
 * title into the axis thickness. It also records InsidePadding, the part drawn inside the plot,
 * which the axis layout subtracts when placing axes. Layout orders the elements across the axis
 * and gives each one its offset. Draw paints within the axis's ArrangeRect, rotating the title on
 * vertical axes, and calls UpdateOffsets to set where the axis line, ticks and labels fall.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using CoreGraphics;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Measures, lays out and draws the elements of a cartesian axis.
    /// </summary>
    internal class ChartCartesianAxisRenderer
    {
        /// <summary>
        /// Axis whose styles, title and renderers are read and whose InsidePadding is written.
        /// </summary>
        private FTAxis chartAxis;

        /// <summary>
        /// Gets or sets the layout calculators of the axis elements.
        /// </summary>
        internal List<ILayoutCalculator> LayoutCalculators { get; set; }

        public ChartCartesianAxisRenderer(FTAxis axis)
        {
            // Layout reads entries 0 and 1, so at least the labels and ticks calculators must be
            // added before it runs.
            LayoutCalculators = new List<ILayoutCalculator>();
            chartAxis = axis;
        }

        /// <summary>
        /// Each calculator is moved to the origin and measured, and all desired sizes are summed in
        /// both directions; only the component across the axis is returned, with the full available
        /// length along it.
        /// </summary>
        internal SizeF ComputeSize(SizeF availableSize)
        {
            var totalWidth = 0f;
            var totalHeight = 0f;

            var title = chartAxis.Title;

            var labelInsidePad = 0f;
            var tickInsidePad = 0f;

            foreach (var calculator in LayoutCalculators)
            {
                calculator.SetLeft(0);
                calculator.SetTop(0);
                calculator.Measure(availableSize);

                var desiredSize = calculator.GetDesiredSize();

                var isLabel = calculator is CartesianAxisLabelsRenderer;
                var isInsideLabel = chartAxis.LabelStyle.LabelsPosition == BriteZoAxisElementPosition.Inside;
                // Inside labels add their whole size to the padding. Example for a vertical axis:
                // inside labels 30 wide plus inside ticks 8 wide with a 1 point axis line give
                // InsidePadding 30 + 7 = 37.
                if (isLabel && isInsideLabel)
                {
                    labelInsidePad += desiredSize.Width;
                    tickInsidePad += desiredSize.Height;
                }

                var isInsideTick = calculator is CartesianAxisElementRenderer && chartAxis.TickPosition == BriteZoAxisElementPosition.Inside;
                if (isInsideTick)
                {
                    // The axis line's stroke width is left out of the ticks' share of the padding.
                    labelInsidePad += desiredSize.Width - chartAxis.LineStyle.StrokeWidth;
                    tickInsidePad += desiredSize.Height - chartAxis.LineStyle.StrokeWidth;
                }

                totalWidth += desiredSize.Width;
                totalHeight += desiredSize.Height;
            }

            if (title != null && !string.IsNullOrEmpty(title.Text))
            {
                var titleSize = title.GetDesiredSize();
                // The title adds its height in both directions because on a vertical axis Draw
                // rotates it, so its height runs across the axis.
                totalWidth += titleSize.Height;
                totalHeight += titleSize.Height;
            }

            var axisSize = chartAxis.IsVertical ?
                new SizeF(totalWidth, availableSize.Height) :
                new SizeF(availableSize.Width, totalHeight);

            // Vertical axes report the width-based padding and horizontal ones the height-based
            // padding, matching the direction in which each extends into the plot.
            if (chartAxis.IsVertical)
            {
                chartAxis.InsidePadding = labelInsidePad;
            }
            else
            {
                chartAxis.InsidePadding = tickInsidePad;
            }

            return axisSize;
        }

        /// <summary>
        /// Entries 0 and 1 are taken as the labels and ticks renderers. Inside elements go to the
        /// front, with inside labels ahead of inside ticks; outside elements come after them and
        /// the title goes last. For left and top axes the order is reversed. Each element is then
        /// offset across the axis by the summed size of the elements before it.
        /// </summary>
        internal void Layout(SizeF size)
        {
            var labelsRenderer = LayoutCalculators[0];
            var ticksRenderer = LayoutCalculators[1];

            var isVertical = chartAxis.IsVertical;
            var isLeftVerticalAxis = isVertical && !chartAxis.OpposedPosition;
            var isOpposedHorizontalAxis = !isVertical && chartAxis.OpposedPosition;
            var isReversed = isLeftVerticalAxis || isOpposedHorizontalAxis;
            var title = chartAxis.Title;
            var calculators = new List<object?>();

            // Kept parallel to calculators through the same inserts and reversal, so each index
            // pairs an element with its size.
            var renderingSize = new List<SizeF>();

            if (chartAxis.TickPosition == BriteZoAxisElementPosition.Inside)
            {
                calculators.Insert(0, ticksRenderer);
                renderingSize.Insert(0, ticksRenderer.GetDesiredSize());
            }
            else
            {
                calculators.Add(ticksRenderer);
                renderingSize.Add(ticksRenderer.GetDesiredSize());
            }

            if (chartAxis.LabelStyle.LabelsPosition == BriteZoAxisElementPosition.Inside)
            {
                calculators.Insert(0, labelsRenderer);
                renderingSize.Insert(0, labelsRenderer.GetDesiredSize());
            }
            else
            {
                calculators.Add(labelsRenderer);
                renderingSize.Add(labelsRenderer.GetDesiredSize());
            }

            if (title != null && !string.IsNullOrEmpty(title.Text))
            {
                calculators.Add(title);
                renderingSize.Add(title.GetDesiredSize());
            }

            if (isReversed)
            {
                calculators.Reverse();
                renderingSize.Reverse();
            }

            var pad = 0f;

            // Example: a right vertical axis with outside ticks 8 wide, outside labels 30 wide and
            // a title of desired width 20 puts the ticks at 0, the labels at 8 and the title's
            // left at 38.
            for (int i = 0; i < calculators.Count; i++)
            {
                var element = calculators[i];

                if (isVertical)
                {
                    if (element == title)
                    {
                        // The title is centred along the axis length and takes the current offset
                        // across it.
                        title.Top = size.Height / 2;
                        title.Left = pad;
                    }
                    else
                    {
                        ((ILayoutCalculator)element!).SetLeft(pad);
                    }

                    pad += renderingSize[i].Width;
                }
                else
                {
                    if (element == title)
                    {
                        title.Left = size.Width / 2;
                        title.Top = pad;
                    }
                    else
                    {
                        ((ILayoutCalculator)element!).SetTop(pad);
                    }

                    pad += renderingSize[i].Height;
                }
            }
        }

        /// <summary>
        /// Pushes the context so UIKit string drawing targets it, and translates to the ArrangeRect
        /// origin so everything below draws in axis-local coordinates. Each SaveState is matched by
        /// a RestoreState, and the push by the pop at the end.
        /// </summary>
        internal void Draw(CGContext context)
        {
            UIGraphics.PushContext(context);

            context.SaveState();

            context.ConcatCTM(CGAffineTransform.MakeTranslation(chartAxis.ArrangeRect.X, chartAxis.ArrangeRect.Y));

            var title = chartAxis.Title;

            if (title != null)
            {
                context.SaveState();
                var titleSize = title.Text != null ? title.GetTitleSize() : System.Drawing.SizeF.Empty;
                // The box size is the text plus its margins, or empty when the text has no width.
                var size = titleSize.Width > 0 ? new CGSize(titleSize.Width + title.Margin.Left + title.Margin.Right, title.Margin.Top + title.Margin.Bottom + titleSize.Height) : CGSize.Empty;
                var titlePosition = CGPoint.Empty;
                if (!chartAxis.IsVertical)
                {
                    nfloat yPosition = 0;
                    // A horizontal title sits at the bottom of the axis unless the axis is
                    // opposed, in which case it stays at the top.
                    if (!chartAxis.OpposedPosition)
                        yPosition = chartAxis.DesiredSize.Height - size.Height;

                    UpdateOffsets(size.Height, (float)chartAxis.AxisLabelsRenderer.GetDesiredSize().Height, chartAxis.DesiredSize.Height, chartAxis.MajorTickStyle.TickSize);
                    var xPosition = ((chartAxis.DesiredSize.Width / 2) - (size.Width / 2));
                    titlePosition = new CGPoint(xPosition, yPosition);
                }
                else
                {
                    nfloat xPosition = 0;
                    // A vertical title is rotated a quarter turn counterclockwise, or clockwise
                    // when opposed. On polar charts only start angles 90 and 270 keep the
                    // rotation; any other angle uses none.
                    var angleAdjustment = -0.5f;
                    var desiredSize = chartAxis.DesiredSize;
                    if (chartAxis.Chart.AreaType == ChartAreaType.Polar)
                    {
                        angleAdjustment = chartAxis.PolarStartAngle == 270 || chartAxis.PolarStartAngle == 90 ? -0.5f : 0f;
                    }

                    var transform = CGAffineTransform.MakeRotation((nfloat)(Math.PI * angleAdjustment));

                    var x1 = size.Height / 2;
                    var y1 = desiredSize.Height / 2;
                    if (chartAxis.OpposedPosition)
                    {
                        transform = CGAffineTransform.MakeRotation((nfloat)(Math.PI / 2));
                        xPosition = desiredSize.Width - (size.Width - ((size.Width / 2) - (size.Height / 2)));
                        x1 = desiredSize.Width - (size.Height / 2);
                    }
                    else if (chartAxis.Chart.AreaType == ChartAreaType.Polar)
                    {
                        if (chartAxis.PolarStartAngle == 0 || chartAxis.PolarStartAngle == 180)
                            xPosition = chartAxis.DesiredSize.Height + size.Width;
                        else
                            xPosition = chartAxis.PolarStartAngle == 270 ? (x1 - size.Width / 2) : (x1 - desiredSize.Height - size.Height / 2);
                    }
                    else
                        xPosition = x1 - size.Width / 2;


                    UpdateOffsets(size.Height, (float)chartAxis.AxisLabelsRenderer.GetDesiredSize().Width, desiredSize.Width, chartAxis.MajorTickStyle.TickSize);

                    // Translating, rotating and translating back rotates about (x1, y1) instead of
                    // the axis origin.
                    context.ConcatCTM(CGAffineTransform.MakeTranslation(x1, y1));
                    context.ConcatCTM(transform);
                    context.ConcatCTM(CGAffineTransform.MakeTranslation(-x1, -y1));

                    if (chartAxis.Chart.AreaType == ChartAreaType.Polar)
                    {
                        var offset = chartAxis.PolarStartAngle == 0 ? 1 : -1;
                        if (chartAxis.PolarStartAngle == 0 || chartAxis.PolarStartAngle == 180)
                            titlePosition = new CGPoint((chartAxis.DesiredSize.Height / 2) * offset + size.Width, xPosition);
                        else
                            titlePosition = new CGPoint(xPosition, chartAxis.DesiredSize.Height / 2 - size.Height / 2);
                    }
                    else
                        titlePosition = new CGPoint(xPosition, chartAxis.DesiredSize.Height / 2 - size.Height / 2);
                }

                if (title != null && title.Text != null)
                {
                    var backgroundColor = title.BackgroundColor;
                    var strokeColor = title.StrokeColor;
                    // A box is drawn only when a background or stroke colour is set; whichever of
                    // the two is missing becomes clear.
                    if (backgroundColor != null || strokeColor != null)
                    {
                        backgroundColor = backgroundColor == null ? UIColor.Clear : backgroundColor;
                        var strokeColorDef = strokeColor == null ? UIColor.Clear : strokeColor;

                        var rect = new CGRect(titlePosition.X, titlePosition.Y, size.Width, size.Height);

                        var extContext = new DrawingContext(context);
                        extContext.DrawRectangle(rect, backgroundColor, strokeColorDef, (nfloat)title.StrokeWidth);
                    }

                    // Without an explicit text colour, a contrast colour of the background is
                    // used, or of clear when no background is set.
                    var fontColorDefault = backgroundColor == null ? UIColor.Clear : backgroundColor;
                    title.Text.DrawString(new CGPoint(titlePosition.X + title.Margin.Left, titlePosition.Y + title.Margin.Top),
                        new UIStringAttributes()
                        {
                            ForegroundColor = title.TextColor != null ? title.TextColor : ChartUtils.ContrastColor(fontColorDefault),
                            Font = title.Font
                        });
                }

                // Drops the title rotation before the line, ticks and labels are drawn.
                context.RestoreState();
            }

            if (chartAxis.AxisElementRenderer != null)
                chartAxis.AxisElementRenderer.Draw(context);

            if (chartAxis.AxisLabelsRenderer != null)
                chartAxis.AxisLabelsRenderer.Draw(context);

            context.RestoreState();
            UIGraphics.PopContext();
        }

        /// <summary>
        /// Sets where the labels renderer and the element renderer's axis line, major ticks and
        /// minor ticks start across the axis, in Draw's local coordinates. The first branch handles
        /// left vertical and top horizontal axes, whose title sits at offset 0; the second handles
        /// all others. Minor tick values come only from an FTRangeAxisBase; for other axes the
        /// count stays 0 and MinorTickOffset is never set.
        /// </summary>
        private void UpdateOffsets(nfloat titleSize, float labelSize, nfloat desiredSize, float tickSize)
        {
            var minorTickSize = 0f;
            var minorTickCount = 0;
            var minorTickPosition = BriteZoAxisElementPosition.Outside;

            var elementRenderer = chartAxis.AxisElementRenderer;
            var labelRenderer = chartAxis.AxisLabelsRenderer;
            var axisLineSize = (nfloat)chartAxis.LineStyle.StrokeWidth;
            var labelStyle = chartAxis.LabelStyle;
            var majorTickStyle = chartAxis.MajorTickStyle;
            if (chartAxis is FTRangeAxisBase)
            {
                var rangeAxis =  (chartAxis as FTRangeAxisBase)!;
                minorTickSize = rangeAxis.MinorTickStyle.TickSize;
                minorTickCount = rangeAxis.MinorTicksPerInterval;
                // The minor position is read from the axis's TickPosition, not from the minor tick
                // style.
                minorTickPosition = rangeAxis.TickPosition;
            }

            var majorTickSize = majorTickStyle.TickSize;
            // Difference of the two tick lengths. Example: major 8 and minor 4 give 4, which the
            // outside-tick case adds to the minor offset compared with the major one.
            var diffTickSize = majorTickSize - minorTickSize;
            // Label thickness lying between the title and the ticks; it is set to 0 when the
            // labels are not in that place.
            var rSize = labelSize;
            var isOppVer = chartAxis.OpposedPosition && !chartAxis.IsVertical;
            var isLeftVer = !chartAxis.OpposedPosition && chartAxis.IsVertical;
            if (isOppVer || isLeftVer)
            {
                if (labelStyle.LabelsPosition == BriteZoAxisElementPosition.Inside)
                {
                    labelRenderer.Offset = tickSize + titleSize + axisLineSize;
                    // Inside labels lie beyond the axis line, so the line is placed one label
                    // thickness before the far edge.
                    elementRenderer.AxisLinePosition = desiredSize - labelSize;
                    rSize = 0;
                }
                else
                {
                    elementRenderer.AxisLinePosition = desiredSize;
                    labelRenderer.Offset = tickSize + axisLineSize;
                }

                if (chartAxis.TickPosition == BriteZoAxisElementPosition.Outside)
                {
                    elementRenderer.MajorTickOffset = titleSize + rSize;
                    if (minorTickCount <= 0) return;
                    elementRenderer.MinorTickOffset = minorTickPosition == BriteZoAxisElementPosition.Outside ?
                        titleSize + rSize + diffTickSize : titleSize + rSize + axisLineSize + majorTickSize;

                    return;
                }

                // Inside ticks follow the title, labels and line, so the line and the major ticks
                // share one offset.
                elementRenderer.AxisLinePosition = (nfloat)rSize + titleSize + axisLineSize;
                elementRenderer.MajorTickOffset = titleSize + (nfloat)rSize + axisLineSize;

                if (minorTickCount <= 0) return;
                elementRenderer.MinorTickOffset = minorTickPosition == BriteZoAxisElementPosition.Outside ?
                    titleSize + (nfloat)rSize - (nfloat)minorTickSize : titleSize + (nfloat)rSize + axisLineSize;

                return;
            }

            // Outside labels lie beyond the ticks on this side and take no room before the line.
            if (labelStyle.LabelsPosition == BriteZoAxisElementPosition.Outside)
            {
                labelRenderer.Offset = tickSize + axisLineSize;
                rSize = 0;
            }
            else
                labelRenderer.Offset = tickSize + titleSize + axisLineSize;

            if (chartAxis.TickPosition == BriteZoAxisElementPosition.Outside)
            {
                elementRenderer.AxisLinePosition = (nfloat)rSize;
                elementRenderer.MajorTickOffset = (nfloat)rSize + axisLineSize;

                if (minorTickCount <= 0) return;
                elementRenderer.MinorTickOffset = minorTickPosition == BriteZoAxisElementPosition.Outside ?
                    (nfloat)rSize + axisLineSize : rSize + -minorTickSize;

                return;
            }

            // Inside ticks come before the line: major ticks start after any inside labels, and
            // the line follows one tick length later. Example: inside labels 30 and ticks 8 put
            // the major ticks at 30 and the line at 38.
            elementRenderer.AxisLinePosition = (nfloat)(rSize + tickSize);
            elementRenderer.MajorTickOffset = (nfloat)rSize;

            if (minorTickCount <= 0) return;
            elementRenderer.MinorTickOffset = minorTickPosition == BriteZoAxisElementPosition.Outside ?
                (nfloat)rSize + axisLineSize + majorTickSize : rSize + diffTickSize;
        }
    }
}
