// Stands in for ExpTreeLib's CShItem (an item of the Windows shell namespace; not served). Here an item is a
// file-system path; a shell folder with no file-system path, such as Network, is an item with an empty path.
using System;

namespace ExpTreeLib
{
    public class CShItem : IDisposable
    {
        public CShItem(string path)
        {
            Path = path ?? string.Empty;
        }

        /// <summary>
        /// The item's file-system path; empty for a shell folder that has none.
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// The item for a special folder. None of the folders the code asks for has a file-system path here.
        /// </summary>
        public static CShItem GetCShItem(ShellDll.CSIDL csidl)
        {
            return new CShItem(string.Empty);
        }

        /// <summary>
        /// The item holds no shell resources here, so there is nothing to free.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
