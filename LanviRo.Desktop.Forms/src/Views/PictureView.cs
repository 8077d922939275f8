/*
 * Shows one large picture in a zoomable image control, with a strip of thumbnails below it, a
 * caption in the header and a row of action buttons in the footer. AddRange fills the strip and
 * selects the start item. Selecting a strip item raises SelectedItemChanged, and ShowImage then
 * loads the picture on a thread-pool thread through a command whose Completed handler either shows
 * the bitmap or shows an error label. Most buttons, key presses and double-clicks are not acted on
 * here; they are turned into events, and work such as deletion is done through public methods like
 * DeleteSelectedMedia. selectedImageIndex keeps the strip position, zoomFactor carries manual zoom
 * from one step to the next, and the Pushed state of the two mode buttons records whether fit or
 * actual size is in force. The constructor must build the controls before it sets captions and
 * wires handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Threading;
using System.Timers;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Command;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Forms.Properties;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Themes;
using LanviRo.Infrastructure;
using LanviRo.Model.Interfaces;
using LanviRo.Publishing.Plugins;
using Solbenex.Components.Common;
using Solbenex.Repository;
using Ninject.Core;
using System.IO;

namespace LanviRo.Desktop.Views
{
    /// <summary>
    /// Footer buttons only raise events, such as DeleteMedia, SendItems or StartSlideshow. The
    /// matching public methods, such as DeleteSelectedMedia, Close and ShowImage, carry out the
    /// visible change.
    /// </summary>
    public class PictureView : UserControl, IPictureView
    {
        /// <summary>
        /// Set once by RegisterEvents and never cleared.
        /// </summary>
        private bool eventsRegistered;
        /// <summary>
        /// Manual zoom level fed back into the image control before each zoom step. AddRange resets
        /// it to 1, and each mode change or completed zoom step overwrites it with the control's
        /// resulting factor.
        /// </summary>
        private double zoomFactor;
        /// <summary>
        /// Dependency container, used to resolve the plugin manager and the error log at the moment
        /// each is needed.
        /// </summary>
        private readonly LanviRo.Model.Interfaces.IContainer container;
        /// <summary>
        /// Position in filmStrip.Items of the picture being shown. The selection handler, the
        /// navigation methods, AddRange and DeleteSelectedMedia all write it, and SelectedItem
        /// indexes the strip with it.
        /// </summary>
        private int selectedImageIndex;
        /// <summary>
        /// Media taken out by the most recent DeleteSelectedMedia call, readable through
        /// RemovedItem.
        /// </summary>
        private IMedia removedItem;
        /// <summary>
        /// Exists only between AddProgressWheel and RemoveProgressWheel, and is null otherwise.
        /// While it is visible, the zoom methods return early.
        /// </summary>
        private ProgressWheel progressWheel;
        /// <summary>
        /// Item most recently passed to ShowImage. The error path marks it Missing when its file or
        /// folder cannot be found.
        /// </summary>
        private IMedia currentMediaItem;
        /// <summary>
        /// Most recent load command. Zoom steps are applied only once its Status is Completed.
        /// </summary>
        PictureViewerDisplayPictureCommand displayImageCommand;

        /// <summary>
        /// The controls declared below are created only in InitializeComponent, so each is null
        /// until the constructor has called it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private ImageList tileImageList;
        private Filmstrip filmStrip;
        private CSI_ImageControl.ImageControl pictureControl;
        private ExtendedPanel bottomPane;
        private ExtendedFlowLayoutPanel flowLayoutRightPanel;
        private ExtendedButton sendButton;
        private ExtendedButton closeButton;
        private ExtendedFlowLayoutPanel flowLayoutLeftPanel;
        private ExtendedButton deleteButton;
        private ExtendedPanel viewModePanel;
        private ExtendedButton fitModeButton;
        private ExtendedButton actualModeButton;
        private ExtendedPanel headerPane;
        private Label pictureNameCaption;
        private Label headerText;
        private ExtendedPanel leftScrollPane;
        private ExtendedPanel rightScrollPane;
        private ExtendedPanel stripPane;
        private ExtendedRoundedButton scrollLeftButton;
        private ExtendedRoundedButton scrollRightButton;
        private ExtendedPanel picturePane;
        private Label errorMessageLabel;
        private ExtendedButton slideshowButton;
        private ExtendedButton flickrButton;
        private ToolTip toolTip;
        private ExtendedDividerPanel extendedDividerPanel;

        /// <summary>
        /// Marked for constructor injection, so the dependency container supplies the container
        /// argument when the view is resolved.
        /// </summary>
        [Inject]
        public PictureView(LanviRo.Model.Interfaces.IContainer container)
        {
            // Must be stored before InitStrings runs, because InitStrings resolves the plugin
            // manager through this field.
            this.container = container;

            InitializeComponent();

            // A missing theme key gives null and leaves the send button visible.
            Boolean? hideSendFeatures = ThemeManager.Instance.GetBoolean("HideSendFeatures");
            if (hideSendFeatures.HasValue && hideSendFeatures.Value)
            {
                sendButton.Visible = false;
            }

            // InitializeComponent must run first, because both calls below use the controls it
            // creates.
            InitStrings();

            RegisterEvents();

            // KeyDownHandler is already set at this point, so keys pressed straight after
            // construction reach PictureControlKeyDown.
            pictureControl.Focus();
        }

        /// <summary>
        /// Sets button captions at runtime from string resources, replacing any text the designer
        /// resources applied in InitializeComponent.
        /// </summary>
        private void InitStrings()
        {
            deleteButton.Text = Resources.RemoveCaption;
            slideshowButton.Text = Resources.PlayCaption;
            closeButton.Text = Resources.CloseCaption;
            sendButton.Text = Resources.SendCaption;
            // The publish button takes its caption and icon from the plugin's attributes rather
            // than from resources.
            IPublishingPluginManager publishingPluginManager = container.Get<IPublishingPluginManager>();
            IAttributes attributes = publishingPluginManager.GetAttributes( PublishType.Flickr );
            flickrButton.Text = attributes.Name;
            flickrButton.Image = attributes.Icon;
        }

        /// <summary>
        /// The base handler runs first, and then both overlays are re-centred for the new size.
        /// Each positioner skips an overlay that is hidden or absent.
        /// </summary>
        protected override void OnResize( EventArgs e )
        {
            base.OnResize( e );
            PositionErrorMessageLabel();
            PositionProgressWheel();
        }

        private void PositionErrorMessageLabel()
        {
            if ( errorMessageLabel.Visible )
            {
                // Only the label's top edge is placed at mid-height, so the text sits just below
                // the centre.
                errorMessageLabel.Top = picturePane.Height / 2;
                // Centres the label horizontally. For example, a 400 px pane and a 100 px label
                // give a left edge of 150.
                errorMessageLabel.Left = ( picturePane.Width - errorMessageLabel.Width ) / 2; 
            }
        }

        private void PositionProgressWheel()
        {
            if (progressWheel != null && progressWheel.Visible)
            {
                // A 300 by 200 pane places the wheel at (145, 95).
                progressWheel.Location = new Point(picturePane.Width / 2 - 5, picturePane.Height / 2 - 5);
            }
        }

        /// <summary>
        /// Every event starts with an empty handler, so raising it needs no null check.
        /// </summary>
        public event EventHandler<KeyEventArgs> PictureControlKeyDown = ( d, e ) => { };

        public event EventHandler<PictureViewModeEventArgs> PictureViewModeChange = ( d, e ) => { };

        /// <summary>
        /// Raised by the close button, by a double-click on the picture, and by DeleteSelectedMedia
        /// when it removes the last picture.
        /// </summary>
        public event EventHandler PictureViewClose = ( d, e ) => { };
        
        public event EventHandler StartSlideshow = ( d, e ) => { };

        public event EventHandler DeleteMedia = ( d, e ) => { };

        public event EventHandler SendItems = ( d, e ) => { };

        public event EventHandler<PublishMediaItemsEventArgs> PublishMediaItems = ( d, e ) => { };

        public event EventHandler<PictureViewSelectedItemChangedEventArgs> SelectedItemChanged = ( d, e ) => { };
       
        /// <summary>
        /// Raised from OnVisibleChanged whenever the view becomes hidden.
        /// </summary>
        public event EventHandler ControlDeactivate = (d, e) => { };

        /// <summary>
        /// Raised with a null sender by SetImage when the image control rejects a bitmap.
        /// </summary>
        public event EventHandler UnhandleableImageFound = ( d, e ) => { };

        /// <summary>
        /// Forwards drags started in the filmstrip, with the strip's own sender and arguments.
        /// </summary>
        public event ItemDragEventHandler ItemDragView = ( d, e ) => { };

        /// <summary>
        /// Returns the strip's Media list, read again on every access.
        /// </summary>
        public IList<IMedia> Items
        {
            get
            {
                return filmStrip.Media;
            }
        }

        protected override void OnVisibleChanged( EventArgs e )
        {
            base.OnVisibleChanged( e );

            // Hiding the view is reported as a deactivation.
            if (Visible == false)
            {
                // The original visibility-change arguments are passed through unchanged.
                ControlDeactivate( this, e );
            }
        }

        private void RegisterEvents()
        {
            // Guards against attaching the same handlers twice.
            if ( !eventsRegistered )
            {
                // The image control takes plain delegate properties rather than events, so these
                // assignments replace any earlier handler instead of adding to it.
                pictureControl.KeyDownHandler = OnKeyDown;
                pictureControl.DoubleClickHandler = pictureControlDoubleClick;
                MouseWheel += OnMouseWheel;
                // Strip drags bubble up as ItemDragView through OnItemDrag.
                this.filmStrip.ItemDragMedia += OnItemDrag;
                eventsRegistered = true;
            }
        }

        /// <summary>
        /// Double-clicking the picture asks listeners to close the view, the same request the close
        /// button makes.
        /// </summary>
        private void pictureControlDoubleClick()
        {
            PictureViewClose( this, EventArgs.Empty );
        } 

        /// <summary>
        /// Both the image control and the filmstrip route key-downs here, so listeners get one
        /// stream of key events that keeps the original sender.
        /// </summary>
        private void OnKeyDown( object sender, KeyEventArgs e )
        {
            PictureControlKeyDown( sender, e );
        }

        private void BottomPane_Paint( object sender, PaintEventArgs e )
        {
            // Footer background painting is shared with other views through CommonItemsPaint.
            CommonItemsPaint.PaintFooterPane( e.Graphics, bottomPane, false );
        }

        private void flowLayoutRightPanel_Paint( object sender, PaintEventArgs e )
        {
            CommonItemsPaint.PaintFooterPane( e.Graphics, flowLayoutRightPanel, false );
        }

        private void filmStrip_SelectedItemChanged( object sender, ListViewItemSelectionChangedEventArgs e )
        {
            // Caption and index are updated for deselection events as well. Only a selection is
            // forwarded to listeners.
            pictureNameCaption.Text = e.Item.ToolTipText;
            selectedImageIndex = e.ItemIndex;

            var args = new PictureViewSelectedItemChangedEventArgs();
            args.Media = ( (MediaListViewItem) e.Item ).Media;

            if ( e.IsSelected )
            {
                SelectedItemChanged( sender, args );
            }
        }

        private void SetScrollButtonEnabling()
        {
            // Scrolling needs at least two pictures.
            scrollRightButton.Enabled = scrollLeftButton.Enabled = filmStrip.Items.Count > 1;
        }

        private void scrollRightButton_Click( object sender, EventArgs e )
        {
            ScrollPictures( ScrollDirection.Right );
        }

        private void scrollLeftButton_Click( object sender, EventArgs e )
        {
            ScrollPictures( ScrollDirection.Left );
        }

        private void PictureView_Layout( object sender, LayoutEventArgs e )
        {
            SuspendLayout();
            // Centres the mode buttons in the footer but never lets them overlap the right-hand
            // button panel. For example, with a 600 px footer and a 100 px panel, left is 250. If
            // the right panel starts at 320, then 250+100 > 320, so left becomes 220.
            int viewModePanelLeft = bottomPane.Width / 2 - viewModePanel.Width / 2;
            if ( viewModePanelLeft + viewModePanel.Width > flowLayoutRightPanel.Left )
            {
                viewModePanelLeft = flowLayoutRightPanel.Left - viewModePanel.Width;
            }
            viewModePanel.Location = new Point( viewModePanelLeft, viewModePanel.Top );
            ResumeLayout( true );
        }

        /// <summary>
        /// Both exceptions mean the image cannot be displayed. Either way the error is logged, the
        /// picture is cleared and UnhandleableImageFound is raised with a null sender.
        /// </summary>
        private void SetImage( Image image )
        {
            // Any earlier error text is hidden before the new image is tried, so a success never
            // leaves a stale message on screen.
            errorMessageLabel.Visible = false;
            
            try
            {
                pictureControl.Image = image;
            }
            catch ( OutOfMemoryException ex )
            {
                container.Get<IErrorLog>().WriteError(ex, "LanviRo.Desktop.Views.PictureView.SetImage()");
                pictureControl.Image = null;
                UnhandleableImageFound( null, EventArgs.Empty );
            }
            catch ( ArgumentException ex )
            {
                container.Get<IErrorLog>().WriteError(ex, "LanviRo.Desktop.Views.PictureView.SetImage()");
                pictureControl.Image = null;
                UnhandleableImageFound( null, EventArgs.Empty );
            }
        }

        private void ResetPictureViewMode()
        {
            // Resize can arrive before the buttons exist. In that case nothing is raised.
            if (actualModeButton == null || fitModeButton == null)
            {
                return;
            }

            // Re-raises the current mode only when one of the toggles is pushed. After a manual
            // zoom neither is, so nothing is re-applied. If both are pushed, fit wins.
            if ( actualModeButton.ToggleState == State.Pushed || fitModeButton.ToggleState == State.Pushed )
            {
                var newPictureViewMode = new PictureViewModeEventArgs();
                if (fitModeButton.ToggleState == State.Pushed)
                    newPictureViewMode.NewPictureViewMode = PictureViewMode.FitToScreen;
                else if (actualModeButton.ToggleState == State.Pushed)
                    newPictureViewMode.NewPictureViewMode = PictureViewMode.Actual;
            
                // The sender is null here, unlike a button click, which passes the button as
                // sender.
                PictureViewModeChange(null, newPictureViewMode);
            }
        }

        /// <summary>
        /// The header gradient comes from the shared painter, with its flag set to true, whereas
        /// both footer painters pass false.
        /// </summary>
        private void headerPane_Paint( object sender, PaintEventArgs e )
        {
            CommonItemsPaint.PaintHeaderPane(e.Graphics, headerPane, true);
        }

        private void leftScrollPane_Paint( object sender, PaintEventArgs e )
        {
            PaintPane( sender , e );
        }

        private void rightScrollPane_Paint( object sender, PaintEventArgs e )
        {
            PaintPane( sender, e );
        }

        private void stripPane_Paint(object sender, PaintEventArgs e)
        {
            PaintPane(sender, e);
        }

        /// <summary>
        /// Static, because it uses only the sender's client rectangle, so one routine paints all
        /// three strip panes.
        /// </summary>
        private static void PaintPane( object sender, PaintEventArgs e )
        {
            var currentControl = (Control) sender;
            // Colors and Positions must have the same length, with positions starting at 0 and
            // ending at 1, or GDI+ rejects the blend. At 90 degrees the gradient runs top to
            // bottom, dark to light.
            var colorBlend = new ColorBlend(4);
            // The ColorBlend is built with a count of 4, but these five-element arrays replace its
            // arrays, so only the five stops below take effect.
            Color[] backgroundColorArray = { Color.FromArgb( 41, 41, 41 ), Color.FromArgb( 44, 44, 44 ), 
                Color.FromArgb( 60, 60, 60 ), Color.FromArgb( 76, 76, 76 ), Color.FromArgb( 81, 81, 81 ) };
            colorBlend.Colors = backgroundColorArray;
            float[] interpolationPositions = { 0.0f, 0.40f, 0.60f, 0.80f, 1.00f };
            colorBlend.Positions = interpolationPositions;
            // The two White end colors are placeholders, because InterpolationColors overrides
            // them on the next lines.
            var lgb = new LinearGradientBrush(currentControl.ClientRectangle, Color.White, Color.White, 90);
            // A new brush is built on every paint so that it matches the control's current size,
            // and it is disposed afterwards.
            using ( lgb )
            {
                lgb.InterpolationColors = colorBlend;
                e.Graphics.FillRectangle( lgb, currentControl.ClientRectangle );
            }
        }

        /// <summary>
        /// Called on every resize of the view. When a mode button is pushed, the fit or actual mode
        /// is raised again for the new size.
        /// </summary>
        private void PictureViewer_Resize( object sender, EventArgs e )
        {
            ResetPictureViewMode();
        }

        private void OnMouseWheel( object sender, MouseEventArgs e )
        {

            // Only Ctrl alone zooms, because Ctrl with another modifier fails the equality test
            // and navigates instead. Wheel up shows the next picture, and a zero delta does
            // nothing. The strip's wheel events arrive here too.
            if (ModifierKeys == Keys.Control)
            {
                if (e.Delta > 0)
                {
                    ZoomIn();
                }
                else if (e.Delta < 0)
                {
                    ZoomOut();
                }
            }
            else 
            {
                if (e.Delta > 0)
                {
                    ShowNextImage();
                }
                else if (e.Delta < 0)
                {
                    ShowPreviousImage();
                }
            }
        }

        public void ShowNextImage()
        {
            // Navigation needs at least two items. With one or none, the call does nothing.
            if (filmStrip.Items.Count > 1)
            {
                // Wraps around. With 3 items, index 2 goes to 0. Selecting the strip item is what
                // raises SelectedItemChanged for the new picture.
                if (filmStrip.Items.Count > ( selectedImageIndex + 1 ))
                {
                    selectedImageIndex++;
                }
                else
                {
                    selectedImageIndex = 0;
                }

                // Setting Selected also fires the strip's selection handler, which writes the same
                // index back into selectedImageIndex.
                filmStrip.Items[selectedImageIndex].Selected = true;
                filmStrip.Items[selectedImageIndex].EnsureVisible();
                filmStrip.Refresh();
                // Focus goes back to the image control so that further keys and wheel turns keep
                // reaching this view.
                pictureControl.Focus();
            }
        }

        /// <summary>
        /// Mirrors ShowNextImage and likewise does nothing when fewer than two items are loaded.
        /// </summary>
        public void ShowPreviousImage()
        {
            if (filmStrip.Items.Count > 1)
            {
                // Wraps backwards. With 3 items, index 0 goes to 2.
                if (( selectedImageIndex - 1 ) >= 0)
                {
                    selectedImageIndex--;
                }
                else
                {
                    selectedImageIndex = filmStrip.Items.Count - 1;
                }

                filmStrip.Items[selectedImageIndex].Selected = true;
                filmStrip.Items[selectedImageIndex].EnsureVisible();
                filmStrip.Refresh();
                pictureControl.Focus();
            }
        }

        /// <summary>
        /// Lets outside code return keyboard focus to the picture, for example after a dialog has
        /// closed.
        /// </summary>
        public void RestoreFocus()
        {
            pictureControl.Focus();
        }

        /// <summary>
        /// Acts only when actual size is not already the mode. It then swaps which mode button is
        /// visible.
        /// </summary>
        private void actualModeButton_Click( object sender, EventArgs e )
        {
            if ( actualModeButton.ToggleState == State.Unpushed )
            {
                var newPictureViewMode = new PictureViewModeEventArgs();
                newPictureViewMode.NewPictureViewMode = PictureViewMode.Actual;
                actualModeButton.ToggleState = State.Pushed;
                fitModeButton.ToggleState = State.Unpushed;
                actualModeButton.Visible = false;
                fitModeButton.Visible = true;
            
                // Passes the clicked button as sender, unlike ResetPictureViewMode, which passes
                // null.
                PictureViewModeChange(sender, newPictureViewMode);
            }
        }

        /// <summary>
        /// Acts only when fit is not already the mode. It then swaps which mode button is visible.
        /// </summary>
        private void fitModeButton_Click( object sender, EventArgs e )
        {
            if ( fitModeButton.ToggleState == State.Unpushed )
            {
                var newPictureViewMode = new PictureViewModeEventArgs();
                newPictureViewMode.NewPictureViewMode = PictureViewMode.FitToScreen;
                fitModeButton.ToggleState = State.Pushed;
                actualModeButton.ToggleState = State.Unpushed;
                actualModeButton.Visible = true;
                fitModeButton.Visible = false;

                // Listeners apply the mode, typically through ChangePictureViewMode.
                PictureViewModeChange(sender, newPictureViewMode);
            }

        }

        /// <summary>
        /// Loads a new set of pictures into the strip and selects the start picture. The caller
        /// must give a non-null list.
        /// </summary>
        public void AddRange( IList<IMedia> mediaList, int startIndex )
        {
            // Reset for every call, empty lists included, so the first zoom step of a new set
            // starts from a factor of 1.
            zoomFactor = 1;
            // An empty list changes nothing except the scroll buttons, which end up disabled.
            if ( mediaList.Count > 0 )
            {
                selectedImageIndex = 0;

                // startIndex is used only when it is between 1 and Count-1. Anything else,
                // including a negative value, starts at 0. For example, startIndex 5 with 3 items
                // starts at 0.
                if ( startIndex > 0 && startIndex < mediaList.Count )
                {
                    selectedImageIndex = startIndex;
                }

                IMedia media = mediaList[ selectedImageIndex ];
                pictureNameCaption.Text = media.Title;

                var mediaListViewItem = new MediaListViewItem();
                mediaListViewItem.Media = media;
                mediaListViewItem.Name = media.Id;

                // Every new set opens in fit mode. The visible button is always the mode you can
                // switch to, so in fit mode the actual-size button is shown.
                actualModeButton.ToggleState = State.Unpushed;
                fitModeButton.ToggleState = State.Pushed;
                fitModeButton.Visible = false;
                actualModeButton.Visible = true;

                // The toggle states are settled before the strip is filled, so the
                // ResetPictureViewMode call made after the first picture loads re-applies fit.
                filmStrip.AddRange( mediaList );

                // A single picture gets no strip and cannot be deleted from here.
                if ( mediaList.Count > 1 )
                {
                    stripPane.Visible = true;
                    deleteButton.Enabled = true;
                }
                else
                {
                    stripPane.Visible = false;
                    deleteButton.Enabled = false;
                }

                // Selecting the start item is what announces the first picture to listeners, just
                // as navigation does.
                filmStrip.Items[ selectedImageIndex ].Selected = true;
                headerPane.Visible = true;
                
                pictureControl.Focus();
            }

            // Runs even for an empty list, and with no items both scroll buttons end up disabled.
            SetScrollButtonEnabling();
        }

        /// <summary>
        /// One zoom step in. Does nothing while a picture is loading.
        /// </summary>
        public void ZoomIn()
        {
            // Zoom is ignored while the busy wheel is visible, that is, while a picture is
            // loading.
            if (progressWheel != null && progressWheel.Visible)
            {
                return;
            }
            fitModeButton.ToggleState = State.Unpushed;
            actualModeButton.ToggleState = State.Unpushed;
            pictureControl.ZoomFactor = zoomFactor;
            // The stored factor is pushed into the control first, so each step starts from the
            // last recorded zoom and not from whatever a mode change left there. Both mode buttons
            // are unpushed so ResetPictureViewMode leaves the manual zoom alone on resize and on
            // the next image.
            if (displayImageCommand != null && displayImageCommand.Status == ExecutionStatus.Completed)
            {
                // If the load has not completed, only the button states and the pushed factor have
                // changed, and no zoom step is taken.
                pictureControl.ZoomIn();
                pictureControl.Focus();
                zoomFactor = pictureControl.ZoomFactor;
            }
        }

        /// <summary>
        /// One zoom step out, with the same guard, button reset and factor bookkeeping as ZoomIn.
        /// </summary>
        public void ZoomOut()
        {
            if (progressWheel != null && progressWheel.Visible)
            {
                return;
            }
            fitModeButton.ToggleState = State.Unpushed;
            actualModeButton.ToggleState = State.Unpushed;
            pictureControl.ZoomFactor = zoomFactor;
            if (displayImageCommand != null && displayImageCommand.Status == ExecutionStatus.Completed)
            {
                pictureControl.ZoomOut();
                pictureControl.Focus();
                zoomFactor = pictureControl.ZoomFactor;
            }
        }

        /// <summary>
        /// The resulting factor is recorded so later zoom steps continue from the mode's scale. An
        /// ArgumentException from the control is logged and swallowed.
        /// </summary>
        public void ChangePictureViewMode( PictureViewMode newMode )
        {
            try 
            {
                if ( newMode == PictureViewMode.Actual )
                {
                    // Actual size turns stretching off, moves the origin back to the top-left
                    // corner and sets the factor to 1.
                    pictureControl.StretchImageToFit = false;
                    pictureControl.Origin = new Point( 0, 0 );
                    pictureControl.ZoomFactor = 1;
                }
                else if ( newMode == PictureViewMode.FitToScreen )
                {
                    // The control computes the fit scale itself, and the next line reads that
                    // scale back.
                    pictureControl.fittoscreen();
                }

                zoomFactor = pictureControl.ZoomFactor;

                pictureControl.Focus();
            }
            catch ( ArgumentException argumentException )
            {
                container.Get<IErrorLog>().WriteError(argumentException, "LanviRo.Desktop.Views.PictureView.ChangePictureViewMode()");
            }
        }

        /// <summary>
        /// The final Focus call matters when fewer than two pictures are loaded. In that case
        /// neither navigation method runs, and the clicked scroll button would otherwise keep
        /// focus.
        /// </summary>
        private void ScrollPictures(ScrollDirection newScrollDirection)
        {
            if (newScrollDirection == ScrollDirection.Right)
            {
                ShowNextImage();
            }
            else 
            {
                ShowPreviousImage();
            }
            pictureControl.Focus();
        }

        private void closeButton_Click( object sender, EventArgs e )
        {
            PictureViewClose( sender, e );
        }

        /// <summary>
        /// Matches Close's signature so Close can be marshalled through Invoke.
        /// </summary>
        private delegate void CloseView();

        /// <summary>
        /// Re-enters itself on the UI thread when called from another thread. It empties the strip,
        /// caption and picture and disposes the busy wheel.
        /// </summary>
        public void Close()
        {
            if (InvokeRequired)
            {
                // Invoke blocks the calling thread until the UI thread has finished the clear.
                Invoke(new CloseView(Close));
            }
            else
            {
                filmStrip.Clear();
                pictureNameCaption.Text = string.Empty;
                pictureControl.Image = null;
                RemoveProgressWheel();
            }
        }

        private void deleteButton_Click( object sender, EventArgs e )
        {
            DeleteMedia( sender, e );
        }

        /// <summary>
        /// Removes the strip item at selectedImageIndex and selects a neighbour. It does nothing on
        /// an empty strip.
        /// </summary>
        public void DeleteSelectedMedia()
        {
            if ( filmStrip.ItemsCount > 0 )
            {
                int selectedIndex = selectedImageIndex;
                // Kept so listeners of DeleteMedia can read RemovedItem after the strip has
                // dropped it.
                removedItem = ( (MediaListViewItem) filmStrip.Items[ selectedIndex ] ).Media;
                filmStrip.Items[ selectedIndex ].Remove();
                // Removal shifts later items down, so the same index now points at the next
                // picture. Only removing the last item wraps to 0. For example, with 4 items,
                // removing index 1 shows the former index 2, and removing index 3 selects index 0.
                selectedImageIndex = filmStrip.ItemsCount == selectedIndex ? 0 : selectedIndex; 

                if ( filmStrip.Items.Count > 0 )
                {
                    // Selecting the neighbour raises the selection event, so listeners are told
                    // which picture now replaces the removed one.
                    filmStrip.Items[ selectedImageIndex ].Selected = true;

                    if ( filmStrip.ItemsCount == 1 )
                    {
                        // With one picture left there is nothing to navigate, so the strip is
                        // hidden.
                        stripPane.Visible = false;
                    }
                }
                else
                {
                    // Removing the only picture leaves nothing to show, so the view asks to be
                    // closed.
                    PictureViewClose( this, EventArgs.Empty );
                }
            }
        }

        /// <summary>
        /// Only raises SendItems. What gets sent is decided by the listener.
        /// </summary>
        private void sendButton_Click( object sender, EventArgs e )
        {
            SendItems( sender, e );
        }

        private void flickrButton_Click(object sender, EventArgs e)
        {
            // Publishes just the one selected item. An empty strip yields a one-element array that
            // holds null.
            var args = new PublishMediaItemsEventArgs( new[] { SelectedItem }, PublishType.Flickr );
            PublishMediaItems(sender, args);
        }

        /// <summary>
        /// Null until the first deletion, and afterwards it keeps the last removed item even after
        /// further loads.
        /// </summary>
        public IMedia RemovedItem
        {
            get
            {
                return removedItem;
            }
        }

        /// <summary>
        /// Always marshals through Invoke, so it can be read from any thread once the control's
        /// handle exists. Returns null when the strip is empty.
        /// </summary>
        public IMedia SelectedItem
        {
            get
            {
                IMedia mediaItem = null;
                // When called on the UI thread, Invoke runs the delegate directly, so the result
                // is already set when the getter returns.
                Invoke(new MethodInvoker(() =>
                    {
                        if (filmStrip.Items != null && filmStrip.Items.Count > 0)
                        {
                            mediaItem = ((MediaListViewItem)filmStrip.Items[selectedImageIndex]).Media;
                        }
                    }
                ));
                return mediaItem;
            }
        }

        /// <summary>
        /// Not marshalled, so it must be called on the UI thread. It clears any error and picture,
        /// then shows a centred busy wheel.
        /// </summary>
        public void ShowProgress()
        {
            errorMessageLabel.Visible = false;
            pictureControl.Image = null;
            // Reuses the existing wheel if one is still present, and creates one only when the
            // field is null.
            AddProgressWheel();
            ProgressWheel.ShowProgressWheel(progressWheel);
            PositionProgressWheel();
        }

        /// <summary>
        /// Can be called from any thread. It re-enters itself on the UI thread through Invoke.
        /// </summary>
        public void HideErrorMessage()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(HideErrorMessage));
            }
            else
            {
                errorMessageLabel.Visible = false;
            }
        }

        /// <summary>
        /// Maps a load exception to a user message. A missing file or directory also marks the
        /// current media item as Missing. The log source names displayImageCommand_Completed
        /// because that handler is the only caller.
        /// </summary>
        private void ShowErrorMessage(Exception exception)
        {
            if (exception is ArgumentException)
            {
                container.Get<IErrorLog>().WriteError(exception, "LanviRo.Desktop.Views.PictureView.displayImageCommand_Completed()");
                ShowErrorMessage(ImageErrorType.InvalidImage);
            }
            else if (exception is FileNotFoundException)
            {
                // A missing file and a missing folder get the same treatment: the item is marked
                // Missing and the file-not-found message is shown.
                currentMediaItem.Status = MediaStatus.Missing;
                container.Get<IErrorLog>().WriteError(exception, "LanviRo.Desktop.Views.PictureView.displayImageCommand_Completed()");
                ShowErrorMessage(ImageErrorType.FileNotFound);
            }
            else if ( exception is DirectoryNotFoundException)
            {
                currentMediaItem.Status = MediaStatus.Missing;
                container.Get<IErrorLog>().WriteError(exception, "LanviRo.Desktop.Views.PictureView.displayImageCommand_Completed()");
                ShowErrorMessage(ImageErrorType.FileNotFound);
            }
            else
            {
                container.Get<IErrorLog>().WriteError(exception, "LanviRo.Desktop.Views.PictureView.displayImageCommand_Completed()");
                ShowErrorMessage(ImageErrorType.GenericError);
            }
        }

        /// <summary>
        /// Can be called from any thread. An unknown error type throws ArgumentOutOfRangeException
        /// before the label is shown.
        /// </summary>
        public void ShowErrorMessage(ImageErrorType imageErrorType)
        {
            if (InvokeRequired)
            {
                Invoke(new ShowErrorMessageDelegate(ShowErrorMessage), new object[]{imageErrorType});
            }
            else
            {
                // The busy wheel and the picture are cleared before the message is chosen, so the
                // error label appears on an empty pane.
                HideProgress();
                pictureControl.Image = null;

                switch (imageErrorType)
                {
                    case ImageErrorType.InvalidImage:
                        errorMessageLabel.Text = Resources.InvalidImage;
                        break;
                    case ImageErrorType.FileNotFound:
                        errorMessageLabel.Text = Resources.FileNotFound;
                        break;
                    case ImageErrorType.GenericError:
                        errorMessageLabel.Text = Resources.UnhandledImageMessage;
                        break;
                    case ImageErrorType.DownloadFailed:
                        errorMessageLabel.Text = Resources.DownloadFailed;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("imageErrorType");

                }
                errorMessageLabel.Visible = true;
                // Positioned after it is made visible, because PositionErrorMessageLabel skips a
                // hidden label.
                PositionErrorMessageLabel();
            }
        }

        /// <summary>
        /// Matches the ShowErrorMessage overload that takes an error type, so that overload can be
        /// marshalled through Invoke.
        /// </summary>
        private delegate void ShowErrorMessageDelegate(ImageErrorType imageErrorType);
 
        /// <summary>
        /// The wheel is disposed rather than kept, so the next ShowProgress builds a fresh one.
        /// </summary>
        public void HideProgress()
        {
            if (progressWheel != null)
            {
                ProgressWheel.HideProgressWheel(progressWheel);
                RemoveProgressWheel();
            }
        }

        private void AddProgressWheel()
        {
            // Created hidden and 20x20, centred by offsetting half its size. It is brought to the
            // front so it draws over the picture control.
            if (progressWheel == null)
            {
                progressWheel = new ProgressWheel();
                progressWheel.BackColor = Color.Black;
                progressWheel.Grayscale = true;
                progressWheel.Location = new Point(picturePane.Width / 2 - 10, picturePane.Height / 2 - 10);
                progressWheel.Size = new Size(20, 20);
                progressWheel.Visible = false;
                // Layout is suspended while the wheel is added, then performed once, and the wheel
                // is raised above the picture control.
                picturePane.SuspendLayout();
                picturePane.Controls.Add(progressWheel);
                picturePane.ResumeLayout(false);
                picturePane.PerformLayout();
                progressWheel.BringToFront();
            }
        }

        private void RemoveProgressWheel()
        {
            // Disposing the control also removes it from picturePane. Nulling the field is what
            // lets AddProgressWheel create a new one.
            if (progressWheel != null && !progressWheel.IsDisposed)
            {
                progressWheel.Dispose();
                progressWheel = null;
            }
        }
        /// <summary>
        /// Matches ShowImage's signature for marshalling through Invoke.
        /// </summary>
        private delegate void ShowCenterImage( IMedia item );

        /// <summary>
        /// Runs on the UI thread. The previous command is cancelled and unsubscribed first, so a
        /// slower earlier load cannot report into the view after a newer picture was requested.
        /// Loading then runs on a thread-pool thread.
        /// </summary>
        public void ShowImage(IMedia item)
        {
            if (InvokeRequired)
            {
                Invoke(new ShowCenterImage(ShowImage), new object[] {item});
            }
            else
            {
                // Recorded before the load starts so that the error path can mark this item
                // Missing.
                currentMediaItem = item;

                if (displayImageCommand != null)
                {
                    displayImageCommand.Cancel();
                    displayImageCommand.Completed -= displayImageCommand_Completed;
                }

                // The sender is used rather than the field so the error or image always comes from
                // the command that raised Completed. Any exception while taking or showing the
                // bitmap goes through the same error path as a failed load.
                displayImageCommand = new PictureViewerDisplayPictureCommand(currentMediaItem);
                displayImageCommand.Completed += displayImageCommand_Completed;
                // The local copy is what the lambda captures, so the thread-pool item runs the
                // command created here even if a later ShowImage has already replaced the field.
                PictureViewerDisplayPictureCommand command = displayImageCommand;
                ThreadPool.QueueUserWorkItem((d) => command.Execute());
            }
        }

        /// <summary>
        /// Shows either the loaded bitmap or an error message for the command that raised
        /// Completed.
        /// </summary>
        private void displayImageCommand_Completed(object sender, EventArgs e)
        {
            var lastDisplayImageCommand = (PictureViewerDisplayPictureCommand) sender;

            if (lastDisplayImageCommand.Error != null)
            {
                // Load errors are routed through the exception overload, which logs them and picks
                // the message.
                ShowErrorMessage(lastDisplayImageCommand.Error);
            }
            else
            {
                try
                {
                    using (Bitmap bitmap = lastDisplayImageCommand.Image)
                    {
                        errorMessageLabel.Visible = false;
                        // The wheel is removed before SetImage runs, so a failed image leaves no
                        // spinner behind.
                        HideProgress();

                        SetImage(bitmap);
                        // Applies the pushed fit or actual mode to the new picture. After a manual
                        // zoom neither button is pushed, so the zoom is kept.
                        ResetPictureViewMode();
                    }
                }                
                catch (Exception ex)
                {
                    ShowErrorMessage(ex);
                }
            }
        }

        /// <summary>
        /// Deactivation clears the view exactly as Close does.
        /// </summary>
        public void Deactivate()
        {
            Close();
        }

        /// <summary>
        /// Overrides the choice AddRange made from the item count.
        /// </summary>
        public void EnableDelete( bool enable )
        {
            deleteButton.Enabled = enable;
        }

        private void slideshowButton_Click( object sender, EventArgs e )
        {
            StartSlideshow( this, e );
        }

        public void ShowItem( IMedia item )
        {
            // An item not in the strip gives -1 and nothing is selected.
            var start = filmStrip.Media.IndexOf(item);
            // The upper bound check covers the case where Media and Items differ in length.
            if (start >= 0 && start < filmStrip.Items.Count)
            {
                filmStrip.Items[start].Selected = true;
            }
        }

        /// <summary>
        /// Both scroll buttons share this handler and the MouseEnter one, which show a hand cursor
        /// only while the pointer is over a button.
        /// </summary>
        private void scrollLeftButton_MouseLeave( object sender, EventArgs e )
        {
            this.Cursor = Cursors.Default;
        }

        private void scrollLeftButton_MouseEnter( object sender, EventArgs e )
        {
            this.Cursor = Cursors.Hand;
        }

        /// <summary>
        /// Starts a copy-only drag from the strip that carries the given key string.
        /// </summary>
        public void DoDragDrop(string key)
        {
            filmStrip.DoDragDrop(key, DragDropEffects.Copy);
        }

        private void OnItemDrag(object sender, ItemDragEventArgs e)
        {
            ItemDragView(sender, e);
        }

        private void headerPane_Resize( object sender, EventArgs e )
        {
            // The caption starts 5 px after the fixed header text and stretches to the view's
            // right edge.
            pictureNameCaption.Left = headerText.Right + 5;
            pictureNameCaption.Width = this.Width - pictureNameCaption.Left;
        }

        protected override void Dispose( bool disposing )
        {
            // components owns the image list and tooltip created in InitializeComponent.
            if ( disposing && components != null )
            {
                components.Dispose();
            }
            // The child controls themselves are released by the base class disposal.
            base.Dispose( disposing );
        }

        /// <summary>
        /// Builds every child control, applies the localized sizes, positions and tooltips from the
        /// resource file, and wires the event handlers, with layout suspended throughout. The fit
        /// button starts Pushed and the actual-size button Unpushed, so the view opens in fit mode.
        /// Filmstrip wheel and key events are sent to OnMouseWheel and OnKeyDown, the two scroll
        /// buttons share the cursor handlers, and the view's Layout and Resize events go to
        /// PictureView_Layout and PictureViewer_Resize.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            var resources = new ComponentResourceManager( typeof( PictureView ) );
            this.tileImageList = new ImageList( this.components );
            this.toolTip = new ToolTip( this.components );
            this.sendButton = new ExtendedButton();
            this.flickrButton = new ExtendedButton();
            this.closeButton = new ExtendedButton();
            this.slideshowButton = new ExtendedButton();
            this.fitModeButton = new ExtendedButton();
            this.actualModeButton = new ExtendedButton();
            this.deleteButton = new ExtendedButton();
            this.picturePane = new ExtendedPanel();
            this.errorMessageLabel = new Label();
            this.pictureControl = new CSI_ImageControl.ImageControl();
            this.stripPane = new ExtendedPanel();
            this.filmStrip = new Filmstrip();
            this.leftScrollPane = new ExtendedPanel();
            this.scrollLeftButton = new ExtendedRoundedButton();
            this.rightScrollPane = new ExtendedPanel();
            this.scrollRightButton = new ExtendedRoundedButton();
            this.headerPane = new ExtendedPanel();
            this.pictureNameCaption = new Label();
            this.headerText = new Label();
            this.bottomPane = new ExtendedPanel();
            this.flowLayoutRightPanel = new ExtendedFlowLayoutPanel();
            this.extendedDividerPanel = new ExtendedDividerPanel();
            this.viewModePanel = new ExtendedPanel();
            this.flowLayoutLeftPanel = new ExtendedFlowLayoutPanel();
            this.picturePane.SuspendLayout();
            this.stripPane.SuspendLayout();
            this.leftScrollPane.SuspendLayout();
            this.rightScrollPane.SuspendLayout();
            this.headerPane.SuspendLayout();
            this.bottomPane.SuspendLayout();
            this.flowLayoutRightPanel.SuspendLayout();
            this.viewModePanel.SuspendLayout();
            this.flowLayoutLeftPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tileImageList
            // 
            this.tileImageList.ColorDepth = ColorDepth.Depth16Bit;
            resources.ApplyResources( this.tileImageList, "tileImageList" );
            this.tileImageList.TransparentColor = Color.Transparent;
            // 
            // sendButton
            // 
            resources.ApplyResources( this.sendButton, "sendButton" );
            this.sendButton.BackColor = Color.Transparent;
            this.sendButton.BackColorEnd = Color.FromArgb( 184, 184, 184 );
            this.sendButton.BackColorStart = Color.FromArgb( 254, 254, 254 );
            this.sendButton.BorderColor = Color.FromArgb( 106, 106, 106 );
            this.sendButton.ButtonType = ButtonType.Standard;
            this.sendButton.CornerRadius = 3F;
            this.sendButton.DisabledImage = null;
            this.sendButton.EmbossedText = false;
            this.sendButton.FlatAppearance.BorderColor = Color.FromArgb( 1, 254, 254, 254 );
            this.sendButton.FlatAppearance.BorderSize = 0;
            this.sendButton.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.sendButton.FlatAppearance.MouseOverBackColor = Color.Transparent;
            this.sendButton.ForeColor = Color.Black;
            this.sendButton.Image = Resources.lanviRo4SendButton;
            this.sendButton.Name = "sendButton";
            this.sendButton.SquareLeft = false;
            this.sendButton.SquareRight = false;
            this.sendButton.ToggleState = State.Unpushed;
            this.toolTip.SetToolTip( this.sendButton, resources.GetString( "sendButton.ToolTip" ) );
            this.sendButton.UseVisualStyleBackColor = false;
            this.sendButton.Click += new EventHandler( this.sendButton_Click );
            // 
            // flickrButton
            // 
            this.flickrButton.BackColor = Color.Transparent;
            this.flickrButton.BackColorEnd = Color.FromArgb( 184, 184, 184 );
            this.flickrButton.BackColorStart = Color.FromArgb( 254, 254, 254 );
            this.flickrButton.BorderColor = Color.FromArgb( 106, 106, 106 );
            this.flickrButton.ButtonType = ButtonType.Standard;
            this.flickrButton.CornerRadius = 3F;
            this.flickrButton.DisabledImage = null;
            this.flickrButton.EmbossedText = false;
            this.flickrButton.FlatAppearance.BorderColor = Color.FromArgb( 1, 254, 254, 254 );
            this.flickrButton.FlatAppearance.BorderSize = 0;
            this.flickrButton.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.flickrButton.FlatAppearance.MouseOverBackColor = Color.Transparent;
            resources.ApplyResources( this.flickrButton, "flickrButton" );
            this.flickrButton.ForeColor = Color.Black;
            this.flickrButton.Image = null;
            this.flickrButton.Name = "flickrButton";
            this.flickrButton.SquareLeft = false;
            this.flickrButton.SquareRight = false;
            this.flickrButton.ToggleState = State.Unpushed;
            this.toolTip.SetToolTip( this.flickrButton, resources.GetString( "flickrButton.ToolTip" ) );
            this.flickrButton.UseVisualStyleBackColor = false;
            this.flickrButton.Click += new EventHandler( this.flickrButton_Click );
            // 
            // closeButton
            // 
            this.closeButton.BackColor = Color.Transparent;
            this.closeButton.BackColorEnd = Color.FromArgb( 184, 184, 184 );
            this.closeButton.BackColorStart = Color.FromArgb( 254, 254, 254 );
            this.closeButton.BorderColor = Color.FromArgb( 106, 106, 106 );
            this.closeButton.ButtonType = ButtonType.Standard;
            this.closeButton.CornerRadius = 3F;
            this.closeButton.DisabledImage = null;
            this.closeButton.EmbossedText = false;
            this.closeButton.FlatAppearance.BorderColor = Color.FromArgb( 1, 254, 254, 254 );
            this.closeButton.FlatAppearance.BorderSize = 0;
            this.closeButton.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.closeButton.FlatAppearance.MouseOverBackColor = Color.Transparent;
            resources.ApplyResources( this.closeButton, "closeButton" );
            this.closeButton.ForeColor = Color.Black;
            this.closeButton.Image = Resources.CloseButtonImage;
            this.closeButton.Name = "closeButton";
            this.closeButton.SquareLeft = false;
            this.closeButton.SquareRight = false;
            this.closeButton.ToggleState = State.Unpushed;
            this.toolTip.SetToolTip( this.closeButton, resources.GetString( "closeButton.ToolTip" ) );
            this.closeButton.UseVisualStyleBackColor = false;
            this.closeButton.Click += new EventHandler( this.closeButton_Click );
            // 
            // slideshowButton
            // 
            this.slideshowButton.BackColor = Color.Transparent;
            this.slideshowButton.BackColorEnd = Color.FromArgb( 184, 184, 184 );
            this.slideshowButton.BackColorStart = Color.FromArgb( 254, 254, 254 );
            this.slideshowButton.BorderColor = Color.FromArgb( 106, 106, 106 );
            this.slideshowButton.ButtonType = ButtonType.Standard;
            this.slideshowButton.CornerRadius = 3F;
            this.slideshowButton.DisabledImage = null;
            this.slideshowButton.EmbossedText = false;
            this.slideshowButton.FlatAppearance.BorderColor = Color.FromArgb( 1, 254, 254, 254 );
            this.slideshowButton.FlatAppearance.BorderSize = 0;
            this.slideshowButton.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.slideshowButton.FlatAppearance.MouseOverBackColor = Color.Transparent;
            resources.ApplyResources( this.slideshowButton, "slideshowButton" );
            this.slideshowButton.ForeColor = Color.Black;
            this.slideshowButton.Image = Resources.fullScreen;
            this.slideshowButton.Name = "slideshowButton";
            this.slideshowButton.SquareLeft = false;
            this.slideshowButton.SquareRight = false;
            this.slideshowButton.ToggleState = State.Unpushed;
            this.toolTip.SetToolTip( this.slideshowButton, resources.GetString( "slideshowButton.ToolTip" ) );
            this.slideshowButton.UseVisualStyleBackColor = false;
            this.slideshowButton.Click += new EventHandler( this.slideshowButton_Click );
            // 
            // fitModeButton
            // 
            this.fitModeButton.BackColor = Color.Transparent;
            this.fitModeButton.BackColorEnd = Color.FromArgb( 184, 184, 184 );
            this.fitModeButton.BackColorStart = Color.FromArgb( 254, 254, 254 );
            this.fitModeButton.BorderColor = Color.FromArgb( 106, 106, 106 );
            this.fitModeButton.ButtonType = ButtonType.Standard;
            this.fitModeButton.CornerRadius = 3F;
            this.fitModeButton.DisabledImage = null;
            this.fitModeButton.EmbossedText = false;
            this.fitModeButton.FlatAppearance.BorderColor = Color.FromArgb( 1, 254, 254, 254 );
            this.fitModeButton.FlatAppearance.BorderSize = 0;
            this.fitModeButton.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.fitModeButton.FlatAppearance.MouseOverBackColor = Color.Transparent;
            resources.ApplyResources( this.fitModeButton, "fitModeButton" );
            this.fitModeButton.ForeColor = Color.Black;
            this.fitModeButton.Image = Resources.scaletofit;
            this.fitModeButton.Name = "fitModeButton";
            this.fitModeButton.SquareLeft = false;
            this.fitModeButton.SquareRight = false;
            this.fitModeButton.ToggleState = State.Pushed;
            this.toolTip.SetToolTip( this.fitModeButton, resources.GetString( "fitModeButton.ToolTip" ) );
            this.fitModeButton.UseVisualStyleBackColor = false;
            this.fitModeButton.Click += new EventHandler( this.fitModeButton_Click );
            // 
            // actualModeButton
            // 
            this.actualModeButton.BackColor = Color.Transparent;
            this.actualModeButton.BackColorEnd = Color.FromArgb( 184, 184, 184 );
            this.actualModeButton.BackColorStart = Color.FromArgb( 254, 254, 254 );
            this.actualModeButton.BorderColor = Color.FromArgb( 106, 106, 106 );
            this.actualModeButton.ButtonType = ButtonType.Standard;
            this.actualModeButton.CornerRadius = 3F;
            this.actualModeButton.DisabledImage = null;
            this.actualModeButton.EmbossedText = false;
            this.actualModeButton.FlatAppearance.BorderColor = Color.FromArgb( 1, 180, 186, 189 );
            this.actualModeButton.FlatAppearance.BorderSize = 0;
            this.actualModeButton.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.actualModeButton.FlatAppearance.MouseOverBackColor = Color.Transparent;
            resources.ApplyResources( this.actualModeButton, "actualModeButton" );
            this.actualModeButton.ForeColor = Color.Black;
            this.actualModeButton.Image = Resources.fullsize;
            this.actualModeButton.Name = "actualModeButton";
            this.actualModeButton.SquareLeft = false;
            this.actualModeButton.SquareRight = false;
            this.actualModeButton.ToggleState = State.Unpushed;
            this.toolTip.SetToolTip( this.actualModeButton, resources.GetString( "actualModeButton.ToolTip" ) );
            this.actualModeButton.UseVisualStyleBackColor = false;
            this.actualModeButton.Click += new EventHandler( this.actualModeButton_Click );
            // 
            // deleteButton
            // 
            this.deleteButton.BackColor = Color.Transparent;
            this.deleteButton.BackColorEnd = Color.FromArgb( 184, 184, 184 );
            this.deleteButton.BackColorStart = Color.FromArgb( 254, 254, 254 );
            this.deleteButton.BorderColor = Color.FromArgb( 106, 106, 106 );
            this.deleteButton.ButtonType = ButtonType.Standard;
            this.deleteButton.CornerRadius = 3F;
            this.deleteButton.DisabledImage = null;
            this.deleteButton.EmbossedText = false;
            this.deleteButton.FlatAppearance.BorderColor = Color.FromArgb( 1, 254, 254, 254 );
            this.deleteButton.FlatAppearance.BorderSize = 0;
            this.deleteButton.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.deleteButton.FlatAppearance.MouseOverBackColor = Color.Transparent;
            resources.ApplyResources( this.deleteButton, "deleteButton" );
            this.deleteButton.ForeColor = Color.Black;
            this.deleteButton.Image = Resources.trash_20x20;
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.SquareLeft = false;
            this.deleteButton.SquareRight = false;
            this.deleteButton.ToggleState = State.Unpushed;
            this.toolTip.SetToolTip( this.deleteButton, resources.GetString( "deleteButton.ToolTip" ) );
            this.deleteButton.UseVisualStyleBackColor = false;
            this.deleteButton.Click += new EventHandler( this.deleteButton_Click );
            // 
            // picturePane
            // 
            this.picturePane.BackColor = Color.White;
            this.picturePane.Controls.Add( this.errorMessageLabel );
            this.picturePane.Controls.Add( this.pictureControl );
            resources.ApplyResources( this.picturePane, "picturePane" );
            this.picturePane.Name = "picturePane";
            // 
            // errorMessageLabel
            // 
            resources.ApplyResources( this.errorMessageLabel, "errorMessageLabel" );
            this.errorMessageLabel.BackColor = Color.Black;
            this.errorMessageLabel.ForeColor = Color.DimGray;
            this.errorMessageLabel.Name = "errorMessageLabel";
            // 
            // pictureControl
            // 
            this.pictureControl.BackColor = Color.Black;
            resources.ApplyResources( this.pictureControl, "pictureControl" );
            this.pictureControl.Image = null;
            this.pictureControl.initialimage = null;
            this.pictureControl.Name = "pictureControl";
            this.pictureControl.Origin = new Point( 0, 0 );
            this.pictureControl.PanButton = MouseButtons.Left;
            this.pictureControl.ScrollbarsVisible = false;
            this.pictureControl.StretchImageToFit = false;
            this.pictureControl.ZoomFactor = 1D;
            this.pictureControl.ZoomOnMouseWheel = false;
            // 
            // stripPane
            // 
            this.stripPane.BackColor = Color.White;
            this.stripPane.BorderStyle = BorderStyle.FixedSingle;
            this.stripPane.Controls.Add( this.filmStrip );
            this.stripPane.Controls.Add( this.leftScrollPane );
            this.stripPane.Controls.Add( this.rightScrollPane );
            resources.ApplyResources( this.stripPane, "stripPane" );
            this.stripPane.Name = "stripPane";
            this.stripPane.Paint += new PaintEventHandler( this.stripPane_Paint );
            // 
            // filmStrip
            // 
            resources.ApplyResources( this.filmStrip, "filmStrip" );
            this.filmStrip.BackColor = Color.FromArgb( 44, 44, 44 );
            this.filmStrip.BackgroundImageTiled = true;
            this.filmStrip.BorderStyle = BorderStyle.None;
            this.filmStrip.HeaderStyle = ColumnHeaderStyle.None;
            this.filmStrip.HideSelection = false;
            this.filmStrip.LargeImageList = this.tileImageList;
            this.filmStrip.MultiSelect = false;
            this.filmStrip.Name = "filmStrip";
            this.filmStrip.OwnerDraw = true;
            this.filmStrip.ShowGroups = false;
            this.filmStrip.ShowItemToolTips = true;
            this.filmStrip.TileSize = new Size( 80, 60 );
            this.filmStrip.UseCompatibleStateImageBehavior = false;
            this.filmStrip.ListViewMouseWheel += new EventHandler<MouseEventArgs>( this.OnMouseWheel );
            this.filmStrip.SelectedItemChanged += new EventHandler<ListViewItemSelectionChangedEventArgs>( this.filmStrip_SelectedItemChanged );
            this.filmStrip.FilmstripKeyDown += new EventHandler<KeyEventArgs>( this.OnKeyDown );
            // 
            // leftScrollPane
            // 
            this.leftScrollPane.BackColor = Color.Transparent;
            resources.ApplyResources( this.leftScrollPane, "leftScrollPane" );
            this.leftScrollPane.Controls.Add( this.scrollLeftButton );
            this.leftScrollPane.Name = "leftScrollPane";
            this.leftScrollPane.Paint += new PaintEventHandler( this.leftScrollPane_Paint );
            // 
            // scrollLeftButton
            // 
            this.scrollLeftButton.BackColor = Color.Transparent;
            this.scrollLeftButton.BackColorEnd = Color.FromArgb( 82, 82, 82 );
            this.scrollLeftButton.BackColorStart = Color.FromArgb( 121, 121, 121 );
            resources.ApplyResources( this.scrollLeftButton, "scrollLeftButton" );
            this.scrollLeftButton.ButtonType = ButtonType.Round;
            this.scrollLeftButton.CornerRadius = 12F;
            this.scrollLeftButton.FlatAppearance.BorderColor = Color.FromArgb( 1, 121, 121, 121 );
            this.scrollLeftButton.FlatAppearance.BorderSize = 0;
            this.scrollLeftButton.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.scrollLeftButton.FlatAppearance.MouseOverBackColor = Color.Transparent;
            this.scrollLeftButton.Image = Resources.LeftScrollArrow_original;
            this.scrollLeftButton.Name = "scrollLeftButton";
            this.scrollLeftButton.Radius = 10;
            this.scrollLeftButton.ToggleState = State.Unpushed;
            this.scrollLeftButton.UseVisualStyleBackColor = false;
            this.scrollLeftButton.MouseLeave += new EventHandler( this.scrollLeftButton_MouseLeave );
            this.scrollLeftButton.Click += new EventHandler( this.scrollLeftButton_Click );
            this.scrollLeftButton.MouseEnter += new EventHandler( this.scrollLeftButton_MouseEnter );
            // 
            // rightScrollPane
            // 
            resources.ApplyResources( this.rightScrollPane, "rightScrollPane" );
            this.rightScrollPane.Controls.Add( this.scrollRightButton );
            this.rightScrollPane.Name = "rightScrollPane";
            this.rightScrollPane.Paint += new PaintEventHandler( this.rightScrollPane_Paint );
            // 
            // scrollRightButton
            // 
            resources.ApplyResources( this.scrollRightButton, "scrollRightButton" );
            this.scrollRightButton.BackColor = Color.Transparent;
            this.scrollRightButton.BackColorEnd = Color.FromArgb( 82, 82, 82 );
            this.scrollRightButton.BackColorStart = Color.FromArgb( 121, 121, 121 );
            this.scrollRightButton.ButtonType = ButtonType.Round;
            this.scrollRightButton.CornerRadius = 12F;
            this.scrollRightButton.FlatAppearance.BorderColor = Color.FromArgb( 1, 121, 121, 121 );
            this.scrollRightButton.FlatAppearance.BorderSize = 0;
            this.scrollRightButton.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.scrollRightButton.FlatAppearance.MouseOverBackColor = Color.Transparent;
            this.scrollRightButton.Image = Resources.RightScrollArrow_original;
            this.scrollRightButton.Name = "scrollRightButton";
            this.scrollRightButton.Radius = 0;
            this.scrollRightButton.ToggleState = State.Unpushed;
            this.scrollRightButton.UseVisualStyleBackColor = false;
            this.scrollRightButton.MouseLeave += new EventHandler( this.scrollLeftButton_MouseLeave );
            this.scrollRightButton.Click += new EventHandler( this.scrollRightButton_Click );
            this.scrollRightButton.MouseEnter += new EventHandler( this.scrollLeftButton_MouseEnter );
            // 
            // headerPane
            // 
            this.headerPane.BackColor = Color.FromArgb( 174, 174, 174 );
            this.headerPane.Controls.Add( this.pictureNameCaption );
            this.headerPane.Controls.Add( this.headerText );
            resources.ApplyResources( this.headerPane, "headerPane" );
            this.headerPane.Name = "headerPane";
            this.headerPane.Paint += new PaintEventHandler( this.headerPane_Paint );
            this.headerPane.Resize += new EventHandler( this.headerPane_Resize );
            // 
            // pictureNameCaption
            // 
            resources.ApplyResources( this.pictureNameCaption, "pictureNameCaption" );
            this.pictureNameCaption.BackColor = Color.Transparent;
            this.pictureNameCaption.ForeColor = Color.FromArgb( 79, 79, 79 );
            this.pictureNameCaption.Name = "pictureNameCaption";
            // 
            // headerText
            // 
            resources.ApplyResources( this.headerText, "headerText" );
            this.headerText.BackColor = Color.Transparent;
            this.headerText.ForeColor = Color.FromArgb( 79, 79, 79 );
            this.headerText.Name = "headerText";
            // 
            // bottomPane
            // 
            this.bottomPane.BackColor = Color.FromArgb( 120, 126, 130 );
            this.bottomPane.Controls.Add( this.flowLayoutRightPanel );
            this.bottomPane.Controls.Add( this.viewModePanel );
            this.bottomPane.Controls.Add( this.flowLayoutLeftPanel );
            resources.ApplyResources( this.bottomPane, "bottomPane" );
            this.bottomPane.Name = "bottomPane";
            this.bottomPane.Paint += new PaintEventHandler( this.BottomPane_Paint );
            // 
            // flowLayoutRightPanel
            // 
            this.flowLayoutRightPanel.BackColor = Color.Transparent;
            this.flowLayoutRightPanel.Controls.Add( this.sendButton );
            this.flowLayoutRightPanel.Controls.Add( this.flickrButton );
            this.flowLayoutRightPanel.Controls.Add( this.extendedDividerPanel );
            this.flowLayoutRightPanel.Controls.Add( this.closeButton );
            this.flowLayoutRightPanel.Controls.Add( this.slideshowButton );
            resources.ApplyResources( this.flowLayoutRightPanel, "flowLayoutRightPanel" );
            this.flowLayoutRightPanel.Name = "flowLayoutRightPanel";
            this.flowLayoutRightPanel.Paint += new PaintEventHandler( this.flowLayoutRightPanel_Paint );
            // 
            // extendedDividerPanel
            // 
            this.extendedDividerPanel.Angle = 90F;
            this.extendedDividerPanel.Line1Color = Color.FromArgb( 170, 170, 170 );
            this.extendedDividerPanel.Line2Color = Color.FromArgb( 170, 170, 170 );
            resources.ApplyResources( this.extendedDividerPanel, "extendedDividerPanel" );
            this.extendedDividerPanel.Name = "extendedDividerPanel";
            // 
            // viewModePanel
            // 
            resources.ApplyResources( this.viewModePanel, "viewModePanel" );
            this.viewModePanel.BackColor = Color.Transparent;
            this.viewModePanel.Controls.Add( this.fitModeButton );
            this.viewModePanel.Controls.Add( this.actualModeButton );
            this.viewModePanel.Name = "viewModePanel";
            // 
            // flowLayoutLeftPanel
            // 
            this.flowLayoutLeftPanel.BackColor = Color.Transparent;
            this.flowLayoutLeftPanel.Controls.Add( this.deleteButton );
            resources.ApplyResources( this.flowLayoutLeftPanel, "flowLayoutLeftPanel" );
            this.flowLayoutLeftPanel.Name = "flowLayoutLeftPanel";
            // 
            // PictureView
            // 
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.Controls.Add( this.picturePane );
            this.Controls.Add( this.stripPane );
            this.Controls.Add( this.headerPane );
            this.Controls.Add( this.bottomPane );
            this.DoubleBuffered = true;
            this.Name = "PictureView";
            resources.ApplyResources( this, "$this" );
            this.Layout += new LayoutEventHandler( this.PictureView_Layout );
            this.Resize += new EventHandler( this.PictureViewer_Resize );
            this.picturePane.ResumeLayout( false );
            this.picturePane.PerformLayout();
            this.stripPane.ResumeLayout( false );
            this.leftScrollPane.ResumeLayout( false );
            this.rightScrollPane.ResumeLayout( false );
            this.headerPane.ResumeLayout( false );
            this.headerPane.PerformLayout();
            this.bottomPane.ResumeLayout( false );
            this.flowLayoutRightPanel.ResumeLayout( false );
            this.viewModePanel.ResumeLayout( false );
            this.flowLayoutLeftPanel.ResumeLayout( false );
            this.ResumeLayout( false );
        }
    }
}
