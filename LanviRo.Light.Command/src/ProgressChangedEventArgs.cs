/*
 * Carries a whole download percentage, capped at 100 by UpdateAppCommand.
 */
using System;

namespace LanviRo.Light.Command
{
	public class ProgressChangedEventArgs : EventArgs
	{
		public int Progress { get; private set; }
		
		public ProgressChangedEventArgs (int progress)
		{
			Progress = progress;
		}
	}
}
