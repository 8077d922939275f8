/*
 * Execute forwards the title and message from a BalloonEventArgs to the inherited showBalloon; any
 * other parameter, null included, throws ArgumentException.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace LanviRo.Light.Command
{
    public class DeviceBalloonCommand : BalloonCommand
    {
        public DeviceBalloonCommand(Action<string, string> showTip) : base(showTip) { }

        public override void Execute(object parameter)
        {
            var e = parameter as BalloonEventArgs;
            if (e == null)
            {
                throw new ArgumentException();
            }

            showBalloon(e.Title, e.Message);
        }
    }

    /// <summary>
    /// Title and Message are set only by the constructor and are read-only to callers.
    /// </summary>
    public class BalloonEventArgs : System.EventArgs
    {
        public string Title { get; private set; }
        public string Message { get; private set; }
        public BalloonEventArgs(string title, string message)
        {
            Title = title;
            Message = message;
        }
    }
}
