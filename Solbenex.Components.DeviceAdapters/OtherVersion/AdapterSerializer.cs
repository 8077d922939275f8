/*
 * Loads adapter definitions from XML files that are either plain or encrypted with a fixed
 * Rijndael key and IV, and writes them back as plain XML. Encryption is detected by peeking at the
 * first non-whitespace text. After loading, the adapter's name is replaced by a theme string
 * looked up by its guid when one exists.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Security.Cryptography;
using Solbenex.Components.Crypto;
using LanviRo.Desktop.Themes;

namespace Solbenex.Components.DeviceAdapters {

    public static class AdapterSerializer
    {
        /// <summary>
        /// Returns null for a missing file; malformed content makes XmlSerializer throw.
        /// </summary>
        public static Adapter Deserialize(String filePath)
        {
            if (!File.Exists(filePath))
            {
                return null;
            }

            Adapter a;
            using (Stream s = File.OpenRead(filePath))
            {
                XmlSerializer xs = new XmlSerializer(typeof(Adapter));
                if (IsEncrypted(s))
                {
                    RijndaelManaged algo = new RijndaelManaged();
                    using (CryptoStream cs = new CryptoStream(s, algo.CreateDecryptor( EncryptorKeys.RijndaelKey, EncryptorKeys.RijndaelIv ), CryptoStreamMode.Read))
                    {
                        a = (Adapter)xs.Deserialize(cs);
                    }
                    algo.Clear();
                }
                else
                {
                    a = (Adapter)xs.Deserialize(s);
                }
            }
            
            // A null or empty theme string keeps the name read from the file.
            if (a != null) 
            {
                String displayName = ThemeManager.Instance.GetString(a.Guid.ToString());
                if (!String.IsNullOrEmpty(displayName)) 
                {
                    a.Name = displayName;
                }
            }

            return a;
        }

        /// <summary>
        /// FileMode.Create truncates any existing file; the output is never encrypted.
        /// </summary>
        public static void Serialize(String filePath, Adapter adapter)
        {
            using (Stream s = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                XmlSerializer xs = new XmlSerializer(typeof(Adapter));
                xs.Serialize(s, adapter);
            }
        }

        /// <summary>
        /// The StreamReader buffers ahead, so the original position is restored before the caller
        /// deserializes; the reader is left undisposed because disposing it would also close the
        /// stream.
        /// </summary>
        private static bool IsEncrypted(Stream stream)
        {
            long position = stream.Position;
            StreamReader reader = new StreamReader(stream);
            MoveToContent(reader);
            // Example: a file opening with spaces and then "<?xml" is plain; any other start,
            // including plain XML without a declaration, counts as encrypted.
            bool result = !ContentStartsWith(reader, "<?xml");
            stream.Position = position;
            return result;
        }

        private static void MoveToContent(StreamReader reader)
        {
            for (int i = reader.Peek(); i != -1 && Char.IsWhiteSpace((char)i);
                 i = reader.Peek())
            {
                reader.Read();
            }
        }

        private static bool ContentStartsWith(StreamReader reader, string value)
        {
            bool match = true;
            for (int i = 0; i < value.Length; ++i)
            {
                // Reaching the end of the stream before every character has matched counts as a
                // mismatch.
                int ch = reader.Read();
                if (ch == -1 || ch != value[i])
                {
                    match = false;
                    break;
                }
            }
            return match;
        }
    }

}
