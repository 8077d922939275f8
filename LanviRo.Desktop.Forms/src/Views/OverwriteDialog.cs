using System.Windows.Forms;
using LanviRo.Desktop.Forms.Properties;
using LanviRo.Desktop.Interfaces;
using Solbenex.Components.Common;

namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// Asks whether a file that is already there is overwritten: Overwrite answers Yes, Skip
    /// answers No and Cancel answers Cancel. The question is shown in a light box on the user
    /// interface thread, so a worker may call it. It lives beside the desktop views, in the
    /// namespace of the other light-box dialogs.
    /// </summary>
    public class OverwriteDialog
    {
        private readonly string caption;

        public OverwriteDialog(string caption)
        {
            this.caption = caption;
        }

        public DialogResult ShowOverwriteDialog(string message)
        {
            TriState choice = TriState.Right;
            DTGlobals.Context.Send(delegate
                                       {
                                           var dialog = new ThreeButtonDialog
                                                            {
                                                                Title = caption,
                                                                Message = message,
                                                                ButtonLeft = Resources.OverwriteButtonLabel,
                                                                ButtonMiddle = Resources.SkipButtonLabel,
                                                                ButtonRight = Resources.CancelCaption
                                                            };
                                           var lightBox = new LightBox(DTInject.Kernel.Get<IMainFormView>());
                                           choice = lightBox.ShowLightBox(dialog, dialog.btnLeft, dialog.btnRight);
                                       }, null);
            switch (choice)
            {
                case TriState.Left:
                    return DialogResult.Yes;
                case TriState.Middle:
                    return DialogResult.No;
                default:
                    return DialogResult.Cancel;
            }
        }
    }
}
