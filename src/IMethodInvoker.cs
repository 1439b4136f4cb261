using System.Reflection;

namespace BriteZo.iOS
{
    /// <summary>
    /// Calls one method without reflection invocation on each call.
    /// </summary>
    public interface IMethodInvoker
    {
        MethodInfo MethodInfo { get; }

        object? Invoke(object? instance, params object[]? parameters);
    }
}
