using Ninject.Core;
using Ninject.Core.Parameters;

namespace LanviRo.Model.Interfaces
{
    /// <summary>
    /// The service locator that wraps a Ninject kernel; both Get overloads resolve through Kernel,
    /// so Kernel has to be set before either is called.
    /// </summary>
    public interface IContainer
    {
        /// <summary>
        /// Gets or sets the kernel that created the container.
        /// </summary>
        /// <value>The kernel that created the container.</value>
        IKernel Kernel { get; set; }

        /// <summary>
        /// Gets an instance of the given service.
        /// </summary>
        /// <typeparam name="T">The type.</typeparam>
        /// <returns>The instance.</returns>
        T Get<T>();

        /// <summary>
        /// Gets an instance of the given service.
        /// </summary>
        /// <typeparam name="T">The type.</typeparam>
        /// <param name="parameters">The parameters that will be used.</param>
        /// <returns>The instance.</returns>
        T Get<T>(IParameterCollection parameters);
    }
}
