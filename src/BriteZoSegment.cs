using System;
using System.Drawing;
using CoreAnimation;
using CoreGraphics;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Base of every series segment: holds the series, colours, gradient and animation state of
    /// one drawn piece of a series. Subclasses fill SetData, OnLayout and OnDraw.
    /// </summary>
    public class BriteZoSegment : IDisposable
    {
        #region Properties

        /// <summary>
        /// Gets the series that created this segment.
        /// </summary>
        public FTSeries Series { get; internal set; }

        internal ChartBase Chart { get; set; }

        internal ChartSegmentPaint Paint { get; set; }

        /// <summary>
        /// Set when the segment belongs to a trendline rather than to the series itself.
        /// </summary>
        internal BriteZoTrendline Trendline { get; set; }

        internal int Index { get; set; }

        public UIColor Color { get; set; }

        public UIColor StrokeColor { get; set; }

        public float StrokeWidth { get; set; }

        internal float Alpha { get; set; } = 1f;

        internal bool IsSelected { get; set; }

        /// <summary>
        /// Set when a value of the segment is NaN, so it is neither drawn nor hit.
        /// </summary>
        internal bool Empty { get; set; }

        /// <summary>
        /// Screen bounds of the segment within the series layer, set by OnLayout.
        /// </summary>
        public RectangleF SegmentBounds { get; internal set; }

        internal RectangleF GradientBounds { get; set; }

        internal ChartGradientColor GradientColor { get; set; }

        internal ChartGradient Gradient { get; set; }

        /// <summary>
        /// Set when one chart-level gradient spans the whole range of the series.
        /// </summary>
        internal bool EnableRangeGradient { get; set; }

        internal bool EnableAnimation { get; set; }

        internal double AnimationDuration { get; set; }

        /// <summary>
        /// Layer the segment draws into while it animates; null when it draws straight into the
        /// series layer.
        /// </summary>
        internal ChartSegmentAnimationLayer ActualAnimationLayer { get; set; }

        #endregion

        #region Virtual Methods

        /// <summary>
        /// Converts the data values to screen values. Called on every layout of the series.
        /// </summary>
        public virtual void OnLayout()
        {
        }

        internal virtual void OnDraw(Drawing drawing)
        {
        }

        internal virtual void SetData(double[] values)
        {
        }

        internal virtual void SetData(double xValue, double yValue)
        {
        }

        internal virtual void SetData(double[] values, bool isBull, bool isFill)
        {
        }

        internal virtual void SetData(float startAngle, float endAngle, float yValue)
        {
        }

        /// <summary>
        /// Returns the index of this segment in the series when the point lies in its bounds,
        /// otherwise -1.
        /// </summary>
        internal virtual int GetDataPointIndex(float x, float y)
        {
            if (Series == null || SegmentBounds.IsEmpty || !SegmentBounds.Contains(x, y))
            {
                return -1;
            }

            return Series.Segments.IndexOf(this);
        }

        /// <summary>
        /// Hit test in series layer coordinates; -1 for a miss.
        /// </summary>
        public virtual int HitTest(CGPoint hitPoint)
        {
            return GetDataPointIndex((float)hitPoint.X, (float)hitPoint.Y);
        }

        /// <summary>
        /// The bounds the animation layer takes. Segments without own bounds span the whole
        /// series layer.
        /// </summary>
        internal virtual RectangleF SegmentBoundRect()
        {
            if (!SegmentBounds.IsEmpty)
            {
                return SegmentBounds;
            }

            var renderer = Series?.SeriesRenderer;
            if (renderer == null)
            {
                return RectangleF.Empty;
            }

            var bounds = renderer.Bounds;
            return new RectangleF(0, 0, (float)bounds.Width, (float)bounds.Height);
        }

        /// <summary>
        /// Sets GradientBounds; by default they are the segment bounds.
        /// </summary>
        internal virtual void SetGradientBoundRect()
        {
            GradientBounds = SegmentBounds;
        }

        /// <summary>
        /// Path given to the animation layer. Null lets the layer draw the segment itself.
        /// </summary>
        internal virtual CGPath PathForSegment()
        {
            return null;
        }

        /// <summary>
        /// Creates the animation layer over frame inside the series layer and starts the series
        /// animation on it.
        /// </summary>
        internal virtual void AddSegmentShapeLayer(CGRect frame, CGContext context)
        {
            if (Series == null || Series.SeriesRenderer == null)
            {
                return;
            }

            if (ActualAnimationLayer == null)
            {
                ActualAnimationLayer = new ChartSegmentAnimationLayer(this);
                ActualAnimationLayer.ContentsScale = ChartUtils.GetContentsScale();
                Series.SeriesRenderer.AddSublayer(ActualAnimationLayer);
            }

            ActualAnimationLayer.Frame = frame;

            var path = PathForSegment();
            if (path != null)
            {
                ActualAnimationLayer.Path = path;
            }
            else
            {
                ActualAnimationLayer.SetNeedsDisplay();
            }

            var animation = Series.AnimationForSegment(this);
            if (animation != null)
            {
                ActualAnimationLayer.AddAnimation(animation, "SegmentAnimation");
            }
        }

        /// <summary>
        /// Fills the current clip with the segment gradient, from the series start point to its
        /// end point.
        /// </summary>
        internal virtual void ApplyGradientColors(CGContext context)
        {
            if (Gradient == null || context == null)
            {
                return;
            }

            SetGradientBoundRect();
            var start = Series != null ? Series.GetGradientStartPoint(this) : new CGPoint(0, 0);
            var end = Series != null ? Series.GetGradientEndPoint(this) : new CGPoint(0, 0);
            var gradient = new CGGradient(CGColorSpace.CreateDeviceRGB(), Gradient.Colors, Gradient.Offsets);
            context.DrawLinearGradient(gradient, start, end, CGGradientDrawingOptions.DrawsBeforeStartLocation | CGGradientDrawingOptions.DrawsAfterEndLocation);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Draws the segment into the series layer context. An animating segment gets its own
        /// layer instead, once, and draws there.
        /// </summary>
        internal void DrawSegmentInContext(CGContext context)
        {
            if (context == null)
            {
                return;
            }

            if (EnableAnimation && Series != null && Series.CanAnimate())
            {
                if (ActualAnimationLayer == null)
                {
                    // Segments without own bounds animate over the whole series layer, and the
                    // series animations read that size from SegmentBounds.
                    var frame = SegmentBoundRect();
                    if (SegmentBounds.IsEmpty)
                    {
                        SegmentBounds = frame;
                    }

                    SetGradientBoundRect();
                    AddSegmentShapeLayer((CGRect)frame, context);
                    // Started: the series animates on while its segments hold their layers.
                    Series.NeedToAnimateSeries = false;
                }

                return;
            }

            DrawSegment(context);
        }

        /// <summary>
        /// Draws the segment with a drawing context over ctx.
        /// </summary>
        internal void DrawSegment(CGContext ctx)
        {
            if (ctx == null)
            {
                return;
            }

            if (Gradient != null)
            {
                SetGradientBoundRect();
            }

            var drawing = new DrawingContext(ctx) { Segment = this };
            OnDraw(drawing);
        }

        /// <summary>
        /// True when (x, y) lies within strokeWidth of the box spanned by (x1, y1) and (x2, y2).
        /// </summary>
        internal static bool IsRectContains(float x1, float y1, float x2, float y2, float x, float y, float strokeWidth = 0)
        {
            var left = Math.Min(x1, x2) - strokeWidth;
            var right = Math.Max(x1, x2) + strokeWidth;
            var top = Math.Min(y1, y2) - strokeWidth;
            var bottom = Math.Max(y1, y2) + strokeWidth;
            return x >= left && x <= right && y >= top && y <= bottom;
        }

        /// <summary>
        /// True when (x, y) lies within strokeWidth of the point (xPos, yPos).
        /// </summary>
        internal static bool IsRectContains(float xPos, float yPos, float x, float y, float strokeWidth)
        {
            return IsRectContains(xPos, yPos, xPos, yPos, x, y, strokeWidth);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            if (ActualAnimationLayer != null)
            {
                ActualAnimationLayer.RemoveFromSuperLayer();
                ActualAnimationLayer.Segment = null;
                ActualAnimationLayer = null;
            }

            Paint = null;
        }

        #endregion
    }
}
