/*
 * Two WPF commands that open a web address in the default browser. Each launch is queued on a
 * thread-pool worker, so Execute returns without waiting for the browser. One command opens a
 * fixed or per-call address. The other appends an optional string suffix to a base address read
 * from resources.
 */
using System;
using Solbenex.Components.Common;
using System.Windows.Input;
using System.Threading;
using LanviRo.Light.Command.Properties;

namespace LanviRo.Light.Command
{
    public class NavigateUrlCommand : ICommand
    {
        private string url;

        public NavigateUrlCommand()
        {
        }

        public NavigateUrlCommand(string url)
        {
            this.url = url;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // A non-null parameter must be a string, and it replaces the address given at
            // construction. With no parameter, the stored address is used, which is null after the
            // parameterless constructor.
            var currentUrl = url;
            if (parameter != null)
            {
                currentUrl = (string)parameter;
            }
            ThreadPool.QueueUserWorkItem((state) =>
            {
                CommonFunctions.OpenBrowser(currentUrl);
            });
        }
    }

    public class NavigateFaqUrlCommand : ICommand
    {
        private string url;
        public NavigateFaqUrlCommand()
        {
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            var currentUrl = Resources.FaqBaseUrl;
            // Only a string parameter is appended, with no separator added: a base of "x/" and a
            // parameter "sync" opens "x/sync". A parameter of any other type is ignored, and the
            // bare base address opens.
            if (parameter != null && parameter is String)
            {
                currentUrl += (String)parameter;
            }
            ThreadPool.QueueUserWorkItem((state) =>
            {
                CommonFunctions.OpenBrowser(currentUrl);
            });
        }
    }
}
