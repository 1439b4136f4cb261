using System;

namespace BriteZo.iOS
{
    public interface IPropertyAccessor
    {
    }
}
