// Stands in for Ninject 1.x (not served on NuGet): modules whose Load() declares the bindings the
// kernel uses.
using System.Collections.Generic;
using Ninject.Core.Binding.Syntax;

namespace Ninject.Core
{
    public interface IModule
    {
        void Load();
    }

    /// <summary>
    /// Collects the bindings its Load() declares through Bind&lt;T&gt;(); the kernel reads them after
    /// calling Load().
    /// </summary>
    public abstract class StandardModule : IModule
    {
        private readonly List<Binding.Binding> bindings = new List<Binding.Binding>();

        internal IList<Binding.Binding> Bindings
        {
            get { return bindings; }
        }

        public abstract void Load();

        protected IBindingTargetSyntax Bind<T>()
        {
            Binding.Binding binding = new Binding.Binding(typeof(T));
            bindings.Add(binding);
            return new BindingBuilder(binding);
        }

        internal void LoadBindings()
        {
            bindings.Clear();
            Load();
        }
    }
}
