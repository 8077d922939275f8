// Stands in for Ninject 1.x (not served on NuGet): the type checks the kernel and planner share.
using System;
using System.Reflection;

namespace Ninject.Core.Infrastructure
{
    internal static class ReflectionHelper
    {
        public static bool HasInject(MemberInfo member)
        {
            return member.IsDefined(typeof(InjectAttribute), true);
        }

        /// <summary>
        /// A concrete class the kernel may build without a binding: not abstract, generic-open,
        /// a string, an array or a delegate, and with a public constructor.
        /// </summary>
        public static bool IsSelfBindable(Type type)
        {
            return type.IsClass
                && !type.IsAbstract
                && !type.ContainsGenericParameters
                && type != typeof(string)
                && !type.IsArray
                && !typeof(Delegate).IsAssignableFrom(type)
                && type.GetConstructors().Length > 0;
        }
    }
}
