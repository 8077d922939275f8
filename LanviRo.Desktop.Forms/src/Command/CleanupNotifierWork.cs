/*
 * Stores a message at construction and later hands it to a cleanup dialog's deleting display on
 * notification.
 */
using LanviRo.Desktop.Views;
namespace LanviRo.Desktop.Command
{
    class CleanupNotifierWork
    {
        private readonly string message;


        public CleanupNotifierWork(string message)
        {
            this.message = message;
        }
        /// <summary>
        /// The dialog is passed per call, not stored.
        /// </summary>
        public void DoNotify(CleanupLibraryDialog cleanupMediaDialog)
        {
            cleanupMediaDialog.ShowDeleting(this.message);
        }
    }
}
