/*
 * Stores typed values in an IRecordStorage under string keys. Each record starts with a
 * RecordProperties header written with BinaryFormatter, followed by the value in XML, JSON or
 * binary form, optionally passed through streams returned by OpenRead and OpenWrite on a
 * RijndaelManaged instance. Set builds the whole record in memory and hands it to the storage; Get
 * reads the header first and uses its format and protection flag to choose how to read the rest,
 * so writer and reader must stay in step.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Json;
using Solbenex.Components.Crypto;
using System.Security.Cryptography;

namespace Solbenex.Components.Common
{
    /// <summary>
    /// Provides serializing (deserializing) facilities for working with named streams
    /// </summary>
    public class RecordStorageSerializer
    {
        /// <summary>
        /// Serialization format.
        /// </summary>
        public enum SerializeFormat
        {
            /// <summary>
            /// Serialize in XML format.
            /// </summary>
            Xml,

            /// <summary>
            /// Serialize in binary format
            /// </summary>
            Binary,

            /// <summary>
            /// Serialize in JSON format.
            /// </summary>
            JSON
        }

        /// <summary>
        /// Properties of the format.
        /// </summary>
        [Serializable]
        public class RecordProperties
        {
            /// <summary>
            /// The constructor.
            /// </summary>
            public RecordProperties() { }

            /// <summary>
            /// The constructor.
            /// </summary>
            /// <param name="format">The format we use to serialize data.</param>
            /// <param name="isProtected">Indiactes if data is encrypted.</param>
            public RecordProperties(SerializeFormat format, bool isProtected)
            {
                // Format and IsProtected are the only instance fields, so they are all the header
                // carries; Version is static and is not written with the header.
                Format = format;
                IsProtected = isProtected;
            }

            /// <summary>
            /// The version number of the record.
            /// </summary>
            public static readonly int Version = 0;

            /// <summary>
            /// Serializer format to use.
            /// </summary>
            public SerializeFormat Format;

            /// <summary>
            /// Indiactes if data is encrypted.
            /// </summary>
            public bool IsProtected;
        }

        /// <summary>
        /// Restricts the record header to the record property types.
        /// </summary>
        private sealed class RecordPropertiesBinder : SerializationBinder
        {
            /// <summary>
            /// Resolves header types by full name alone, ignoring the assembly name; only the two
            /// nested types are accepted, and any other name stops deserialization with a
            /// SerializationException.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(RecordProperties).FullName)
                {
                    return typeof(RecordProperties);
                }
                if (typeName == typeof(SerializeFormat).FullName)
                {
                    return typeof(SerializeFormat);
                }
                throw new SerializationException("Unexpected type in record header: " + typeName);
            }
        }

        private readonly IRecordStorage recordStorage;

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="recordStorage">The record storage to take data from.</param>
        public RecordStorageSerializer(IRecordStorage recordStorage)
        {
            this.recordStorage = recordStorage;
        }

        /// <summary>
        /// Gets the specified entry.
        /// </summary>
        /// <typeparam name="T">The type of the key.</typeparam>
        /// <param name="key">The key of the entity.</param>
        /// <returns>Returns the entity.</returns>
        public T Get<T>(string key)
        {
            // Stays default(T) when the key has no stream or when any step below throws.
            T result = default(T);
            try
            {
                using (Stream stream = this.recordStorage.Get(key))
                {
                    if (stream != null)
                    {
                        // The header sits at the start of the record, so reading it leaves the
                        // stream at the first byte of the value.
                        RecordProperties properties = DeserializeProperties(stream);

                        Stream tmpStream = stream;
                        // Created for every read, protected or not, and cleared in the finally
                        // block whether or not reading succeeds.
                        RijndaelManaged rm = new RijndaelManaged();
                        try
                        {
                            if (properties.IsProtected)
                            {
                                // Only the value bytes are wrapped; the header was read in the
                                // clear.
                                tmpStream = rm.OpenRead(stream);
                            }

                            if (properties.Format == SerializeFormat.Xml)
                            {
                                XmlSerializer xs = new XmlSerializer(typeof(T));
                                StreamReader sr = new StreamReader(tmpStream);
                                result = (T)xs.Deserialize(sr);
                            }
                            else if (properties.Format == SerializeFormat.JSON)
                            {
                                DataContractJsonSerializer js = new DataContractJsonSerializer(typeof(T));
                                result = (T)js.ReadObject(tmpStream);
                            }
                            else
                            {
                                // Every format other than Xml and JSON is read with
                                // BinaryFormatter.
                                IFormatter formatter = new BinaryFormatter();
                                result = (T)formatter.Deserialize(tmpStream);
                            }
                        }
                        finally
                        {
                            rm.Clear();
                        }
                    }
                }
            }
            catch(Exception e)
            {
                // All failures, including a rejected header type, end here: they are logged and
                // the caller gets default(T), the same result as a missing key.
                ErrorLog.Default.WriteError(e, "Failed to deserialize from record storage");
            }

            return result;
        }

        /// <summary>
        /// Sets the entity.
        /// </summary>
        /// <typeparam name="T">The type of the entity.</typeparam>
        /// <param name="key">The key of the entity.</param>
        /// <param name="value">The entity itself.</param>
        public void Set<T>(string key, T value)
        {
            // Defaults to XML without encryption.
            this.Set<T>(key, value, SerializeFormat.Xml);
        }

        /// <summary>
        /// Sets the entity.
        /// </summary>
        /// <typeparam name="T">The type of the entity.</typeparam>
        /// <param name="key">The key of the entity.</param>
        /// <param name="value">The entity itself.</param>
        /// <param name="format">The format to serialize data in.</param>
        public void Set<T>(string key, T value, SerializeFormat format)
        {
            this.Set<T>(key, value, format, false);
        }

        /// <summary>
        /// Sets the entity.
        /// </summary>
        /// <typeparam name="T">The type of the entity.</typeparam>
        /// <param name="key">The key of the entity.</param>
        /// <param name="value">The entity itself.</param>
        /// <param name="format">The format to serialize data in.</param>
        /// <param name="encrypt">Whenever the data needs to be encrypted.</param>
        public void Set<T>(string key, T value, SerializeFormat format, bool encrypt)
        {
            // The record is built in memory first so it can be rewound and handed to the storage
            // as one stream.
            Stream stream = new MemoryStream();

            try
            {
                // The header is always written in the clear with BinaryFormatter, matching
                // DeserializeProperties in Get.
                SerializeProperties(stream, new RecordProperties(format, encrypt));

                Stream tmpStream = stream;
                RijndaelManaged rm = new RijndaelManaged();
                try
                {
                    CryptoStream cs = null;
                    if (encrypt)
                    {
                        // From here the value passes through the CryptoStream, which writes into
                        // the memory stream after the header.
                        cs = rm.OpenWrite(stream);
                        tmpStream = cs;
                    }

                    if (format == SerializeFormat.Xml)
                    {
                        StreamWriter sw = new StreamWriter(tmpStream);
                        XmlSerializer xs = new XmlSerializer(typeof(T));
                        xs.Serialize(sw, value);
                    }
                    else if (format == SerializeFormat.JSON)
                    {
                        DataContractJsonSerializer js = new DataContractJsonSerializer(typeof(T));
                        js.WriteObject(tmpStream, value);
                    }
                    else
                    {
                        IFormatter formatter = new BinaryFormatter();
                        formatter.Serialize(tmpStream, value);
                    }

                    if (cs != null)
                    {
                        // Writes the final block to the memory stream without closing it; leaving
                        // this out would drop the end of the encrypted value, and the memory
                        // stream is still needed below.
                        cs.FlushFinalBlock();
                    }
                }
                finally
                {
                    rm.Clear();
                }

                // Rewind so the storage reads from the header onward.
                stream.Position = 0;

                recordStorage.Set(key, stream, null);
            }
            finally
            {
                // The memory stream is closed as soon as Set returns or throws, so the storage
                // must have read or copied it inside its Set call.
                stream.Close();
            }
        }

        /// <summary>
        /// Must stay the mirror of DeserializeProperties: both apply BinaryFormatter to the raw
        /// stream for exactly one RecordProperties object.
        /// </summary>
        private static void SerializeProperties(Stream sinkStream, RecordProperties properties)
        {
            IFormatter formatter = new BinaryFormatter();
            formatter.Serialize(sinkStream, properties);
        }

        private static RecordProperties DeserializeProperties(Stream sourceStream)
        {
            IFormatter formatter = new BinaryFormatter();
            // The binder limits the header to RecordProperties and SerializeFormat.
            formatter.Binder = new RecordPropertiesBinder();
            return (RecordProperties)formatter.Deserialize(sourceStream);
        }
    }
}
