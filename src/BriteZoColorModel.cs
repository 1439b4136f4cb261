/*
 * Works out the fill colors for a chart or a single series. They come from one of four built-in
 * ten-color palettes, from user-supplied custom colors, or from optional gradient colors.
 * ApplyPalette turns the selected palette into the currentColors list, and GetColor picks from
 * that list by index modulo its length, so indices wrap around. Setting Palette, CustomColors or
 * CustomGradientColors stores the value and then notifies the owner: the Series recolors and
 * redraws when one is set, and otherwise the Chart is told the color model changed. The built-in
 * lists are built lazily once and shared by every instance through static fields.
 */
using CoreGraphics;
using Foundation;
using UIKit;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BriteZo.iOS
{
    public class BriteZoColorModel
    {
        /// <summary>
        /// The list GetColor reads; only ApplyPalette assigns it. For the Custom palette it is the
        /// very same list object as actualCustomColors, not a copy.
        /// </summary>
        private IList<UIColor> currentColors;

        /// <summary>
        /// UIColor copy of the CustomColors array. It starts as an empty list in the constructor
        /// and becomes null when CustomColors is set to null.
        /// </summary>
        private IList<UIColor> actualCustomColors;

        /// <summary>
        /// The four palette fields are static caches filled on first use. The getters hand out
        /// these same instances, so changing a list returned by GetColors changes it for every
        /// model.
        /// </summary>
        private static List<UIColor> metroColors;

        private static List<UIColor> tomatoSpectrumColors;

        private static List<UIColor> pineAppleColors;

        private static List<UIColor> naturalColors;

        private ChartGradientColorCollection customGradientColors;

        private NSArray customColors;

        /// <summary>
        /// Backing palette. Assigning it directly skips both ApplyPalette and the owner
        /// notification, which the Palette setter performs.
        /// </summary>
        internal BriteZoColorPalette ChartColorPalette { get; set; }

        /// <summary>
        /// When non-null, color changes are pushed to this series (UpdateColor plus
        /// InvalidateRender) instead of notifying Chart.
        /// </summary>
        internal FTSeries Series { get; set; }

        internal ChartBase Chart { get; set; }

        /// <summary>
        /// Gets or sets the custom gradient color.
        /// </summary>
        /// <remarks>
        /// The custom gradient color is used to determine the colors in the data point based on the gradient stops. 
        /// Color can also be provided for each gradient stops to customize the color.
        /// </remarks>
        /// <example>
        /// <code language="C#">
        /// <![CDATA[
        /// this.chart.ColorModel.CustomGradientColors = new ChartGradientColorCollection();
        /// FTLinearGradientColor linearGradientColor1 = new FTLinearGradientColor();
        /// linearGradientColor1.GradientStops.Add(new ChartGradientStop() { Color = ChartColor.CreateColor(9, 131, 15, 255), Offset = 0 });
        /// linearGradientColor1.GradientStops.Add(new ChartGradientStop() { Color = ChartColor.CreateColor(144, 238, 144, 255), Offset = 1 });
        /// linearGradientColor1.StartPoint = new System.Drawing.PointF(.5f, 0);
        /// linearGradientColor1.EndPoint = new System.Drawing.PointF(.5f, 1);
        /// this.chart.ColorModel.CustomGradientColors.Add(linearGradientColor1);
        /// ]]>
        /// </code>
        /// </example>
        public ChartGradientColorCollection CustomGradientColors
        {
            get
            {
                return customGradientColors;
            }
            set
            {
                // Assigning the value already held returns early, so no recolor or redraw happens.
                if (customGradientColors == value)
                    return;

                customGradientColors = value;
                if (Series != null)
                {
                    Series.UpdateColor();
                    Series.InvalidateRender();
                }
                else
                    Chart?.OnColorModelChanged();
            }
        }

        /// <summary>
        /// Gets or sets the palettes of the Series.
        /// </summary>
        /// <remarks>
        /// The Chart Palette is used to change the series interior color .
        /// </remarks>
        public BriteZoColorPalette Palette
        {
            get
            {
                return ChartColorPalette;
            }
            set
            {
                if (value == ChartColorPalette)
                    return;

                ChartColorPalette = value;
                // ApplyPalette must run before Series.UpdateColor so the series reads the newly
                // selected currentColors rather than the previous palette.
                ApplyPalette();
                if (Series != null)
                {
                    Series.UpdateColor();
                    Series.InvalidateRender();
                }
                else
                    Chart?.OnColorModelChanged();
            }
        }

        /// <summary>
        /// Wraps the index over the gradient collection, for example 3 gradients and index 7 give 7
        /// % 3 = 1. Returns null when the collection is null or empty, which callers can treat as
        /// "no gradient".
        /// </summary>
        internal ChartGradientColor GetGradientColor(int index)
        {
            int count = CustomGradientColors?.Count ?? 0;
            if (count > 0)
                return CustomGradientColors[index % CustomGradientColors.Count()];

            return null;
        }

        /// <summary>
        /// Converts a gradient's stops into parallel CGColor and offset arrays in stop order, for
        /// example two stops at offsets 0 and 1 give two-element arrays. Returns null for a null
        /// gradient or one without stops.
        /// </summary>
        internal static ChartGradient GetGradient(ChartGradientColor gradientColor)
        {
            ChartGradientStopCollection stops = gradientColor?.GradientStops;

            if (stops == null || stops.Count == 0)
                return null;


            CGColor[] cgColors = new CGColor[stops.Count];
            nfloat[] cgStops = new nfloat[stops.Count];
            for (int i = 0; i < stops.Count; i++)
            {
                var gradientStop = stops[i];
                cgColors[i] = gradientStop.Color.CGColor;
                cgStops[i] = gradientStop.Offset;
            }

            return new ChartGradient(cgColors, cgStops);
        }

        /// <summary>
        /// Gets or sets, the custom colors.
        /// </summary>
        /// <remarks>
        /// The custom brushes is used to customize the fill color for Series points. When the custom colors is set to null then the fill color will be based on the selected custom chart palette.
        /// </remarks>
        /// <example>
        /// <code language="C#">
        /// <![CDATA[
        /// this.chart.ColorModel.CustomColors = new NSArray<UIColor>(ChartColor.CreateColor(255, 192, 255, 255));;
        /// ]]>
        /// </code>
        /// </example>
        public unsafe NSArray CustomColors
        {
            get
            {
                return customColors;
            }
            set
            {
                // There is no equality check here, so every assignment rebuilds the list and
                // redraws. The ActualCustomColors setter may already reapply the Custom palette;
                // the explicit ApplyPalette below then refreshes currentColors for any palette.
                customColors = value;
                if (customColors != null)
                {
                    ActualCustomColors = new List<UIColor>();
                    // NSArray.Count is nuint, so the loop index is nuint as well, and GetItem
                    // extracts each element as a UIColor.
                    for (nuint i = 0; i < customColors.Count; i++)
                    {
                        ActualCustomColors.Add(customColors.GetItem<UIColor>(i));
                    }
                }
                else
                    ActualCustomColors = null;

                ApplyPalette();
                if (Series != null)
                {
                    Series.UpdateColor();
                    Series.InvalidateRender();
                }
                else
                    Chart?.OnColorModelChanged();
            }
        }

        internal IList<UIColor> ActualCustomColors
        {
            get
            {
                return actualCustomColors;
            }
            set
            {
                actualCustomColors = value;
                // The new list only takes effect immediately under the Custom palette. Otherwise
                // it is just stored until Palette is switched to Custom. Unlike the public
                // setters, nothing falls back to notifying Chart when Series is null.
                if (ChartColorPalette != BriteZoColorPalette.Custom)
                    return;

                ApplyPalette();
                Series?.UpdateColor();

                Series?.InvalidateRender();
            }
        }

        /// <summary>
        /// Starts with an empty custom list, so a Custom palette with no colors yields an empty
        /// currentColors, and GetColor then returns its fallback color.
        /// </summary>
        public BriteZoColorModel(BriteZoColorPalette palette)
		{
			ActualCustomColors = new List<UIColor>();
            ChartColorPalette = palette;
            ApplyPalette();
        }

        internal void ApplyPalette()
        {
            // A palette value not listed here leaves currentColors as it was.
            switch (ChartColorPalette)
            {
                case BriteZoColorPalette.Metro:
                    currentColors = GetMetroColors();
                    break;
                case BriteZoColorPalette.TomatoSpectrum:
                    currentColors = GetTomatoSpectrumColors();
                    break;
                case BriteZoColorPalette.Pineapple:
                    currentColors = GetPineAppleColors();
                    break;
                case BriteZoColorPalette.Natural:
                    currentColors = GetNaturalColors();
                    break;
                case BriteZoColorPalette.Custom:
                    {
                        currentColors = ActualCustomColors;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Method to get Chart palette colors.
        /// </summary>
        /// <param name="palette">BriteZoColorPalette</param>
        /// <returns>Returns List of UIColor.</returns>
        public List<UIColor> GetColors(BriteZoColorPalette palette)
        {
            switch (palette)
            {
                case BriteZoColorPalette.Metro:
                    return GetMetroColors();
                case BriteZoColorPalette.TomatoSpectrum:
                    return GetTomatoSpectrumColors();
                case BriteZoColorPalette.Pineapple:
                    return GetPineAppleColors();
                case BriteZoColorPalette.Natural:
                    return GetNaturalColors();
            }
            return null;
        }

        /// <summary>
        /// Each palette getter builds its list on the first call and returns the cached instance
        /// afterwards.
        /// </summary>
        private static List<UIColor> GetMetroColors()
        {
            if (metroColors == null)
            {
                metroColors = new List<UIColor>(10)
                {
                    ChartColor.CreateColor(1f,0.745f,0.024f,1f),
                    ChartColor.CreateColor(0.318f,0.282f,0.227f,1f),
                    ChartColor.CreateColor(0.757f,0.322f,0.267f,1f),
                    ChartColor.CreateColor(0.565f,0.659f,0.306f,1f),
                    ChartColor.CreateColor(0.82f,0.71f,0.533f,1f),
                    ChartColor.CreateColor(0.294f,0.667f,0.576f,1f),
                    ChartColor.CreateColor(0.027f,0.408f,0.408f,1f),
                    ChartColor.CreateColor(0.369f,0.318f,0.549f,1f),
                    ChartColor.CreateColor(0.557f,0.298f,0.549f,1f),
                    ChartColor.CreateColor(0.176f,0.608f,0.71f,1f)
                };
            }

            return metroColors;
        }

        private static List<UIColor> GetTomatoSpectrumColors()
        {
            if (tomatoSpectrumColors == null)
            {
                tomatoSpectrumColors = new List<UIColor>(10)
                {
                    ChartColor.CreateColor(0.902f,0.863f,0.588f,1f),
                    ChartColor.CreateColor(0.706f,0.71f,0.396f,1f),
                    ChartColor.CreateColor(0.341f,0.42f,0.322f,1f),
                    ChartColor.CreateColor(0.255f,0.4f,0.459f,1f),
                    ChartColor.CreateColor(0.851f,0.428f,0.197f,1f),
                    ChartColor.CreateColor(0.992f,0.663f,0.306f,1f),
                    ChartColor.CreateColor(0.639f,0.624f,0.062f,1f),
                    ChartColor.CreateColor(0.973f,0.58f,0.043f,1f),
                    ChartColor.CreateColor(0.859f,0.835f,0.294f,1f),
                    ChartColor.CreateColor(0.741f,0.286f,0.086f,1f)
                };
            }

            return tomatoSpectrumColors;
        }

        private static List<UIColor> GetPineAppleColors()
        {
            if (pineAppleColors == null)
            {
                pineAppleColors = new List<UIColor>(10)
                {
                    ChartColor.CreateColor(0.761f,0.875f,0.859f,1f),
                    ChartColor.CreateColor(0.396f,0.447f,0.506f,1f),
                    ChartColor.CreateColor(0.278f,0.224f,0.224f,1f),
                    ChartColor.CreateColor(0.243f,0.337f,0.247f,1f),
                    ChartColor.CreateColor(0.506f,0.71f,0.392f,1f),
                    ChartColor.CreateColor(0.859f,0.843f,0.655f,1f),
                    ChartColor.CreateColor(0.624f,0.369f,0.267f,1f),
                    ChartColor.CreateColor(0.161f,0.306f,0.067f,1f),
                    ChartColor.CreateColor(0.447f,0.231f,0.055f,1f),
                    ChartColor.CreateColor(0.431f,0.29f,0.259f,1f)
                };
            }

            return pineAppleColors;
        }

        private static List<UIColor> GetNaturalColors()
        {
            if (naturalColors == null)
            {
                // This palette uses the integer overload of ChartColor.CreateColor with components
                // up to 255, while the other three palettes pass fractional components.
                naturalColors = new List<UIColor>(10)
                {
                    ChartColor.CreateColor(0,189,174,255),
                    ChartColor.CreateColor(64,64,65,255),
                    ChartColor.CreateColor(53,124,210,255),
                    ChartColor.CreateColor(229,101,144,255),
                    ChartColor.CreateColor(248,184,131,255),
                    ChartColor.CreateColor(112,173,71,255),
                    ChartColor.CreateColor(221,138,189,255),
                    ChartColor.CreateColor(127,132,232,255),
                    ChartColor.CreateColor(123,180,235,255),
                    ChartColor.CreateColor(234,122,87,255)
                };
            }

            return naturalColors;
        }


        /// <summary>
        /// Method to get the chart color from current pallete.
        /// </summary>
        /// <param name="colorIndex">int</param>
        /// <returns>Returns UIColor.</returns>
        public UIColor GetColor(int colorIndex)
        {
            // Wraps the index over the active palette, for example 10 colors and index 12 give
            // color 2. A null or empty palette returns the color built from all-zero components.
            if (currentColors != null && currentColors.Count > 0)
            {
                return currentColors[colorIndex % currentColors.Count];
            }

            return ChartColor.CreateColor(0, 0, 0, 0);
        }
    }
}
