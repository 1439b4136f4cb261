/*
 * Reads property values from arbitrary data items by name, and holds shared caches for reflection
 * helpers. SetPropertyName binds a FastReflection to one property and must succeed first; until it
 * does, GetValue returns null and IsArray returns false. FastReflectionCache stores one value per
 * key, built through an abstract Create. The static holder classes expose default cache and
 * factory instances that can be replaced through their setters.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using CoreGraphics;
using ObjCRuntime;
using Foundation;

namespace BriteZo.iOS
{
	internal class FastReflection
	{
		PropertyInfo propertyInfo;

		internal bool SetPropertyName(string name, object obj)
		{
			if (obj == null || String.IsNullOrEmpty(name))
			{
				return false;
			}

			// Returns false when no property of that name is resolved, and the stored PropertyInfo
			// then becomes null.
			propertyInfo = ChartDataUtils.GetPropertyInfo(obj, name);
			return (propertyInfo != null);
		}

		internal object GetValue(object item)
		{
			if (propertyInfo == null || item == null)
			{
				return null;
			}

			// Items whose type is unrelated to the resolved property's declaring type give null
			// instead of a reflection error.
			if (!propertyInfo.DeclaringType.IsInstanceOfType(item))
			{
				return null;
			}

			try
			{
				// The value is read by name on the item's runtime type, not through the stored
				// PropertyInfo; any exception is logged and becomes null.
				return GetPropertyValue(item, new NSString(propertyInfo.Name));
			}
			catch (Exception ex)
			{
				Console.WriteLine("[FastReflection] Failed to get value: {0} - {1}", ex.GetType(), ex.Message);
				return null;
			}
		}

		internal bool IsArray(object item)
		{
			// A null result, including a failed read, counts as not an array.
			object value = GetValue(item);
			return (value is Array);
		}

		public static object GetPropertyValue(object item, NSString propertyName)
		{
			if (item == null || propertyName == null)
			{
				return null;
			}

			var propertyNameStr = propertyName.ToString();
			var type = item.GetType();
			var prp = type.GetProperty(propertyNameStr);
			if (prp == null)
			{
				Console.WriteLine($"Property '{propertyNameStr}' not found on type '{type.Name}'");
				return null;
			}
			try
			{
				return prp.GetValue(item);
			}
			catch (Exception ex)
			{
				Console.WriteLine("Error getting property '" + propertyNameStr + "': " + ex.Message);
				return null;
			}
		}
	}
	internal static class FastReflectionCaches
	{
		static FastReflectionCaches()
		{
			MethodInvokerCache = new MethodInvokerCache();
			PropertyAccessorCache = new PropertyAccessorCache();
		}

		public static IFastReflectionCache<MethodInfo, IMethodInvoker> MethodInvokerCache { get; set; }

		public static IFastReflectionCache<PropertyInfo, IPropertyAccessor> PropertyAccessorCache { get; set; }
	}

	internal static class FastReflectionFactories
	{
		static FastReflectionFactories()
		{
			MethodInvokerFactory = new MethodInvokerFactory();
		}

		public static IFastReflectionFactory<MethodInfo, IMethodInvoker> MethodInvokerFactory { get; set; }
	}

	internal abstract class FastReflectionCache<TKey, TValue> : IFastReflectionCache<TKey, TValue> where TKey : class
	{
		private Dictionary<TKey, TValue> cache = new Dictionary<TKey, TValue>();

		protected abstract TValue Create(TKey key);

		/// <summary>
		/// Lookups and misses go through one lock on the cache, so each key is created once.
		/// </summary>
		public TValue Get(TKey key)
		{
			TValue value = default;
			// Create runs while the lock is held, so a slow Create blocks every other lookup. key
			// must be non-null because Dictionary rejects null keys.
			lock (cache)
			{
				if (!cache.TryGetValue(key, out value))
				{
					value = Create(key);
					cache[key] = value;
				}
			}

			return value;
		}
	}
}
