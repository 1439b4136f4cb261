// Stand-in for the iOS host API (AVFoundation): only the members that src/ calls, so the library runs off the device.
using System;
namespace AVFoundation
{
    public class AVAudioPlayer { }
}
