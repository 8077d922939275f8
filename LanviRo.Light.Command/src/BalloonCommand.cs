/*
 * Abstract ICommand base that keeps a callback taking two strings, passed in at construction, so
 * subclasses implementing Execute can call showBalloon.
 */
using System;
using System.Windows.Input;
using System.Windows.Threading;

namespace LanviRo.Light.Command
{
    public abstract class BalloonCommand: ICommand
    {
        protected Action<string,string> showBalloon;

        public BalloonCommand(Action<string,string> showBalloon)
        {
            this.showBalloon = showBalloon;
        }
        public abstract void Execute(object parameter);
        public bool CanExecute(object parameter)
        {
            throw new NotSupportedException();
        }

        public event EventHandler CanExecuteChanged;
    }
}
