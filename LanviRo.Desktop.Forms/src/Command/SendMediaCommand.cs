/*
 * Passes the media items to the kernel's send controller and starts it; this command derives from
 * the non-cancelable CommandBase.
 */
using System.Collections.Generic;
using Solbenex.Components.Common;
using Solbenex.Repository;
using LanviRo.Desktop.Controllers;
using LanviRo.Infrastructure;

namespace LanviRo.Desktop.Command
{
	internal class SendMediaCommand : CommandBase, ISendMediaCommand
	{
		public IEnumerable<IMedia> MediaItems { get; set; }
		protected override void ExecuteCommand()
		{
			SendController controller = DTInject.Kernel.Get<SendController>();
			controller.MediaItems = MediaItems;
			controller.Start();
        }
	}
}
