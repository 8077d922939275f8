// Stands in for the Windows API Code Pack's CommonFileDialog and CommonOpenFileDialog (the Windows common item
// dialog; not served). The Windows dialog can't be had here, so ShowDialog opens a Windows Forms window that
// holds the chosen path, a Browse button handing on to the framework's folder or file dialog, the custom
// controls, and OK/Cancel. OK raises FileOk, whose handler may cancel it to keep the window open.
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Microsoft.WindowsAPICodePack.Dialogs.Controls;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2
    }

    public abstract class CommonFileDialog
    {
        private readonly CommonFileDialogControlCollection<CommonFileDialogControl> controls =
            new CommonFileDialogControlCollection<CommonFileDialogControl>();

        public string Title { get; set; }

        /// <summary>
        /// When set, OK is refused until the chosen path exists.
        /// </summary>
        public bool EnsureFileExists { get; set; }

        /// <summary>
        /// The chosen path after an OK result.
        /// </summary>
        public string FileName { get; private set; }

        public CommonFileDialogControlCollection<CommonFileDialogControl> Controls
        {
            get { return controls; }
        }

        /// <summary>
        /// Raised when the user presses OK; setting Cancel keeps the dialog open.
        /// </summary>
        public event CancelEventHandler FileOk;

        protected abstract bool PicksFolders { get; }

        public CommonFileDialogResult ShowDialog()
        {
            using (DialogForm form = new DialogForm(this))
            {
                if (form.ShowDialog() != DialogResult.OK)
                {
                    return CommonFileDialogResult.Cancel;
                }
                FileName = form.ChosenPath;
                return CommonFileDialogResult.Ok;
            }
        }

        private bool PathExists(string path)
        {
            return PicksFolders ? Directory.Exists(path) : File.Exists(path);
        }

        /// <summary>
        /// The window ShowDialog opens: path, Browse, the custom controls top to bottom, then OK and Cancel.
        /// </summary>
        private sealed class DialogForm : Form
        {
            private readonly CommonFileDialog dialog;
            private readonly TextBox pathBox = new TextBox();

            public DialogForm(CommonFileDialog dialog)
            {
                this.dialog = dialog;
                Text = dialog.Title ?? string.Empty;
                FormBorderStyle = FormBorderStyle.FixedDialog;
                MinimizeBox = false;
                MaximizeBox = false;
                ShowInTaskbar = false;
                StartPosition = FormStartPosition.CenterScreen;
                AutoSize = true;
                AutoSizeMode = AutoSizeMode.GrowAndShrink;

                FlowLayoutPanel layout = new FlowLayoutPanel
                {
                    FlowDirection = FlowDirection.TopDown,
                    AutoSize = true,
                    Padding = new Padding(8),
                    WrapContents = false
                };

                FlowLayoutPanel pathRow = new FlowLayoutPanel { AutoSize = true, WrapContents = false };
                pathBox.Width = 320;
                Button browse = new Button { Text = "Browse...", AutoSize = true };
                browse.Click += OnBrowse;
                pathRow.Controls.Add(pathBox);
                pathRow.Controls.Add(browse);
                layout.Controls.Add(pathRow);

                foreach (CommonFileDialogControl control in dialog.Controls)
                {
                    layout.Controls.Add(CreateControl(control));
                }

                FlowLayoutPanel buttons = new FlowLayoutPanel { AutoSize = true, WrapContents = false };
                Button ok = new Button { Text = "OK" };
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                ok.Click += OnOk;
                buttons.Controls.Add(ok);
                buttons.Controls.Add(cancel);
                layout.Controls.Add(buttons);

                Controls.Add(layout);
                AcceptButton = ok;
                CancelButton = cancel;
            }

            public string ChosenPath
            {
                get { return pathBox.Text.Trim(); }
            }

            private static Control CreateControl(CommonFileDialogControl control)
            {
                CommonFileDialogCheckBox checkBox = control as CommonFileDialogCheckBox;
                if (checkBox != null)
                {
                    CheckBox box = new CheckBox { Text = checkBox.Text, Checked = checkBox.IsChecked, AutoSize = true };
                    box.CheckedChanged += delegate { checkBox.IsChecked = box.Checked; };
                    return box;
                }
                CommonFileDialogGroupBox groupBox = control as CommonFileDialogGroupBox;
                if (groupBox != null)
                {
                    GroupBox group = new GroupBox { Text = groupBox.Text, AutoSize = true };
                    FlowLayoutPanel items = new FlowLayoutPanel
                    {
                        FlowDirection = FlowDirection.TopDown,
                        AutoSize = true,
                        Dock = DockStyle.Fill,
                        WrapContents = false
                    };
                    foreach (CommonFileDialogControl item in groupBox.Items)
                    {
                        items.Controls.Add(CreateControl(item));
                    }
                    group.Controls.Add(items);
                    return group;
                }
                // A separator, or any control without its own look, is a thin etched line.
                return new Label { BorderStyle = BorderStyle.Fixed3D, Height = 2, Width = 400, Text = control.Text };
            }

            private void OnBrowse(object sender, EventArgs e)
            {
                if (dialog.PicksFolders)
                {
                    using (FolderBrowserDialog browser = new FolderBrowserDialog())
                    {
                        browser.Description = dialog.Title ?? string.Empty;
                        browser.SelectedPath = ChosenPath;
                        if (browser.ShowDialog(this) == DialogResult.OK)
                        {
                            pathBox.Text = browser.SelectedPath;
                        }
                    }
                }
                else
                {
                    using (OpenFileDialog browser = new OpenFileDialog())
                    {
                        browser.Title = dialog.Title ?? string.Empty;
                        browser.CheckFileExists = dialog.EnsureFileExists;
                        if (browser.ShowDialog(this) == DialogResult.OK)
                        {
                            pathBox.Text = browser.FileName;
                        }
                    }
                }
            }

            private void OnOk(object sender, EventArgs e)
            {
                if (ChosenPath.Length == 0 || (dialog.EnsureFileExists && !dialog.PathExists(ChosenPath)))
                {
                    pathBox.Focus();
                    return;
                }
                CancelEventArgs args = new CancelEventArgs();
                CancelEventHandler handler = dialog.FileOk;
                if (handler != null)
                {
                    handler(dialog, args);
                }
                if (!args.Cancel)
                {
                    DialogResult = DialogResult.OK;
                }
            }
        }
    }

    public class CommonOpenFileDialog : CommonFileDialog
    {
        /// <summary>
        /// Picks a folder instead of a file.
        /// </summary>
        public bool IsFolderPicker { get; set; }

        /// <summary>
        /// Kept for the callers; this stand-in always picks a single item.
        /// </summary>
        public bool Multiselect { get; set; }

        protected override bool PicksFolders
        {
            get { return IsFolderPicker; }
        }
    }
}
