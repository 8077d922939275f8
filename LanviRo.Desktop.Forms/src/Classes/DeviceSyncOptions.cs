/*
 * Works out, once at construction, which media a device can take. Each of music, pictures and
 * video gets a SyncOption whose Capability is Enabled when the device accepts that type and
 * Disabled when it does not. It becomes Deactivated when the device refuses the type but a linked
 * local adapter has a default encode profile for it. HasDeactivatedOptions reports whether any of
 * the three ended in that state.
 */
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;
using Solbenex.Components.DeviceAdapters;

namespace LanviRo.Desktop.Classes
{
	public class DeviceSyncOptions
	{
		private readonly IDevice device;
		private readonly SyncOption music = new SyncOption(MediaType.Audio);
		private readonly SyncOption pictures = new SyncOption(MediaType.Image);
		private readonly SyncOption video = new SyncOption(MediaType.Video);

		private readonly Adapter linkedAdapter;

		public DeviceSyncOptions(IDevice device)
		{
			this.device = device;
			// Both DeviceInformation and its Adapter may be null; linkedAdapter then stays null
			// and no option can become Deactivated.
			if (device.DeviceInformation != null && device.DeviceInformation.Adapter != null)
			{
				LinkedAdapter linkedAdapterInfo = device.DeviceInformation.Adapter.LinkedAdapter;
				linkedAdapter = linkedAdapterInfo != null ? LocalAdapterSet.Instance.Get(linkedAdapterInfo.Guid) : null;
			}
			// The Update methods are private and only called here, so capabilities reflect the
			// device as it was when this object was built.
			UpdateMusicOption();
			UpdatePicturesOption();
			UpdateVideoOption();
		}

		private void UpdateMusicOption()
		{
			music.Capability = device.CanInsertAudio() ? SyncCapability.Enabled : SyncCapability.Disabled;
			// Example: a device that cannot insert audio, linked to an adapter with a
			// DefaultAudioEncodeProfile, ends as Deactivated. A device that can insert audio stays
			// Enabled whatever the adapter has.
			if (music.Capability == SyncCapability.Disabled && linkedAdapter != null && linkedAdapter.DefaultAudioEncodeProfile != null)
			{
				music.Capability = SyncCapability.Deactivated;
			}
		}

		private void UpdatePicturesOption()
		{
			pictures.Capability = device.CanInsertImages() ? SyncCapability.Enabled : SyncCapability.Disabled;
			if (pictures.Capability == SyncCapability.Disabled && linkedAdapter != null && linkedAdapter.DefaultImageEncodeProfile != null)
			{
				pictures.Capability = SyncCapability.Deactivated;
			}
		}

		private void UpdateVideoOption()
		{
			video.Capability = device.CanInsertVideo() ? SyncCapability.Enabled : SyncCapability.Disabled;
			if (video.Capability == SyncCapability.Disabled && linkedAdapter != null && linkedAdapter.DefaultVideoEncodeProfile != null)
			{
				video.Capability = SyncCapability.Deactivated;
			}
		}

		public bool HasDeactivatedOptions
		{
			get { return music.Capability == SyncCapability.Deactivated ||
			             video.Capability == SyncCapability.Deactivated ||
			             pictures.Capability == SyncCapability.Deactivated; }
		}

		public SyncOption Music
		{
			get { return music; }
		}

		public SyncOption Pictures
		{
			get { return pictures; }
		}

		public SyncOption Video
		{
			get { return video; }
		}
	}

	/// <summary>
	/// The media type is fixed at construction, while Capability and Selection are plain settable
	/// values; DeviceSyncOptions fills in Capability only.
	/// </summary>
	public class SyncOption
	{
		private SyncCapability capability;
		private SyncOptionSelection selection;

		public MediaType MediaType { get; private set; }

		public SyncCapability Capability
		{
			get
			{
				return capability;
			}
			set
			{
				capability = value;
			}
		}

		public SyncOptionSelection Selection
		{
			get
			{
				return selection;
			}
			set
			{
				selection = value;
			}
		}

		public SyncOption(MediaType mediaType)
		{
			MediaType = mediaType;
		}
	}
}
