// Stand-in for the iOS host API (CoreFoundation): only the members that src/ calls, so the library runs off the device.
using System;
namespace CoreFoundation
{
    public class DispatchQueue { }
}
