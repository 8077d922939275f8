/*
 * Shows a "Sync Done!" or "Sync Failed!" bubble for one device. Clicking its title or link opens
 * that device's sync view on the general tab and shows the main form. The view manager, device
 * controller and main form are resolved from the DTInject kernel at construction. Both Show
 * methods remember the device for later clicks and marshal ShowNotifier onto the main form's
 * thread through BeginInvoke.
 */
using System;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Views;
using LanviRo.Model.Interfaces;
using System.Windows.Forms;

using Solbenex.Components.Common;
using DTInject = Solbenex.Components.Common.DTInject;
namespace LanviRo.Desktop.Controllers
{
  public class SyncNotifierController : TaskbarNotifierController
  {
    /// <summary>
    /// Set by ShowSyncCompleted or ShowSyncError and read when the user clicks the bubble.
    /// </summary>
    private IDevice syncDevice;
    private readonly IViewManager viewManager;
    private readonly SyncDeviceController deviceController;
    private readonly UserControl mainForm;

    public SyncNotifierController()
    {
      viewManager = DTInject.Kernel.Get < IViewManager>();
      deviceController = DTInject.Kernel.Get<SyncDeviceController>();
      // Serves both as the control whose BeginInvoke marshals work to the UI thread and, cast
      // back, as the form to show; `as` leaves it null if the view is not a UserControl.
      mainForm = DTInject.Kernel.Get<IMainFormView>() as UserControl;
    }

    protected override void OnTitleClick(object sender, EventArgs e)
    {
      OpenDeviceView();
    }

    protected override void OnLinkClick(object sender, EventArgs e)
    {
      OpenDeviceView();
    }

    private void OpenDeviceView()
    {
      deviceController.ShowGeneralTab();
      viewManager.ShowSyncView(new DeviceEventArgs(syncDevice));
      ((IMainFormView)mainForm).Show();
    }

    public void ShowSyncCompleted(IDevice device, int skipCount)
    {
      syncDevice = device;
      string text = null;
      // A count of 1 gives "Skipped 1 file" and a count of 3 gives "Skipped 3 files"; zero or a
      // negative count leaves text null.
      if (skipCount == 1)
        text = string.Format(System.Globalization.CultureInfo.CurrentUICulture, "Skipped {0} file", skipCount);
      else if (skipCount > 1)
        text = string.Format(System.Globalization.CultureInfo.CurrentUICulture, "Skipped {0} files", skipCount);

      // The argument order matches ShowNotifier: the device name as title, the status as message,
      // and the skip text as link.
      mainForm.BeginInvoke(new ShowNotifierHandler(ShowNotifier), syncDevice.Name, "Sync Done!", text);
    }

    public void ShowSyncError(IDevice device)
    {
      syncDevice = device;
      mainForm.BeginInvoke(new ShowNotifierHandler(ShowNotifier), syncDevice.Name, "Sync Failed!", string.Empty);
    }

  }
}
