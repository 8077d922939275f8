// Stands in for the Windows API Code Pack's common-file-dialog custom controls (not served): the check box,
// group box and separator the code adds to a dialog, and the collection that finds them by name.
using System;
using System.Collections.ObjectModel;

namespace Microsoft.WindowsAPICodePack.Dialogs.Controls
{
    public abstract class CommonFileDialogControl
    {
        protected CommonFileDialogControl(string name, string text)
        {
            Name = name ?? string.Empty;
            Text = text ?? string.Empty;
        }

        public string Name { get; private set; }

        public string Text { get; set; }
    }

    public class CommonFileDialogCheckBox : CommonFileDialogControl
    {
        public CommonFileDialogCheckBox(string name, string text, bool isChecked)
            : base(name, text)
        {
            IsChecked = isChecked;
        }

        /// <summary>
        /// Follows the box while the dialog is open, so a FileOk handler reads what the user ticked.
        /// </summary>
        public bool IsChecked { get; set; }
    }

    public class CommonFileDialogGroupBox : CommonFileDialogControl
    {
        private readonly Collection<CommonFileDialogControl> items = new Collection<CommonFileDialogControl>();

        public CommonFileDialogGroupBox(string text)
            : base(string.Empty, text)
        {
        }

        public Collection<CommonFileDialogControl> Items
        {
            get { return items; }
        }
    }

    public class CommonFileDialogSeparator : CommonFileDialogControl
    {
        public CommonFileDialogSeparator()
            : base(string.Empty, string.Empty)
        {
        }
    }

    public class CommonFileDialogControlCollection<T> : Collection<T> where T : CommonFileDialogControl
    {
        /// <summary>
        /// The control of that name, looked for among the dialog's controls and the items of its group
        /// boxes; null when there is none.
        /// </summary>
        public T this[string name]
        {
            get { return (T)Find(this, name); }
        }

        private static CommonFileDialogControl Find(System.Collections.Generic.IEnumerable<CommonFileDialogControl> controls, string name)
        {
            foreach (CommonFileDialogControl control in controls)
            {
                if (string.Equals(control.Name, name, StringComparison.Ordinal) && !string.IsNullOrEmpty(name))
                {
                    return control;
                }
                CommonFileDialogGroupBox groupBox = control as CommonFileDialogGroupBox;
                if (groupBox != null)
                {
                    CommonFileDialogControl found = Find(groupBox.Items, name);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }
    }
}
