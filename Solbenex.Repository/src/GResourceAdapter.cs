/*
 * Wraps another IResource and, when that resource reports itself encrypted, decrypts its content
 * on OpenRead into an in-memory stream. Unencrypted resources pass straight through. The key is an
 * MD5 hash of the resource name and size, and the IV is an MD5 hash of a fixed string. All other
 * properties forward to the wrapped resource.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Solbenex.Components.Common;
using Solbenex.Components.Crypto;

namespace Solbenex.Repository
{
    public class GResourceAdapter : IResource
    {
        private IResource gResource;
        /// <summary>
        /// Shared by every instance and computed lazily on the first decryption.
        /// </summary>
        private static byte[] iv;

        public GResourceAdapter(IResource gracenoteResource)
        {
            gResource = gracenoteResource;
        }

        #region IResource Members

        public string Name
        {
            get
            {
                return gResource.Name;
            }
        }

        public Stream OpenRead()
        {
            Stream stream;
            if (IsEncrypted)
            {
                // The cipher stream is disposed once its content has been copied out, so the
                // returned stream does not depend on it.
                using (Stream cipherStream = gResource.OpenRead())
                {
                    stream = DecryptStream(cipherStream);
                }
            }
            else
            {
                return gResource.OpenRead();
            }
            return stream;
        }

        public ulong Size
        {
            get { return gResource.Size; }
        }

        public bool IsEncrypted
        {
            get { return gResource.IsEncrypted; }
        }

        public DateTime ModificationDate
        {
            get { return gResource.ModificationDate; }
        }

        #endregion IResource Members

        #region Utility Methods

        private Stream DecryptStream(Stream cipherStream)
        {
            if (cipherStream == null)
            {
                // A null source stream yields null rather than an exception.
                return null;
            }
            if (iv == null)
            {
                using (MD5 md5 = MD5.Create())
                {
                    iv = md5.ComputeHash(Encoding.UTF8.GetBytes("getCompressionQuality"));
                }
            }
            try
            {
                // The key comes from the wrapped resource's reported Name and Size, with
                // supportEncode false.
                using (Stream plainStream = Utility.GetPlainStream(cipherStream, GetKey(this.Name, this.Size, false), iv))
                {
                    // The whole plaintext is buffered in memory in 8 KB chunks and rewound, so
                    // callers get a seekable stream positioned at zero.
                    Stream memoryStream = new MemoryStream();
                    byte[] bytes = new byte[8192];
                    int n = 0;
                    while ((n = plainStream.Read(bytes, 0, bytes.Length)) > 0)
                    {
                        memoryStream.Write(bytes, 0, n);
                    }
                    memoryStream.Flush();
                    memoryStream.Position = 0;
                    return memoryStream;
                }
            }
            catch (IndexOutOfRangeException iore)
            {
                // Failures that surface as IndexOutOfRangeException are logged and turned into
                // null. AppShutdownException also yields null, and any other exception propagates.
                ErrorLog.Default.WriteError(iore, "Unable to decipher the encrypted stream!");
                return null;
            }
            catch (AppShutdownException)
            {
                return null;
            }
        }

        private static byte[] GetKey(string name, ulong size, bool supportEncode)
        {
            // Size is rounded up to a multiple of 16: 100 becomes 112, giving 7 blocks. An exact
            // multiple such as 96 stays at 6 blocks unless supportEncode adds one more block,
            // giving 7.
            if (size % 16 != 0)
            {
                size = size + 16 - (size % 16);
            }
            else if (supportEncode)
            {
                size += 16;
            }
            // The key material is the name, the literal 'long' and the block count. For example,
            // 'a.dat' with size 100 becomes 'a.datlong7', which MD5 hashes to a 16-byte key.
            string keyString = string.Format(
                    CultureInfo.InvariantCulture, "{0}long{1}", 
                    new object[] { name, (size / 16) });
            using (MD5 md5 = MD5.Create())
            {
                return md5.ComputeHash(Encoding.UTF8.GetBytes(keyString));
            }
        }

        #endregion Utility Methods
    }
}
