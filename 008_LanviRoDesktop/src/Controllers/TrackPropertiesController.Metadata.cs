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
        /// Writes the fields the user changed in the dialog into every selected track and saves
        /// them in the library. A field still showing "Various" (null text, -1 number, an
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

                if (!finalMediaFields.compilationIndeterminate &&
                    (initialMediaFields.compilationIndeterminate || finalMediaFields.compilation != initialMediaFields.compilation))
                    audioMetadata.Compilation = finalMediaFields.compilation;

                if (finalMediaFields.rating != initialMediaFields.rating)
                    media.Rating = finalMediaFields.rating;
            }

            // The library takes the changed metadata of each track into its record.
            DtModel.Instance.MediaLibrary.Update(SelectedAudioMedia, true);
        }

        private static bool TextChanged(string initialText, string finalText)
        {
            return finalText != null && finalText != initialText;
        }

        private static bool NumberChanged(int initialNumber, int finalNumber)
        {
            return finalNumber >= 0 && finalNumber != initialNumber;
        }
    }
}
