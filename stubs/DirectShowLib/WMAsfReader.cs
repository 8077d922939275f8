// Stands in for DirectShowLib's WMAsfReader (the Windows Media ASF source filter; not served on NuGet). The
// Windows Media format runtime can't be had here, so loading a file is not implemented and the filter has no pins.
using System;

namespace DirectShowLib
{
    public class WMAsfReader : IBaseFilter, IFileSourceFilter
    {
        private const int E_NOTIMPL = unchecked((int)0x80004001);

        public int EnumPins(out IEnumPins ppEnum)
        {
            ppEnum = null;
            return E_NOTIMPL;
        }

        public int Load(string pszFileName, AMMediaType pmt)
        {
            return E_NOTIMPL;
        }
    }
}
