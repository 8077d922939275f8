using LanviRo.Model.Interfaces;
using Ninject.Core;
using Ninject.Core.Parameters;

namespace Solbenex.Components.Common
{
    /// <summary>
    /// An object container that acts as the primary Service Locator
    /// for loosely coupled components.
    /// </summary>
    public class Container : IContainer
    {
        [Inject]
        public IKernel Kernel
        {
            get; set;
        }

        #region IContainer Members

        /// <summary>
        /// Constructor, pass the kernel if we want it injected.
        /// </summary>
        /// <param name="kernel"></param>
        public Container(IKernel kernel) {
            // Kept so the container can be built by hand with a kernel; the parameterless
            // constructor relies on Ninject filling Kernel through the Inject attribute.
            Kernel = kernel;
        }

        public Container() {}

        /// <summary>
        /// Gets an instance of the type from the kernel.
        /// </summary>
        /// <typeparam name="T">The type.</typeparam>
        /// <returns>The instance.</returns>
        public T Get<T>()
        {
            // Throws a NullReferenceException if Kernel was never set or injected.
            return Kernel.Get<T>();
        }

        /// <summary>
        /// Gets an instance of the type from the kernel, using
        /// the given parameters.
        /// </summary>
        /// <typeparam name="T">The type.</typeparam>
        /// <param name="parameters">The parameters that will be used.</param>
        /// <returns>The instance.</returns>
        public T Get<T>(IParameterCollection parameters)
        {
            return Kernel.Get<T>(parameters);
        }

        #endregion
    }
}
