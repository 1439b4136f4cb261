// Stand-in for the iOS host API (CoreText): only the members that src/ calls, so the library runs off the device.
using System;
namespace CoreText
{
    /// <summary>src/ only names the namespace (using CoreText); this type keeps the namespace present.</summary>
    public class CTFont { }
}
