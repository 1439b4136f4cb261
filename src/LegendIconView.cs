/*
 * Draws one legend icon as a Core Animation layer. Each draw wraps the supplied CGContext in a new
 * DrawingContext and passes IconRect and the icon colours and border width to one shape call. The
 * shape is an explicit LegendIcon value taken from the trendline or series. When that value is
 * SeriesType, the shape is instead derived from the trendline's type or from the series' concrete
 * class. Trendline, Series and the icon properties have to be set before the layer draws, because
 * DrawInContext reads them only at draw time.
 */
using CoreAnimation;
using CoreGraphics;
using UIKit;

namespace BriteZo.iOS
{
    internal class LegendIconView : CALayer
    {
        /// <summary>
        /// A new context is created on each DrawInContext call, and it is only tied to the
        /// CGContext of that call. LoadTrendlineIcon and LoadSeriesIcon read this field, so they
        /// are only valid while a draw is running.
        /// </summary>
        private DrawingContext drawingContext;

        public LegendIconView()
            : base()
        {
            // The backing scale is set here so the first render is not blurry. DrawInContext sets
            // it again from ChartUtils on every draw.
            this.ContentsScale = ChartUtils.GetContentsScale();
        }

        internal BriteZoTrendline Trendline { get; set; }

        internal UIColor IconFillColor { get; set; }

        internal UIColor IconBorderColor { get; set; }

        internal float IconBorderWidth { get; set; }

        internal FTSeries Series { get; set; }

        /// <summary>
        /// The rectangle in layer coordinates that is handed to every shape call. Only the
        /// box-and-whisker branch draws into a reduced copy of it.
        /// </summary>
        internal CGRect IconRect { get; set; }

        public override void DrawInContext(CGContext ctx)
        {
            drawingContext = new DrawingContext();
            drawingContext.Context = ctx;
            this.ContentsScale = ChartUtils.GetContentsScale();
            var rect = this.IconRect;

            // A trendline takes precedence over the series: when Trendline is set, its icon
            // setting and its type decide the shape, and Series is not read in this branch. With
            // neither set, SeriesType is taken, which leaves the icon blank.
            BriteZoLegendIcon icon = Trendline != null ? Trendline.LegendIcon : Series?.LegendIcon ?? BriteZoLegendIcon.SeriesType;

            // Each explicit icon value maps to exactly one DrawingContext shape drawn in the full
            // IconRect. An icon value that matches no case draws nothing.
            switch (icon)
            {
                case BriteZoLegendIcon.SeriesType:

                    if (Trendline != null)
                    {
                        LoadTrendlineIcon(Trendline.Type, rect);
                    }
                    else if (Series != null)
                    {
                        LoadSeriesIcon(rect);
                    }

                    break;
                case BriteZoLegendIcon.Rectangle:
                    drawingContext.DrawRectangle(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                    break;
                case BriteZoLegendIcon.HorizontalLine:
                    drawingContext.DrawHorizontalLine(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                    break;
                case BriteZoLegendIcon.Circle:
                    drawingContext.DrawCircle(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                    break;
                case BriteZoLegendIcon.Diamond:
                    drawingContext.DrawDiamond(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                    break;
                case BriteZoLegendIcon.Pentagon:
                    drawingContext.DrawPentagon(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                    break;
                case BriteZoLegendIcon.Triangle:
                    drawingContext.DrawTriangle(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                    break;
                case BriteZoLegendIcon.InvertedTriangle:
                    drawingContext.DrawInvertedTriangle(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                    break;
                case BriteZoLegendIcon.Cross:
                    drawingContext.DrawCross(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                    break;
                case BriteZoLegendIcon.Plus:
                    drawingContext.DrawPlus(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                    break;
                case BriteZoLegendIcon.VerticalLine:
                    drawingContext.DrawVerticalLine(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                    break;
                case BriteZoLegendIcon.Hexagon:
                    drawingContext.DrawHexagon(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                    break;
            }
        }

        /// <summary>
        /// Maps a trendline type to its curve glyph, drawn with the same rect and colours. A
        /// trendline type that is not listed here draws nothing.
        /// </summary>
        private void LoadTrendlineIcon(FTTrendlineType type, CGRect rect)
        {
            switch (type)
            {
                case FTTrendlineType.Linear:
                    drawingContext.DrawLinearLine(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                    break;
                case FTTrendlineType.Exponential:
                    drawingContext.DrawExponentialLine(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                    break;
                case FTTrendlineType.Power:
                    drawingContext.DrawPowerLine(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                    break;
                case FTTrendlineType.Logarithmic:
                    drawingContext.DrawLogarithmicLine(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                    break;
                case FTTrendlineType.Polynomial:
                    drawingContext.DrawPolyLine(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                    break;
            }
        }

        /// <summary>
        /// Chooses the glyph from the runtime class of Series. Type patterns are tested in order
        /// and the first match wins, so the position of a new case decides which branch a series
        /// takes.
        /// </summary>
        private void LoadSeriesIcon(CGRect rect)
        {
            switch (Series)
            {
                case FTColumnSeries:
                case FTRangeColumnSeries:
                case FTStackingColumnSeries:
                case FTStackingBarSeries:
                case FTHistogramSeries:
                case WaterfallSeries:
                    drawingContext.DrawRectangle(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                    break;
                case FTBoxAndWhiskerSeries:
                    // The box is shrunk to three quarters of the height and centred vertically.
                    // For a rect of height 16, marginHeight is 4, Y moves down by 2 and the height
                    // becomes 12, which leaves 2 points above and 2 below.
                    var marginHeight = rect.Height / 4;
                    var newRect = new CGRect
                    {
                        X = rect.X,
                        Y = rect.Y + (marginHeight / 2),
                        Width = rect.Width,
                        Height = marginHeight * 3,
                    };

                    drawingContext.DrawRectangle(newRect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                    break;
                case FTStepLineSeries:
                    drawingContext.DrawStepLine(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                    break;
                case FTStepAreaSeries:
                    drawingContext.DrawStepArea(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                    break;
                // Line, fast line and stacking line series share the plain line glyph, just as the
                // column-like series above share the rectangle.
                case FTLineSeries:
                case FTFastLineSeries:
                case FTStackingLineSeries:
                    drawingContext.DrawLine(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                    break;
                case FTSplineSeries:
                    drawingContext.DrawSpline(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                    break;
                case FTSplineAreaSeries:
                    drawingContext.DrawSplineArea(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                    break;
                case FTSplineRangeAreaSeries:
                    drawingContext.DrawSplineRangeArea(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                    break;
                case FTRangeAreaSeries:
                    drawingContext.DrawRangeArea(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                    break;
                case FTAreaSeries:
                case FTStackingAreaSeries:
                    drawingContext.DrawArea(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                    break;
                case FTDoughnutSeries:
                    drawingContext.DrawDoughnut(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                    break;
                case FTPieSeries:
                    drawingContext.DrawPie(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                    break;
                case FTCandleSeries:
                    drawingContext.DrawCandle(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                    break;
                case FTOHLCSeries:
                    drawingContext.DrawOHLC(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                    break;
                case FTBubbleSeries:
                    drawingContext.DrawCircle(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                    break;
                // This guard is only evaluated after every earlier type case has failed to match.
                // The shape type is read from FTScatterSeries when Series is one, and from
                // FTFastScatterSeries otherwise.
                case var s when Series.IsScatterSeries:
                    var scatterSeries = Series as FTScatterSeries;
                    var fastScatterSeries = Series as FTFastScatterSeries;
                    var shapeType = scatterSeries != null ? scatterSeries.ShapeType : fastScatterSeries.ShapeType;

                    // Scatter shape values map to the same shapes as the matching LegendIcon
                    // values. A shape value that is not listed here draws nothing.
                    switch (shapeType)
                    {
                        case ChartScatterShapeType.Cross:
                            drawingContext.DrawCross(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                            break;
                        case ChartScatterShapeType.Diamond:
                            drawingContext.DrawDiamond(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                            break;
                        case ChartScatterShapeType.Ellipse:
                            drawingContext.DrawCircle(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                            break;
                        case ChartScatterShapeType.Hexagon:
                            drawingContext.DrawHexagon(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                            break;
                        case ChartScatterShapeType.InvertedTriangle:
                            drawingContext.DrawInvertedTriangle(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                            break;
                        case ChartScatterShapeType.Pentagon:
                            drawingContext.DrawPentagon(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                            break;
                        case ChartScatterShapeType.Plus:
                            drawingContext.DrawPlus(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                            break;
                        case ChartScatterShapeType.Rectangle:
                            drawingContext.DrawRectangle(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                            break;
                        case ChartScatterShapeType.Triangle:
                            drawingContext.DrawTriangle(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                            break;
                    }
                    break;
                // Pyramid and funnel series reuse the upright and inverted triangle glyphs. A
                // series class that matches no case here leaves the icon blank.
                case FTPyramidSeries:
                    drawingContext.DrawTriangle(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                    break;
                case FTFunnelSeries:
                    drawingContext.DrawInvertedTriangle(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                    break;
                // Radar and polar series each get a dedicated DrawingContext glyph rather than
                // reusing a basic shape.
                case FTRadarSeries:
                    drawingContext.DrawRadar(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                    break;
                case FTPolarSeries:
                    drawingContext.DrawPolar(rect, this.IconFillColor, this.IconBorderColor, this.IconBorderWidth);
                    break;
            }
        }
    }
}
