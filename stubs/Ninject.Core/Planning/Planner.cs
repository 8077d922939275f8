// Stands in for Ninject 1.x (not served on NuGet): how a type is built, i.e. which constructor the
// kernel calls and which [Inject] properties it fills afterwards.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ninject.Core.Infrastructure;

namespace Ninject.Core.Planning
{
    internal static class Planner
    {
        private static readonly Dictionary<Type, PropertyInfo[]> injectProperties = new Dictionary<Type, PropertyInfo[]>();

        /// <summary>
        /// The constructor marked [Inject]; else the only public one; else the public one with the
        /// most parameters that can all be resolved (or, failing that, the longest one).
        /// </summary>
        public static ConstructorInfo SelectConstructor(Type type, Func<ParameterInfo, bool> canResolve)
        {
            ConstructorInfo[] all = type.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            ConstructorInfo marked = all.FirstOrDefault(ReflectionHelper.HasInject);
            if (marked != null)
                return marked;

            ConstructorInfo[] candidates = all.Where(c => c.IsPublic)
                .OrderByDescending(c => c.GetParameters().Length)
                .ToArray();
            if (candidates.Length <= 1)
                return candidates.FirstOrDefault();

            return candidates.FirstOrDefault(c => c.GetParameters().All(canResolve)) ?? candidates[0];
        }

        public static PropertyInfo[] GetInjectProperties(Type type)
        {
            lock (injectProperties)
            {
                PropertyInfo[] properties;
                if (!injectProperties.TryGetValue(type, out properties))
                {
                    properties = type.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                        .Where(p => p.CanWrite && ReflectionHelper.HasInject(p))
                        .ToArray();
                    injectProperties.Add(type, properties);
                }
                return properties;
            }
        }
    }
}
