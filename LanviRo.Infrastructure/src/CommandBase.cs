/*
 * Runs the subclass's ExecuteCommand outside the lock, setting Status to Executing before and
 * Completed after. An exception leaves Status at Executing.
 */
namespace LanviRo.Infrastructure
{
	public abstract class CommandBase : ICommand
	{
		private readonly object syncObject = new object();
		public Status Status { get; private set; }

		protected CommandBase()
		{
		}

		#region ICommand Members

		public void Execute()
		{
			lock (syncObject)
			{
				Status = Status.Executing;
			}

			ExecuteCommand();
			lock (syncObject)
			{
				Status = Status.Completed;
			}
		}

		#endregion

		protected abstract void ExecuteCommand();
	}
}
