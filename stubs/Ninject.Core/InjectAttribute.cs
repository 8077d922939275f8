// Stands in for Ninject 1.x (not served on NuGet): the [Inject] attribute that marks the constructor
// the kernel calls and the properties it fills after construction.
using System;

namespace Ninject.Core
{
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class InjectAttribute : Attribute
    {
    }
}
