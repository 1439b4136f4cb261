// Stand-in for the iOS host API (CoreAnimation): only the members that src/ calls, so the library runs off the device.
using System;
namespace CoreAnimation
{
    public class CAAnimation { }
    public class CALayer { }
    public class CAShapeLayer { }
    public class CABasicAnimation { }
    public class CATransaction { }
    public class CAMediaTimingFunction { }
}
