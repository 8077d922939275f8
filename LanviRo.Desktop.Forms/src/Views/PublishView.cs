/*
 * Builds one label and one input control for each publishable metadata entry when Setup runs,
 * keeps a separate map of metadata values for every media item, and moves through three UI states:
 * collecting metadata, publishing, and done. An edit in a value control is written into the maps
 * of all selected media and raises DataChanged. A selection change loads the values shared by the
 * selected media back into the controls, and updatingUI stops those writes from flowing back into
 * the maps. ShowStatus, EndPublish and SetMediaStatus can be called from another thread; they
 * re-post themselves to the UI thread with BeginInvoke. Setup has to run before Add, because Add
 * reads supportedMetadata and the default values that Setup builds.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Forms.Properties;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Themes;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using LanviRo.Publishing.Plugins;
using Solbenex.Repository;
using Ninject.Core;
using AppearanceBase = Infragistics.Win.AppearanceBase;

#endregion

namespace LanviRo.Desktop.Views
{
    #region Publish View

    /// <summary>
    /// View for publishing media
    /// </summary>
    public sealed partial class PublishView : DTDialogBase, IPublishView
    {

        #region Fields

        /// <summary>
        /// Suffix appended to a metadata id's string to name its warning picture box, so
        /// GetWarningControl can find the icon again by name, e.g. id 12 gives "12WARN".
        /// </summary>
        private const string WarningName = "WARN";

        /// <summary>
        /// Row layout: the first metadata row sits at y 14 and each later row is 31 pixels lower,
        /// so rows 0, 1 and 2 sit at y 14, 45 and 76.
        /// </summary>
        private const int LabelYStart = 14;
        private const int LabelXOffset = 12;
        private const int LabelYIncrement = 31;
        private const int LabelWidth = 150;
        private const int LabelHeight = 14;

        private const int ComboBoxWidth = 355;
        private const int ComboBoxHeight = 21;
        private const int TextBoxWidth = 355;
        private const int TextBoxHeight = 20;
        private const int CheckBoxWidth = 80;
        private const int CheckBoxHeight = 17;

        /// <summary>
        /// Value controls start 7 pixels into valuesPanel and are nudged up from their row's y,
        /// e.g. a text box in row 1 has its top at 45 - 4 = 41.
        /// </summary>
        private const int ValueXOffset = 7;
        private const int ComboBoxYOffset = -4;
        private const int TextBoxYOffset = -4;
        private const int CheckBoxYOffset = -2;

        /// <summary>
        /// The warning icon is placed 6 pixels past the right edge of its value control, with a
        /// vertical offset chosen per control kind.
        /// </summary>
        private const int WarningImageValueEndXOffset = 6;
        private const int WarningImageComboBoxYOffset = 2;
        private const int WarningImageTextBoxYOffset = 2;
        private const int WarningImageCheckBoxYOffset = 0;

        private readonly IUserPreferencesModel userPreferencesModel;

        /// <summary>
        /// Set by Setup and null until then; Add and the selection and change handlers all iterate
        /// or search it.
        /// </summary>
        private Collection<PublishableMetadata> supportedMetadata;
        /// <summary>
        /// True only while the selection handler is filling controls with common values; the change
        /// handlers return early so those fills are not written into every selected media's map.
        /// </summary>
        private bool updatingUI;
        private UIState uiState = UIState.CollectMetadata;
        private string publishName;
        /// <summary>
        /// One entry per metadata id, added as each value control is created; its keys also decide
        /// which controls the selection handler refreshes, and Add copies it for every new media
        /// item.
        /// </summary>
        private readonly MetadataValuesMap defaultMetadataValues = new MetadataValuesMap();
        /// <summary>
        /// Holds the value map of each media item; entries are added in Add and removed in
        /// RemoveSelected, and GetMetadataForMedia reads them directly.
        /// </summary>
        private readonly Dictionary<IMedia, MetadataValuesMap> mediaToMetadata = new Dictionary<IMedia, MetadataValuesMap>();
        /// <summary>
        /// The item most recently passed to SetMediaStatus, kept so that a resize during publishing
        /// can scroll it back into view.
        /// </summary>
        private IMedia targetMediaItem;

        #endregion

        #region Events

        /// <summary>
        /// Event triggered when the start publish button has been pressed.
        /// </summary>
        public event EventHandler Publish = delegate { };

        /// <summary>
        /// Event triggered when a cancel has been requested
        /// </summary>
        public event EventHandler Cancel = delegate { };

        /// <summary>
        /// Event triggered when dragging something around
        /// </summary>
        public event DragEventHandler DragEnterView = delegate { };

        /// <summary>
        /// Event triggered when dragging something around
        /// </summary>
        public event DragEventHandler DragOverView = delegate { };

        /// <summary>
        /// Event triggered when dragging something around
        /// </summary>
        public event DragEventHandler DragDropView = delegate { };

        /// <summary>
        /// Event triggered when dragging something around
        /// </summary>
        public event ItemDragEventHandler ItemDragView = delegate { };

        /// <summary>
        /// Event triggered when the user closes the view
        /// </summary>
        public event EventHandler ViewClosing = delegate { };

        /// <summary>
        /// Event triggered when openning published media
        /// </summary>
        public event EventHandler OpenPublishedMedia = delegate { };

        /// <summary>
        /// Event triggered when data in the metadata has been changed and needs to be validated
        /// </summary>
        public event EventHandler<DataChangedEventArgs> DataChanged = delegate { };

        #endregion

        #region Properties

        /// <summary>
        /// Asked of the thumbnail viewer on each read; the view keeps no copy of the selection.
        /// </summary>
        public IList<IMedia> SelectedMedia
        {
            get { return thumbnailViewer.SelectedMedia(); }
        }

        /// <summary>
        /// Asked of the thumbnail viewer on each read, so counts taken from it reflect adds and
        /// removals made just before.
        /// </summary>
        public IList<IMedia> Media
        {
            get { return thumbnailViewer.GetMediaList(); }
        }

        #endregion
        #region Constructors

        [Inject]
        public PublishView()
        {
            // The preferences model is stored so that Load can restore, and OnClosed can save, the
            // splitter position.
            userPreferencesModel = DtModel.Instance.UserPreferences;
            
            InitializeComponent();
                       
            //setup the thumbnailViewer
            thumbnailViewer.SetSortingOnMediaType();
            thumbnailViewer.NoMediaWarningText = Resources.NoMediaWarning;
            // The no-media warning is shown at once because the viewer starts out empty.
            thumbnailViewer.ShowNoMediaWarning(true, false);

            actionButton.Text = Resources.PublishCaption;

            IsOwned = false;
            SaveState = true;
        }

        #endregion

        #region IPublishView Members

        /// <summary>
        /// Stores the metadata list and the destination name, sets the title, and creates one row
        /// of controls per entry; each call adds another full set of controls and default entries.
        /// </summary>
        void IPublishView.Setup(Collection<PublishableMetadata> supportdMetadata, string name)
        {
            supportedMetadata = supportdMetadata;
            publishName = name;

            // Title pattern: publish caption, destination name, a dash, then the themed
            // application caption.
            Title = String.Format(CultureInfo.CurrentCulture, "{0} {1} - {2}",
                                  Resources.PublishToCaption,
                                  publishName,
                                  ThemeManager.Instance.GetString("lanviRoCaption"));

            int yPosition = LabelYStart;
            int tabIndex = 0;
            // With three entries the labels land at y 14, 45 and 76 and the value controls get tab
            // indices 0, 1 and 2.
            foreach (PublishableMetadata x in supportedMetadata)
            {
                //create a new label control
                CreateLabelControl(x.Name, yPosition);
                CreateValueControl(x, yPosition, tabIndex);

                yPosition += LabelYIncrement;
                ++tabIndex; //assign this tab index to the next control we create
            }
        }

        /// <summary>
        /// Chooses the input kind: Many with Text or Integer gives a text box, Many with Boolean a
        /// check box, and One or ZeroOrOne a combo box; a hidden warning icon is then placed beside
        /// the control.
        /// </summary>
        private void CreateValueControl(PublishableMetadata metadata, int labelYPosition, int tabIndex)
        {
            int warningImageOffset = 0;
            Control control = null;
            switch (metadata.MetadataPrevalence)
            {
                case MetadataPrevalence.Many:  //only text controls for many
                    switch (metadata.MetadataType)
                    {
                        case MetadataType.Text:
                        case MetadataType.Integer:
                            control = CreateTextBox(metadata.Id, metadata.MetadataType, metadata.Min, metadata.Max, metadata.DefaultValue, labelYPosition, tabIndex);
                            warningImageOffset = WarningImageTextBoxYOffset;
                            break;

                        case MetadataType.Boolean:
                            // The default value is read as a bool and becomes the check box's
                            // initial state.
                            control = CreateCheckBox(metadata.Id, metadata.Name, (metadata.DefaultValue as bool?).Value, labelYPosition, tabIndex);
                            warningImageOffset = WarningImageCheckBoxYOffset;
                            break;
                    }
                    break;

                case MetadataPrevalence.One:
                case MetadataPrevalence.ZeroOrOne:
                    // ZeroOrOne gives a DropDown combo that accepts typed text; One gives a
                    // DropDownList limited to the listed options.
                    bool editable = metadata.MetadataPrevalence == MetadataPrevalence.ZeroOrOne;                    
                    control = CreateComboBox(metadata.Id, editable, metadata.ListOptions, metadata.DefaultValue as string, labelYPosition, tabIndex);
                    warningImageOffset = WarningImageComboBoxYOffset;
                    break;
            }
            
            CreateWarningImage(metadata.Id, control, warningImageOffset);
        }

        /// <summary>
        /// Adds a hidden 16x16 exclamation icon, named from the id plus WarningName, to the right
        /// of the value control; ShowWarningIcon and HideWarningIcon toggle its visibility later.
        /// </summary>
        private void CreateWarningImage(IConvertible id, Control control, int warningImageYOffset)
        {
            var warningImage = new PictureBox();
            valuesPanel.Controls.Add(warningImage);
            ((ISupportInitialize) (warningImage)).BeginInit();
            valuesPanel.Controls.Add(warningImage);
            // Anchored top-right so the icon stays beside value controls that stretch with the
            // panel.
            warningImage.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            warningImage.Image = Resources.ErrorExclamation;
            // Example: a text box at x 7 with width 355 ends at 362, so the icon sits at x 368; in
            // row 1 its top is 41 + 2 = 43.
            warningImage.Location = new Point(control.Right + WarningImageValueEndXOffset, control.Top + warningImageYOffset);
            warningImage.Name = IdToString(id) + WarningName;
            warningImage.Size = new Size(16, 16);
            warningImage.TabIndex = 0;
            warningImage.TabStop = false;
            warningImage.Visible = false;
            ((ISupportInitialize) (warningImage)).EndInit();
        }

        /// <summary>
        /// Creates a stretching text box named by the metadata id, so textBox_TextChanged can parse
        /// the id back from Name.
        /// </summary>
        private Control CreateTextBox(int id, MetadataType metadataType, int min, int max, object defaultValue, int labelYPosition, int tabIndex)
        {
            var textBox = new TextBox();
            valuesPanel.Controls.Add(textBox);

            textBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            textBox.Location = new Point(ValueXOffset, labelYPosition + TextBoxYOffset);
            textBox.Name = IdToString(id);
            textBox.Size = new Size(TextBoxWidth, TextBoxHeight);
            textBox.TabIndex = tabIndex;
            // The handler is attached before the default text is set, so setting it runs
            // textBox_TextChanged; with no media selected nothing is written, but DataChanged is
            // raised for this id.
            textBox.TextChanged += textBox_TextChanged;
			
            if (metadataType == MetadataType.Integer)
            {
                // An Integer default is unboxed as int, written with invariant culture, and given
                // a key filter that admits only digits and backspace.
                textBox.Text = ((int)defaultValue).ToString(CultureInfo.InvariantCulture);
                textBox.KeyPress += integerOnly_KeyPress;
            }
            else
            {
                textBox.Text = (string)defaultValue;
            }

            // The text box's text is what gets recorded, so Integer defaults go into the defaults
            // map as strings, while textBox_TextChanged later stores parsed ints.
            defaultMetadataValues.Add(id, textBox.Text);

            return textBox;
        }

        /// <summary>
        /// Creates a check box named by the metadata id and captioned with the metadata's name.
        /// </summary>
        private Control CreateCheckBox(int id, string name, bool defaultValue, int labelYPosition, int tabIndex)
        {
            var checkBox = new CheckBox();
            valuesPanel.Controls.Add(checkBox);

            checkBox.AutoSize = true;
            checkBox.Location = new Point(ValueXOffset, labelYPosition + CheckBoxYOffset);
            checkBox.Name = IdToString(id);
            checkBox.Size = new Size(CheckBoxWidth, CheckBoxHeight);
            checkBox.TabIndex = tabIndex;
            checkBox.Text = name;
            checkBox.UseVisualStyleBackColor = true;
            checkBox.Checked = defaultValue;
            // CheckedChanged is attached after Checked is set, so the initial value raises no
            // change event.
            checkBox.CheckedChanged += checkBox_CheckedChanged;

            // The default is stored as a bool, matching what checkBox_CheckedChanged later writes.
            defaultMetadataValues.Add(id, defaultValue);

            return checkBox;
        }

        /// <summary>
        /// Creates a stretching combo box filled with the metadata's list options, with the default
        /// as its initial selection.
        /// </summary>
        private Control CreateComboBox(int id, bool editable, IList<object> listOptions, string defaultValue, int labelYPosition, int tabIndex)
        {
            var comboBox = new ComboBox();
            valuesPanel.Controls.Add(comboBox);

            comboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            comboBox.DropDownStyle = editable ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
            comboBox.FormattingEnabled = true;
			// AddRange needs an array, so the option list is copied into one with the same order
			// and length.
			comboBox.Items.AddRange(ObjectListToArray<object>(listOptions));
            comboBox.Location = new Point(ValueXOffset, labelYPosition + ComboBoxYOffset);
            comboBox.Name = IdToString(id);
            comboBox.Size = new Size(ComboBoxWidth, ComboBoxHeight);
            comboBox.TabIndex = tabIndex;
			comboBox.SelectedItem = defaultValue;
            // Both handlers are attached after SelectedItem is set, so the initial selection
            // raises no change event.
            comboBox.SelectedIndexChanged += comboBox_SelectedIndexChanged;
            comboBox.TextChanged +=comboBox_TextChanged;

            // The default may be null here, because the caller passes DefaultValue through an "as
            // string" cast.
            defaultMetadataValues.Add(id, defaultValue);

            return comboBox;
        }

        /// <summary>
        /// Copies the list into a new array of the same length, casting each element to T in order.
        /// </summary>
        private static T[] ObjectListToArray<T>(IList<object> list)
        {
            var newArray = new T[list.Count];

            for (int i = 0; i < list.Count; ++i)
            {
                newArray[i] = (T)list[i];
            }
            
            return newArray;
        }

        /// <summary>
        /// Adds a right-aligned caption at the row's y in labelsPanel; its Name is the display text
        /// rather than the id, so id lookups never match labels.
        /// </summary>
        private void CreateLabelControl(string text, int labelYPosition)
        {
            var label = new System.Windows.Forms.Label();
            labelsPanel.Controls.Add(label);

            label.Location = new Point(LabelXOffset, labelYPosition);
            label.Name = text;
            label.Size = new Size(LabelWidth, LabelHeight);
            label.TabIndex = 0;
            label.Text = text;
            label.TextAlign = ContentAlignment.MiddleRight;
        }

        /// <summary>
        /// Opens the dialog modelessly, so the caller continues while the view stays open.
        /// </summary>
        void IPublishView.Show()
        {
            ShowModeless();
        }

        #endregion

        /// <summary>
        /// Adds media that the viewer does not already hold and gives each new item its own copy of
        /// the defaults.
        /// </summary>
        public void Add(IList<IMedia> mediaItems)
        {
            if(mediaItems.Count > 0)
            {
                // True when the viewer already held media; only when it was empty before is the
                // first item selected and focus moved to the first value control.
                bool firstAddition = Media.Count > 0;

                //check for duplicates
				IList<IMedia> currentMedia = Media;
				var addedMedia = new List<IMedia>();
                foreach(var mediaItem in mediaItems)
                {
					// Checked against the media present before this call, so items already in the
					// viewer are skipped.
					if(!currentMedia.Contains(mediaItem))
					{
						addedMedia.Add(mediaItem);
					}
                }

                thumbnailViewer.AddRange(addedMedia);

                foreach(IMedia mediaItem in addedMedia)
                {
                    //add any defaults
                    var metadataMap = CloneDefaultMetadataValues();
                    foreach (var publishableMetadata in supportedMetadata)
                    {
                        if (publishableMetadata.DefaultAsMediaName)
                        {
							// Entries flagged DefaultAsMediaName take the item's title without its
							// extension, e.g. "beach.jpg" becomes "beach".
							metadataMap[publishableMetadata.Id] = Path.GetFileNameWithoutExtension(mediaItem.Title);
                        }
                    }

                    mediaToMetadata.Add(mediaItem, metadataMap);
                }

                if(!firstAddition)
                {
                    thumbnailViewer.SelectFirstItem();
                    // The first control added to valuesPanel is the value control of the first
                    // metadata row, since each row adds its value control before its warning icon.
                    ActiveControl = valuesPanel.Controls[0];
                }
            }
            // The warning is refreshed even when the incoming list is empty.
            thumbnailViewer.ShowNoMediaWarning(Media.Count == 0, false);
            SetEnabling();
        }

        /// <summary>
        /// The selection is captured before removal, because once the items are gone the viewer has
        /// no selection from which to find the maps to drop.
        /// </summary>
        private void RemoveSelected()
        {
            //remove from the map
            var selectedMedia = SelectedMedia;
            thumbnailViewer.RemoveMedia(selectedMedia);           
            thumbnailViewer.ShowNoMediaWarning(thumbnailViewer.MediaCount <= 0, false);
            foreach (var toBeRemoved in selectedMedia)
            {
                mediaToMetadata.Remove(toBeRemoved);
            }
            SetEnabling();
        }

        /// <summary>
        /// Builds a new map with the same entries so later edits to one media item's values leave
        /// the defaults and other items untouched.
        /// </summary>
        private MetadataValuesMap CloneDefaultMetadataValues()
        {
            var result = new MetadataValuesMap();
            foreach (var i in defaultMetadataValues)
            {
                result.Add(i.Key, i.Value);
            }
            return result;
        }

        /// <summary>
        /// Linear search by id; throws ArgumentException when no supported metadata has that id.
        /// </summary>
        private PublishableMetadata GetSupportedMetadata(int id)
        {
            foreach (PublishableMetadata metadata in supportedMetadata)
            {
                if (metadata.Id == id)
                {
                    return metadata;
                }
            }
            throw new ArgumentException("id not a valid metadata identifier", "id");
        }

        /// <summary>
        /// Starts a drag from the viewer only while metadata is being collected.
        /// </summary>
        void IPublishView.DoDragDrop(string key)
        {
            if(uiState == UIState.CollectMetadata)
            {
                thumbnailViewer.DoDragDrop(key);
            }
        }

        delegate void ShowStatusDelegate(string message);

        /// <summary>
        /// Called from another thread, it posts itself back through BeginInvoke and returns at
        /// once; the text is applied later on the UI thread.
        /// </summary>
        void IPublishView.ShowStatus(string message)
        {
            if(InvokeRequired)
            {
                BeginInvoke(new ShowStatusDelegate(((IPublishView)this).ShowStatus), new object[] { message });
            }
            else
            {
                status.Text = message;
                status.Visible = true;
            }
        }

        void IPublishView.HideStatus()
        {
            status.Visible = false;
        }

        /// <summary>
        /// Switches to the Publishing state, clears the selection, stops drops, fades the
        /// thumbnails, collapses the metadata pane and starts the progress view at 0 of
        /// totalProgress.
        /// </summary>
        void IPublishView.StartPublish(int totalProgress)
        {
            //transition to the publish UI
            uiState = UIState.Publishing;
            thumbnailViewer.DeselectAll();
            thumbnailViewer.AllowDrop = false;
            thumbnailViewer.FadeThumbnails = true;
            
            //collapse the metadata area
            labelsPanel.Visible = false;
            splitContainer.Panel2Collapsed = true;
            
            //prepare the progress view for progress
            progressView.Maximum = totalProgress;
            // Each call adds a subscription, relaying a cancel from the progress view to this
            // view's Cancel event.
            progressView.Cancel += progressView_Cancel;
            // Two message slots: index 0 holds the current item name, set by UpdateProgress, and
            // index 1 holds the phase, set by UpdatePhase.
            progressView.SetProgressMessages(new[] {string.Empty, string.Empty});
            progressView.Start(0);

            // With the state now Publishing, SetEnabling disables the action button.
            SetEnabling();
        }

        void IPublishView.UpdatePhase(string phase)
        {
            progressView.GetProgressMessages()[1] = phase;
        }

        void progressView_Cancel(object sender, EventArgs e)
        {
            Cancel(sender, e);
        }

        delegate void EndPublishDelegate(int totalCount, int errorCount);

        /// <summary>
        /// Posts itself to the UI thread if needed, then hides the progress view, enters
        /// PublishingDone and turns the action button into Close.
        /// </summary>
        void IPublishView.EndPublish(int totalCount, int errorCount)
        {
            if(InvokeRequired)
            {
                BeginInvoke(new EndPublishDelegate(((IPublishView)this).EndPublish), new object[] { totalCount, errorCount });
            }
            else
            {
                //display the final result
                progressView.ProgressCompletedMessage = string.Empty;
                progressView.Completed = true;
                progressView.HideControl();

                uiState = UIState.PublishingDone;
                actionButton.Image = Resources.CloseButtonImage;
                actionButton.Text = Resources.Close;

                //we can now allow dragging of the files back out
                openPublishedMedia.Visible = true;
                // Enabled only if at least one item succeeded: 5 total with 2 errors enables it,
                // while 5 total with 5 errors leaves it disabled.
                openPublishedMedia.Enabled = (totalCount > errorCount);

                SetEnabling();
            }
        }

        delegate void SetMediaStatusDelegate(IMedia mediaItem, MediaStatus mediaStatus, string statusMessage);
        /// <summary>
        /// Records the item for later resizes, sets its status, shows the message only when it is
        /// non-empty so an earlier message stays otherwise, then scrolls the item into view and
        /// repaints.
        /// </summary>
        void IPublishView.SetMediaStatus(IMedia mediaItem, MediaStatus mediaStatus, string statusMessage)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new SetMediaStatusDelegate(((IPublishView) this).SetMediaStatus),
                            new object[] { mediaItem, mediaStatus, statusMessage });
            }
            else
            {
                targetMediaItem = mediaItem;
                mediaItem.Status = mediaStatus;
                if (!string.IsNullOrEmpty(statusMessage))
                {
                    thumbnailViewer.SetMessage(mediaItem, statusMessage);
                }

                //bounce around to keep this media item in view
                thumbnailViewer.EnsureVisible(mediaItem);
                thumbnailViewer.Refresh();
            }
        }

        /// <summary>
        /// Moves the bar to totalProgress and puts the item name in message slot 0.
        /// </summary>
        void IPublishView.UpdateProgress(string itemName, int totalProgress)
        {
            progressView.UpdateProgress(totalProgress);
            progressView.GetProgressMessages()[0] = itemName;
        }

        /// <summary>
        /// Shows the icon for the id and sets its tooltip; the id must be one created by Setup.
        /// </summary>
        void IPublishView.ShowWarningIcon(int id, string toolTipText)
        {
            Control control = GetWarningControl(id);
            control.Visible = true;
            toolTip.SetToolTip(control, toolTipText);
        }

        void IPublishView.HideWarningIcon(int id)
        {
            GetWarningControl(id).Visible = false;
        }

        /// <summary>
        /// Find searches only the direct children of valuesPanel; an id without an icon returns an
        /// empty array, and indexing it throws.
        /// </summary>
        private Control GetWarningControl(IConvertible id)
        {
            string warningControlName = IdToString(id) + (WarningName);
            Control[] warningImages = valuesPanel.Controls.Find(warningControlName, false);
            return warningImages[0];
        }

        /// <summary>
        /// Uses the dictionary indexer, so a media item never passed to Add throws
        /// KeyNotFoundException.
        /// </summary>
        public MetadataValuesMap GetMetadataForMedia(IMedia mediaItem)
        {
            return mediaToMetadata[mediaItem];
        }

        #region DTDialogBase Overrides

        /// <summary>
        /// Cancels closing only while in the Publishing state; in other states the request is left
        /// as it came in.
        /// </summary>
        public override void OnClosing(CancelEventArgs e, bool dialogResult)
        {
            if (uiState == UIState.Publishing)
            {
                //prevent close while publishing in progress
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Saves the splitter position, disposes the thumbnail viewer, then tells listeners the
        /// view has closed.
        /// </summary>
        public override void OnClosed()
        {
            userPreferencesModel.PublishSplitPosition = splitContainer.SplitterDistance;
            userPreferencesModel.SaveAndNotifyIfDirty();

            thumbnailViewer.Dispose();
            ViewClosing(this, EventArgs.Empty);
        }

        #endregion

        /// <summary>
        /// Relays the click to the OpenPublishedMedia event, passing the button as sender.
        /// </summary>
        private void openPublishedMedia_Click(object sender, EventArgs e)
        {
            OpenPublishedMedia(sender, e);
        }

        #region Event Handlers

		/// <summary>
		/// Starts publishing while collecting metadata and closes the dialog once publishing is
		/// done; in the Publishing state it does nothing.
		/// </summary>
		private void actionButton_Click(object sender, EventArgs e)
        {
            switch (uiState)
            {
                case UIState.CollectMetadata:
                    Publish(this, EventArgs.Empty);
                    break;

                case UIState.PublishingDone:
                    Close();
                    break;
            }
        }

        /// <summary>
        /// Draws the shared footer background on the bottom panel.
        /// </summary>
        private void bottomPanel_Paint(object sender, PaintEventArgs e)
        {
            CommonItemsPaint.PaintFooterPane(e.Graphics, bottomPanel, false);
        }

        /// <summary>
        /// This handler and the three below forward drag events only while collecting metadata, so
        /// the view takes no drops once publishing has begun.
        /// </summary>
        private void thumbnailViewer_DragEnter(object sender, DragEventArgs e)
        {
            if (uiState == UIState.CollectMetadata)
            {
                DragEnterView(sender, e);
            }
        }

        private void thumbnailViewer_DragOver(object sender, DragEventArgs e)
        {
            if (uiState == UIState.CollectMetadata)
            {
                DragOverView(sender, e);
            }
        }

        private void thumbnailViewer_DragDrop(object sender, DragEventArgs e)
        {
            if (uiState == UIState.CollectMetadata)
            {
                DragDropView(sender, e);
            }
        }

        private void thumbnailViewer_ItemDrag(object sender, ItemDragEventArgs e)
        {
            if (uiState == UIState.CollectMetadata)
            {
                ItemDragView(sender, e);
            }
        }

        /// <summary>
        /// Delete or Backspace removes the selected items, but only while collecting metadata.
        /// </summary>
        private void thumbnailViewer_KeyDownMedia(object sender, KeyEventArgs e)
        {
            if (uiState == UIState.CollectMetadata)
            {
                //delete item
                if(e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)
                {
                    RemoveSelected();
                }
            }
        }


        private void PublishView_KeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Rejects every key except digits and backspace by marking the event handled.
        /// </summary>
        private static void integerOnly_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!(Char.IsDigit(e.KeyChar) || e.KeyChar == '\b'))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// For each metadata id, shows the value common to all selected items' maps or the fallback
        /// passed to FindCommon, then raises DataChanged so that id is validated against the new
        /// selection.
        /// </summary>
        private void thumbnailViewer_ListViewItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            // Runs first so the value controls are enabled or disabled to match the new selection
            // count.
            SetEnabling();

            updatingUI = true;
            List<MetadataValuesMap> metadatas = new List<MetadataValuesMap>();
            IList<IMedia> selectmedia = SelectedMedia;
            foreach (IMedia selectedMedium in selectmedia)
            {
                metadatas.Add(GetMetadataForMedia(selectedMedium));
            }
            
            foreach (var pair in defaultMetadataValues)
            {
                int id = pair.Key;
                PublishableMetadata metadata = GetSupportedMetadata(id);
                var container = valuesPanel.Controls.Find(IdToString(id), false)[0];
                switch (metadata.MetadataPrevalence)
                {
                    case MetadataPrevalence.Many:
                        switch (metadata.MetadataType)
                        {
                            case MetadataType.Text:
                                var textBox = (TextBox)container;
                                textBox.Text = FindCommon(id, metadatas, string.Empty);
                                break;

                            case MetadataType.Integer:
                                textBox = (TextBox)container;
                                int integerValue = FindCommon(id, metadatas, 0);
                                // A result of int.MaxValue is shown as empty text rather than as a
                                // number.
                                textBox.Text = integerValue == int.MaxValue ? string.Empty : integerValue.ToString(CultureInfo.InvariantCulture);
                                break;

                            case MetadataType.Boolean:
                                CheckBox checkBox = (CheckBox)container;
                                // The check box state goes through an int, with Indeterminate as
                                // the fallback value.
                                checkBox.CheckState = (CheckState)(FindCommon(id, metadatas, (int)CheckState.Indeterminate));
                                break;
                        }
                        break;

                    case MetadataPrevalence.One:
                    case MetadataPrevalence.ZeroOrOne:
                        ComboBox comboBox = (ComboBox)container;
                        comboBox.Text = FindCommon(id, metadatas, (string)null);
                        break;
                }

                DataChanged(this, new DataChangedEventArgs(id));
            }
            updatingUI = false;
        }

        /// <summary>
        /// Formats ids with invariant culture so control names match what the handlers read back
        /// with int.Parse, e.g. 12 gives "12".
        /// </summary>
        private static string IdToString(IConvertible id)
        {
            return id.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Value controls, including the warning icons in the same panel, are enabled only while
        /// something is selected; the action button needs at least one media item and a state other
        /// than Publishing.
        /// </summary>
        private void SetEnabling()
        {
            bool mediaSelected = SelectedMedia.Count > 0;

            foreach (Control control in valuesPanel.Controls)
            {
                control.Enabled = mediaSelected;
            }

            actionButton.Enabled = Media.Count > 0 && uiState != UIState.Publishing;
        }

        /// <summary>
        /// Writes the new text into the map of every selected item, parsed as an int for Integer
        /// metadata, then raises DataChanged for the id.
        /// </summary>
        private void textBox_TextChanged(object sender, EventArgs e)
        {
            if (updatingUI)
            {
                return;
            }

            var textBox = (TextBox)sender;
            int id = int.Parse(textBox.Name);
            PublishableMetadata metadata = GetSupportedMetadata(id);
            foreach (IMedia selectedMedium in SelectedMedia)
            {
                var metadataMap = GetMetadataForMedia(selectedMedium);
                if (metadata.MetadataType == MetadataType.Integer)
                {
                    metadataMap[id] = int.Parse(textBox.Text);
                }
                else
                {
                    metadataMap[id] = textBox.Text;
                }
            }

            DataChanged(this, new DataChangedEventArgs(id));
        }

        /// <summary>
        /// Writes the checked state into the map of every selected item and raises DataChanged for
        /// the id.
        /// </summary>
        private void checkBox_CheckedChanged(object sender, EventArgs e)
        {
            if (updatingUI)
            {
                return;
            }
            var checkBox = (CheckBox)sender;
            int id = int.Parse(checkBox.Name);
            foreach (IMedia selectedMedium in SelectedMedia)
            {
                var metadataMap = GetMetadataForMedia(selectedMedium);
                metadataMap[id] = checkBox.Checked;
            }

            DataChanged(this, new DataChangedEventArgs(id));
        }

        /// <summary>
        /// Writes the combo's text into the map of every selected item when the selection changes,
        /// then raises DataChanged for the id.
        /// </summary>
        private void comboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (updatingUI)
            {
                return;
            }
            var comboBox = (ComboBox)sender;
            int id = int.Parse(comboBox.Name);
            GetSupportedMetadata(id);
            foreach (IMedia selectedMedium in SelectedMedia)
            {
                var metadataMap = GetMetadataForMedia(selectedMedium);
                metadataMap[id] = comboBox.Text;
            }

            DataChanged(this, new DataChangedEventArgs(id));
        }

        private static void comboBox_TextChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A stored position of 0 is treated as unset, so the splitter starts at 300.
        /// </summary>
        private void PublishView_Load(object sender, EventArgs e)
        {
            //is the user selected a different split position?
            int splitPanelPosition = userPreferencesModel.PublishSplitPosition;
            splitContainer.SplitterDistance = splitPanelPosition == 0 ? 300 : splitPanelPosition;
        }

        /// <summary>
        /// Centres the open button, progress view and status label horizontally in the footer; with
        /// a width of 600 and a 100-pixel button the button sits at x 250. A zero width is skipped
        /// while the form is still initializing.
        /// </summary>
        private void PublishView_Layout(object sender, LayoutEventArgs e)
        {
            if(bottomPanel.Width <= 0)
            {
                return; //we're still initializing
            }
            SuspendLayout();
            int startPosition = bottomPanel.Width / 2;
            int position = startPosition - openPublishedMedia.Width / 2;
            openPublishedMedia.Location = new Point(position, openPublishedMedia.Top);
            position = startPosition - progressView.Width / 2;
            progressView.Location = new Point(position, progressView.Top);
            position = startPosition - status.Width / 2;
            status.Location = new Point(position, status.Top);
            ResumeLayout(true);
        }

        /// <summary>
        /// During publishing, keeps the item from the last status update in view after a resize.
        /// </summary>
        private void PublishView_Resize(object sender, EventArgs e)
        {
            if (uiState == UIState.Publishing && targetMediaItem != null)
            {
                thumbnailViewer.EnsureVisible(targetMediaItem);
            }
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Moves from CollectMetadata to Publishing in StartPublish and to PublishingDone in
        /// EndPublish; no path back to CollectMetadata is taken here.
        /// </summary>
        private enum UIState
        {
            CollectMetadata = 0,
            Publishing = 1,
            PublishingDone = 2
        }

        #endregion
    }

    #endregion

}
