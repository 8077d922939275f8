using msclr.com;
using WIA;

namespace Solbenex.Components.Device
{
    /// <summary>
    /// Holds the WIA property storage of one device item, from which WiaDevice reads its identity
    /// strings.
    /// </summary>
    class WiaProperties
    {
        public WiaProperties(CComDispatchWrapper<IProperties> propertyStorage)
        {
			mPropertyStorage = propertyStorage;
        }

        /// <summary>
        /// Reads a property of the item as text, or returns the default when it cannot be read.
        /// </summary>
        public string Get(uint propertyId, string defaultValue)
        {
            object value;
            if (mPropertyStorage.GetProperty(propertyId, out value) == 0 && value != null)
            {
                return value.ToString();
            }
            return defaultValue;
        }

        #region Private Members
		private CComDispatchWrapper<IProperties>			mPropertyStorage;
        #endregion
    }
}
