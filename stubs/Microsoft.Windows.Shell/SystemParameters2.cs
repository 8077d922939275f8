// Stand-in for Microsoft.Windows.Shell.SystemParameters2 of the WPF Shell Integration Library: the window metrics
// its callers read, handed on to System.Windows.SystemParameters, where WPF 4.5 keeps them.
using System.Windows;

namespace Microsoft.Windows.Shell
{
    public class SystemParameters2
    {
        private static readonly SystemParameters2 current = new SystemParameters2();

        private SystemParameters2()
        {
        }

        public static SystemParameters2 Current
        {
            get { return current; }
        }

        public Thickness WindowResizeBorderThickness
        {
            get { return SystemParameters.WindowResizeBorderThickness; }
        }
    }
}
