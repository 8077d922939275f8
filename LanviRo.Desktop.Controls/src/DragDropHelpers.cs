using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// Starts drags that carry named data items and a picture of what is dragged. The picture is
    /// kept with the data (format DragSourceHelper.DragImageFormat) for drop targets that show it.
    /// </summary>
    public static class DragSourceHelper
    {
        public const string DragImageFormat = "LanviRo.DragImage";

        /// <summary>
        /// Runs the drag and returns when it has ended, with the effect the target chose.
        /// </summary>
        public static DragDropEffects DoDragDrop(Control control, Image dragImage, Point cursorOffset, DragDropEffects allowedEffects,
            params KeyValuePair<string, object>[] data)
        {
            var dataObject = new DataObject();
            foreach (KeyValuePair<string, object> item in data)
                dataObject.SetData(item.Key, item.Value);
            if (dragImage != null)
                dataObject.SetData(DragImageFormat, new DragImage(dragImage, cursorOffset));
            return control.DoDragDrop(dataObject, allowedEffects);
        }
    }

    /// <summary>
    /// The picture of a drag and where the cursor holds it.
    /// </summary>
    public class DragImage
    {
        public Image Image { get; private set; }
        public Point CursorOffset { get; private set; }

        public DragImage(Image image, Point cursorOffset)
        {
            Image = image;
            CursorOffset = cursorOffset;
        }
    }

    /// <summary>
    /// Tells the drop-target side of a drag where it is: the control it is over, the data, the
    /// cursor position, the effect and a description ("Add 3 items to ..."). The state is kept
    /// while the drag is over a target, for drawing drag feedback.
    /// </summary>
    public static class DropTargetHelper
    {
        public static Control Target { get; private set; }
        public static IDataObject Data { get; private set; }
        public static Point Location { get; private set; }
        public static DragDropEffects Effect { get; private set; }
        public static string Description { get; private set; }

        public static void DragEnter(Control target, IDataObject data, Point cursor, DragDropEffects effect)
        {
            DragEnter(target, data, cursor, effect, null, null);
        }

        /// <summary>
        /// The description is the message with the insert put in for "%1".
        /// </summary>
        public static void DragEnter(Control target, IDataObject data, Point cursor, DragDropEffects effect, string descriptionMessage, string descriptionInsert)
        {
            Target = target;
            Data = data;
            Location = cursor;
            Effect = effect;
            Description = descriptionMessage == null ? null : descriptionMessage.Replace("%1", descriptionInsert ?? string.Empty);
        }

        public static void DragOver(Point cursor, DragDropEffects effect)
        {
            Location = cursor;
            Effect = effect;
        }

        public static void DragLeave(Control target)
        {
            Clear();
        }

        public static void Drop(IDataObject data, Point cursor, DragDropEffects effect)
        {
            Clear();
        }

        private static void Clear()
        {
            Target = null;
            Data = null;
            Effect = DragDropEffects.None;
            Description = null;
        }
    }
}
