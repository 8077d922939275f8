/*
 * Counts how many changes a sync reported as succeeded or failed. It adds up the catalog, playlist
 * and podcast change sets on both the desktop and the device side. Each change set contributes its
 * insertion, deletion and modification counts, and the error total also includes media reported as
 * out of space. A null result gives 0 for both totals.
 */
using Solbenex.Repository;
using Solbenex.SyncEngine;

namespace LanviRo.Model.Implementation
{
    public static class SyncResultUtil
    {
        public static int SyncResultSuccessCount(SyncResult syncResult)
        {
            int returner = 0;
            if (syncResult != null)
            {
                // The first assignment starts the total, and the five lines below add to it,
                // covering six change sets in all.
                returner  = ChangeSetSuccessCount(syncResult.Successes.DesktopSuccesses.CatalogSuccesses);
                returner += ChangeSetSuccessCount(syncResult.Successes.DesktopSuccesses.PlaylistSuccesses);
                returner += ChangeSetSuccessCount(syncResult.Successes.DesktopSuccesses.PodcastSuccesses);

                returner += ChangeSetSuccessCount(syncResult.Successes.DeviceSuccesses.CatalogSuccesses);
                returner += ChangeSetSuccessCount(syncResult.Successes.DeviceSuccesses.PlaylistSuccesses);
                returner += ChangeSetSuccessCount(syncResult.Successes.DeviceSuccesses.PodcastSuccesses);
            }
            return returner;
        }

        private static int ChangeSetSuccessCount<T>(SyncResult.ChangeSetSuccesses<T> changeSetSuccesses)
        {
            // For example, 2 insertions, 1 deletion and 0 modifications give 3.
            int returner = changeSetSuccesses.InsertionSuccesses.Count;
            returner += changeSetSuccesses.DeletionSuccesses.Count;
            returner += changeSetSuccesses.ModificationSuccesses.Count;
            return returner;
        }

        public static int SyncResultErrorCount(SyncResult syncResult)
        {
            int returner = 0;
            // A null result counts as zero errors instead of being dereferenced.
            if (syncResult != null)
            {
                returner  = ChangeSetErrorCount(syncResult.Errors.DesktopErrors.CatalogErrors);
                returner += ChangeSetErrorCount(syncResult.Errors.DesktopErrors.PlaylistErrors);
                returner += ChangeSetErrorCount(syncResult.Errors.DesktopErrors.PodcastErrors);

                returner += ChangeSetErrorCount(syncResult.Errors.DeviceErrors.CatalogErrors);
                returner += ChangeSetErrorCount(syncResult.Errors.DeviceErrors.PlaylistErrors);
                returner += ChangeSetErrorCount(syncResult.Errors.DeviceErrors.PodcastErrors);
            }
            return returner;
        }

        public static int ChangeSetErrorCount<T>(SyncResult.ChangeSetErrors<T> changeSetErrors)
        {
            int returner = changeSetErrors.InsertionErrors.Count;
            returner += changeSetErrors.DeletionErrors.Count;
            returner += changeSetErrors.ModificationErrors.Count;
            // Out-of-space media also add to the total; for example, 1 insertion error and 4
            // out-of-space items give 5.
            returner += changeSetErrors.OutOfSpaceMedia.Count;
            return returner;
        }
    }
}
