/*
 * Registers mediaLoadEventHandler with the device behind a sidebar item, for the media type that
 * the item's node maps to. The item's Data must be an IDevice, otherwise InvalidOperationException
 * is thrown. A cancel during registration ends quietly, and an IOException is logged instead of
 * propagating.
 */
using System;
using System.IO;
using LanviRo.Desktop.Interfaces;
using LanviRo.Infrastructure;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;

namespace LanviRo.Desktop.Command
{
	public class DeviceMediaLoadCommand : CancelableCommandBase
	{
		private readonly ISidebarLibraryItem currentItem;
		private readonly EventHandler mediaLoadEventHandler;

		public DeviceMediaLoadCommand(ISidebarLibraryItem currentItem, EventHandler mediaLoadEventHandler)
		{
			this.currentItem = currentItem;
			this.mediaLoadEventHandler = mediaLoadEventHandler;
		}

		protected override void ExecuteCommand()
		{
			var device = currentItem.Data as IDevice;
			if ( device == null )
				throw new InvalidOperationException("currentItem.Data must be IDevice");

			try
			{
				device.RegisterForEvents(mediaLoadEventHandler, currentItem.MediaTypeFromNodeType(), true);
			}
			catch ( CancelException ) { }
			catch ( IOException ex )
			{
				DTInject.Kernel.Get<IErrorLog>().WriteError(ex, "LanviRo.Desktop.Command.LibraryItemsLoadCommand.LoadMedia()");
			}
		}
	}
}
