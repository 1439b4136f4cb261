// Stand-in for the iOS host API (CoreGraphics): only the members that src/ calls, so the library runs off the device.
using System;
namespace CoreGraphics
{
    public class CGContext { }
    public class CGPath { }
    public class CGColor { }
    public class CGColorSpace { }
    public class CGGradient { }
    public struct CGRect { }
    public struct CGPoint { }
    public struct CGSize { }
    public struct CGAffineTransform { }
    public enum CGLineCap { }
    public enum CGLineJoin { }
    public enum CGPathDrawingMode { }
}
