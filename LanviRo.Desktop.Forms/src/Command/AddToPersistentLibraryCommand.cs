/*
 * Adds a set of media to the persistent media library and, when a playlist is given, to that
 * playlist, as one cancelable command that reports progress through AsyncProgress. ExecuteCommand
 * runs the phases in order. SetupAddOperation builds one AddOperationInfo per accepted media and
 * asks before overwriting. CopyFiles copies media that are not existing local files into the
 * default library folder. AddToLibrary hands the resulting paths to the library model, and
 * AddToPlaylist then adds both media already in the library and newly added ones. IsCanceled is
 * checked between phases and inside loops, so a cancel takes effect at the next check.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;
using Solbenex.Repository;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Interfaces;
using LanviRo.Infrastructure;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;

namespace LanviRo.Desktop.Command
{
    internal class AddToPersistentLibraryCommand : CancelableCommandBase, ICancelableAsyncCommand, IOperationFormatStrings
    {
        /// <summary>
        /// Suffix of the temporary file a copy is written to, so an unfinished copy never carries
        /// the final library file name.
        /// </summary>
        private const string PartExt = ".part";
        /// <summary>
        /// Taken from the shared DtModel instance at construction rather than passed in by the
        /// caller.
        /// </summary>
        private readonly IPersistentMediaLibraryModel persistentMediaLibraryModel;
        private readonly IPlaylist playlist;
        private readonly IEnumerable<IMedia> mediaList;

        public AddToPersistentLibraryCommand(IEnumerable<IMedia> mediaList, IPlaylist playlist)
        {
            this.mediaList = mediaList;
            this.playlist = playlist;
            persistentMediaLibraryModel = DtModel.Instance.MediaLibrary;
        }

        #region IOperationFormatStrings Members
        public string OperationOnItemXofYTotal
        {
            get { return Forms.Properties.Resources.AddToLibraryOperationOnItemXofYTotal; }
        }
        #endregion

        #region ICancelableAsyncCommand Members
        /// <summary>
        /// Returns null; in this class progress is published only through the AsyncProgress event.
        /// </summary>
        public IAsyncExecutorProgressView CreateAsyncExecutorProgressView()
        {
            return null;
        }
        #endregion

        /// <summary>
        /// Starts with an empty delegate so it can be invoked without a null check even when no
        /// handler is subscribed.
        /// </summary>
        private EventHandler<AsyncProgressEventArgs> asyncProgress = delegate { };

        public event EventHandler<AsyncProgressEventArgs> AsyncProgress
        {
            add { asyncProgress += value; }
            remove { asyncProgress -= value; }
        }

        protected override void ExecuteCommand()
        {
            //Copy Media (if needed)
            var addOperationInfos = SetupAddOperation();

            // Null means setup saw a cancel. An empty list means nothing was accepted, including
            // when the user chose Cancel in the overwrite dialog, which clears the list.
            if (addOperationInfos == null || addOperationInfos.Count == 0)
                return;

            if (!IsCanceled)
                CopyFiles(addOperationInfos);

            ICollection<IMedia> addedMedia = new Collection<IMedia>();
            if (!IsCanceled)
                //Add to Library
                addedMedia = AddToLibrary(addOperationInfos);

            //Add to playlist
            if (!IsCanceled && playlist != null)
                AddToPlaylist(addedMedia, addOperationInfos);
        }

        /// <summary>
        /// Decides for each media whether it must be copied and where its library file will be, and
        /// returns null on cancel. The overwrite dialog appears only for media that need a copy and
        /// whose target already exists: Yes keeps the media, Cancel clears the list and stops, and
        /// any other answer skips just that media. An exception for one media is logged and only
        /// that media is skipped.
        /// </summary>
        private IList<AddOperationInfo> SetupAddOperation()
        { 
            IList<AddOperationInfo> addOperationInfos = new List<AddOperationInfo>();
            // Emits an initial status so the view shows activity before the first throttled update
            // from ShowProcessing.
            asyncProgress(this, new AsyncProgressEventArgs("Processing", -1, -1, this));
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            
            // Created once and reused for every prompt in the loop.
            var overwriteDialog = new OverwriteDialog(Forms.Properties.Resources.OverwriteExistingCaption);
            foreach (var media in mediaList)
            {
                ShowProcessing(stopwatch);
                if (IsCanceled)
                    return null;
                try
                {
                    var operationInfo = new AddOperationInfo(media);
                    operationInfo.IsPLMedia = IsPlMedia(media);

                    // Stays empty for media that are not an existing local or network file, so the
                    // comparison below treats their target path as different.
                    var filePath = string.Empty;
                    if (MediaUtil.IsLocalOrNetworkExistingFile(media))
                        filePath = MediaUtil.GetFile(media);
                    var overwriteResult = DialogResult.Yes;

                    var pathForMedia = GetPathForMedia(media);
                    // A media whose file already sits at its library path needs neither a copy nor
                    // a prompt; the comparison ignores case, so Song.MP3 and song.mp3 in the same
                    // folder count as equal.
                    if (pathForMedia != null && !filePath.Equals(pathForMedia, StringComparison.CurrentCultureIgnoreCase))
                    {
                        // Only media outside the library that have no readable local file are
                        // copied; local files are added where they are.
                        operationInfo.NeedsCopy = !operationInfo.IsPLMedia && !MediaUtil.IsLocalOrNetworkExistingFile(media);
                        if (operationInfo.NeedsCopy && File.Exists(pathForMedia))
                            overwriteResult = overwriteDialog.ShowOverwriteDialog(
                                string.Format(Forms.Properties.Resources.OverwritePrompt, pathForMedia));

                        if (overwriteResult == DialogResult.Cancel)
                        {
                            addOperationInfos.Clear();
                            break;
                        }
                    }

                    if (overwriteResult == DialogResult.Yes)
                    {
                        // A copied media gets its library path as target, while a local file keeps
                        // its own path and is not copied.
                        operationInfo.TargetFilePath = operationInfo.NeedsCopy ? pathForMedia : filePath;
                        addOperationInfos.Add(operationInfo);
                    }
                }
                catch (Exception e)
                {
                    ErrorLog.Default.WriteError(e, string.Format("LanviRo.Desktop.Command.SetupAddOperation(), {0}", media.Title));
                }
            }
            return addOperationInfos;
        }
        private int lastDots = -1;
        /// <summary>
        /// Throttles the Processing status to one update per 500 ms, cycling the dot count 0, 1, 2,
        /// 3, 0; since lastDots starts at -1, the first update shows no dots and the fourth shows
        /// three.
        /// </summary>
        void ShowProcessing(Stopwatch stopwatch)
        {
            var dotCount = lastDots;
            var ms = stopwatch.ElapsedMilliseconds;
            if (ms < 500)
                return;
            
            // Restarting the stopwatch measures the next 500 ms from this update.
            stopwatch.Reset();
            stopwatch.Start();
            dotCount++;
            if (dotCount >= 4)
                dotCount = 0;
            lastDots = dotCount;
            var builder = new StringBuilder("Processing");
            
            for (var i = 0; i < dotCount; i++)
            {
                builder.Append(" .");
            }
            asyncProgress(this, new AsyncProgressEventArgs(builder.ToString(), -1, -1, this));
        }

        /// <summary>
        /// Counts the media to copy first so each progress event can report n of total; with three
        /// entries of which two need a copy, the events report 1 of 2 and 2 of 2, each sent before
        /// its copy starts.
        /// </summary>
        private void CopyFiles(IEnumerable<AddOperationInfo> addOperationInfos)
        {
            var totalFilesToCopy = 0;
            foreach (var addOperationInfo in addOperationInfos)
            {
                if (addOperationInfo.NeedsCopy)
                    totalFilesToCopy++;
            }
            var filesCopied = 0;
            foreach (var addOperationInfo in addOperationInfos)
            {
                if (IsCanceled)
                    return;
                if (addOperationInfo.NeedsCopy)
                {
                    filesCopied++;
                    asyncProgress(this, 
                        new AsyncProgressEventArgs(Path.GetFileName(addOperationInfo.TargetFilePath), filesCopied, totalFilesToCopy, this));
                    CopyMediaToLibraryFile(addOperationInfo.Media, addOperationInfo.TargetFilePath);
                }
            }
        }

        /// <summary>
        /// Collects the target paths of every media not already in the library, including local
        /// files that were not copied, and adds them in one AddFiles call. Returns null on cancel,
        /// and an empty collection without calling the model when every media is already library
        /// media.
        /// </summary>
        private ICollection<IMedia> AddToLibrary(IEnumerable<AddOperationInfo> addOperationInfos)
        {
            IList<string> filesToAdd = new List<string>();
            foreach (var addOperationInfo in addOperationInfos)
            {
                if (!addOperationInfo.IsPLMedia)
                    filesToAdd.Add(addOperationInfo.TargetFilePath);
            }

            if (IsCanceled)
                return null;

            if (filesToAdd.Count == 0)
                return new Collection<IMedia>();
            
            var message = string.Format(Forms.Properties.Resources.AddingToLibrary, filesToAdd.Count);
            asyncProgress(this, new AsyncProgressEventArgs(message, -1, -1, this));

            // The library reports per-file progress through AddToPLProgressDelegate, which also
            // passes cancel requests back to it.
            var plProgress = new PLProgress(AddToPLProgressDelegate, filesToAdd.Count);
            return persistentMediaLibraryModel.AddFiles(filesToAdd, plProgress);
        }

        /// <summary>
        /// Library media come from the operation infos and newly added media from the AddFiles
        /// result; PlaylistContainsMedia keeps either kind from being added twice.
        /// </summary>
        private void AddToPlaylist(IEnumerable<IMedia> addedMedia, ICollection<AddOperationInfo> addOperationInfos)
        {
            var message = string.Format(Forms.Properties.Resources.AddingToPlaylist, addOperationInfos.Count, playlist.Name);
            asyncProgress(this, new AsyncProgressEventArgs(message, -1, -1, this));

            //Add media from PL Library to Playlist
            foreach (var addOperationInfo in addOperationInfos)
            {
                if (addOperationInfo.IsPLMedia && !MediaUtil.PlaylistContainsMedia(playlist, addOperationInfo.Media))
                    playlist.Media.Add(addOperationInfo.Media);
            }
            //Add from new Media to Playlist
            foreach (var media in addedMedia)
            {
                if (!MediaUtil.PlaylistContainsMedia(playlist, media))
                    playlist.Media.Add(media);
            }

            // A cancel here leaves the additions in the in-memory playlist but skips persisting
            // them through UpdatePlaylist.
            if (IsCanceled)
                return;

            persistentMediaLibraryModel.UpdatePlaylist(playlist);
        }

        /// <summary>
        /// A null file or an index at or past total marks the final commit step, shown with the
        /// CommittingAdditions text; setting plProgress.Cancel forwards a cancel of this command to
        /// the library.
        /// </summary>
        private void AddToPLProgressDelegate(PLProgress plProgress, string file, int index, int total)
        {
            string fileName;
             if (file == null || index >= total)
                fileName = Forms.Properties.Resources.CommittingAdditions;
            else
                fileName = Path.GetFileName(file);
            
           plProgress.Cancel = IsCanceled;
           asyncProgress(this, new AsyncProgressEventArgs(fileName, index, total, this));
        }

        /// <summary>
        /// Media whose repository is the persistent library are already in it, so they are neither
        /// copied nor added again.
        /// </summary>
        private static bool IsPlMedia(IMedia media)
        {
            return media.MediaRepository is IPersistentLibraryRepository;
        }

        private static bool IsIPodMedia(IMedia media)
        {
            return iPodRepositoryUtil.IsiPodRepository(media.MediaRepository);
        }

        /// <summary>
        /// Per-media plan built by SetupAddOperation and read by the later phases; TargetFilePath
        /// is the copy destination when NeedsCopy is true and the existing file path otherwise.
        /// </summary>
        private class AddOperationInfo
        {
            public AddOperationInfo(IMedia media)
            {
                Media = media;
            }

            public IMedia Media { get; private set; }
            public string TargetFilePath { get; set; }
            public bool NeedsCopy { get; set; }
            public bool IsPLMedia { get; set; }
        }

        /// <summary>
        /// Writes to filePath plus .part, for example song.mp3.part, and renames only after both
        /// streams are closed; if the copy throws, the rename is skipped and the .part file is left
        /// behind.
        /// </summary>
        private static void CopyMediaToLibraryFile(IMedia media, string filePath)
        {
            var tempFilePath = string.Format(CultureInfo.InvariantCulture, "{0}{1}", filePath, PartExt);
            using (Stream trg = new FileStream(tempFilePath, FileMode.Create, FileAccess.Write))
            {
                using (Stream src = media.OpenRead())
                {
                    StreamUtility.CopyStream(src, trg, (long)media.Size, null);
                }
            }
            RestoreFileName(tempFilePath, filePath);
        }

        /// <summary>
        /// File.Move throws when the destination exists, so an existing target is deleted first,
        /// with its read-only flag cleared because deleting a read-only file fails. Errors are
        /// logged and rethrown to the caller.
        /// </summary>
        private static void RestoreFileName(string tempFilePath, string filePath)
        {
            try
            {
                if (File.Exists(tempFilePath))
                {
                    if (File.Exists(filePath))
                    {
                        var fi = new FileInfo(filePath);
                        if (fi.IsReadOnly)
                            fi.IsReadOnly = false;
                        fi.Delete();
                    }
                    File.Move(tempFilePath, filePath);
                }
            }
            catch (Exception e)
            {
                ErrorLog.Default.WriteError(e, "Unable to rename file after copy: " + tempFilePath);
                throw;
            }
        }

        /// <summary>
        /// Builds the library path from the user's default folder for the media type. iPod media
        /// are named from the title, or Artist - Title for music with an artist, plus the source
        /// file's extension, and other media keep their file name. Example: artist A, title B and
        /// file F01.m4a give A - B.m4a in the music folder.
        /// </summary>
        public static string GetPathForMedia(IMedia media)
        {
            var basePath = DtModel.Instance.UserPreferences.GetDefaultPathFor(media.Type);
            string mediaName;
            //Use title for iPod files
            if(IsIPodMedia(media))
            {
                mediaName = media.Title;
                if (media.Type == MediaType.Music)
                {
                    var artist = MediaUtil.GetArtist(media);
                    if (!string.IsNullOrEmpty(artist))
                        mediaName = string.Format("{0} - {1}", artist, media.Title);
                }
                mediaName = AddExtensionIfMissing(mediaName, media);
            }
            else
                mediaName = media.FileName;
            // Path.GetFileName drops any directory part left in the name, so the result sits
            // directly in the base folder.
            return Path.Combine(basePath, Path.GetFileName(CommonDesktopFunctions.MakeValidFileName(mediaName)));
        }

        /// <summary>
        /// Appends the extension unless the name already ends with it. For B with F01.m4a,
        /// LastIndexOf returns -1, not 1 - 4, so .m4a is appended; for B.m4a it returns 1, equal to
        /// 5 - 4, and nothing is added.
        /// </summary>
        private static string AddExtensionIfMissing(string mediaName, IMedia media)
        {
            var ext = Path.GetExtension(media.FileName);
            if (!string.IsNullOrEmpty(ext) && mediaName.LastIndexOf(ext) != (mediaName.Length - ext.Length))
                mediaName += ext;
            return mediaName;
        }
    }
}
