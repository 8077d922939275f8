// Stands in for Ninject 1.x (not served on NuGet): the kernel that builds bound types by reflection,
// resolves their constructor parameters and [Inject] properties, and keeps singletons until disposed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Ninject.Core.Activation;
using Ninject.Core.Infrastructure;
using Ninject.Core.Parameters;
using Ninject.Core.Planning;

namespace Ninject.Core
{
    public interface IKernel : IDisposable
    {
        T Get<T>();

        T Get<T>(IParameterCollection parameters);
    }

    public class StandardKernel : IKernel
    {
        private readonly Dictionary<Type, List<Binding.Binding>> bindings = new Dictionary<Type, List<Binding.Binding>>();
        // Singleton behaviors in the order their instance was made, so Dispose releases them in reverse.
        private readonly List<Behavior.IBehavior> activatedSingletons = new List<Behavior.IBehavior>();
        private readonly object syncRoot = new object();
        private bool disposed;

        // Bindings being built on the current thread, to report a dependency cycle instead of
        // overflowing the stack.
        [ThreadStatic]
        private static HashSet<Binding.Binding> underConstruction;

        public StandardKernel(params IModule[] modules)
        {
            foreach (IModule module in modules)
            {
                StandardModule standardModule = module as StandardModule;
                if (standardModule == null)
                {
                    module.Load();
                    continue;
                }

                standardModule.LoadBindings();
                foreach (Binding.Binding binding in standardModule.Bindings)
                {
                    if (binding.Implementation == null)
                        throw new InvalidOperationException("The binding of " + binding.Service.FullName + " in " + module.GetType().Name + " names no target type.");
                    AddBinding(binding);
                }
            }
        }

        public T Get<T>()
        {
            return (T)Resolve(typeof(T), null);
        }

        public T Get<T>(IParameterCollection parameters)
        {
            return (T)Resolve(typeof(T), parameters);
        }

        public void Dispose()
        {
            List<Behavior.IBehavior> singletons;
            lock (syncRoot)
            {
                if (disposed)
                    return;
                disposed = true;
                singletons = new List<Behavior.IBehavior>(activatedSingletons);
                activatedSingletons.Clear();
            }

            for (int i = singletons.Count - 1; i >= 0; i--)
                singletons[i].Dispose();
        }

        private void AddBinding(Binding.Binding binding)
        {
            List<Binding.Binding> list;
            if (!bindings.TryGetValue(binding.Service, out list))
            {
                list = new List<Binding.Binding>();
                bindings.Add(binding.Service, list);
            }
            list.Add(binding);
        }

        private object Resolve(Type service, IParameterCollection parameters)
        {
            if (disposed)
                throw new ObjectDisposedException(GetType().Name);

            if (IsKernel(service))
                return this;

            IContext context = new Context(this, service, parameters);
            Binding.Binding binding = SelectBinding(context);
            if (binding == null)
                throw new InvalidOperationException("No binding matches " + service.FullName + " and it cannot be bound to itself.");

            if (binding.Behavior == null)
                return Create(binding, context);

            return binding.Behavior.Resolve(() =>
            {
                object instance = Create(binding, context);
                lock (syncRoot)
                    activatedSingletons.Add(binding.Behavior);
                return instance;
            });
        }

        private bool IsKernel(Type service)
        {
            return service == typeof(IKernel) || service == GetType();
        }

        /// <summary>
        /// A conditional binding whose condition matches the context comes first, then the first
        /// unconditional one; a concrete class with neither is bound to itself on first request.
        /// </summary>
        private Binding.Binding SelectBinding(IContext context)
        {
            lock (syncRoot)
            {
                List<Binding.Binding> candidates;
                if (bindings.TryGetValue(context.Service, out candidates))
                {
                    Binding.Binding match = candidates.FirstOrDefault(b => b.Condition != null && b.Condition.Matches(context))
                        ?? candidates.FirstOrDefault(b => b.Condition == null);
                    if (match != null)
                        return match;
                }

                if (!ReflectionHelper.IsSelfBindable(context.Service))
                    return null;

                Binding.Binding self = new Binding.Binding(context.Service) { Implementation = context.Service };
                AddBinding(self);
                return self;
            }
        }

        private bool CanResolve(Type service)
        {
            if (IsKernel(service) || ReflectionHelper.IsSelfBindable(service))
                return true;
            lock (syncRoot)
                return bindings.ContainsKey(service);
        }

        private object Create(Binding.Binding binding, IContext context)
        {
            HashSet<Binding.Binding> building = underConstruction ?? (underConstruction = new HashSet<Binding.Binding>());
            if (!building.Add(binding))
                throw new InvalidOperationException("Cyclic dependency while building " + binding.Implementation.FullName + ".");

            try
            {
                if (binding.Method != null)
                    return binding.Method(context);

                Type type = binding.Implementation;
                IParameterCollection parameters = context.Parameters;
                object unused;
                ConstructorInfo constructor = Planner.SelectConstructor(type,
                    p => parameters != null && parameters.TryGetConstructorArgument(p.Name, out unused) || CanResolve(p.ParameterType));
                if (constructor == null)
                    throw new InvalidOperationException(type.FullName + " has no public constructor to build it with.");

                ParameterInfo[] parameterInfos = constructor.GetParameters();
                object[] arguments = new object[parameterInfos.Length];
                for (int i = 0; i < parameterInfos.Length; i++)
                {
                    ParameterInfo parameter = parameterInfos[i];
                    object value;
                    if (parameters != null && parameters.TryGetConstructorArgument(parameter.Name, out value))
                        arguments[i] = value;
                    else if (CanResolve(parameter.ParameterType))
                        arguments[i] = Resolve(parameter.ParameterType, null);
                    else
                        throw new InvalidOperationException("Cannot resolve parameter '" + parameter.Name + "' (" + parameter.ParameterType.FullName + ") of " + type.FullName + ".");
                }

                object instance = Invoke(() => constructor.Invoke(arguments));
                // Only properties marked for injection are filled in this stub; Ninject also
                // injects marked fields and methods.
                foreach (PropertyInfo property in Planner.GetInjectProperties(type))
                {
                    object value = Resolve(property.PropertyType, null);
                    Invoke(() => { property.SetValue(instance, value, null); return null; });
                }
                return instance;
            }
            finally
            {
                building.Remove(binding);
            }
        }

        // Lets the exception a constructor or setter throws reach the caller as itself.
        private static object Invoke(Func<object> call)
        {
            try
            {
                return call();
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
