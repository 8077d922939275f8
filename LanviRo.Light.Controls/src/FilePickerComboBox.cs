/*
 * A combo box whose PickCommand opens a Windows Forms folder browser owned by the hosting WPF
 * window, then forwards the chosen folder path to PathSelectedCommand. The constructor installs
 * PickCommand as a RelayCommand whose string parameter becomes the dialog's description.
 * ChooseDirectory returns null unless the user confirms with OK, and a null or empty path is not
 * forwarded. GetIWin32Window wraps the window's HWND in the small OldWindow adapter so the Forms
 * dialog can take it as its owner.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using GalaSoft.MvvmLight.Command;

namespace LanviRo.Light.Controls
{
    public class FilePickerComboBox : System.Windows.Controls.ComboBox
    {
        /// <summary>
        /// Adapter exposing a raw window handle through the IWin32Window interface, which
        /// FolderBrowserDialog.ShowDialog accepts as the owner.
        /// </summary>
        private class OldWindow : System.Windows.Forms.IWin32Window
        {
            private readonly IntPtr _handle;
            public OldWindow(IntPtr handle)
            {
                _handle = handle;
            }

            #region IWin32Window Members

            IntPtr System.Windows.Forms.IWin32Window.Handle
            {
                get { return _handle; }
            }

            #endregion
        }

        const string PickCommandPropertyName = "PickCommand";
        const string PathSelectedCommandPropertyName = "PathSelectedCommand";
        const string DialogCaptionPropertyName = "DialogCaption";
        
        /// <summary>
        /// Default metadata is null, but each instance receives a local value in its constructor,
        /// which outranks style setters in WPF value precedence.
        /// </summary>
        public static readonly DependencyProperty PickCommandProperty = 
            DependencyProperty.Register(
            PickCommandPropertyName,
            typeof(ICommand),
            typeof(FilePickerComboBox),
            new FrameworkPropertyMetadata(default(ICommand), FrameworkPropertyMetadataOptions.None, PickCommandChanged));

        /// <summary>
        /// Receives the selected folder path as its Execute parameter; if it is left null, a
        /// completed pick has no further effect.
        /// </summary>
        public static readonly DependencyProperty PathSelectedCommandProperty =
            DependencyProperty.Register(
            PathSelectedCommandPropertyName,
            typeof(ICommand),
            typeof(FilePickerComboBox),
            new FrameworkPropertyMetadata(default(ICommand), FrameworkPropertyMetadataOptions.None, PathSelectedCommandChanged));

        public static readonly DependencyProperty DialogCaptionProperty = 
            DependencyProperty.Register(
            DialogCaptionPropertyName, 
            typeof(string), 
            typeof(FilePickerComboBox), 
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.None, DialogCaptionChanged));

        static void PickCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        static void PathSelectedCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        static void DialogCaptionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        static FilePickerComboBox()
        {
            // Makes WPF look up the default style keyed by this type instead of reusing the plain
            // ComboBox style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FilePickerComboBox), new FrameworkPropertyMetadata(typeof(FilePickerComboBox)));
        }

        public FilePickerComboBox()
        {
            // The caption comes from the command parameter, so whatever is bound as
            // CommandParameter is shown as the dialog description.
            PickCommand = new RelayCommand<string>(
                (caption) =>
                    {
                        var path = ChooseDirectory(caption);
                        // ChooseDirectory gives null on cancel, and an empty path is skipped as
                        // well, so PathSelectedCommand only ever sees a non-empty path.
                        if (!string.IsNullOrEmpty(path))
                        {
                            if (PathSelectedCommand != null)
                            {
                                PathSelectedCommand.Execute(path);
                            }
                        }
                    }
                );
        }

        string ChooseDirectory(string caption)
        {
            var fileBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            fileBrowserDialog.Description = caption;
            // The dialog is shown modal to the window that contains this control.
            var window = Window.GetWindow(this);
            var result = fileBrowserDialog.ShowDialog(GetIWin32Window(window));
            // Cancel or any other non-OK result yields null rather than a path.
            if (result != System.Windows.Forms.DialogResult.OK)
            {
                return null;
            }

            return fileBrowserDialog.SelectedPath;
        }

        static System.Windows.Forms.IWin32Window GetIWin32Window(Visual visual)
        {
            // Requires the control to sit in a window presented through an HwndSource, because
            // source.Handle is read without a check.
            var source = PresentationSource.FromVisual(visual) as HwndSource;
            System.Windows.Forms.IWin32Window win = new OldWindow(source.Handle);
            return win;
        }

        public ICommand PickCommand
        {
            get { return (ICommand)GetValue(PickCommandProperty); }
            set { SetValue(PickCommandProperty, value); }
        }

        public ICommand PathSelectedCommand
        {
            get { return (ICommand)GetValue(PathSelectedCommandProperty); }
            set { SetValue(PathSelectedCommandProperty, value); }
        }

        public string DialogCaption
        {
            get { return (string)GetValue(DialogCaptionProperty); }
            set { SetValue(DialogCaptionProperty, value); }
        }
    }
}
