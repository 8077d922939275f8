/*
 * Declares a publishing window that is set up with the supported metadata and a name. It collects
 * media through Add and through drag and drop, and raises Publish, Cancel, closing and data-change
 * events. Progress is reported through StartPublish with a total, UpdateProgress, UpdatePhase and
 * per-item SetMediaStatus. EndPublish receives the total count and the error count, and
 * GetMetadataForMedia returns the values held for one item.
 */
using System;
using System.Windows.Forms;
using Solbenex.Repository;
using System.Collections.Generic;
using LanviRo.Publishing.Plugins;

namespace LanviRo.Desktop.Interfaces
{
    public interface IPublishView
	{
		event EventHandler Publish;
		
		event EventHandler Cancel;
		
		event DragEventHandler DragEnterView;
		
		event DragEventHandler DragOverView;
		
		event DragEventHandler DragDropView;
		
		event ItemDragEventHandler ItemDragView;
		
		event EventHandler ViewClosing;

		event EventHandler OpenPublishedMedia;

		event EventHandler<DataChangedEventArgs> DataChanged;
		
		IList<IMedia> SelectedMedia { get; }
		
		IList<IMedia> Media { get; }
		
		IWin32Window Window { get; }
		
		void Setup(System.Collections.ObjectModel.Collection<PublishableMetadata> supportdMetadata, string name);

		void Show();
		
		void Add(IList<Solbenex.Repository.IMedia> mediaItems);
		
		void DoDragDrop(string key);

		void ShowStatus(string message);

		void HideStatus();

		/// <summary>
		/// Warning icons are addressed by an integer id, which is the same key HideWarningIcon
		/// takes.
		/// </summary>
		void ShowWarningIcon(int id, string toolTipText);

		void HideWarningIcon(int id);

		MetadataValuesMap GetMetadataForMedia(Solbenex.Repository.IMedia mediaItem);
		
		void StartPublish(int totalProgress);
		
		void SetMediaStatus(Solbenex.Repository.IMedia mediaItem, MediaStatus mediaStatus, string statusMessage);
		
		void UpdateProgress(string itemName, int totalProgress);
		
		void UpdatePhase(string phase);
		
		void EndPublish(int totalCount, int errorCount);
	}
}
