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

        #region Private Members
		private CComDispatchWrapper<IProperties>			mPropertyStorage;
        #endregion
    }
}
