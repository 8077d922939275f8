/*
 * Loads and saves Adapter objects as XML files. Deserialize checks the file's start with
 * IsEncrypted: text beginning with an XML declaration, after any whitespace, is deserialized
 * directly, and anything else is first decrypted with Rijndael. Serialize writes plain XML without
 * encryption.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Security.Cryptography;
using Solbenex.Components.Crypto;

namespace Solbenex.Components.DeviceAdapters {
    /// <summary>
    /// Deserializes and serializes profile objects from/to disk.
    /// </summary>
    public static class AdapterSerializer {

        /// <summary>
        /// Deserializes an adapter by filename.
        /// </summary>
        public static Adapter Deserialize(String filePath) {
            Adapter adapter;

            // A missing file gives null rather than an exception.
            if (!File.Exists(filePath)) {
                return null;
            }

            Stream stream = null;
            try {
                stream = File.OpenRead(filePath);
                XmlSerializer serializer = new XmlSerializer(typeof(Adapter));

                // IsEncrypted puts the position back, so both branches deserialize from the first
                // byte.
                if (IsEncrypted(stream)) {
                    RijndaelManaged decryptor = new RijndaelManaged();

                    //The key and IV are the same used for encryption.
                    using (CryptoStream cryptoStream = new CryptoStream(
                        stream,
                        decryptor.CreateDecryptor(EncryptorKeys.RijndaelKey, EncryptorKeys.RijndaelIv),
                        CryptoStreamMode.Read)) {
                        // The CryptoStream now owns the file stream and disposes it at the end of
                        // its using block. Clearing the local keeps the finally block from
                        // disposing it again.
                        stream = null;
                        adapter = (Adapter)serializer.Deserialize(cryptoStream);
                    }
                    decryptor.Clear();
                } else {
                    adapter = (Adapter)serializer.Deserialize(stream);
                }

            } finally {
                if (stream != null) {
                    stream.Dispose();
                }
            }

            return adapter;
        }

        /// <summary>
        /// Serializes an adapter with the specified filename.
        /// </summary>
        public static void Serialize(String filePath, Adapter adapter) {

            // Open a FileStream with the specified path, file mode, and access.
            using (Stream stream = new FileStream(filePath, FileMode.Create, FileAccess.Write)) {

                XmlSerializer serializer = new XmlSerializer(typeof(Adapter));

                serializer.Serialize(stream, adapter);
            }

        }

        private static Boolean IsEncrypted(Stream stream) {
            // StreamReader reads ahead in chunks, so the position is saved and restored. The
            // reader is never disposed, which keeps the file stream open.
            long pos = stream.Position;

            //Peek at the first character.
            StreamReader reader = new StreamReader(stream);
            MoveToContent(reader);
            // For example, "  <?xml ..." skips two spaces, matches all five characters and returns
            // false. A file whose first byte is not '<' returns true.
            Boolean isEncrypted = !ContentStartsWith(reader, "<?xml");

            stream.Position = pos;

            return isEncrypted;
        }

        private static void MoveToContent(StreamReader reader) {
            int peekValue = reader.Peek();

            // Peek returns -1 at end of stream, which ends the loop on an empty or all-whitespace
            // file.
            while (peekValue != -1 && Char.IsWhiteSpace((Char)peekValue)) {
                reader.Read();
                peekValue = reader.Peek();
            }
        }

        private static Boolean ContentStartsWith(StreamReader reader, String value) {
            Boolean good = true;

            for (int i = 0; i < value.Length; i++) {
                int readValue = reader.Read();
                // A file that ends before all five characters are read counts as a mismatch.
                if (readValue == -1 || readValue != value[i]) {
                    good = false;
                    break;
                }
            }

            return good;
        }

    }
}
