// Stands in for Ninject 1.x (not served on NuGet): one binding of a service type to the type that
// is built for it, with its optional condition and behavior.
using System;
using Ninject.Core.Activation;
using Ninject.Core.Behavior;
using Ninject.Core.Conditions;

namespace Ninject.Core.Binding
{
    internal sealed class Binding
    {
        public Binding(Type service)
        {
            Service = service;
        }

        public Type Service { get; private set; }

        /// <summary>The type built for the service; set by To&lt;T&gt;() or ToSelf().</summary>
        public Type Implementation { get; set; }

        /// <summary>Set by ToMethod&lt;T&gt;(): builds the instance instead of a constructor.</summary>
        public Func<IContext, object> Method { get; set; }

        /// <summary>Null for a binding that applies to every request.</summary>
        public ICondition<IContext> Condition { get; set; }

        /// <summary>Null for a binding that builds a new instance per request.</summary>
        public IBehavior Behavior { get; set; }
    }
}
