// Stand-in for the CComDispatchWrapper<T> dispatch helper of the C++/CLI COM helpers (msclr::com), in which
// WiaProperties keeps a WIA property storage and reads properties from it by id. No WIA device can be had
// here, so the wrapper never holds a dispatch interface and no property can be read.
namespace msclr.com
{
    public struct CComDispatchWrapper<T>
    {
        /// <summary>E_POINTER: the wrapper holds no interface.</summary>
        private const int E_POINTER = unchecked((int)0x80004003);

        /// <summary>
        /// Reads the property with the given id; returns 0 (S_OK) with its value, or an error
        /// HRESULT with a null value.
        /// </summary>
        public int GetProperty(uint propertyId, out object value)
        {
            value = null;
            return E_POINTER;
        }
    }
}
