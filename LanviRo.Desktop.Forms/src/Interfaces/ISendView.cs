/*
 * Declares a send window that holds recipient and subject text and a list of media items, some of
 * which can be selected. Items arrive through AddMediaItems or drag and drop and leave through
 * RemoveMediaItems. The view raises send, key, friend selection and button events, and it can show
 * or hide a warning when there is no media.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Solbenex.Repository;
using LanviRo.Desktop.Classes;

namespace LanviRo.Desktop.Interfaces
{
	public interface ISendView
	{
		string SendTo { get; set; }
		
		string Subject { get; set; }
		
		string NoMediaWarningMessage { get; set; }
		
		int SelectedMediaItemsCount { get; }
		
		IList<IMedia> SelectedMediaItems { get; }
		
		IList<IMedia> MediaItems { get; }

		void Show();
		
		void AddMediaItems(IEnumerable<IMedia> mediaItems);
		
		void Hide();
		
		void Close();
		
		void ShowMessage(string message);
		
		void ShowNoMediaWarningMessage(bool show);

		void Focus(SendViewControl sendViewControl);

		void RemoveMediaItems(IList<IMedia> mediaItems);
		
		void DoDragDrop(string key);
		
		bool MediaWarningMessage();

		event EventHandler Send;

		event DragEventHandler DragEnterView;
		
		event DragEventHandler DragOverView;
		
		event DragEventHandler DragDropView;
		
		event ItemDragEventHandler ItemDragView;
		
		event KeyEventHandler KeyDownView;
		
		event EventHandler SelectFriend;
		
		event EventHandler CloseFriendSelector;

		event EventHandler ChooseButtonMouseDown;
	}
}
