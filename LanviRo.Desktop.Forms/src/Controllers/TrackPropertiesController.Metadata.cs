/*
 * Applies the track-properties dialog's edits to the selected audio tracks in three places: their
 * metadata objects, their files' tags and the media library. Every field is compared between the
 * dialog's opening and closing values through TextChanged and NumberChanged, so a field is written
 * only when it differs and isn't a "Various" marker. PersistMetaData sets each track's model
 * values and then calls SaveTags for that track's file. After the loop it hands all tracks to the
 * library in a single Update call.
 */
using System;
using LanviRo.Desktop.Views;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;
using Solbenex.Repository;

namespace LanviRo.Desktop.Controllers
{
    partial class TrackPropertiesController
    {
        /// <summary>
        /// Writes the fields the user changed in the dialog into every selected track, into the tags
        /// of its file and into the library. A field still showing "Various" (null text, -1 number, an
        /// indeterminate compilation box) was not changed and keeps each track's own value.
        /// </summary>
        void PersistMetaData(MediaFields initialMediaFields, MediaFields finalMediaFields)
        {
            foreach (IMedia media in SelectedAudioMedia)
            {
                IMetadata metadata = media.Metadata;
                IAudioMetadata audioMetadata = metadata.AudioMetadata;

                if (TextChanged(initialMediaFields.title, finalMediaFields.title))
                    metadata.Title = finalMediaFields.title;
                if (TextChanged(initialMediaFields.artist, finalMediaFields.artist))
                    metadata.Artist = finalMediaFields.artist;
                if (TextChanged(initialMediaFields.genre, finalMediaFields.genre))
                    metadata.Genre = finalMediaFields.genre;
                if (TextChanged(initialMediaFields.album, finalMediaFields.album))
                    metadata.Album = finalMediaFields.album;
                if (TextChanged(initialMediaFields.albumArtist, finalMediaFields.albumArtist))
                    metadata.AlbumArtist = finalMediaFields.albumArtist;
                if (TextChanged(initialMediaFields.composer, finalMediaFields.composer))
                    audioMetadata.Composer = finalMediaFields.composer;

                if (NumberChanged(initialMediaFields.disc, finalMediaFields.disc))
                    audioMetadata.DiscNumber = finalMediaFields.disc;
                if (NumberChanged(initialMediaFields.totalDiscs, finalMediaFields.totalDiscs))
                    audioMetadata.DiscCount = finalMediaFields.totalDiscs;
                if (NumberChanged(initialMediaFields.track, finalMediaFields.track))
                    audioMetadata.TrackNumber = finalMediaFields.track;
                if (NumberChanged(initialMediaFields.totalTracks, finalMediaFields.totalTracks))
                    audioMetadata.AlbumTrackCount = finalMediaFields.totalTracks;
                if (NumberChanged(initialMediaFields.year, finalMediaFields.year))
                    audioMetadata.Year = finalMediaFields.year;

                // Written only when the box ends determinate and either began indeterminate or
                // flipped. For example, if it began indeterminate and ends checked, true is
                // written to every selected track.
                if (!finalMediaFields.compilationIndeterminate &&
                    (initialMediaFields.compilationIndeterminate || finalMediaFields.compilation != initialMediaFields.compilation))
                    audioMetadata.Compilation = finalMediaFields.compilation;

                // Rating has no "Various" marker, so any difference writes the same rating to all
                // selected tracks.
                if (finalMediaFields.rating != initialMediaFields.rating)
                    media.Rating = finalMediaFields.rating;

                // Tags are saved per track after its model values are set; a failed tag write
                // leaves those model values in place.
                SaveTags(media, initialMediaFields, finalMediaFields);
            }

            // The library takes the changed metadata of each track into its record.
            DtModel.Instance.MediaLibrary.Update(SelectedAudioMedia, true);
        }

        /// <summary>
        /// Writes the changed fields into the tags of the track's file through TagLib, read back as
        /// PLImporterUtil reads them (first performer, genre, album artist and composer). A track
        /// without a local file keeps only the library's copy; a file TagLib can't write is logged
        /// and left as it is.
        /// </summary>
        private static void SaveTags(IMedia media, MediaFields initialMediaFields, MediaFields finalMediaFields)
        {
            // Tracks that fail this check keep their changes only in the model and the library.
            if (!MediaUtil.IsLocalOrNetworkExistingFile(media))
                return;
            try
            {
                // The using block releases the file even when Save throws.
                using (TagLib.File file = TagLib.File.Create(MediaUtil.GetFile(media)))
                {
                    TagLib.Tag tag = file.Tag;
                    if (TextChanged(initialMediaFields.title, finalMediaFields.title))
                        tag.Title = finalMediaFields.title;
                    // Performers, Genres, AlbumArtists and Composers are arrays; TagValues turns
                    // the text into one value, or into none to clear the field.
                    if (TextChanged(initialMediaFields.artist, finalMediaFields.artist))
                        tag.Performers = TagValues(finalMediaFields.artist);
                    if (TextChanged(initialMediaFields.genre, finalMediaFields.genre))
                        tag.Genres = TagValues(finalMediaFields.genre);
                    if (TextChanged(initialMediaFields.album, finalMediaFields.album))
                        tag.Album = finalMediaFields.album;
                    if (TextChanged(initialMediaFields.albumArtist, finalMediaFields.albumArtist))
                        tag.AlbumArtists = TagValues(finalMediaFields.albumArtist);
                    if (TextChanged(initialMediaFields.composer, finalMediaFields.composer))
                        tag.Composers = TagValues(finalMediaFields.composer);

                    // These casts never see -1, because NumberChanged is true only for values of 0
                    // or more.
                    if (NumberChanged(initialMediaFields.disc, finalMediaFields.disc))
                        tag.Disc = (uint)finalMediaFields.disc;
                    if (NumberChanged(initialMediaFields.totalDiscs, finalMediaFields.totalDiscs))
                        tag.DiscCount = (uint)finalMediaFields.totalDiscs;
                    if (NumberChanged(initialMediaFields.track, finalMediaFields.track))
                        tag.Track = (uint)finalMediaFields.track;
                    if (NumberChanged(initialMediaFields.totalTracks, finalMediaFields.totalTracks))
                        tag.TrackCount = (uint)finalMediaFields.totalTracks;
                    if (NumberChanged(initialMediaFields.year, finalMediaFields.year))
                        tag.Year = (uint)finalMediaFields.year;

                    // The compilation flag lives in the ID3v2 tag, where UpgradeDbCommand reads it.
                    var id3v2 = file.GetTag(TagLib.TagTypes.Id3v2, false) as TagLib.Id3v2.Tag;
                    if (id3v2 != null && !finalMediaFields.compilationIndeterminate &&
                        (initialMediaFields.compilationIndeterminate || finalMediaFields.compilation != initialMediaFields.compilation))
                        id3v2.IsCompilation = finalMediaFields.compilation;

                    // Nothing reaches disk until Save, which writes every changed field at once.
                    file.Save();
                }
            }
            catch (Exception e)
            {
                // The error is logged with the track title and the caller's loop goes on to the
                // next track.
                ErrorLog.Default.WriteError(e, "TrackPropertiesController.SaveTags(), " + media.Title);
            }
        }

        private static string[] TagValues(string text)
        {
            // An empty text clears the field: "" gives no values, while "Rock" gives one value.
            return text.Length == 0 ? new string[0] : new[] { text };
        }

        private static bool TextChanged(string initialText, string finalText)
        {
            // Null marks "Various". For example, "A" to "A" is unchanged, while "A" to "" is a
            // change that clears the field.
            return finalText != null && finalText != initialText;
        }

        private static bool NumberChanged(int initialNumber, int finalNumber)
        {
            // A negative value marks "Various". For example, 3 to 0 is a change and writes 0,
            // while 3 to -1 is not a change.
            return finalNumber >= 0 && finalNumber != initialNumber;
        }
    }
}
