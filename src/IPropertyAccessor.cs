using System;
using System.Reflection;

namespace BriteZo.iOS
{
    /// <summary>
    /// Reads (and writes) one property without reflection invocation on each call.
    /// </summary>
    public interface IPropertyAccessor
    {
        PropertyInfo PropertyInfo { get; }

        /// <summary>
        /// Getter taking the item; null when the property cannot be read.
        /// </summary>
        Func<object, object?>? GetMethod { get; }

        object? GetValue(object instance);
    }
}
