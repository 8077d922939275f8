// Stands in for Ninject 1.x (not served on NuGet): the parameters passed with a request,
// With.Parameters.ConstructorArgument(name, value) and .ContextVariable(name, value), chainable.
using System.Collections.Generic;

namespace Ninject.Core.Parameters
{
    public interface IParameterCollection
    {
        /// <summary>The value given for the constructor parameter of this name, if any.</summary>
        bool TryGetConstructorArgument(string name, out object value);

        /// <summary>The value given for the context variable of this name, if any.</summary>
        bool TryGetContextVariable(string name, out object value);
    }

    public static class With
    {
        /// <summary>A new, empty collection to chain the parameters on.</summary>
        public static ParameterCollection Parameters
        {
            get { return new ParameterCollection(); }
        }
    }

    public class ParameterCollection : IParameterCollection
    {
        private readonly Dictionary<string, object> constructorArguments = new Dictionary<string, object>();
        private readonly Dictionary<string, object> contextVariables = new Dictionary<string, object>();

        public ParameterCollection ConstructorArgument(string name, object value)
        {
            constructorArguments[name] = value;
            return this;
        }

        public ParameterCollection ContextVariable(string name, object value)
        {
            contextVariables[name] = value;
            return this;
        }

        public bool TryGetConstructorArgument(string name, out object value)
        {
            return constructorArguments.TryGetValue(name, out value);
        }

        public bool TryGetContextVariable(string name, out object value)
        {
            return contextVariables.TryGetValue(name, out value);
        }
    }
}
