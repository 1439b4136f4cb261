// Stand-in for the iOS host API (ObjCRuntime): only the members that src/ calls, so the library runs off the device.
using System;
namespace ObjCRuntime
{
    /// <summary>
    /// Handle of a native object. Off the device it is a plain number that NSObject hands out; zero means released.
    /// </summary>
    public readonly struct NativeHandle : IEquatable<NativeHandle>
    {
        readonly IntPtr handle;

        public NativeHandle(IntPtr handle)
        {
            this.handle = handle;
        }

        public static NativeHandle Zero => default(NativeHandle);

        public IntPtr Handle => handle;

        public static implicit operator IntPtr(NativeHandle value) => value.handle;

        public static implicit operator NativeHandle(IntPtr value) => new NativeHandle(value);

        public static bool operator ==(NativeHandle left, NativeHandle right) => left.handle == right.handle;

        public static bool operator !=(NativeHandle left, NativeHandle right) => left.handle != right.handle;

        public static bool operator ==(NativeHandle left, IntPtr right) => left.handle == right;

        public static bool operator !=(NativeHandle left, IntPtr right) => left.handle != right;

        public bool Equals(NativeHandle other) => handle == other.handle;

        public override bool Equals(object obj) => obj is NativeHandle other && Equals(other);

        public override int GetHashCode() => handle.GetHashCode();

        public override string ToString() => "0x" + handle.ToString("x");
    }

    /// <summary>
    /// An Objective-C selector: off the device only its name, matched against [Export] names.
    /// </summary>
    public class Selector
    {
        public Selector(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString() => Name;
    }
}
