/*
 * Carries media items, a recipient and a subject through the send command interface; running it
 * shows a fixed message box and uses none of these properties.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Solbenex.Components.Common;
using Solbenex.Repository;
using LanviRo.Infrastructure;

namespace LanviRo.Desktop.Command
{
    class SendCommand : CancelableCommandBase, ISendCommand
    {
        public IList<IMedia> MediaItems { get; set; }

        public string SendTo { get; set; }
        public string Subject { get; set; }

        protected override void ExecuteCommand()
        {
            MessageBox.Show("Send command not currently working");
        }
    }
}
