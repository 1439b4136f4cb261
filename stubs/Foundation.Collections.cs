// Stand-in for the iOS host API (Foundation): only the members that src/ calls, so the library runs off the device.
using System;
using System.Collections.Generic;
namespace Foundation
{
    /// <summary>
    /// Ordered list of objects.
    /// </summary>
    public class NSArray : NSObject
    {
        internal readonly List<NSObject> Items = new List<NSObject>();

        public NSArray()
        {
        }

        public nuint Count => (nuint)Items.Count;

        public T GetItem<T>(nuint index) where T : NSObject
        {
            return (T)Items[checked((int)index)];
        }

        /// <summary>
        /// The array's items as a T[].
        /// </summary>
        public static T[] FromArray<T>(NSArray weakArray) where T : NSObject
        {
            if (weakArray == null)
            {
                return null;
            }

            var result = new T[weakArray.Items.Count];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = (T)weakArray.Items[i];
            }

            return result;
        }

        /// <summary>
        /// A mutable array holding the same objects.
        /// </summary>
        /// <summary>
        /// True when an item is equal to the object (numbers and strings compare by value).
        /// </summary>
        public bool Contains(NSObject anObject)
        {
            return Items.Contains(anObject);
        }

        public NSObject MutableCopy()
        {
            var copy = new NSMutableArray();
            copy.Items.AddRange(Items);
            return copy;
        }
    }

    /// <summary>
    /// Ordered list of objects that can grow.
    /// </summary>
    public class NSMutableArray : NSArray
    {
        public NSMutableArray()
        {
        }

        public void Add(NSObject obj)
        {
            Items.Add(obj);
        }

        public void RemoveAllObjects()
        {
            Items.Clear();
        }
    }

    /// <summary>
    /// Unordered set of distinct objects (the touches of a touch event).
    /// </summary>
    public class NSSet : NSObject
    {
        readonly List<NSObject> items = new List<NSObject>();

        public NSSet(params NSObject[] objs)
        {
            foreach (NSObject obj in objs)
            {
                if (!items.Contains(obj))
                {
                    items.Add(obj);
                }
            }
        }

        /// <summary>
        /// One of the objects, or null for an empty set.
        /// </summary>
        public NSObject AnyObject => items.Count > 0 ? items[0] : null;
    }

    /// <summary>
    /// Key to object map.
    /// </summary>
    public class NSDictionary : NSObject
    {
        internal readonly Dictionary<NSObject, NSObject> Entries = new Dictionary<NSObject, NSObject>();
    }

    /// <summary>
    /// Key to object map that can change.
    /// </summary>
    public class NSMutableDictionary : NSDictionary
    {
        /// <summary>
        /// Pairs objects[i] with keys[i]; each is wrapped as by NSObject.FromObject.
        /// </summary>
        public static NSMutableDictionary FromObjectsAndKeys(object[] objects, object[] keys)
        {
            if (objects.Length != keys.Length)
            {
                throw new ArgumentException("objects and keys arrays have different sizes");
            }

            var dictionary = new NSMutableDictionary();
            for (int i = 0; i < keys.Length; i++)
            {
                dictionary.Entries[NSObject.FromObject(keys[i])] = NSObject.FromObject(objects[i]);
            }

            return dictionary;
        }
    }
}
