using System;
using System.Collections.Generic;
using Solbenex.Components.Device;

namespace Solbenex.Components.DeviceAdapters {
    /// <summary>
    /// A set of loaded adapters (device profiles) that devices are matched against.
    /// </summary>
    public interface IAdapterSet {

        /// <summary>
        /// Reloads the adapters from where the set keeps them.
        /// </summary>
        void Reload();

        /// <summary>
        /// The adapter with the given guid, or null.
        /// </summary>
        Adapter Get(String adapterGuid);

        Boolean Contains(String adapterGuid);

        Adapter[] GetCompatibleAdapters(IPortableDevice device);

        Boolean IsIdentifierCompatible(IPortableDevice device, Identifier identifier);

        Adapter GetDefaultAdapter { get; }

        IList<Adapter> Adapters { get; }
    }
}
