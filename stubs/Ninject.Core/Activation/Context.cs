// Stands in for Ninject 1.x (not served on NuGet): the context of one request to the kernel, which
// binding conditions are matched against.
using System;
using Ninject.Core.Parameters;

namespace Ninject.Core.Activation
{
    public interface IContext
    {
        /// <summary>The type asked for.</summary>
        Type Service { get; }

        /// <summary>The parameters passed with the request, or null.</summary>
        IParameterCollection Parameters { get; }

        /// <summary>The kernel asked.</summary>
        IKernel Kernel { get; }
    }

    internal sealed class Context : IContext
    {
        public Context(IKernel kernel, Type service, IParameterCollection parameters)
        {
            Kernel = kernel;
            Service = service;
            Parameters = parameters;
        }

        public Type Service { get; private set; }

        public IParameterCollection Parameters { get; private set; }

        public IKernel Kernel { get; private set; }
    }
}
