namespace Solbenex.Components.Device
{
    /// <summary>
    /// A file or folder on a device storage.
    /// </summary>
    public interface IStorageObject
    {
        /// <summary>
        /// Setting the name renames the object on the device.
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// The path from the storage's root folder, with forward slashes, e.g. "/Music/a.mp3".
        /// </summary>
        string FullPath { get; }
        bool Hidden { get; set; }
        bool ReadOnly { get; set; }
        IStorage Storage { get; }
        void Delete();
    }
}
