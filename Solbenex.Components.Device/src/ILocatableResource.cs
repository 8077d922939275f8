using System;

namespace Solbenex.Components.Device
{
    /// <summary>
    /// A device file or resource that has an address of its own (a file path as a URI), so it can
    /// be read in place instead of through its stream.
    /// </summary>
    public interface ILocatableResource
    {
        Uri Location { get; }
    }
}
