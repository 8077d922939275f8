/*
 * Shows and edits tag fields and album art for one or more audio tracks in a dialog. The
 * constructor fills the combo boxes, compares every selected track against the first, and shows
 * either the shared value or a "various" placeholder for each field. It then snapshots what it
 * shows into InitialMediaFields, while FinalMediaFields re-reads the controls on each access and
 * turns placeholders into null or -1. Album art comes from the track's own thumbnail, from a
 * picture file, or from a download through the shared AlbumArtworker. Download callbacks may
 * arrive off the UI thread and are marshalled back with BeginInvoke. The albumArtworkerInfo field
 * marks a download in progress and is cleared by DownloadComplete on success, error or cancel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using IO = System.IO;
using Solbenex.Components.Common;
using Solbenex.Repository;
using Wintellect.PowerCollections;
using LanviRo.Desktop.Controls;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;

using ColumnId = LanviRo.Model.Interfaces.ColumnId;
using Properties = LanviRo.Desktop.Forms.Properties;

namespace LanviRo.Desktop.Views
{
    public partial class TrackPropertiesDialog : DTDialogBase
    {
        public MediaFields InitialMediaFields { get; private set; }

        /// <summary>
        /// Set once a download starts, so later local thumbnail callbacks are dropped instead of
        /// overwriting the art being downloaded.
        /// </summary>
        private bool ignoreThumbnailUpdated = false;
        /// <summary>
        /// Non-null only while a download is in flight; download_Click uses it to decide between
        /// starting and cancelling, and Ok/Cancel use it to cancel.
        /// </summary>
        private AlbumArtworkerInfoLastFM albumArtworkerInfo;

        /// <summary>
        /// Built fresh from the controls on every read, so reading it before the dialog closes
        /// gives the values as currently edited.
        /// </summary>
        public MediaFields FinalMediaFields
        {
            get
            {
                return GetMediaFields();
            }
        }

        /// <summary>
        /// The checkbox is only shown when exactly one track is selected.
        /// </summary>
        public bool ApplyArtToAllTracksOnAlbum
        {
            get { return applyToTracksCheck.Checked; }
        }

        /// <summary>
        /// Set by adding, removing or downloading art, and never cleared, even if the same image
        /// ends up shown again.
        /// </summary>
        public bool AlbumArtChanged { get; private set; }

        /// <summary>
        /// Hands back a clone of the picture box image, so the caller's Thumbnail and the dialog do
        /// not share one Image; returns null after Remove or when no art was loaded.
        /// </summary>
        public Thumbnail AlbumArt
        {
            get
            {
                if (albumArt.Image == null)
                {
                    return null;
                }
                else
                {
                    return new Thumbnail((Image)albumArt.Image.Clone(), ThumbnailSharing.Private, false);
                }
            }
        }

        /// <summary>
        /// Expects at least one track, since the first item is read directly, and an itemsMap
        /// holding all five column keys used below; a missing key makes the dictionary indexer
        /// throw.
        /// </summary>
        public TrackPropertiesDialog(IList<IMedia> selectedAudioMedia, IDictionary<ColumnId, OrderedSet<string>> itemsMap)
        {
            InitializeComponent();

            // Any count other than one counts as a multi-selection: the apply-to-album option and
            // download are hidden, and Remove starts enabled because the tracks' art may differ.
            bool multipleTracksSelected = selectedAudioMedia.Count != 1;

            applyToTracksCheck.Visible = !multipleTracksSelected;
            variousAlbumArt.Text = Properties.Resources.Various;
            variousAlbumArt.Visible = multipleTracksSelected;

            download.Visible = !multipleTracksSelected;

            AcceptButton = Ok;
            CancelButton = Cancel;
            Ok.Enabled = true;
            addButton.Enabled = true;
            removeButton.Enabled = multipleTracksSelected;

            if (selectedAudioMedia.Count == 1)
            {
                // Single track only: the current thumbnail is shown now, and later updates come
                // through the ThumbnailUpdated callback.
                AddImage(selectedAudioMedia[0].GetThumbnail(ThumbnailUpdated));
            }

            // set combobox enums
            FillItems(genre.Items, itemsMap[ColumnId.Genre]);
            // Suggestion lists only; the typed text is what is read back, and these are filled
            // before any text is set.
            FillItems(album.Items, itemsMap[ColumnId.Album]);
            FillItems(artist.Items, itemsMap[ColumnId.Artist]);
            FillItems(composer.Items, itemsMap[ColumnId.Composer]);
            FillItems(albumArtist.Items, itemsMap[ColumnId.AlbumArtist]);

            // show track data
            bool sameTitle         = true;
            // Each flag starts true and turns false at the first track that differs from the first
            // one.
            bool sameArtist        = true;
            bool sameGenre         = true;
            bool sameRating        = true;
            bool sameAlbum         = true;
            bool sameAlbumArtist   = true;
            bool sameDisc          = true;
            bool sameTotalDiscs    = true;
            bool sameTrack         = true;
            bool sameTotalTracks   = true;
            bool sameComposer      = true;
            bool sameYear          = true;
            bool sameCompilation   = true;

            // The enumerator is advanced once by hand so that the first track becomes the
            // reference and the loop starts at the second.
            var enumerator = selectedAudioMedia.GetEnumerator();
            enumerator.MoveNext();
            // GetMediaFields(IMedia) replaces null strings with empty ones, so the Equals calls
            // below never run on null.
            MediaFields firstMedia = GetMediaFields(enumerator.Current);

            MediaFields media;
            while (enumerator.MoveNext())
            {
                // Once a flag is false, its comparison is skipped. For example, with disc numbers
                // 1, 1, 2, sameDisc stays true at the second track and becomes false at the third,
                // so disc shows the short placeholder.
                media = GetMediaFields(enumerator.Current);
                // Strings are compared ignoring case in the current culture, so "Rock" and "rock"
                // count as the same genre; numbers and flags must match exactly.
                if (sameTitle)       sameTitle       = firstMedia.title.Equals(media.title, StringComparison.CurrentCultureIgnoreCase);
                if (sameArtist)      sameArtist      = firstMedia.artist.Equals(media.artist, StringComparison.CurrentCultureIgnoreCase);
                if (sameGenre)       sameGenre       = firstMedia.genre.Equals(media.genre, StringComparison.CurrentCultureIgnoreCase);
                if (sameRating)      sameRating      = firstMedia.rating == media.rating;
                if (sameAlbum)       sameAlbum       = firstMedia.album.Equals(media.album, StringComparison.CurrentCultureIgnoreCase);
                if (sameAlbumArtist) sameAlbumArtist = firstMedia.albumArtist.Equals(media.albumArtist, StringComparison.CurrentCultureIgnoreCase) ;
                if (sameDisc)        sameDisc        = firstMedia.disc == media.disc;
                if (sameTotalDiscs)  sameTotalDiscs  = firstMedia.totalDiscs == media.totalDiscs;
                if (sameTrack)       sameTrack       = firstMedia.track == media.track;
                if (sameTotalTracks) sameTotalTracks = firstMedia.totalTracks == media.totalTracks;
                if (sameComposer)    sameComposer    = firstMedia.composer.Equals(media.composer, StringComparison.CurrentCultureIgnoreCase);
                if (sameYear)        sameYear        = firstMedia.year == media.year;
                if (sameCompilation) sameCompilation = firstMedia.compilation == media.compilation;
            }

            // Shared values are displayed from the first track's raw properties, not from the
            // null-coalesced copy used for comparison.
            IMedia representative = selectedAudioMedia[0];

            // The window caption also shows the title or the placeholder.
            Title                    =                sameTitle       ? representative.Title                             : Properties.Resources.Various;
            title.Text               =                sameTitle       ? representative.Title                             : Properties.Resources.Various;
            artist.Text              =                sameArtist      ? representative.Artist                            : Properties.Resources.Various;
            genre.Text               =                sameGenre       ? representative.Genre                             : Properties.Resources.Various;
            // A mixed rating shows as 0.
            ratings.Rating           = (short)       (sameRating      ? representative.Rating                            : 0); 
            album.Text               =                sameAlbum       ? representative.Album                             : Properties.Resources.Various;
            albumArtist.Text         =                sameAlbumArtist ? representative.AlbumArtist                       : Properties.Resources.Various;
            // Numeric boxes use the short placeholder, which ParseIntField later reads as -1.
            disc.Text                =                sameDisc        ? representative.Metadata.AudioMetadata.DiscNumber.ToString()       : Properties.Resources.VariousShort;
            totalDiscs.Text          =                sameTotalDiscs  ? representative.Metadata.AudioMetadata.DiscCount.ToString()        : Properties.Resources.VariousShort;
            track.Text               =                sameTrack       ? representative.Metadata.AudioMetadata.TrackNumber.ToString()      : Properties.Resources.VariousShort;
            totalTracks.Text         =                sameTotalTracks ? representative.Metadata.AudioMetadata.AlbumTrackCount.ToString()  : Properties.Resources.VariousShort;
            composer.Text            =                sameComposer    ? representative.Metadata.AudioMetadata.Composer                    : Properties.Resources.Various;
            year.Text                =                sameYear        ? representative.Metadata.AudioMetadata.Year.ToString()             : Properties.Resources.Various;
            // Mixed compilation flags show as Indeterminate, and GetMediaFields() reports that
            // through compilationIndeterminate.
            compilation.CheckState   =                sameCompilation ? (representative.Metadata.AudioMetadata.Compilation ? CheckState.Checked : CheckState.Unchecked) : CheckState.Indeterminate;

            // The initial values of the instance variables will be used to determine if the ourrent values have been updated by the user
            InitialMediaFields = new MediaFields()
                {
                    title = title.Text,
                    artist = artist.Text,
                    genre = genre.Text,
                    rating = ratings.Rating,
                    album = album.Text,
                    albumArtist = albumArtist.Text,
                    disc = sameDisc ? representative.Metadata.AudioMetadata.DiscNumber : -1,
                    totalDiscs = sameTotalDiscs ? representative.Metadata.AudioMetadata.DiscCount : -1,
                    track = sameTrack ? representative.Metadata.AudioMetadata.TrackNumber : -1,
                    totalTracks = sameTotalTracks ? representative.Metadata.AudioMetadata.AlbumTrackCount : -1,
                    composer = composer.Text,
                    year = sameYear ? representative.Metadata.AudioMetadata.Year : -1,
                    compilation = compilation.Checked,
                    compilationIndeterminate = compilation.CheckState == CheckState.Indeterminate
                };
        }

        // Returns the values set by the user in the track panel.
        private MediaFields GetMediaFields()
        {
            // Text fields that still hold the placeholder become null. Numeric fields that are
            // empty, non-numeric or out of int range become -1, so -1 means "no single value".
            return new MediaFields()
            {
                title = ParseTextField(title.Text),
                artist = ParseTextField(artist.Text),
                genre = ParseTextField(genre.Text),
                rating = ratings.Rating,
                album = ParseTextField(album.Text),
                albumArtist = ParseTextField(albumArtist.Text),
                disc = ParseIntField(disc.Text),
                totalDiscs = ParseIntField(totalDiscs.Text),
                track = ParseIntField(track.Text),
                totalTracks = ParseIntField(totalTracks.Text),
                composer = ParseTextField(composer.Text),
                year = ParseIntField(year.Text),
                compilation = compilation.Checked,
                compilationIndeterminate = compilation.CheckState == CheckState.Indeterminate
            };
        }

        private static string ParseTextField(string text)
        {
            // Exact, case-sensitive match against the placeholder, so a user who types exactly
            // that word also gets null back.
            return text != Properties.Resources.Various ? text : null;
        }

        private static int ParseIntField(string text)
        {
            int num;
            // TryParse rejects the placeholder, empty text and values beyond int range. For
            // example, "12" gives 12, while "" or "99999999999" give -1.
            if (!int.TryParse(text, out num)) { num = -1; }
            return num;
        }

        // Returns media field values.
        private static MediaFields GetMediaFields(IMedia media)
        {
            // Null strings become empty so the case-insensitive comparisons in the constructor can
            // call Equals safely; a single track is never indeterminate.
            return new MediaFields()
            {
                title = media.Title ?? String.Empty,
                artist = media.Artist ?? String.Empty,
                genre = media.Genre ?? String.Empty,
                rating = media.Rating,
                album = media.Album ?? String.Empty,
                albumArtist = media.AlbumArtist ?? String.Empty,
                disc = media.Metadata.AudioMetadata.DiscNumber,
                totalDiscs = media.Metadata.AudioMetadata.DiscCount,
                track = media.Metadata.AudioMetadata.TrackNumber,
                totalTracks = media.Metadata.AudioMetadata.AlbumTrackCount,
                composer = media.Metadata.AudioMetadata.Composer ?? String.Empty,
                year = media.Metadata.AudioMetadata.Year,
                compilation = media.Metadata.AudioMetadata.Compilation,
                compilationIndeterminate = false
            };
        }

        private static void FillItems(ComboBox.ObjectCollection collection, IEnumerable<string> items)
        {
            foreach (string item in items)
            {
                collection.Add(item);
            }
        }

        /// <summary>
        /// Callback from the track's thumbnail request; it may run on a worker thread, so it
        /// re-posts itself to the UI thread before touching controls.
        /// </summary>
        private void ThumbnailUpdated<IMedia>(Thumbnail thumbnail, IMedia media)
        {
            if (this.ignoreThumbnailUpdated) { return; }
            if (this.InvokeRequired)
            {
                // BeginInvoke queues the call and returns at once, so the calling thread does not
                // wait on the UI.
                this.BeginInvoke(new ThumbnailUpdated<IMedia>(ThumbnailUpdated), new object[] { thumbnail, media });
            }
            else
            {
                AddImage(thumbnail);
            }
        }

        /// <summary>
        /// Success callback of the download request; it resets the download UI before showing the
        /// image and marks the art as changed.
        /// </summary>
        private void DownloadThumbnailUpdated(Thumbnail thumbnail, string entity)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new ThumbnailUpdated<string>(DownloadThumbnailUpdated), new object[] { thumbnail, entity });
            }
            else
            {
                DownloadComplete();
                AddImage(thumbnail);
                AlbumArtChanged = true;
            }
        }

        /// <summary>
        /// Shared end state for success, error and user cancel: the wheel is hidden, the button
        /// caption goes back to Download, and the in-flight marker is cleared.
        /// </summary>
        private void DownloadComplete()
        {
            ProgressWheel.HideProgressWheel(progressWheel);
            download.Text = Properties.Resources.Download;
            albumArtworkerInfo = null;
        }

        /// <summary>
        /// Error callback of the download request; like the success path, it first marshals to the
        /// UI thread.
        /// </summary>
        private void DownloadThumbnailError(AlbumArtError albumArtError)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new DownloadThumbnailErrorDelegate(DownloadThumbnailError), new object[]{ albumArtError});
                return;
            }

            // Runs before the switch so the download UI is reset even for None, which only clears
            // the message.
            DownloadComplete();

            switch (albumArtError)
            {
                case AlbumArtError.None:
                    downloadError.Text = string.Empty;
                    break;
                case AlbumArtError.Exception:
                    downloadError.Text = Properties.Resources.ArtDownloadFailed;
                    break;
                case AlbumArtError.Timeout:
                    downloadError.Text = Properties.Resources.ArtDownloadTimeout;
                    break;
                case AlbumArtError.NotFound:
                    downloadError.Text = Properties.Resources.ArtDownloadNotFound;
                    break;
                default:
                    // An enum value outside the four handled cases throws rather than leaving the
                    // label unchanged.
                    throw new ArgumentOutOfRangeException("albumArtError");
            }
        }

        /// <summary>
        /// The same button both starts a download and, while one is in flight, cancels it.
        /// </summary>
        private void download_Click(object sender, EventArgs e)
        {
            ClearErrors();

            if (albumArtworkerInfo != null)
            {
                AlbumArtworker.Instance.Cancel(albumArtworkerInfo);
                DownloadComplete();
                return;
            }

            // Start Download
            ProgressWheel.ShowProgressWheel(progressWheel);
            download.Text = Properties.Resources.CancelCaption;

            // Ignore Local Thumbnailer updates.
            ignoreThumbnailUpdated = true;
            // Placeholders parse to null, but SetDownloadEnabling keeps the button disabled unless
            // both values are non-empty and not the placeholder.
            string parsedArtist = ParseTextField(artist.Text);
            string parsedAlbum = ParseTextField(album.Text);
            // The dialog's two download callbacks are passed in here, and they later fire from the
            // worker.
            albumArtworkerInfo = new AlbumArtworkerInfoLastFM(parsedAlbum, parsedArtist, this.DownloadThumbnailUpdated, this.DownloadThumbnailError);
            AlbumArtworker.Instance.AddFirst(albumArtworkerInfo);
        }

        // Sets the passed image to be the image of the current selected track.
        private void AddImage(Thumbnail thumbnail)
        {
            // Default thumbnails are ignored, so the picture box and Remove button keep their
            // current state.
            if (!thumbnail.IsDefault)
            {
                if (thumbnail.Size != albumArt.Size)
                {
                    // Scaled to the picture box size before the image is taken out of the
                    // thumbnail.
                    thumbnail.Resize(albumArt.Size);
                }

                albumArt.Image = thumbnail.Detach();
                removeButton.Enabled = true;
            }
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            ClearErrors();

            // The file picker starts at the user's default picture folder.
            string folder = DtModel.Instance.UserPreferences.GetDefaultPathFor(MediaType.Picture);

            Thumbnail thumbnail = null;
            try
            {
                thumbnail = Thumbnailer.LoadThumbnailFile(folder);
            }
            catch (OutOfMemoryException)
            {
                lblAddError.Text = Properties.Resources.FileFormatNotSupported;
            }
            catch (IO.FileNotFoundException)
            {
                lblAddError.Text = Properties.Resources.FileNotFound;
            }

            if (thumbnail != null)
            {
                // Loaded art replaces any mixed-art indicator from a multi-selection.
                variousAlbumArt.Visible = false;
                AddImage(thumbnail);
                AlbumArtChanged = true;
            }
        }

        private void removeButton_Click(object sender, EventArgs e)
        {
            ClearErrors();

            // With no image, AlbumArt then returns null and the change is flagged.
            albumArt.Image = null;
            removeButton.Enabled = false;
            AlbumArtChanged = true;
            variousAlbumArt.Visible = false;
        }

        /// <summary>
        /// Download is possible only when both artist and album hold a real value. This runs on
        /// every text change of either box, including the assignments made in the constructor.
        /// </summary>
        private void SetDownloadEnabling()
        {
            var parsedArtist = ParseTextField(artist.Text);
            var parsedAlbum = ParseTextField(album.Text);
            download.Enabled = (!String.IsNullOrEmpty(parsedArtist) && !String.IsNullOrEmpty(parsedAlbum));
        }

        private void artist_TextChanged(object sender, EventArgs e)
        {
            SetDownloadEnabling();
        }

        private void album_TextChanged(object sender, EventArgs e)
        {
            SetDownloadEnabling();
        }

        private void Ok_Click(object sender, EventArgs e)
        {
            // Ok and Cancel both cancel a download still in flight when the dialog is dismissed.
            if (albumArtworkerInfo != null) { AlbumArtworker.Instance.Cancel(albumArtworkerInfo); }
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            if (albumArtworkerInfo != null) { AlbumArtworker.Instance.Cancel(albumArtworkerInfo); }
        }

        private void ClearErrors()
        {
            downloadError.Text = string.Empty;
            lblAddError.Text = string.Empty;
        }
    }
}
