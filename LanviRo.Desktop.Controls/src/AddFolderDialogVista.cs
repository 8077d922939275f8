/*
 * Shows a folder picker with extra controls (a subfolder checkbox and a group of three media-type
 * checkboxes, all checked at first) and keeps the picked folder, the subfolder flag and the chosen
 * media types in its properties. A FileOk handler keeps the picker open on OK while no media type
 * is checked. ShowDialog reports OK only when the picker returned Ok and at least one media type
 * is set.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Solbenex.Components.Common;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.WindowsAPICodePack.Dialogs.Controls;
using Wintellect.PowerCollections;
using LanviRo.Desktop.Controls.Properties;

namespace LanviRo.Desktop.Controls
{
  public class AddFolderDialogVista : IAddFolderDialog
  {
    /// <summary>
    /// Keys by which the checkboxes are added and later looked up in the dialog's Controls
    /// collection; a mismatch would make the casts and lookups fail.
    /// </summary>
    private const string SubfoldersChk = "subfolders";
    private const string PicturesChk = "pictures";
    private const string VideosChk = "videos";
    private const string MusicChk = "music";

    /// <summary>
    /// A single dialog instance, so the checkbox states read after it closes are the ones the user
    /// left.
    /// </summary>
    private readonly CommonOpenFileDialog openFileDialog = new CommonOpenFileDialog();

    public bool AddSubFolders { get; private set; }
    public string Path { get; private set; }
    public ICollection<MediaType> MediaTypes { get; private set; }

    /// <summary>
    /// Maps the picker's result onto a WinForms DialogResult; the three properties are only
    /// assigned when the user confirms.
    /// </summary>
    public DialogResult ShowDialog ()
    {
      openFileDialog.IsFolderPicker = true;
      openFileDialog.Title = Resources.SelectFolder;
      openFileDialog.Multiselect = false;
      openFileDialog.EnsureFileExists = true;
      AddOpenFileDialogCustomControls (openFileDialog);
      openFileDialog.FileOk += OnFileOk;
      var result = openFileDialog.ShowDialog ();
      if ( result == CommonFileDialogResult.Ok ) {
        Path = openFileDialog.FileName;
        AddSubFolders = ( (CommonFileDialogCheckBox)openFileDialog.Controls[SubfoldersChk] ).IsChecked;
        MediaTypes = GetMediaTypes();
      }
      // MediaTypes is only read when the result is Ok, because && stops on a cancel, so an
      // unassigned collection is never touched here.
      return result == CommonFileDialogResult.Ok && MediaTypes.Count > 0
                 ? DialogResult.OK
                 : DialogResult.Cancel;
    }

    /// <summary>
    /// Builds a set from the three media checkboxes; with pictures and music checked it yields
    /// PHOTO and MUSIC, and with none checked an empty set.
    /// </summary>
    private ICollection<MediaType> GetMediaTypes ()
    {
      ICollection<MediaType> types = new Set<MediaType> ();
      if ( ( (CommonFileDialogCheckBox)openFileDialog.Controls[PicturesChk] ).IsChecked ) { types.Add (MediaType.PHOTO); }
      if ( ( (CommonFileDialogCheckBox)openFileDialog.Controls[VideosChk] ).IsChecked ) { types.Add (MediaType.VIDEO); }
      if ( ( (CommonFileDialogCheckBox)openFileDialog.Controls[MusicChk] ).IsChecked ) { types.Add (MediaType.MUSIC); }
      return types;
    }

    /// <summary>
    /// The subfolder checkbox sits alone, followed by a separator and then the grouped media
    /// checkboxes; every checkbox starts checked.
    /// </summary>
    private static void AddOpenFileDialogCustomControls (CommonFileDialog openFileDialog)
    {
      var checkbox = new CommonFileDialogCheckBox (SubfoldersChk, Resources.AddSubfolders, true);
      openFileDialog.Controls.Add (checkbox);
      var groupBox = new CommonFileDialogGroupBox (Resources.MediaType);
      var pictures = new CommonFileDialogCheckBox (PicturesChk, Resources.Pictures, true);
      var videos = new CommonFileDialogCheckBox (VideosChk, Resources.Videos, true);
      var music = new CommonFileDialogCheckBox (MusicChk, Resources.Music, true);
      groupBox.Items.Add (pictures);
      groupBox.Items.Add (videos);
      groupBox.Items.Add (music);
      openFileDialog.Controls.Add (new CommonFileDialogSeparator ());
      openFileDialog.Controls.Add (groupBox);
    }

    /// <summary>
    /// Runs when the user confirms; cancelling the event keeps the picker open until at least one
    /// media type is checked.
    /// </summary>
    private void OnFileOk (object sender, CancelEventArgs e)
    {
      var types = GetMediaTypes();
      if ( types.Count == 0 )
      {
        MessageBox.Show(Resources.SelectMediaType);
        e.Cancel = true;
      }
    }
  }
}
