/*
 * Maps sync exceptions to a small integer id, which then selects both a user message and a
 * help-page code. It also builds volume-usage chart data and converts GDI icons to WPF images.
 * GetSyncErrorId produces the id from SyncExIds, and GetSyncErrorMessage and GetSyncErrorUrl read
 * that same id as a position in SyncExMessages. Each id in the dictionary must therefore equal the
 * position of its entry in the array.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Collections.ObjectModel;
using System.Windows.Media;
using System.Windows.Interop;
using Solbenex.Components.Common;
using Solbenex.Repository;
using Solbenex.SyncEngine;
using LanviRo.Light.ViewModel.Properties;
using LanviRo.Model.Interfaces;

namespace LanviRo.Light.ViewModel
{
    static class VMUtilities
    {
        /// <summary>
        /// Help-page code returned for id 0 and for any id outside the table.
        /// </summary>
        static readonly string UNKNOWN_ERROR_PAGE = "019";

        /// <summary>
        /// Both tables are built the first time they are read and are reused afterwards.
        /// </summary>
        static IDictionary<Type, int> syncExIds;
        static System.Tuple<string, string>[] syncExMessages;

        static IDictionary<Type, int> SyncExIds
        {
            get
            {
                // Lookups in this dictionary match the exact runtime type only, so a subclass of a
                // listed exception gets no entry of its own.
                if (syncExIds == null)
                {
                    syncExIds = new Dictionary<Type, int>();
                    syncExIds.Add(typeof(Exception), 0);
                    syncExIds.Add(typeof(MediaNotAccessibleException), 1);
                    syncExIds.Add(typeof(MediaNotFoundException), 2);
                    syncExIds.Add(typeof(TranscoderException), 3);
                    syncExIds.Add(typeof(DiskFullException), 4);
                    syncExIds.Add(typeof(FileExistsException), 5);
                    syncExIds.Add(typeof(ProtectedMediaException), 6);
                    syncExIds.Add(typeof(UnsupportedMediaType), 7);
                    syncExIds.Add(typeof(SocketException), 8);
                    syncExIds.Add(typeof(ConnectionException), 9);
                    syncExIds.Add(typeof(WebException), 10);
                    syncExIds.Add(typeof(ITunesPlaylistEmptyException), 11);
                    syncExIds.Add(typeof(ITunesLaunchException), 12);
                    syncExIds.Add(typeof(ITunesClosedException), 13);
                    syncExIds.Add(typeof(System.IO.IOException), 14);
                    syncExIds.Add(typeof(System.IO.FileNotFoundException), 15);
                    syncExIds.Add(typeof(System.IO.DriveNotFoundException), 16);
                    syncExIds.Add(typeof(System.IO.PathTooLongException), 17);
                    syncExIds.Add(typeof(UnableToWriteFileException), 18);
                    syncExIds.Add(typeof(UnableToLocateWrittenFileException), 19);
                }
                return syncExIds;
            }
        }

        static System.Tuple<string, string>[] SyncExMessages
        {
            get
            {
                if (syncExMessages == null)
                {
                    // The position in this array is the id from SyncExIds. For example,
                    // DiskFullException maps to 4, which gives SyncExOutOfSpace with page "015".
                    // Ids 14 to 17 all share page "016", and ids 18 and 19 share page "020".
                    syncExMessages = new System.Tuple<string, string>[]{
                        new System.Tuple<string, string>(Resources.SyncExUnknown, UNKNOWN_ERROR_PAGE),
                        new System.Tuple<string, string>(Resources.SyncExCannotAccess, "005"),
                        new System.Tuple<string, string>(Resources.SyncExMediaNotFound, "013"),
                        new System.Tuple<string, string>(Resources.SyncExTranscodeError, "017"),
                        new System.Tuple<string, string>(Resources.SyncExOutOfSpace, "015"),
                        new System.Tuple<string, string>(Resources.SyncExAlreadyExists, "021"),
                        new System.Tuple<string, string>(Resources.SyncExDRM, "009"),
                        new System.Tuple<string, string>(Resources.SyncExUnsupportedFormat, "018"),
                        new System.Tuple<string, string>(Resources.SyncExDntpErrorCode, "008"),
                        new System.Tuple<string, string>(Resources.SyncExDntpConnection, "007"),
                        new System.Tuple<string, string>(Resources.SyncExDntp, "006"),
                        new System.Tuple<string, string>(Resources.SyncExITunesPlaylistItemsIncompatible, "012"),
                        new System.Tuple<string, string>(Resources.SyncExITunesLaunchFailed, "011"),
                        new System.Tuple<string, string>(Resources.SyncExITunesClosed, "010"),
                        new System.Tuple<string, string>(Resources.SyncExReadWrite, "016"),
                        new System.Tuple<string, string>(Resources.SyncExFileNotFound, "016"),
                        new System.Tuple<string, string>(Resources.SyncExDriveNotFound, "016"),
                        new System.Tuple<string, string>(Resources.SyncExPathTooLong, "016"),
                        new System.Tuple<string, string>(Resources.SyncExUnableToWriteFile, "020"),
                        new System.Tuple<string, string>(Resources.SyncExUnableToLocateWrittenFile, "020"),
                    };
                }
                return syncExMessages;
            }
        }

        /// <summary>
        /// Returns -1 only when ex is null. Any other exception type that is not listed falls
        /// through TryGetValue, which leaves ix at 0, so it gets the generic unknown message.
        /// winSockErrorCode stays -1 unless a socket error is found.
        /// </summary>
        public static int GetSyncErrorId(Exception ex, out int winSockErrorCode)
        {
            int ix = -1;
            winSockErrorCode = -1;

            if (ex != null)
            {
                // A socket failure is recognised either directly or as the inner exception of an
                // IOException. For example, an IOException wrapping a SocketException yields id 8
                // along with that socket's ErrorCode.
                if (ex is System.Net.Sockets.SocketException
                    || (ex is System.IO.IOException && ex.InnerException != null && ex.InnerException is System.Net.Sockets.SocketException))
                {
                    // Exactly one of the two cases holds here, so the coalesce picks the direct
                    // exception or else its inner one.
                    SocketException socketException = (ex as SocketException) ?? (SocketException)ex.InnerException;
                    winSockErrorCode = socketException.ErrorCode;
                    ix = SyncExIds[typeof(SocketException)];
                }
                else if (ex is System.Net.WebException)
                {
                    // The is test also catches subclasses of WebException, so all of them get id
                    // 10.
                    ix = SyncExIds[typeof(WebException)];
                }
                else if (ex is System.IO.IOException)
                {
                    // Known IOException subclasses keep their own ids, for example
                    // FileNotFoundException gives 15. Any other IOException, such as
                    // DirectoryNotFoundException, falls back to 14.
                    if (!SyncExIds.TryGetValue(ex.GetType(), out ix))
                    {
                        ix = SyncExIds[typeof(System.IO.IOException)];
                    }
                }
                else
                {
                    SyncExIds.TryGetValue(ex.GetType(), out ix);
                }
            }
            return ix;
        }

        /// <summary>
        /// The socket code is passed as the format argument only when it is 0 or more. For example,
        /// id 8 with code 10061 formats SyncExDntpErrorCode with 10061. An id of -1 or one past the
        /// end gives SyncExUnknown.
        /// </summary>
        public static string GetSyncErrorMessage(int exId, int socketError)
        {
            if (exId >= 0 && exId < SyncExMessages.Length)
            {
                if (socketError >= 0)
                {
                    return string.Format(CultureInfo.CurrentUICulture, SyncExMessages[exId].Item1, socketError);
                }
                else
                {
                    return SyncExMessages[exId].Item1;
                }
            }

            return Resources.SyncExUnknown;
        }

        /// <summary>
        /// Uses the same bounds as GetSyncErrorMessage: -1 gives UNKNOWN_ERROR_PAGE and id 4 gives
        /// "015".
        /// </summary>
        public static string GetSyncErrorUrl(int exId)
        {
            if (exId >= 0 && exId < SyncExMessages.Length)
            {
                return SyncExMessages[exId].Item2;
            }

            return UNKNOWN_ERROR_PAGE;
        }

        public static ObservableCollection<KeyValuePair<string, double>> ExtractVolumeUsage(IDevice device)
        {
            // The TimeLogger is disposed when the using block ends, so the timing covers the
            // capacity reads and the list construction.
            using (new TimeLogger("Volume usage query: " + device.Id))
            {
                IDictionary<MediaType, long> volumeUsage = device.VolumeUsage;
                // A device that cannot report usage yields null rather than a list, and callers
                // must allow for that.
                if (volumeUsage == null)
                {
                    ErrorLog.Default.WriteWarning("Failed to read device volume usage!");
                    return null;
                }

                long total = device.TotalCapacity;
                long free = device.FreeCapacity;
                // Other is whatever is neither free nor attributed to a media type. For example,
                // total 100, free 40 and usage 30+10+5 give 100 − (40 + 45) = 15. Every MediaType
                // value in the dictionary counts toward the sum, including types not shown as
                // their own slice.
                long other = total - (free + volumeUsage.Values.Sum());

                // Indexing requires Audio, Image and Video keys to be present; a missing key
                // throws KeyNotFoundException. The labels are fixed keys and the slices always
                // come in this order.
                return new ObservableCollection<KeyValuePair<string, double>>()
                    {
                        new KeyValuePair<string,double>("Music", volumeUsage[MediaType.Audio]),
                        new KeyValuePair<string,double>("Pictures", volumeUsage[MediaType.Image]),
                        new KeyValuePair<string,double>("Videos", volumeUsage[MediaType.Video]),
                        new KeyValuePair<string,double>("Other", other),
                        new KeyValuePair<string,double>("Free", free)
                    };
            }
        }

        public static ObservableCollection<KeyValuePair<string, double>> GetVolumeUsageTestData()
        {
            // Sample data with the same five labels in the same order as ExtractVolumeUsage, so
            // bindings can treat the two alike.
            return new ObservableCollection<KeyValuePair<string, double>>()
                    {
                        new KeyValuePair<string,double>("Music", 4.024e7),
                        new KeyValuePair<string,double>("Pictures", 8.097152e6),
                        new KeyValuePair<string,double>("Videos", 5.24288e7),
                        new KeyValuePair<string,double>("Other", 7.48576e7),
                        new KeyValuePair<string,double>("Free", 1.0097152e8)
                    };
        }

        public static MediaType GetMediaTypeFor(SettingType settingType)
        {
            switch (settingType)
            {
                case SettingType.Photos: return MediaType.Image;
                case SettingType.Music: return MediaType.Audio;
                case SettingType.Videos: return MediaType.Video;
                // Setting types that are not media pages, such as Device or EULA, all return
                // default(MediaType).
                default: return default(MediaType);
            }
        }

        /// <summary>
        /// Icon.ToImageSource from http://stackoverflow.com/questions/1745665/loading-icons-from-users-os-with-c-sharp
        /// </summary>
        public static ImageSource CreateImageSource(this System.Drawing.Icon icon)
        {
            Bitmap bmp = icon.ToBitmap();
            // GetHbitmap creates a GDI bitmap handle that the caller owns and must delete.
            IntPtr hBitmap = bmp.GetHbitmap();

            // The WPF BitmapSource is created from the handle, after which the handle is deleted
            // below.
            ImageSource wpfBitmap = Imaging.CreateBitmapSourceFromHBitmap(
                 hBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty,
                 System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

            if (!SafeNativeMethods.DeleteBitmapObject(hBitmap))
            {
                // The parameterless Win32Exception picks up the last Win32 error code left by the
                // failed delete.
                throw new Win32Exception();
            }

            return wpfBitmap;
        }

    }
}
