using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// Drop feedback kept on the data of a drag: what a drop would do, as shown next to the
    /// dragged picture ("Add to Library").
    /// </summary>
    public static class SwfDataObjectExtensions
    {
        public const string DropDescriptionFormat = "LanviRo.DropDescription";

        /// <summary>
        /// Records the effect and the description, the message with the insert put in for "%1".
        /// Data from another program may refuse to be written; it then shows no description.
        /// </summary>
        public static void SetDropDescription(this IDataObject data, DragDropEffects effect, string message, string insert)
        {
            if (data == null)
                throw new ArgumentNullException("data");

            string description = message == null ? null : message.Replace("%1", insert ?? string.Empty);
            try
            {
                data.SetData(DropDescriptionFormat, new DropDescription(effect, description));
            }
            catch (ExternalException)
            {
            }
            catch (NotSupportedException)
            {
            }
        }
    }

    /// <summary>
    /// What a drop would do and the text that says it.
    /// </summary>
    [Serializable]
    public class DropDescription
    {
        public DropDescription(DragDropEffects effect, string description)
        {
            Effect = effect;
            Description = description;
        }

        public DragDropEffects Effect { get; private set; }

        public string Description { get; private set; }
    }
}
