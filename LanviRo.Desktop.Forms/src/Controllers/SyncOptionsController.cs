/*
 * Keeps the media sync selector panel and the sync device view in step in both directions.
 * Checking a media type in the panel enables that setting in the view, and a change in the view
 * sets the panel's checkbox. Either way the panel's label text is rebuilt. For MTP and MSC devices
 * with deactivated media types, the controller also fills in an activation prompt, and raises
 * ActivateMode with the matching dialog title when the panel asks. Handlers are attached in the
 * constructor and removed by Stop. Start(IDevice) must run before ShowActivationOption because it
 * is the only place the device is set.
 */
using System;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Interfaces;
using Solbenex.Components.Common;
using MediaType = Solbenex.Components.Common.MediaType;
using LanviRo.Model.Interfaces;
using LanviRo.Desktop.Forms.Properties;
namespace LanviRo.Desktop.Controllers
{
	/// <summary>
	/// Carries the dialog title that ShowActivationOption chose for the activation dialog.
	/// </summary>
	public class ActivationModeEventArgs : EventArgs
	{
		public ActivationModeEventArgs(string title)
		{
			Title = title;
		}

		public string Title { get; private set; }
	}

  public class SyncOptionsController : IController
  {
    private bool eventsRegistered;
    private readonly IMediaSyncSelectorPanel selectorPanel;
    private readonly ISyncDeviceView syncDeviceView;
    private IDevice device;
    /// <summary>
    /// Null until ShowActivationOption picks a title, so an ActivateMode raised before then carries
    /// a null Title.
    /// </summary>
    private string dialogTitle;

		/// <summary>
		/// The empty delegate lets ActivateMode be raised without a null check.
		/// </summary>
		public event EventHandler<ActivationModeEventArgs> ActivateMode = delegate {};

    public SyncOptionsController(ISyncDeviceView syncDeviceView)
    {
      this.syncDeviceView = syncDeviceView;
      selectorPanel = syncDeviceView.MediaSyncSelectorPanel;
      // Registration happens here, not in Start, and nothing shown re-registers after Stop, so a
      // stopped controller stays detached.
      RegisterEvents();
    }

    /// <summary>
    /// For devices other than MTP or MSC this returns without touching the panel. A device with no
    /// deactivated options gets the activation option disabled.
    /// </summary>
    public void ShowActivationOption()
    {
      if (device.Application != ApplicationProtocol.MTP &&
          device.Application != ApplicationProtocol.MSC)
        return;

      var deviceOptions = new DeviceSyncOptions(device);

      if (!deviceOptions.HasDeactivatedOptions)
      {
        selectorPanel.EnableActivationOption = false;
        return;
      }

      selectorPanel.EnableActivationOption = true;
      selectorPanel.ActivationDesc = ((device.Application == ApplicationProtocol.MTP)
                                       ? Resources.ActivateMTPDescription
                                       : Resources.ActivateMSCDescription);

      // Each deactivated media type is named in the title. For example, Music deactivated with
      // Video and Pictures active selects ActivateMusicSync, while Video and Pictures both
      // deactivated with Music active selects ActivatePictureAndVideoSync. Any combination not
      // matched below, such as all three deactivated, falls to the generic ActivateMediaSync.
      if ((deviceOptions.Music.Capability == SyncCapability.Deactivated) &&
          (deviceOptions.Video.Capability != SyncCapability.Deactivated &&
           deviceOptions.Pictures.Capability != SyncCapability.Deactivated))
      {
        selectorPanel.ActivationTitle = Resources.ActivateMusicSync;
        dialogTitle = Resources.ActivateMusicSyncTitle;
      }
      else if ((deviceOptions.Music.Capability != SyncCapability.Deactivated) &&
               (deviceOptions.Video.Capability == SyncCapability.Deactivated &&
                deviceOptions.Pictures.Capability != SyncCapability.Deactivated))
      {
        selectorPanel.ActivationTitle = Resources.ActivateVideoSync;
        dialogTitle = Resources.ActivateVideoSyncTitle;
      }
      else if ((deviceOptions.Music.Capability != SyncCapability.Deactivated) &&
               (deviceOptions.Video.Capability != SyncCapability.Deactivated &&
                deviceOptions.Pictures.Capability == SyncCapability.Deactivated))
      {
        selectorPanel.ActivationTitle = Resources.ActivatePictureSync;
        dialogTitle = Resources.ActivatePictureSyncTitle;
      }
      else if ((deviceOptions.Music.Capability == SyncCapability.Deactivated) &&
               (deviceOptions.Video.Capability == SyncCapability.Deactivated &&
                deviceOptions.Pictures.Capability != SyncCapability.Deactivated))
      {
        selectorPanel.ActivationTitle = Resources.ActivateMusicAndVideoSync;
        dialogTitle = Resources.ActivateMusicAndVideoSyncTitle;
      }
      else if ((deviceOptions.Music.Capability == SyncCapability.Deactivated) &&
               (deviceOptions.Video.Capability != SyncCapability.Deactivated &&
                deviceOptions.Pictures.Capability == SyncCapability.Deactivated))
      {
        selectorPanel.ActivationTitle = Resources.ActivateMusicAndPictureSync;
        dialogTitle = Resources.ActivateMusicAndPictureSyncTitle;
      }
      else if ((deviceOptions.Music.Capability != SyncCapability.Deactivated) &&
               (deviceOptions.Video.Capability == SyncCapability.Deactivated &&
                deviceOptions.Pictures.Capability == SyncCapability.Deactivated))
      {
        selectorPanel.ActivationTitle = Resources.ActivatePictureAndVideoSync;
        dialogTitle = Resources.ActivatePictureAndVideoSyncTitle;
      }
      else
      {
        selectorPanel.ActivationTitle = Resources.ActivateMediaSync;
        dialogTitle = Resources.ActivateMediaSyncTitle;
      }
    }

		/// <summary>
		/// Switches the device view to the settings tab for the media type whose link was clicked;
		/// subscriptions are treated as their own tab within Audio.
		/// </summary>
		private void selectorPanel_LinkClicked(object sender, MediaSyncSelectedEventArgs e)
		{
			syncDeviceView.SelectTab(e.ChangedType, e.IsSubscriptions);
		}

		/// <summary>
		/// Re-raises the panel's request with the title stored by ShowActivationOption.
		/// </summary>
		private void pnlMediaSyncSelector_ActivateMode(object sender, EventArgs e)
		{
      ActivateMode(this, new ActivationModeEventArgs(dialogTitle));
		}

    /// <summary>
    /// Reads the panel's checkbox after the change and pushes it into the view. Audio splits into
    /// subscriptions or music, and media types other than the three handled are ignored.
    /// </summary>
    private void mediaSyncSelector_SyncSelected(object sender, MediaSyncSelectedEventArgs e)
    {
      bool enabled;
      switch (e.ChangedType)
      {
        case MediaType.Audio:
          if (e.IsSubscriptions)
          {
            enabled = selectorPanel.SubscriptionsChecked;
            syncDeviceView.SubscriptionSettingEnabled = enabled;
            SetSyncSubscriptionsLabel(enabled);
          }
          else
          {
            enabled = selectorPanel.MusicChecked;
            syncDeviceView.MusicSettingEnabled = enabled;
            SetSyncMusicLabel(enabled);
          }
          break;
        case MediaType.Image:
          enabled = selectorPanel.PicturesChecked;
          syncDeviceView.PictureSettingEnabled = enabled;
          SetSyncPicturesLabel(enabled);
          break;
        case MediaType.Video:
          enabled = selectorPanel.VideosChecked;
          syncDeviceView.VideoSettingEnabled = enabled;
          SetSyncVideosLabel(enabled);
          break;
      }
    }

    /// <summary>
    /// The reverse direction: a change made in the device view updates the panel. Toggling
    /// subscriptions also enables or disables the episode filter.
    /// </summary>
    private void syncDeviceView_SyncOptionChanged(object sender, SyncOptionChangedEventArgs e)
    {
      switch (e.MediaType)
      {
        case MediaType.Audio:
          if (e.IsSubscriptions)
          {
            selectorPanel.SubscriptionsChecked = e.Enabled;
            SetSyncSubscriptionsLabel(e.Enabled);
            syncDeviceView.EnableSubscriptionEpisodeFilter(e.Enabled);
          }
          else
          {
            selectorPanel.MusicChecked = e.Enabled;
            SetSyncMusicLabel(e.Enabled);
          }
          break;
        case MediaType.Image:
          selectorPanel.PicturesChecked = e.Enabled;
          SetSyncPicturesLabel(e.Enabled);
          break;
        case MediaType.Video:
          selectorPanel.VideosChecked = e.Enabled;
          SetSyncVideosLabel(e.Enabled);
          break;
      }
    }

    /// <summary>
    /// When music is selected, the label depends on whether the view syncs all music or only
    /// selected playlists; when it is not selected, the plain label is shown.
    /// </summary>
    private void SetSyncMusicLabel(bool selected)
    {
      if (selected)
      {
        selectorPanel.MusicText = (syncDeviceView.SyncAllMusic)
                                    ? Resources.SyncMusicLabelAllMusic
                                    : Resources.SyncMusicLabelSelectedPlaylists;
      }
      else
      {
        selectorPanel.MusicText = Resources.SyncMusicLabel;
      }
    }

    /// <summary>
    /// Same pattern as the music label: all videos or selected folders when selected, the plain
    /// label otherwise.
    /// </summary>
    private void SetSyncVideosLabel(bool selected)
    {
      if (selected)
      {
        selectorPanel.VideosText = (syncDeviceView.SyncAllVideos)
                                     ? Resources.SyncVideosLabelAllVideos
                                     : Resources.SyncVideosLabelSelectedFolders;
      }
      else
      {
        selectorPanel.VideosText = Resources.SyncVideosLabel;
      }
    }

    /// <summary>
    /// Pictures label, choosing between all pictures and selected folders through SyncAllPhotos.
    /// </summary>
    private void SetSyncPicturesLabel(bool selected)
    {
      if (selected)
      {
        selectorPanel.PicturesText = (syncDeviceView.SyncAllPhotos)
                                       ? Resources.SyncPicturesLabelAllPictures
                                       : Resources.SyncPicturesLabelSelectedFolders;
      }
      else
      {
        selectorPanel.PicturesText = Resources.SyncPicturesLabel;
      }
    }

    /// <summary>
    /// Subscriptions label, choosing between all subscriptions and selected ones.
    /// </summary>
    private void SetSyncSubscriptionsLabel(bool selected)
    {
      if (selected)
      {
        selectorPanel.SubscriptionsText = (syncDeviceView.SyncAllSubscriptions)
                                            ? Resources.SyncSubscriptionsLabelAllSubscriptions
                                            : Resources.SyncSubscriptionsLabelSelectedSubscriptions;
      }
      else
      {
        selectorPanel.SubscriptionsText = Resources.SyncSubscriptionsLabel;
      }
    }

    #region IController members

    /// <summary>
    /// The parameterless Start is rejected because the controller needs a device.
    /// </summary>
    public void Start()
    {
      throw new NotSupportedException("Only use the overloaded Start() Method!");
    }

    /// <summary>
    /// Only records the device. Event registration has already happened in the constructor, and the
    /// activation prompt waits for ShowActivationOption.
    /// </summary>
    public void Start(IDevice currentDevice)
    {
      device = currentDevice;
    }

    private void RegisterEvents()
    {
      if (!eventsRegistered)
      {
        selectorPanel.LinkClicked += selectorPanel_LinkClicked;
        selectorPanel.SyncSelected += mediaSyncSelector_SyncSelected;
        selectorPanel.ActivateMode += pnlMediaSyncSelector_ActivateMode;
        // Help requests go to a static handler on ModeSwitchingController, so no instance of it is
        // needed here.
        selectorPanel.VisitHelp += ModeSwitchingController.OnVisitHelp;
        syncDeviceView.SyncOptionChanged += syncDeviceView_SyncOptionChanged;
        eventsRegistered = true;
      }
    }

    public void Stop()
    {
      UnregisterEvents();
    }

    private void UnregisterEvents()
    {
      if (eventsRegistered)
      {
        selectorPanel.LinkClicked -= selectorPanel_LinkClicked;
        selectorPanel.SyncSelected -= mediaSyncSelector_SyncSelected;
        selectorPanel.ActivateMode -= pnlMediaSyncSelector_ActivateMode;
        selectorPanel.VisitHelp -= ModeSwitchingController.OnVisitHelp;
        syncDeviceView.SyncOptionChanged -= syncDeviceView_SyncOptionChanged;
        eventsRegistered = false;
      }
    }

    #endregion
  }

}
