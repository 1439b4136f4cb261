// Stand-in for the iOS host API (Foundation): only the members that src/ calls, so the library runs off the device.
using System;
namespace Foundation
{
    public class NSObject { }
    public class NSString { }
    public class NSArray { }
    public class NSMutableArray { }
    public class NSSet { }
    public class NSNumberFormatter { }
    public class NSIndexPath { }
    public class NSDateFormatter { }
    public class NSDate { }
    public class NSTimer { }
    public class NSNumber { }
    public class NSValue { }
    public class NSLocale { }
    public class NSFormatter { }
    public class NSDateComponents { }
    public class NSCalendar { }
    public class NSRunLoop { }
    public class NSAttributedString { }
    public class NSDictionary { }
    public struct NSRange { }
    public enum NSCalendarUnit { }
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class ExportAttribute : Attribute { public ExportAttribute() { } public ExportAttribute(string selector) { Selector = selector; } public string Selector { get; set; } }
    [AttributeUsage(AttributeTargets.Class)]
    public class RegisterAttribute : Attribute { public RegisterAttribute() { } public RegisterAttribute(string name) { Name = name; } public RegisterAttribute(string name, bool isWrapper) { Name = name; } public string Name { get; set; } }
}
