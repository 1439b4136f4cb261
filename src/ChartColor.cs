using System;
using CoreGraphics;
using UIKit;

namespace BriteZo.iOS
{
    /// <summary>
    /// Colour helpers. The empty colour is null: it stands for "not set", so a property that holds it falls
    /// back to the palette or the series' colour (the callers test it with IsEmpty or against null).
    /// </summary>
    internal static class ChartColor
    {
        internal static UIColor CreateEmtpy()
        {
            return null;
        }

        internal static bool IsEmpty(UIColor color)
        {
            return color == null;
        }

        internal static UIColor CreateTransparent()
        {
            return UIColor.Clear;
        }

        /// <summary>
        /// A colour from red, green, blue and alpha in 0..255.
        /// </summary>
        internal static UIColor CreateColor(int red, int green, int blue, int alpha)
        {
            return UIColor.FromRGBA(red, green, blue, alpha);
        }

        /// <summary>
        /// A colour from red, green and blue in 0..255 and alpha in 0..1.
        /// </summary>
        internal static UIColor CreateColor(int red, int green, int blue, float alpha)
        {
            return new UIColor(red / 255f, green / 255f, blue / 255f, alpha);
        }

        /// <summary>
        /// A colour from red, green, blue and alpha in 0..1.
        /// </summary>
        internal static UIColor CreateColor(float red, float green, float blue, float alpha)
        {
            return new UIColor(red, green, blue, alpha);
        }

        internal static UIColor FromRGB(int red, int green, int blue)
        {
            return UIColor.FromRGB(red, green, blue);
        }

        internal static bool IsEqual(UIColor first, UIColor second)
        {
            return first == null ? second == null : first.Equals(second);
        }

        /// <summary>
        /// The colour with each of red, green and blue scaled by the factor.
        /// </summary>
        internal static UIColor GetDarkenedColor(UIColor color, double factor)
        {
            color.GetRGBA(out nfloat red, out nfloat green, out nfloat blue, out nfloat alpha);
            return new UIColor((nfloat)(red * factor), (nfloat)(green * factor), (nfloat)(blue * factor), alpha);
        }

        /// <summary>
        /// A pattern colour that paints the gradient from the bottom to the top of <paramref name="bounds"/>
        /// within an image the size of <paramref name="frame"/>, or the empty colour when it has no stops.
        /// </summary>
        internal static UIColor CreateGradientColor(ChartGradientColor gradientColor, CGRect frame, CGRect bounds)
        {
            var gradient = BriteZoColorModel.GetGradient(gradientColor);
            if (gradient == null)
            {
                return null;
            }

            UIGraphics.BeginImageContext(frame.Size);
            UIGraphics.GetCurrentContext().DrawLinearGradient(new CGGradient(CGColorSpace.CreateDeviceRGB(), gradient.Colors, gradient.Offsets), new CGPoint(bounds.GetMidX(), bounds.Bottom), new CGPoint(bounds.GetMidX(), bounds.Top), CGGradientDrawingOptions.DrawsBeforeStartLocation | CGGradientDrawingOptions.DrawsAfterEndLocation);
            var image = UIGraphics.GetImageFromCurrentImageContext();
            UIGraphics.EndImageContext();
            return UIColor.FromPatternImage(image);
        }

        internal static UIColor CreateGradientLayerColor(BriteZoSegment segment, CGRect gradientRect, CGRect rect)
        {
            return CreateGradientColor(segment?.GradientColor, gradientRect, rect);
        }
    }
}
