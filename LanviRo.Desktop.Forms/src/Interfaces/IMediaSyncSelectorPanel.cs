/*
 * Describes a panel with four parallel rows for pictures, music, videos and subscriptions. Each
 * row exposes label text, a checked state, an enabled flag and a visibility flag. An activation
 * section has its own enable flag, title and description. User actions return through four events,
 * two of which carry MediaSyncSelectedEventArgs.
 */
using System;
using LanviRo.Desktop.Interfaces;

namespace LanviRo.Desktop.Interfaces
{
	public interface IMediaSyncSelectorPanel
	{
		event EventHandler<MediaSyncSelectedEventArgs> SyncSelected;
        event EventHandler<MediaSyncSelectedEventArgs> LinkClicked;
        event EventHandler VisitHelp;
        event EventHandler ActivateMode;

		string PicturesText { get; set; }

		string MusicText { get; set; }

		string VideosText { get; set; }

		string SubscriptionsText { get; set; }

		bool PicturesChecked { get; set; }

		bool MusicChecked { get; set; }

		bool VideosChecked { get; set; }

		bool SubscriptionsChecked { get; set; }

		bool EnablePictures { get; set; }

		bool EnableMusic { get; set; }

		bool EnableVideos { get; set; }

		bool EnableSubscriptions { get; set; }
		
		bool PicturesVisible { get; set; }

		bool MusicVisible { get; set; }

		bool VideosVisible { get; set; }

		bool SubscriptionsVisible { get; set; }

        bool EnableActivationOption { get; set; }

        string ActivationTitle { get; set; }

        string ActivationDesc { get; set; }

	}
}
