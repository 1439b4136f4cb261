// Stand-in for the iOS host API (ObjCRuntime): only the members that src/ calls, so the library runs off the device.
using System;
namespace ObjCRuntime
{
    public class Class { }
    public class Runtime { }
}
