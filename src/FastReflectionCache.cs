/*
 * Lets a method described by a MethodInfo be called with an untyped target and an object array,
 * through a delegate compiled from an expression tree instead of reflection invoke. MethodInvoker
 * compiles that delegate once in its constructor, and Invoke only forwards to it.
 * MethodInvokerFactory builds invokers, and MethodInvokerCache's Create hands each key to the
 * shared factory in FastReflectionFactories.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;

namespace BriteZo.iOS
{
    internal class MethodInvoker : IMethodInvoker
    {
        /// <summary>
        /// Assigned once in the constructor, and Invoke relies on it being set.
        /// </summary>
        private Func<object, object[], object>? invoker;

        public MethodInfo MethodInfo { get; private set; }

        public MethodInvoker(MethodInfo methodInfo)
        {
            this.MethodInfo = methodInfo;
            this.invoker = CreateInvokeDelegate(methodInfo);
        }

        public object? Invoke(object? instance, params object[]? parameters)
        {
            // The arguments are read by position, so the array must hold at least one element per
            // declared parameter, each already of that parameter's type; for a method with no
            // parameters the array is never read.
            return this.invoker!(instance!, parameters!);
        }

        private static Func<object, object[], object> CreateInvokeDelegate(MethodInfo methodInfo)
        {
            var instanceParameter = System.Linq.Expressions.Expression.Parameter(typeof(object), "instance");
            var argumentsParameter = System.Linq.Expressions.Expression.Parameter(typeof(object[]), "parameters");

            var argumentExpressions = new System.Collections.Generic.List<System.Linq.Expressions.Expression>();
            var parameters = methodInfo.GetParameters();
            for (int i = 0; i < parameters.Length; i++)
            {
                // Convert from object unboxes or casts to the exact declared type, so an int
                // parameter needs a boxed int at that index, not a boxed long.
                var cast = System.Linq.Expressions.Expression.Convert(
                    System.Linq.Expressions.Expression.ArrayIndex(argumentsParameter, System.Linq.Expressions.Expression.Constant(i)),
                    parameters[i].ParameterType);
                argumentExpressions.Add(cast);
            }

            // Static methods are called with no target, while instance methods cast the untyped
            // instance to the declaring type.
            var call = System.Linq.Expressions.Expression.Call(
                methodInfo.IsStatic ? null : System.Linq.Expressions.Expression.Convert(instanceParameter, methodInfo.DeclaringType!),
                methodInfo,
                argumentExpressions);

            // A void call has no value to convert to object, so an Action is compiled and wrapped
            // in a delegate that returns null.
            if (call.Type == typeof(void))
            {
                var lambda = System.Linq.Expressions.Expression.Lambda<Action<object, object[]>>(
                    call,
                    instanceParameter,
                    argumentsParameter);
                var execute = lambda.Compile();
                return (instance, parameters) =>
                {
                    execute(instance, parameters);
                    return null;
                };
            }
            else
            {
                // Converting the result to object boxes value-type return values.
                return System.Linq.Expressions.Expression.Lambda<Func<object, object[], object>>(
                    System.Linq.Expressions.Expression.Convert(call, typeof(object)),
                    instanceParameter,
                    argumentsParameter).Compile();
            }
        }

        object? IMethodInvoker.Invoke(object? instance, params object[]? parameters)
        {
            return this.Invoke(instance, parameters);
        }
    }

    internal class MethodInvokerCache : FastReflectionCache<MethodInfo, IMethodInvoker>
    {
        protected override IMethodInvoker Create(MethodInfo key)
        {
            return FastReflectionFactories.MethodInvokerFactory.Create(key);
        }
    }

    internal class MethodInvokerFactory : IFastReflectionFactory<MethodInfo, IMethodInvoker>
    {
        /// <summary>
        /// Each call builds and compiles a new expression tree.
        /// </summary>
        public IMethodInvoker Create(MethodInfo key)
        {
            return new MethodInvoker(key);
        }

        IMethodInvoker? IFastReflectionFactory<MethodInfo, IMethodInvoker>.Create(MethodInfo key)
        {
            return this.Create(key);
        }
    }
}
