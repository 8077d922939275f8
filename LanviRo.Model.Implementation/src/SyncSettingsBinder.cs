using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using LanviRo.Model.Interfaces;

namespace LanviRo.Model.Implementation
{
    /// <summary>
    /// Limits the binary deserialization of a device's sync settings file to the types such a file
    /// holds: the settings, their per-media settings and playlist entries, the two enums among
    /// their fields, and the playlist lists with their item arrays. Any other type in the file
    /// stops the read with a SerializationException before an object of that type is made.
    /// </summary>
    internal sealed class SyncSettingsBinder : SerializationBinder
    {
        private static readonly Type[] allowedTypes =
        {
            typeof(SyncSettings),
            typeof(SyncSetting),
            typeof(SyncSubscriptionSetting),
            typeof(SyncPlaylist),
            typeof(SyncPlaylistType),
            typeof(EpisodeFilterOption),
            typeof(List<ISyncPlaylist>),
            // The element type of the array inside each List<ISyncPlaylist>.
            typeof(ISyncPlaylist),
        };

        // Declared before typesByName, which is built with it.
        private static readonly Regex versionParts =
            new Regex(@",\s*(Version|Culture|PublicKeyToken)=[^,\]]*", RegexOptions.CultureInvariant);

        // Keyed by the type name without assembly versions, cultures and key tokens, so a file
        // written by another build of these assemblies still reads.
        private static readonly Dictionary<string, Type> typesByName =
            allowedTypes.ToDictionary(type => WithoutVersions(type.FullName), StringComparer.Ordinal);

        /// <summary>
        /// A BinaryFormatter that reads only sync settings.
        /// </summary>
        public static BinaryFormatter CreateFormatter()
        {
            return new BinaryFormatter { Binder = new SyncSettingsBinder() };
        }

        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type;
            if (typeName != null && typesByName.TryGetValue(WithoutVersions(typeName), out type))
            {
                return type;
            }
            // Returning null would let the formatter load the named type itself.
            throw new SerializationException("Unexpected type in sync settings: " + typeName + ", " + assemblyName);
        }

        private static string WithoutVersions(string typeName)
        {
            return versionParts.Replace(typeName, string.Empty);
        }
    }
}
