/*
 * Validates passwords, user names and e-mail addresses, builds and edits semicolon-separated
 * "name<email>" friend lists, picks sidebar tree icons and shows modal light-box dialogs over the
 * main form. Validators share one pattern: they set an out error string from Resources and return
 * true only while it stays null. ConfirmLogOff reads activity state from objects resolved through
 * DTInject.Kernel and, if anything is active, asks through ShowActionDialog. That call goes
 * through ShowTwoButtonDialog, which maps the light box's TriState to a BiState.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net.Mail;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using LanviRo.Desktop.Controllers;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Forms.Properties;
using Solbenex.Components.Common;
using Solbenex.Repository;
using Infragistics.Win.UltraWinTree;
using LanviRo.Model.Interfaces;
using LanviRo.Desktop.Controls;
using Solbenex.Components.SystemInformation;
using Ninject.Core;
using LanviRo.Model.Implementation;

namespace LanviRo.Desktop.Classes
{
    public static class CommonDesktopFunctions
    {
        /// <summary>
        /// Null or empty input fails first; the minimum-length rule applies only when isDTPassword
        /// is true, so a one-character password passes when it is false.
        /// </summary>
        public static bool ValidPassword(string password, bool isDTPassword, out string errorString)
        {
            errorString = null;
            if(String.IsNullOrEmpty(password))
            {
                errorString = Resources.EnterPasswordAlert;
            }else
                if(isDTPassword && password.Length < CommonConstants.MinDTPasswordLength)
                {
                    errorString = Resources.EnterPasswordLengthAlert;
                }

            return (errorString == null);
        }

        /// <summary>
        /// Built once when the class loads: every character Path.GetInvalidFileNameChars returns,
        /// escaped for use inside a regex character class in MakeValidFileName.
        /// </summary>
        static readonly string InvalidChars = Regex.Escape(new string(Path.GetInvalidFileNameChars()));

        /// <summary>
        /// Checks run in order: empty, then too long, then characters. Letters and digits (Unicode
        /// ones included), whitespace, '.', '-', '_' and the apostrophe are allowed. The loop stops
        /// at the first other character, so "jo@n" fails at '@' with
        /// UserNameSpecialCharactersAlert.
        /// </summary>
        public static bool ValidUsername(string username, out string errorString)
        {
            errorString = null;
            if (String.IsNullOrEmpty(username))
            {
                errorString = Resources.EnterUserNameAlert;
            }
            else if (username.Length > CommonConstants.MaxDTUsernameLength)
            {
                errorString = Resources.UserNameTooLongAlert;
            }
            else
            {
                foreach (var c in username)
                {
                    if (!(Char.IsLetterOrDigit(c) || Char.IsWhiteSpace(c) 
                        || c == '.' || c == '-' || c == '_'
                        || c == '\''))
                    {
                        errorString = Resources.UserNameSpecialCharactersAlert;
                        break;
                    }
                }
            }
            return (errorString == null);
        }
        

        public static bool ValidEmail(string emailAddress, out string errorString)
        {
            errorString = null;

            if (String.IsNullOrEmpty(emailAddress))
            {
                errorString = Resources.EmptyEmailAddress;
            }
            else
            {
                try
                {
                    // Use the .NET MailAddress class first since this is what is ultimately going to be using the address
                    MailAddress mailAddress = new MailAddress(emailAddress);

                    // Double check the regular expression from http://www.ietf.org/rfc/rfc2822.txt
                    Regex emailRegEx = new Regex(@"^(?!\.)(""([^""\r\\]|\\[""\r\\])*""|"
                        + @"([-a-z0-9!#$%&'*+/=?^_`{|}~]|(?<!\.)\.)*)(?<!\.)"
                        + @"@[\w\.-]+\.[a-z][a-z\.]*[a-z]$", RegexOptions.IgnoreCase);

                    // Only the parsed Address is matched, so any display-name text that
                    // MailAddress accepted around the address is not tested here.
                    if (!emailRegEx.IsMatch(mailAddress.Address))
                    {
                        errorString = Resources.EnterValidEmailAddress;
                    }

                    // Check string length is no more than 50 characters
                    if (errorString == null && mailAddress.Address.Length > CommonConstants.MaxEmailAddressLength)
                    {
                        errorString = Resources.EmailLengthAlert;
                    }
                }
                catch (FormatException)
                {
                    // MailAddress throws FormatException for input it cannot parse; that is
                    // reported with the same message as a regex mismatch.
                    errorString = Resources.EnterValidEmailAddress;
                }
            }
            return (errorString == null);

        }

        /// <summary>
        /// Returns true without a dialog when nothing is active. Otherwise it names the active
        /// items, most combined case first. The result is true only if the user picks the Quit
        /// button. Sync state comes from SyncExecutor.Running; downloading counts as active when
        /// ActivityController.ImportCount is above zero.
        /// </summary>
        public static bool ConfirmLogOff(string title)
        {
            bool confirmed = true;
            string message = String.Empty;

            bool syncRunning = DTInject.Kernel.Get<SyncExecutor>().Running;
            bool uploading = false;
            bool downloading = DTInject.Kernel.Get<ActivityController>().ImportCount > 0;

            if (syncRunning && uploading && downloading)
            {
                message = String.Format(Resources.ActivityPausedThreeItems, Resources.Sync, Resources.Upload, Resources.Download);
            }
            else if (syncRunning && uploading)
            {
                message = String.Format(Resources.ActivityPausedTwoItems, Resources.Sync, Resources.Upload);

            }
            else if (syncRunning && downloading)
            {
                message = String.Format(Resources.ActivityPausedTwoItems, Resources.Sync, Resources.Download);

            }
            else if (uploading && downloading)
            {
                message = String.Format(Resources.ActivityPausedTwoItems, Resources.Upload, Resources.Download);

            }
            else if (syncRunning)
            {
                message = String.Format(Resources.ActivityPausedOneItem, Resources.Sync);
            }
            else if (uploading)
            {
                message = String.Format(Resources.ActivityPausedOneItem, Resources.Upload);
            }
            else if (downloading)
            {
                message = String.Format(Resources.ActivityPausedOneItem, Resources.Download);
            }
            if (!string.IsNullOrEmpty(message))
            {
                confirmed = ShowActionDialog(title, message, Resources.Quit);
            }
            return confirmed;
        }

        /// <summary>
        /// friends must not be null, since Trim is called on it. The entry plus its trailing ';' is
        /// removed first. The bare entry is removed only if that changed nothing, which the
        /// unchanged length shows. Example: removing Ann&lt;a@x&gt; from
        /// "Ann&lt;a@x&gt;;Bob&lt;b@x&gt;" gives "Bob&lt;b@x&gt;". Matching is exact and
        /// case-sensitive.
        /// </summary>
        public static string RemoveFriendName(string friends, string displayName, string friendEmail)
        {
            if (!String.IsNullOrEmpty(friends.Trim()))
            {
                string name = String.Format(CultureInfo.CurrentCulture, "{0}<{1}>", displayName, friendEmail);
                int newLength = friends.Length;

                friends = friends.Replace(name + ";", "");

                if (newLength == friends.Length)
                {
                    friends = friends.Replace(name, "");
                }
                
            }
            return friends;
        }

        /// <summary>
        /// New entries are prepended. Adding Ann with a@x to "Bob&lt;b@x&gt;" gives
        /// "Ann&lt;a@x&gt;;Bob&lt;b@x&gt;". Presence is tested by the e-mail alone, as a substring,
        /// so a display-name change for an existing address is ignored. A blank or whitespace-only
        /// list is replaced by the single entry.
        /// </summary>
        public static string AddFriendName(string friends, string displayName, string friendEmail)
        {
            if (!String.IsNullOrEmpty(friends.Trim()))
            {
                if (friends.IndexOf(friendEmail, StringComparison.CurrentCulture) == -1)
                {
                    // name not already present
                    friends = String.Format(CultureInfo.CurrentCulture, "{0}<{1}>;{2}",
                        displayName, friendEmail, friends);
                }
            }
            else
            {
                friends = String.Format(CultureInfo.CurrentCulture, "{0}<{1}>", displayName, friendEmail);
            }

            return friends;
        }

        /// <summary>
        /// check to see if we can play the given media
        /// </summary>
        public static bool CanPlayMedia(IMedia media)
        {
            return media.Type == MediaType.Audio || media.Type == MediaType.Video;
        }

        /// <summary>
        /// Extension method; the node must also implement ISidebarLibraryItem or the cast throws
        /// InvalidCastException. Node types without a case keep their current image. Podcast is the
        /// only case that also sets the active (open) image.
        /// </summary>
        public static void SetLibraryNodeItemIcon(this UltraTreeNode item)
        {
            ISidebarLibraryItem sidebarLibraryItem = (ISidebarLibraryItem)item;

            switch (sidebarLibraryItem.NodeType)
            {
                case LibraryNodeType.Pictures:
                    item.Override.NodeAppearance.Image = Resources.LibraryPictures;
                    break;
                case LibraryNodeType.Music:
                    item.Override.NodeAppearance.Image = Resources.LibraryMusic;
                    break;
                case LibraryNodeType.Videos:
                    item.Override.NodeAppearance.Image = Resources.LibraryVideo;
                    break;
                case LibraryNodeType.Playlist:
                    item.Override.NodeAppearance.Image = GetPlaylistNodeImage(sidebarLibraryItem);
                    break;
                case LibraryNodeType.Subscriptions:
                    item.Override.NodeAppearance.Image = Resources.PodcastIcon;
                    break;
                case LibraryNodeType.Podcast:
                    item.Override.ActiveNodeAppearance.Image = Resources.OpenedFolder;
                    item.Override.NodeAppearance.Image = Resources.ClosedFolder;
                    break;
            }
        }

        /// <summary>
        /// Falls back to the normal playlist image when Data is not an IPlaylist. The purchase
        /// playlist check comes first, so a purchase playlist never shows the imported image.
        /// </summary>
        private static Image GetPlaylistNodeImage(ISidebarLibraryItem sidebarLibraryItem)
        {
            Image image = Resources.playlist_normal;
            if (sidebarLibraryItem.Data is IPlaylist)
            {
                IPlaylist playlist = (IPlaylist) sidebarLibraryItem.Data;
                IUserPreferencesModel userPrefs = DtModel.Instance.UserPreferences;
                if (playlist.Id == userPrefs.PurchasePlaylist)
                {
                    image = Resources.playlist_purchased;
                }
                else if (playlist is PLPlaylist && ((PLPlaylist)playlist).IsImported)
                {
                    image = Resources.playlist_imported;
                }
            }
            return image;
        }
        #region utility functions
            /// <summary>
            /// replace commas with semicolons if commas are typed into the TextBox
            /// </summary>
            public static void OnKeyDownReplaceCommaWithSemicolon(object sender, KeyEventArgs e)
            {
                // KeyData includes modifier keys, so Shift+comma or Ctrl+comma pass through
                // unchanged.
                if (e.KeyData != Keys.Oemcomma)
                {
                    return;
                }

                // suppress a second VK_OEM_COMMA
                e.SuppressKeyPress = true;

                // you could also do this with SendKeys.Send(), but this is cleaner imo

                TextBox textBox = (TextBox) sender;
                // The current selection is replaced by ';' and the caret is placed just after it.
                // Example: text "abcd" with "c" selected (start 2, length 1) gives left "ab" and
                // right "d", so the text becomes "ab;d" and the caret goes to 3. The sender must
                // be a TextBox or the cast throws.
                string text = textBox.Text;
                int selectionStart = textBox.SelectionStart;
                int selectionEnd = selectionStart + textBox.SelectionLength;
                string right = text.Substring(selectionEnd);
                string left = text.Substring(0, selectionStart);

                textBox.Text = String.Format(CultureInfo.CurrentUICulture, "{0};{1}", left, right);
                textBox.Select(left.Length + 1, 0);

            }

        #endregion
        
        /// <summary>
        /// Show a Warning Message
        /// </summary>
        /// <param name="title">title to display in dialog</param>
        /// <param name="message">message to display in dialog</param>
        /// <param name="action">the action that will happen when the 'ok"(left) button is pressed</param>
        /// <returns> true if the action was taken, false otherwise</returns>
        public static bool ShowActionDialog(string title, string message, string action)
        {
            // The right button is always the Cancel caption, so a false result covers Cancel.
            return ShowTwoButtonDialog(title, message, action, Resources.CancelCaption) == BiState.Left;
        }

        /// <summary>
        /// Unlike the two-button versions, this runs on the calling thread without
        /// DTGlobals.Context. It returns Right whatever the light box reports. The dialog's only
        /// button is passed as the right button.
        /// </summary>
        public static BiState ShowOneButtonDialog(string title, string message, string buttonLabel)
        {
            TwoButtonDialog dialog = new TwoButtonDialog(title, message, buttonLabel);
            LightBox lightbox = new LightBox(DTInject.Kernel.Get<IMainFormView>());
            lightbox.ShowLightBox(dialog, dialog.btnRight, null);
            return BiState.Right;
        }

        public static BiState ShowTwoButtonDialog(string title, string message, string leftButtonText, string rightButtonText)
        {
            TriState lightBoxResult = TriState.Middle;
            // The dialog is built and shown inside the delegate passed to DTGlobals.Context.Send.
            // The captured result is read only after Send returns.
            DTGlobals.Context.Send(delegate
                                        {
                                            TwoButtonDialog dialog = new TwoButtonDialog(title, message, leftButtonText, rightButtonText);
                                            LightBox lightbox = new LightBox(DTInject.Kernel.Get<IMainFormView>());
                                            lightBoxResult = lightbox.ShowLightBox(dialog, dialog.btnLeft, dialog.btnRight);
                                        }, null);
            switch(lightBoxResult)
            {
                case TriState.Left: return BiState.Left;
                case TriState.Right: return BiState.Right;
                // Middle, the starting value, or any other result is not allowed to pass as a
                // choice; it throws.
                default: throw new InvalidOperationException ("unexpected ShowLightBox result");
            }
        }

        /// <summary>
        /// Same flow as the four-argument overload, with an extra check option on the dialog. Only
        /// the button choice is returned from here.
        /// </summary>
        public static BiState ShowTwoButtonDialog(string title, string message, string leftButtonText, string rightButtonText, string checkOptionText)
        {
            TriState lightBoxResult = TriState.Middle;
            DTGlobals.Context.Send(delegate
                                        {
                                            TwoButtonDialog dialog = new TwoButtonDialog(title, message, leftButtonText, rightButtonText, checkOptionText);
                                            LightBox lightbox = new LightBox(DTInject.Kernel.Get<IMainFormView>());
                                            lightBoxResult = lightbox.ShowLightBox(dialog, dialog.btnLeft, dialog.btnRight);
                                        }, null);
            switch (lightBoxResult)
            {
                case TriState.Left: return BiState.Left;
                case TriState.Right: return BiState.Right;
                default: throw new InvalidOperationException("unexpected ShowLightBox result");
            }
        }

        /// <summary>
        /// Each invalid file-name character becomes '_', one for one. On Windows "a:b?c" becomes
        /// "a_b_c".
        /// </summary>
        public static string MakeValidFileName(string name)
        {
            string invalidReStr = string.Format(@"[{0}]", InvalidChars);
            return Regex.Replace(name, invalidReStr, "_");
        }
    }
}
