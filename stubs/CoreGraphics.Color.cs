// Stand-in for the iOS host API (CoreGraphics): only the members that src/ calls, so the library runs off the device.
using System;
using nfloat = System.Runtime.InteropServices.NFloat;

namespace CoreGraphics
{
    /// <summary>An RGBA colour, each component in 0..1, or a pattern colour that paints an image.</summary>
    public class CGColor
    {
        public CGColor(double red, double green, double blue, double alpha)
        {
            Components = new nfloat[] { (nfloat)red, (nfloat)green, (nfloat)blue, (nfloat)alpha };
        }

        /// <summary>A pattern colour: its only component is alpha.</summary>
        public CGColor(UIKit.UIImage patternImage)
        {
            PatternImage = patternImage;
            Components = new nfloat[] { 1 };
        }

        /// <summary>Red, green, blue and alpha; alpha alone for a pattern colour.</summary>
        public nfloat[] Components { get; }

        public UIKit.UIImage PatternImage { get; }

        public nfloat Alpha
        {
            get { return Components[Components.Length - 1]; }
        }

        public override string ToString()
        {
            if (PatternImage != null)
            {
                return "Pattern(" + PatternImage.Size + ")";
            }

            return "RGBA(" + Components[0] + ", " + Components[1] + ", " + Components[2] + ", " + Components[3] + ")";
        }
    }

    /// <summary>The colour space a gradient is built in; only device RGB is used.</summary>
    public class CGColorSpace
    {
        private CGColorSpace()
        {
        }

        public static CGColorSpace CreateDeviceRGB()
        {
            return new CGColorSpace();
        }
    }

    /// <summary>Colours and their stop locations (0..1) of a gradient.</summary>
    public class CGGradient
    {
        public CGGradient(CGColorSpace colorspace, CGColor[] colors, nfloat[] locations)
        {
            ColorSpace = colorspace;
            Colors = colors;
            Locations = locations;
        }

        public CGColorSpace ColorSpace { get; }

        public CGColor[] Colors { get; }

        public nfloat[] Locations { get; }
    }

    [Flags]
    public enum CGGradientDrawingOptions
    {
        None = 0,
        DrawsBeforeStartLocation = 1,
        DrawsAfterEndLocation = 2,
    }

    public enum CGLineCap
    {
        Butt,
        Round,
        Square,
    }

    public enum CGLineJoin
    {
        Miter,
        Round,
    }

    public enum CGPathDrawingMode
    {
        Fill = 0,
        Stroke = 2,
        FillStroke = 3,
    }
}
