/*
 * Contract for a connected device: its identity, icons, capacity, protocols and media repository,
 * the media types it can take, password authentication, sync settings and binding to an Adapter.
 * Changes reach callers through the Refreshed, AuthenticationChanged, NameChanged and SyncCanceled
 * events.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Solbenex.Components.Common;
using Solbenex.Repository;

using Solbenex.Components.DeviceAdapters;

namespace LanviRo.Model.Interfaces
{
	public interface IDevice : IDisposable
	{
  		IMediaRepository MediaRepository { get; }

  		string Id { get; }
  		string Name { get; }

  		Image GetSmallIcon();
  		Image GetMediumIcon();

  		string Manufacturer { get; }
  		string Model { get; }

  		bool Present { get; }
  		long TotalCapacity { get; }
  		long FreeCapacity { get; }

        IDictionary<MediaType, long> VolumeUsage { get; }

  		bool ReadOnlyMode { get; }

  		PhysicalProtocol Physical { get; }
  		ApplicationProtocol Application { get; }
  		UsbInfo UsbInfo { get; }

  		bool CanInsertAudio();
  		bool CanInsertVideo();
  		bool CanInsertImages();

  		bool RequiresAuthentication { get; }
  		bool IsAuthenticated { get; }

  		/// <summary>
  		/// Completion is reported through the handler, not a return value; IsAuthenticating and
  		/// IsAuthenticated expose the state around that call.
  		/// </summary>
  		void Authenticate(string password, DeviceAuthenticationCompleteHandler complete);
  		void DeAuthenticate();
  		bool IsAuthenticating { get; }

        bool CanAutoSync();

  		event EventHandler Refreshed;
  		event EventHandler AuthenticationChanged;
  		event EventHandler NameChanged;
  		event EventHandler SyncCanceled;

        IDeviceInformation DeviceInformation { get; }

        ISyncSettings SyncSettings { get; set; }
        string GetSyncSettingsFilePath();

		void Refresh();

		Adapter Adapter { get; }
		bool ResetAdapterBinding();
		bool BindAdapter(Adapter adapter);

		/// <summary>
		/// The media type argument selects which events reach the handler, and the flag asks for
		/// insert events for items already present; UnregisterForEvents takes the same handler
		/// back.
		/// </summary>
		void RegisterForEvents(EventHandler eventHandler, MediaType mediaTypeToFilterIn, bool fireInsertEventsForExistingItems);
		void UnregisterForEvents(EventHandler eventHandler);
 	}
}
