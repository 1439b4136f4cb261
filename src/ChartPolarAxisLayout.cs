/*
 * Lays out and draws the axes of a polar chart as a Core Animation layer. Measure sorts the
 * chart's axes into horizontal and vertical lists and takes the first of each as the primary and
 * secondary axis. It measures the primary axis over the whole area, shrinks the area by twice the
 * largest horizontal-axis label extent, and measures the secondary axis against half the smaller
 * side. It then places both axes. The offset _left is reset in MeasureAxis and built up before
 * ArrangeVerticalAxes reads it, so these calls must keep their order. DrawInContext draws every
 * axis of the chart, shifted to the clip rectangle.
 */
using System;
using System.Collections.Generic;
using CoreAnimation;
using CoreGraphics;
using Foundation;
using UIKit;

namespace BriteZo.iOS
{
    internal class ChartPolarAxisLayout : CALayer
    {
        #region Fields

        /// <summary>
        /// Horizontal offset of the vertical axis from the polar center; MeasureAxis resets it to
        /// 0, then it gains the axis's computed width and its inside padding.
        /// </summary>
        float _left;
        float _right;
        FTAxis _primaryAxis;
        FTAxis _secondaryAxis;
        List<FTAxis> _horizontalAxes;
        List<FTAxis> _verticalAxes;
        BriteZo chart;
        #endregion

        #region Constructor

        internal ChartPolarAxisLayout(BriteZo chart)
        {
            Chart = chart;
            InitializeParameter();
        }

        private void InitializeParameter()
        {
            _horizontalAxes = new List<FTAxis>();
            _verticalAxes = new List<FTAxis>();
            ContentsScale = ChartUtils.GetContentsScale();
            // Redraws the layer whenever its bounds change, so the axes follow a resized chart.
            NeedsDisplayOnBoundsChange = true;
            // Places this layer above sibling layers that have a lower z position.
            ZPosition = 10;
        }
        #endregion

        #region Properties

        internal BriteZo Chart
        {
            get { return chart; }
            set { chart = value; }
        }


        #endregion

        #region Methods

        internal void Measure(CGSize availableSize)
        {
            _horizontalAxes.Clear();
            _verticalAxes.Clear();

            foreach (var axis in Chart.Axes)
            {
                if (!axis.IsVertical)
                    _horizontalAxes.Add(axis);
                else
                    _verticalAxes.Add(axis);
            }

            // Polar layout needs both a horizontal and a vertical axis; otherwise measuring and
            // arranging are skipped and the axes keep their earlier rectangles.
            if (_horizontalAxes.Count > 0 && _verticalAxes.Count > 0)
            {
                float bottom = 0;
                _primaryAxis = _horizontalAxes[0];
                _secondaryAxis = _verticalAxes[0];

                MeasureHorizontalAxes(availableSize);

                CGSize maximumLabelPadding = ComputeMaximumLabel();
                // Example: 400x300 available with a label padding of 30x20 leaves 340x260.
                var size = new CGSize(availableSize.Width - 2 * maximumLabelPadding.Width, availableSize.Height - 2 * maximumLabelPadding.Height);
                MeasureAxis(size);
                _left += _secondaryAxis.InsidePadding;
                _right += bottom;

                ArrangeVerticalAxes(size);
                ArrangeHorizontalAxes(availableSize);
            }

        }

        /// <summary>
        /// Returns the largest label extent over all visible labels of the horizontal axes. Each
        /// extent is the text size plus the major tick size, twice the stroke width, and the
        /// label's top and bottom margins. A label's own style wins over the axis style, and with
        /// no labels the result is 0x0.
        /// </summary>
        CGSize ComputeMaximumLabel()
        {
            double height = 0;
            double width = 0;

            foreach (var axis in _horizontalAxes)
            {
                foreach (var label in axis.VisibleLabels)
                {
                    float padding = axis.MajorTickStyle.TickSize;

                    var labelStyle = label.LabelStyle != null ? label.LabelStyle : axis.LabelStyle;

                    var margin = new UIEdgeInsets(labelStyle.Margin.Top, labelStyle.Margin.Left, labelStyle.Margin.Bottom, labelStyle.Margin.Right);

                    var size = new NSString(label.LabelContent.ToString()).GetSizeUsingAttributes(new UIStringAttributes() { ForegroundColor = labelStyle.TextColor, Font = labelStyle.Font });

                    width = Math.Max(((nfloat)size.Width + padding + labelStyle.StrokeWidth * 2 + margin.Bottom + margin.Top), width);
                    height = Math.Max(((nfloat)size.Height + padding + labelStyle.StrokeWidth * 2 + margin.Bottom + margin.Top), height);
                }
            }
            return new CGSize(width, height);
        }

        void ArrangeVerticalAxes(CGSize size)
        {
            CGSize desiredSize = (CGSize)_secondaryAxis.DesiredSize;

            FTAxis axis = this._secondaryAxis;

            // The rectangle ends at the center's y, so the axis sits above the center; its x is
            // the center plus _left minus twice the desired width, nudged by half the line stroke.
            axis.ArrangeRect = ChartUtils.ConvertRectangleF(new CGRect(Chart.PolarSeriesCenter.X + _left - desiredSize.Width * 2 + _secondaryAxis.LineStyle.StrokeWidth / 2, Chart.PolarSeriesCenter.Y - desiredSize.Height, desiredSize.Width, desiredSize.Height));
        }

        void ArrangeHorizontalAxes(CGSize size)
        {
            // The primary axis gets the whole area before label padding is removed, starting at
            // the origin.
            _primaryAxis.ArrangeRect = ChartUtils.ConvertRectangleF(new CGRect(0, 0, size.Width, size.Height));
        }

        internal void MeasureAxis(CGSize availableSize)
        {
            // The radius is half the smaller side, so 340x260 gives 130, which becomes the height
            // the vertical axis is measured against.
            double maximumRadius = availableSize.Height > availableSize.Width ? availableSize.Width / 2 : availableSize.Height / 2;
            _left = _right = 0;

            MeasureVerticalAxes(new CGSize(availableSize.Width, maximumRadius));
        }

        void MeasureHorizontalAxes(CGSize size)
        {
            _primaryAxis.ComputeDesiredSize(ChartUtils.ConvertSizeF(size));
        }

        void MeasureVerticalAxes(CGSize size)
        {
            _secondaryAxis.ComputeDesiredSize(ChartUtils.ConvertSizeF(size));
            _left += _secondaryAxis.ComputedDesiredSize.Width;
        }

        public override void DrawInContext(CGContext context)
        {
            // Nothing is drawn when the chart is not polar.
            if (context == null || Chart.AreaType != ChartAreaType.Polar)
                return;

            context.SaveState();
            // Makes axis coordinates relative to the clip rectangle's origin; the paired
            // RestoreState calls undo this afterwards.
            context.ConcatCTM(CGAffineTransform.MakeTranslation(Chart.ChartClipRect.X, Chart.ChartClipRect.Y));

            context.SaveState();

            foreach (FTAxis item in Chart.Axes)
            {
                item.DrawInContext(context);
            }
            context.RestoreState();
            context.RestoreState();
        }
        #endregion
    }
}
