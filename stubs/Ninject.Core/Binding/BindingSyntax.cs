// Stands in for Ninject 1.x (not served on NuGet): the fluent syntax of Bind<T>() in a module:
// To<U>() / ToSelf(), then Only(condition) and Using<behavior>().
using System;
using Ninject.Core.Activation;
using Ninject.Core.Behavior;
using Ninject.Core.Conditions;

namespace Ninject.Core.Binding.Syntax
{
    public interface IBindingTargetSyntax
    {
        IBindingConditionBehaviorSyntax To<T>();

        IBindingConditionBehaviorSyntax ToSelf();

        /// <summary>The instance is what the method returns for the request's context.</summary>
        IBindingConditionBehaviorSyntax ToMethod<T>(Func<IContext, T> method);
    }

    public interface IBindingConditionBehaviorSyntax : IBindingBehaviorSyntax
    {
        IBindingBehaviorSyntax Only(ICondition<IContext> condition);
    }

    public interface IBindingBehaviorSyntax
    {
        void Using<T>() where T : IBehavior, new();
    }

    internal sealed class BindingBuilder : IBindingTargetSyntax, IBindingConditionBehaviorSyntax
    {
        private readonly Binding binding;

        public BindingBuilder(Binding binding)
        {
            this.binding = binding;
        }

        public IBindingConditionBehaviorSyntax To<T>()
        {
            return To(typeof(T));
        }

        public IBindingConditionBehaviorSyntax ToSelf()
        {
            return To(binding.Service);
        }

        public IBindingConditionBehaviorSyntax ToMethod<T>(Func<IContext, T> method)
        {
            if (!binding.Service.IsAssignableFrom(typeof(T)))
                throw new ArgumentException(typeof(T).FullName + " is not assignable to " + binding.Service.FullName + ".");
            binding.Implementation = typeof(T);
            binding.Method = context => method(context);
            return this;
        }

        public IBindingBehaviorSyntax Only(ICondition<IContext> condition)
        {
            binding.Condition = condition;
            return this;
        }

        public void Using<T>() where T : IBehavior, new()
        {
            binding.Behavior = new T();
        }

        private IBindingConditionBehaviorSyntax To(Type target)
        {
            if (!binding.Service.IsAssignableFrom(target) || target.IsAbstract)
                throw new ArgumentException(target.FullName + " is not a concrete implementation of " + binding.Service.FullName + ".");
            binding.Implementation = target;
            return this;
        }
    }
}
