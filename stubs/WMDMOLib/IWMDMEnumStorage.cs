// Stand-in for the WMDM COM interface IWMDMEnumStorage (an enumeration of the storages on a WMDM device),
// which WmdmStorageObjectEnumerator walks one storage at a time.
namespace WMDMOLib
{
    public interface IWMDMEnumStorage
    {
        /// <summary>
        /// Fetches up to celt storages; pceltFetched tells how many (0 at the end).
        /// </summary>
        void Next(uint celt, out IWMDMStorage ppStorage, out uint pceltFetched);

        /// <summary>
        /// Starts the enumeration again from the first storage.
        /// </summary>
        void Reset();
    }
}
