/*
 * Asks the top menu controller, taken from the injected container, to update a menu item. It
 * passes the command itself so the controller can read Enable and Target.
 */
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Command.Interfaces;
using LanviRo.Desktop.Controllers;
using LanviRo.Infrastructure;
using Solbenex.Components.Common;
using Solbenex.Repository;

namespace LanviRo.Desktop.Command
{
	internal class TopMenuEditCommand : CommandBase, ITopMenuEditCommand
	{
		private readonly bool enable;
		private readonly Target target;
		private readonly Model.Interfaces.IContainer container;
		private readonly TopMenuItem topMenuItem;
		
		public bool Enable { get { return enable; } }
		public Target Target { get { return target; } }
		
		/// <summary>
		/// Marks this constructor for Ninject injection; the container argument is what
		/// ExecuteCommand resolves the controller from.
		/// </summary>
		[Ninject.Core.Inject]
		public TopMenuEditCommand(Model.Interfaces.IContainer container, bool enable, Target target, TopMenuItem topMenuItem)
		{
			this.container = container;
			this.enable = enable;
			this.target = target;
			this.topMenuItem = topMenuItem;
		}

		protected override void ExecuteCommand()
		{
			var controller = container.Get<TopMenuController>();
			controller.SetMenuItem(this, topMenuItem);
		}
	}
}
