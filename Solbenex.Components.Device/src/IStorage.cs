namespace Solbenex.Components.Device
{
    /// <summary>
    /// One storage (memory, card, volume) of a portable device.
    /// </summary>
    public interface IStorage
    {
        string ID { get; }
        string Name { get; }
        IPortableDevice Device { get; }
        /// <summary>
        /// Size of the storage in bytes.
        /// </summary>
        ulong TotalCapacity { get; }
        /// <summary>
        /// Free space in bytes.
        /// </summary>
        ulong FreeCapacity { get; }
        IFolder RootFolder { get; }
    }
}
