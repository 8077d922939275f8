/*
 * Edits the properties of the selected audio tracks through a modal dialog. Tracks without
 * metadata are dropped when the controller is built. The dialog gets the library's distinct
 * artist, album artist, album, genre and composer names as choices. On OK the metadata changes
 * and, if requested, album art are stored, and the filtered selection is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Views;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using LanviRo.Services;
using Solbenex.Components.Common;
using Solbenex.Repository;
using Wintellect.PowerCollections;
using System.Windows.Forms;

namespace LanviRo.Desktop.Controllers
{
    partial class TrackPropertiesController : LanviRo.Desktop.Interfaces.IController
    {
        public IList<IMedia> SelectedAudioMedia { get; private set; }

        /// <summary>
        /// Keeps the caller's list itself and removes entries with null metadata from it, so the
        /// caller sees the filtered list. Walking backwards keeps RemoveAt from shifting items not
        /// yet visited: [a(null), b, c(null)] becomes [b].
        /// </summary>
        internal TrackPropertiesController(IList<IMedia> selectedAudioMedia)
        {
            SelectedAudioMedia = selectedAudioMedia;
            for (int i = selectedAudioMedia.Count - 1;  i >= 0; i--)
            {
                if (selectedAudioMedia[i].Metadata == null)
                {
                    selectedAudioMedia.RemoveAt(i);
                }
            }
        }

        public void Start()
        {
        }
        public IList<IMedia> ShowTrackProperties()
        {
            // An empty selection skips the dialog and simply returns the empty list.
            if (SelectedAudioMedia.Count > 0)
            {
                IPersistentMediaLibraryModel db = DtModel.Instance.MediaLibrary;

                IList<ColumnId> columns = new List<ColumnId>
                            {
                                ColumnId.Artist,
                                ColumnId.AlbumArtist,
                                ColumnId.Album,
                                ColumnId.Genre,
                                ColumnId.Composer
                            };
                // Results come back in the same order as the columns array, which is why index 0
                // is read as Artist through index 4 as Composer.
                IList<IDictionary<string, int>> distinctResult = db.GetDistinctByType(columns.ToArray(), MediaType.Audio);

                IDictionary<ColumnId,OrderedSet<string>> common = new Dictionary<ColumnId, OrderedSet<string>>(distinctResult.Count);
                // Only the names (the dictionary keys) are kept, as an ordered set; the int values
                // are dropped.
                common[ColumnId.Artist] = new OrderedSet<string>(distinctResult[0].Keys);
                common[ColumnId.AlbumArtist] = new OrderedSet<string>(distinctResult[1].Keys);
                common[ColumnId.Album] = new OrderedSet<string>(distinctResult[2].Keys);
                common[ColumnId.Genre] = new OrderedSet<string>(distinctResult[3].Keys);
                common[ColumnId.Composer] = new OrderedSet<string>(distinctResult[4].Keys);

                TrackPropertiesDialog trackPropertiesDialog = new TrackPropertiesDialog(SelectedAudioMedia, common);

                // Nothing is written unless the dialog ends with OK.
                if (trackPropertiesDialog.ShowModal() == DialogResult.OK)
                {
                    PersistMetaData(trackPropertiesDialog.InitialMediaFields, trackPropertiesDialog.FinalMediaFields);

                    //get our albumart back and pass it back to the database
                    if (trackPropertiesDialog.AlbumArtChanged || trackPropertiesDialog.ApplyArtToAllTracksOnAlbum)
                    {
                        PersistArt(trackPropertiesDialog.AlbumArt, trackPropertiesDialog.ApplyArtToAllTracksOnAlbum);
                    }


                }

               
            }
            return SelectedAudioMedia;
        }


        /// <summary>
        /// By default the art goes only to the selected tracks. With apply-to-all, the first
        /// selected track's album and artist pick matching library tracks, compared
        /// case-insensitively in the current culture. If the artist is empty only the album filter
        /// is used.
        /// </summary>
        void PersistArt(Thumbnail thumbnail, bool applyArtToAllTracksOnAlbum)
        {
            IPersistentMediaLibraryModel db = DtModel.Instance.MediaLibrary;
            IList<IMedia> mediasToApply =SelectedAudioMedia;

            if (applyArtToAllTracksOnAlbum)
            {
                string album = SelectedAudioMedia[0].Album;
                string artist = SelectedAudioMedia[0].Artist;
                //if album is empty, fall back to only one media
                if (!string.IsNullOrEmpty(album))
                {
                    //construct filters
                    var filters = new List<Predicate<IMedia>>();
                    filters.Add(media => media.Album.Equals(album, StringComparison.CurrentCultureIgnoreCase));
                    if (!string.IsNullOrEmpty(artist))
                    {
                        filters.Add(media => media.Artist.Equals(artist, StringComparison.CurrentCultureIgnoreCase));
                    }
                    //query the database
                    var tracksOnAlbum = db.GetFilteredMedia(filters, null, null);
                    // When the query matches nothing, the art falls back to the selection.
                    if (tracksOnAlbum.Count>0)
                       mediasToApply = tracksOnAlbum;
                }

            }
            db.ApplyThumbnail(mediasToApply, thumbnail);
        }

        public void Stop()
        {
        }
    }
}
