using System;

namespace BriteZo.iOS
{
    public interface IFastReflectionCache<TKey, TValue>
    {
    }
}
