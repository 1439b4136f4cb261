using System;
using System.Reflection;

namespace BriteZo.iOS
{
    /// <summary>
    /// Finds the property that a binding path names on a data item.
    /// </summary>
    internal static class ChartDataUtils
    {
        /// <summary>
        /// The public instance property of the item's type with the given name, or null when the item is null
        /// or has none.
        /// </summary>
        internal static PropertyInfo GetPropertyInfo(object obj, string name)
        {
            if (obj == null || string.IsNullOrEmpty(name))
            {
                return null;
            }

            return obj.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
        }
    }
}
