using System;

namespace BriteZo.iOS
{
    public interface IMethodInvoker
    {
    }
}
