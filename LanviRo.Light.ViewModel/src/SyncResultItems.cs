/*
 * Models the rows shown in a sync result list, one per media item or playlist, each holding either
 * a success or an error. The constructors take the item and the exception that came with it: a
 * non-null exception turns into an error id and socket code through VMUtilities and attaches a FAQ
 * link command, while a null one marks the row as a success. The display name comes from the item
 * and falls back to a resource string when no item was given.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Solbenex.Components.Common;
using Solbenex.Repository;
using LanviRo.Light.Command;

namespace LanviRo.Light.ViewModel {

    public abstract class SyncResultItemBase : SyncResultItem {

        /// <summary>
        /// Sentinel for "no error"; success rows keep this value for both exId and socketErrorCode.
        /// </summary>
        private const int INVALID_ID = -1;

        protected int exId = INVALID_ID;
        protected int socketErrorCode = INVALID_ID;

        protected string name;
        public abstract String Name { get; }

        public ICommand OpenLinkCommand { get; protected set; }
        public Boolean IsSuccess { get; protected set; }

        /// <summary>
        /// Computed on each read from the stored error id and socket code rather than cached.
        /// </summary>
        public virtual String ErrorMessage {
            get {
                return VMUtilities.GetSyncErrorMessage(exId, socketErrorCode);
            }
        }

        public virtual String ErrorUrl {
            get {
                return VMUtilities.GetSyncErrorUrl(exId);
            }
        }
    }

    public class SyncResultMedia : SyncResultItemBase {

        public override string Name {
            get {
                // A null media argument leaves name null, so the generic unknown-name resource is
                // shown.
                return name ?? Properties.Resources.SyncItemUnknownName;
            }
        }

        public SyncResultMedia(IMedia media, Exception ex) {
            if(ex != null) {
                exId = VMUtilities.GetSyncErrorId(ex, out socketErrorCode);
                // Only failed rows get a link command; on success OpenLinkCommand stays null.
                OpenLinkCommand = new NavigateFaqUrlCommand();
            } else {
                IsSuccess = true;
            }

            if(media != null) {
                // Audio with an artist shows as "Title, Artist", e.g. Title "Rain" and Artist
                // "Ana" give "Rain, Ana"; everything else uses the title alone.
                if(media.Type == MediaType.Audio && media.Artist != null)
                    name = String.Format("{0}, {1}", media.Title, media.Artist);
                else
                    name = media.Title;
            }
        }
    }

    public class SyncResultPlaylist : SyncResultItemBase {

        public string PlaylistId { get; private set; }

        public override string Name {
            get {
                return name ?? Properties.Resources.SyncItemUnknownPlaylist;
            }
        }

        public SyncResultPlaylist(IPlaylist playlist, Exception ex) {
            if(ex != null) {
                exId = VMUtilities.GetSyncErrorId(ex, out socketErrorCode);
                OpenLinkCommand = new NavigateFaqUrlCommand();
            } else {
                IsSuccess = true;
            }

            if(playlist != null) {
                // With a null playlist both PlaylistId and name stay null, and Name falls back to
                // the unknown-playlist resource.
                PlaylistId = playlist.Id;
                name = playlist.Name;
            }
        }
    }

    /// <summary>
    /// A list of result rows that carries a caption, used for a step's success and failure groups.
    /// </summary>
    public class SyncResultItemCollection : ObservableCollection<SyncResultItem>
    {
        public string Caption { get; private set; }

        public SyncResultItemCollection(string caption)
        {
            Caption = caption;
        }
    }
}
