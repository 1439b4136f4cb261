using System;
using System.Linq.Expressions;
using System.Reflection;

namespace BriteZo.iOS
{
    /// <summary>
    /// Wraps a PropertyInfo in a getter compiled from an expression tree, so reading the property
    /// of many data items avoids reflection invocation.
    /// </summary>
    internal class PropertyAccessor : IPropertyAccessor
    {
        public PropertyInfo PropertyInfo { get; private set; }

        public Func<object, object?>? GetMethod { get; private set; }

        public PropertyAccessor(PropertyInfo propertyInfo)
        {
            this.PropertyInfo = propertyInfo;
            this.GetMethod = CreateGetter(propertyInfo);
        }

        public object? GetValue(object instance)
        {
            return this.GetMethod?.Invoke(instance);
        }

        /// <summary>
        /// A property without a public getter, or an indexer, gives a null getter.
        /// </summary>
        private static Func<object, object?>? CreateGetter(PropertyInfo propertyInfo)
        {
            var getter = propertyInfo.GetGetMethod();
            if (getter == null || propertyInfo.GetIndexParameters().Length > 0)
            {
                return null;
            }

            var instance = Expression.Parameter(typeof(object), "instance");
            Expression target = getter.IsStatic ? null : Expression.Convert(instance, propertyInfo.DeclaringType);
            var call = Expression.Property(target, propertyInfo);
            var body = Expression.Convert(call, typeof(object));
            return Expression.Lambda<Func<object, object?>>(body, instance).Compile();
        }
    }

    /// <summary>
    /// One accessor per PropertyInfo.
    /// </summary>
    internal class PropertyAccessorCache : FastReflectionCache<PropertyInfo, IPropertyAccessor>
    {
        protected override IPropertyAccessor Create(PropertyInfo key)
        {
            return new PropertyAccessor(key);
        }
    }
}
