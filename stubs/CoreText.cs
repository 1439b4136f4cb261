// Stand-in for the iOS host API (CoreText): only the members that src/ calls, so the library runs off the device.
using System;
namespace CoreText
{
    public class CTFont { }
    public class CTLine { }
    public class CTStringAttributes { }
}
