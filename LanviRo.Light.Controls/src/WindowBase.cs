using System.Windows;
using System.Windows.Input;

namespace LanviRo.Light.Controls
{
    /// <summary>
    /// Base of the program's windows, with the attached properties their XAML binds to the view models: the
    /// command a drop on the window runs, and whether the window is visible.
    /// </summary>
    public class WindowBase : Window
    {
        public static readonly DependencyProperty DropCommandProperty =
            DependencyProperty.RegisterAttached("DropCommand", typeof(ICommand), typeof(WindowBase), new PropertyMetadata(null));

        public static readonly DependencyProperty IsWindowVisibleProperty =
            DependencyProperty.RegisterAttached("IsWindowVisible", typeof(bool), typeof(WindowBase),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// How the window sizes itself to its content. WPF drops SizeToContent once the window is sized by
        /// hand, so a new DataContext restores it and the window fits the page it now shows.
        /// </summary>
        protected SizeToContent currentSizingMode = SizeToContent.Manual;

        public WindowBase()
        {
            DataContextChanged += (sender, e) => SizeToContent = currentSizingMode;
        }

        public static ICommand GetDropCommand(DependencyObject target)
        {
            return (ICommand)target.GetValue(DropCommandProperty);
        }

        public static void SetDropCommand(DependencyObject target, ICommand value)
        {
            target.SetValue(DropCommandProperty, value);
        }

        public static bool GetIsWindowVisible(DependencyObject target)
        {
            return (bool)target.GetValue(IsWindowVisibleProperty);
        }

        public static void SetIsWindowVisible(DependencyObject target, bool value)
        {
            target.SetValue(IsWindowVisibleProperty, value);
        }
    }
}
