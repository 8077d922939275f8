/*
 * Shows a string parameter as a balloon with the default title via the base callback; a null or
 * non-string parameter throws ArgumentException.
 */
using System;
using System.Windows.Threading;
using LanviRo.Light.Command.Properties;

namespace LanviRo.Light.Command
{
	public class BalloonErrorCommand : BalloonCommand
	{
		public BalloonErrorCommand (Action<string, string> showError) : base (showError)
		{
		}
		
		public override void Execute (object parameter)
		{
			string message = parameter as string;
			if (message == null) {
				throw new ArgumentException();
			}
			showBalloon (Resources.DefaultBalloonTitle, message);
		}
	}
}
