using System;

namespace BriteZo.iOS
{
    public interface IFastReflectionFactory<TKey, TValue>
    {
    }
}
