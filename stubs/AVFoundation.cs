// Stand-in for the iOS host API (AVFoundation): only the members that src/ calls, so the library runs off the device.
namespace AVFoundation
{
    /// <summary>
    /// src/ only imports this namespace and calls nothing in it; this type keeps the namespace in the assembly.
    /// </summary>
    internal static class AVFoundationNamespace
    {
    }
}
