// Stand-in for the iOS host API (Foundation): only the members that src/ calls, so the library runs off the device.
using System;
using System.Globalization;
using System.Reflection;
using System.Threading;
using CoreGraphics;
using ObjCRuntime;
using nfloat = System.Runtime.InteropServices.NFloat;
namespace Foundation
{
    /// <summary>
    /// Root object. Off the device it gets a unique non-zero handle on creation; Dispose sets the handle to zero,
    /// so callers that test Handle against IntPtr.Zero see a released object.
    /// </summary>
    public class NSObject : IDisposable
    {
        static long lastHandle;

        NativeHandle handle;

        public NSObject()
        {
            // Handle here is only a value from a process-wide counter, not a pointer to a native
            // Objective-C object as on the device.
            handle = new NativeHandle((IntPtr)Interlocked.Increment(ref lastHandle));
        }

        public NSObject(NativeHandle handle)
        {
            this.handle = handle;
        }

        public NativeHandle Handle => handle;

        /// <summary>
        /// Wraps a managed value: NSObject as is, numbers and bools as NSNumber, strings as NSString,
        /// CGRect/CGPoint/CGSize as NSValue. Null gives null.
        /// </summary>
        public static NSObject FromObject(object obj)
        {
            switch (obj)
            {
                case null:
                    return null;
                case NSObject o:
                    return o;
                case string s:
                    return new NSString(s);
                case bool b:
                    return NSNumber.FromBoolean(b);
                case nfloat f:
                    return NSNumber.FromNFloat(f);
                case nint n:
                    return NSNumber.FromNInt(n);
                case CGRect r:
                    return NSValue.FromCGRect(r);
                case CGPoint p:
                    return NSValue.FromCGPoint(p);
                case CGSize z:
                    return NSValue.FromCGSize(z);
                case IConvertible c when IsNumber(c.GetTypeCode()):
                    return new NSNumber(c.ToDouble(CultureInfo.InvariantCulture));
                default:
                    return null;
            }
        }

        static bool IsNumber(TypeCode code) => code >= TypeCode.Char && code <= TypeCode.Decimal;

        /// <summary>
        /// True when the object's class has a method or property exported under the selector's name.
        /// </summary>
        public virtual bool RespondsToSelector(Selector sel)
        {
            // Unlike the device, where the Objective-C runtime is asked, this only finds members
            // tagged with Export in the managed class chain, so a selector the native class
            // answers without such a tag gives false here.
            return sel != null && FindExported(GetType(), sel.Name) != null;
        }

        internal static MethodInfo FindExported(Type type, string selector)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(flags | BindingFlags.DeclaredOnly))
                {
                    foreach (ExportAttribute export in method.GetCustomAttributes<ExportAttribute>(false))
                    {
                        if (export.Selector == selector)
                        {
                            return method;
                        }
                    }
                }

                foreach (PropertyInfo property in t.GetProperties(flags | BindingFlags.DeclaredOnly))
                {
                    foreach (ExportAttribute export in property.GetCustomAttributes<ExportAttribute>(false))
                    {
                        if (export.Selector == selector && property.GetMethod != null)
                        {
                            return property.GetMethod;
                        }
                    }
                }
            }

            return null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Dispose here only sets the handle to zero; on the device it also releases the native
            // object.
            handle = NativeHandle.Zero;
        }
    }

    /// <summary>
    /// Immutable string.
    /// </summary>
    public class NSString : NSObject
    {
        /// <summary>
        /// Selectors that the host's UIKit string-drawing category adds to every NSString.
        /// </summary>
        static readonly string[] DrawingSelectors =
        {
            "boundingRectWithSize:options:attributes:context:",
            "drawWithRect:options:attributes:context:",
            "drawAtPoint:withAttributes:",
            "drawInRect:withAttributes:",
            "sizeWithAttributes:",
        };

        readonly string value;

        public NSString(string str)
        {
            if (str == null)
            {
                throw new ArgumentNullException(nameof(str));
            }

            value = str;
        }

        public static readonly NSString Empty = new NSString(string.Empty);

        public nint Length => value.Length;

        public static implicit operator string(NSString str) => str?.value;

        public static explicit operator NSString(string str) => str == null ? null : new NSString(str);

        public override bool RespondsToSelector(Selector sel)
        {
            return sel != null && (Array.IndexOf(DrawingSelectors, sel.Name) >= 0 || base.RespondsToSelector(sel));
        }

        public override bool Equals(object obj) => obj is NSString other && other.value == value;

        public override int GetHashCode() => value.GetHashCode();

        public override string ToString() => value;
    }

    /// <summary>
    /// Boxed value (CGRect, CGPoint, CGSize, or a number in NSNumber).
    /// </summary>
    public class NSValue : NSObject
    {
        readonly object value;

        protected NSValue()
        {
        }

        NSValue(object value)
        {
            this.value = value;
        }

        public static NSValue FromCGRect(CGRect rect) => new NSValue(rect);

        public static NSValue FromCGPoint(CGPoint point) => new NSValue(point);

        public static NSValue FromCGSize(CGSize size) => new NSValue(size);

        public override string ToString() => value?.ToString() ?? base.ToString();
    }

    /// <summary>
    /// Boxed number. It keeps the value as a double; bools are 1 and 0.
    /// </summary>
    public class NSNumber : NSValue, IConvertible
    {
        /// <summary>
        /// Every number is kept as a double in this stub, so 64-bit integers beyond 2^53 lose
        /// precision, whereas the device's NSNumber keeps integer values exact.
        /// </summary>
        readonly double value;

        public NSNumber(double value)
        {
            this.value = value;
        }

        public static NSNumber FromDouble(double value) => new NSNumber(value);

        public static NSNumber FromFloat(float value) => new NSNumber(value);

        public static NSNumber FromNFloat(nfloat value) => new NSNumber((double)value);

        public static NSNumber FromNInt(nint value) => new NSNumber(value);

        public static NSNumber FromBoolean(bool value) => new NSNumber(value ? 1 : 0);

        public static implicit operator NSNumber(double value) => new NSNumber(value);

        public static implicit operator NSNumber(float value) => new NSNumber(value);

        public static implicit operator NSNumber(int value) => new NSNumber(value);

        public double DoubleValue => value;

        public float FloatValue => (float)value;

        public nfloat NFloatValue => (nfloat)value;

        public override bool Equals(object obj) => obj is NSNumber other && other.value.Equals(value);

        public override int GetHashCode() => value.GetHashCode();

        public override string ToString() => value.ToString(CultureInfo.InvariantCulture);

        TypeCode IConvertible.GetTypeCode() => TypeCode.Double;

        bool IConvertible.ToBoolean(IFormatProvider provider) => value != 0;

        byte IConvertible.ToByte(IFormatProvider provider) => Convert.ToByte(value);

        char IConvertible.ToChar(IFormatProvider provider) => Convert.ToChar((int)value);

        DateTime IConvertible.ToDateTime(IFormatProvider provider) => Convert.ToDateTime(value);

        decimal IConvertible.ToDecimal(IFormatProvider provider) => Convert.ToDecimal(value);

        double IConvertible.ToDouble(IFormatProvider provider) => value;

        short IConvertible.ToInt16(IFormatProvider provider) => Convert.ToInt16(value);

        int IConvertible.ToInt32(IFormatProvider provider) => Convert.ToInt32(value);

        long IConvertible.ToInt64(IFormatProvider provider) => Convert.ToInt64(value);

        sbyte IConvertible.ToSByte(IFormatProvider provider) => Convert.ToSByte(value);

        float IConvertible.ToSingle(IFormatProvider provider) => (float)value;

        string IConvertible.ToString(IFormatProvider provider) => value.ToString(provider);

        object IConvertible.ToType(Type conversionType, IFormatProvider provider) => Convert.ChangeType(value, conversionType, provider);

        ushort IConvertible.ToUInt16(IFormatProvider provider) => Convert.ToUInt16(value);

        uint IConvertible.ToUInt32(IFormatProvider provider) => Convert.ToUInt32(value);

        ulong IConvertible.ToUInt64(IFormatProvider provider) => Convert.ToUInt64(value);
    }

    /// <summary>
    /// Result of an ordered comparison.
    /// </summary>
    public enum NSComparisonResult : long
    {
        Ascending = -1,
        Same = 0,
        Descending = 1,
    }

    /// <summary>
    /// Options for measuring and drawing strings (the drawing itself is UIKit's).
    /// </summary>
    [Flags]
    public enum NSStringDrawingOptions : ulong
    {
        UsesLineFragmentOrigin = 1,
    }

    /// <summary>
    /// Path of an item in a section of a collection view.
    /// </summary>
    public class NSIndexPath : NSObject
    {
        NSIndexPath(nint item, nint section)
        {
            Item = item;
            Section = section;
        }

        public static NSIndexPath FromItemSection(nint item, nint section) => new NSIndexPath(item, section);

        public nint Item { get; }

        public nint Section { get; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class ExportAttribute : Attribute { public ExportAttribute() { } public ExportAttribute(string selector) { Selector = selector; } public string Selector { get; set; } }
    /// <summary>
    /// The isWrapper argument is ignored in this stub; the real attribute keeps it as IsWrapper.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class RegisterAttribute : Attribute { public RegisterAttribute() { } public RegisterAttribute(string name) { Name = name; } public RegisterAttribute(string name, bool isWrapper) { Name = name; } public string Name { get; set; } }
}
