using System;

namespace LanviRo.Desktop.Interfaces
{
    /// <summary>
    /// Asks the user whether to keep an unidentified phone as a generic device or to pick its
    /// brand and model.
    /// </summary>
    public interface IGenericDeviceConfirmationView
    {
        event EventHandler KeepGeneric;

        event EventHandler<BrandEventArgs> SelectPhone;
    }
}
