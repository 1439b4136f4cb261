// Stand-in for the iOS host API (CoreFoundation): only the members that src/ calls, so the library runs off the device.
using System;
namespace CoreFoundation
{
    /// <summary>src/ only names the namespace (using CoreFoundation); this type keeps the namespace present.</summary>
    public class DispatchQueue { }
}
