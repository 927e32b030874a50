// Stand-in for DevExpress.Xpf.Core.Internal (DevExpress.Xpf.Core.v18.2): makes a delegate of a method found by name.
using System;
using System.Linq;
using System.Reflection;

namespace DevExpress.Xpf.Core.Internal
{
    public class ReflectionHelper
    {
        // The delegate type T takes the instance as its first parameter, then the method's parameters.
        public T GetInstanceMethodHandler<T>(object instance, string methodName, BindingFlags bindingFlags, Type instanceType,
            int? parametersCount = null, Type[] typeParameters = null, bool callVirtIfNeeded = true) where T : class
        {
            var type = instanceType ?? instance.GetType();
            var method = type.GetMethods(bindingFlags).First(m => m.Name == methodName
                && (parametersCount == null || m.GetParameters().Length == parametersCount.Value));
            if (typeParameters != null)
                method = method.MakeGenericMethod(typeParameters);
            return (T)(object)Delegate.CreateDelegate(typeof(T), method);
        }
    }
}
