/*
 * Abstract ICommand base bound to a Dispatcher: Post runs an action at once on the dispatcher's
 * thread, otherwise queues it asynchronously at Normal priority.
 */
using System;
using System.Windows.Input;
using System.Windows.Threading;

namespace LanviRo.Light.Command {
	public abstract class DtBaseCommand : ICommand {
		protected Dispatcher dispatcher;

		protected void Post(Action del)
		{
			if(dispatcher.CheckAccess() == false)
				dispatcher.BeginInvoke(DispatcherPriority.Normal, del);
			else
				del();
		}

		public DtBaseCommand(Dispatcher dispatcher)
		{
			this.dispatcher = dispatcher;
		}

		public abstract void Execute(object parameter);
		public virtual bool CanExecute(object parameter)
		{
			return true;
		}

		public event EventHandler CanExecuteChanged;
		/// <summary>
		/// Going through Post lets subclasses call this from any thread while handlers run on the
		/// dispatcher thread.
		/// </summary>
		protected void FireCanExecuteChanged()
		{
			Post(() => {
				if(CanExecuteChanged != null)
					CanExecuteChanged(this, EventArgs.Empty);
			});
		}
	}
}
