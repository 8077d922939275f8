/*
 * Adapts the shared library view base to the device pane control. It creates one
 * DeviceLibraryViewImpl and hands each of that control's widgets to the base through the abstract
 * control properties, so the base's logic drives the device pane. The inner control is created
 * before RegisterEvents and InitStrings run. Its Deactivated event is forwarded to this view's own
 * subscribers. Disposing this view disposes the inner control as well.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Interfaces;
using Solbenex.Repository;

namespace LanviRo.Desktop.Views
{
    /// <summary>
    /// The library pane for a device's media: the shared library view behaviour over the device
    /// pane's controls (DeviceLibraryViewImpl), which has no search box.
    /// </summary>
    class DeviceLibraryView : LibraryViewBase, IDeviceLibraryView
    {
        /// <summary>
        /// Assigned once in the constructor and never replaced. The base reaches the pane's widgets
        /// only through the properties below, which all read from this field.
        /// </summary>
        private readonly DeviceLibraryViewImpl libraryView;

        #region Controls of the pane

        /// <summary>
        /// Each override returns one field of the inner pane on every read, and nothing is cached.
        /// The getters dereference libraryView, so reading them before the constructor assigns it
        /// would throw a NullReferenceException.
        /// </summary>
        protected override ExtendedPanel ThumbnailPane {
            get { return libraryView.thumbnailPane; }
        }

        protected override ExtendedPanel HeaderPane {
            get { return libraryView.headerPane; }
        }

        protected override ExtendedButton SendButton {
            get { return libraryView.sendButton; }
        }

        protected override ExtendedButton ViewButton {
            get { return libraryView.viewButton; }
        }

        protected override ExtendedButton ThumbnailViewModeButton {
            get { return libraryView.thumbnailViewModeButton; }
        }

        protected override Label ViewModeLabel {
            get { return libraryView.viewModeLabel; }
        }

        protected override Label ThumbnailSizeLabel {
            get { return libraryView.thumbnailSizeLabel; }
        }

        protected override Label FolderNameLabel {
            get { return libraryView.folderNameLabel; }
        }

        protected override ExtendedButton DeleteButton {
            get { return libraryView.deleteButton; }
        }

        protected override ExtendedPanel ThumbnailResizerPane {
            get { return libraryView.thumbnailResizerPane; }
        }

        protected override Infragistics.Win.UltraWinEditors.UltraTrackBar TrackBarPane {
            get { return libraryView.trackBarPane; }
        }

        protected override ExtendedPanel BottomPane {
            get { return libraryView.bottomPane; }
        }

        protected override ExtendedPanel ThumbTrackbarPane {
            get { return libraryView.thumbTrackbarPane; }
        }

        protected override ExtendedButton ListViewModeButton {
            get { return libraryView.listViewModeButton; }
        }

        protected override ExtendedFlowLayoutPanel FlowLayoutLeftPanel {
            get { return libraryView.flowLayoutLeftPanel; }
        }

        protected override ExtendedPanel LeftPanel {
            get { return libraryView.leftPanel; }
        }

        protected override ExtendedFlowLayoutPanel FlowLayoutRightPanel {
            get { return libraryView.flowLayoutRightPanel; }
        }

        protected override ExtendedButton MaximumResize {
            get { return libraryView.maximumResize; }
        }

        protected override ExtendedButton MinimumResize {
            get { return libraryView.minimumResize; }
        }

        protected override ExtendedButton YouTubeButton {
            get { return libraryView.youTubeButton; }
        }

        protected override ExtendedButton FlickrButton {
            get { return libraryView.flickrButton; }
        }

        protected override ExtendedDividerPanel ExtendedDividerPanel {
            get { return libraryView.extendedDividerPanel; }
        }

        protected override Label ItemsCountLabel {
            get { return libraryView.itemsCountLabel; }
        }

        protected override ToolTip ToolTip {
            get { return libraryView.toolTip; }
        }

        #endregion

        /// <summary>
        /// The host places the inner pane itself on screen, not this object.
        /// </summary>
        public override UserControl LibraryView {
            get { return libraryView; }
        }

        #region Deactivated

        /// <summary>
        /// Starts as an empty lambda, so invoking it needs no null check. Removing every subscriber
        /// still leaves the empty handler in place.
        /// </summary>
        private EventHandler deactivated = (d, e) => { };

        /// <summary>
        /// Explicit accessors keep subscribers in the private field, so that
        /// libraryView_Deactivated can invoke them.
        /// </summary>
        public override event EventHandler Deactivated {
            add { deactivated += value; }
            remove { deactivated -= value; }
        }

        private void libraryView_Deactivated(object sender, EventArgs e)
        {
            // Passes the inner pane's sender through unchanged, so subscribers receive the
            // DeviceLibraryViewImpl as sender rather than this view.
            deactivated(sender, e);
        }

        #endregion

        public DeviceLibraryView()
        {
            // Has to run first, because the base calls that follow may read the control
            // properties, which dereference this field.
            libraryView = new DeviceLibraryViewImpl();
            RegisterEvents();
            InitStrings();
            // Hooked after setup, so the view forwards deactivation only once it is fully built.
            libraryView.Deactivated += libraryView_Deactivated;
        }

        /// <summary>
        /// The device's media in the order the pane shows them now.
        /// </summary>
        public IList<IMedia> SortedMedia {
            // Asks the base's thumbnailViewer on every access. The order comes from the viewer,
            // and no copy is kept here.
            get { return thumbnailViewer.GetMediaList(); }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // The inner control goes after the base class, as in the persistent library view.
            libraryView.Dispose();
        }
    }
}
