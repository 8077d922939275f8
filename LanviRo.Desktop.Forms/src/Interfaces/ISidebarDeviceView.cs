/*
 * Extends the sidebar drop contract with a device tree. Devices are added, updated and removed
 * together with their child library items, and they can be selected by device, by music node or by
 * tree node. Selection, deselection, manual connect and refresh are raised as events.
 * HoveredDeviceNode turns drag event arguments into a tree node.
 */
using System;
using System.Windows.Forms;
using Solbenex.Repository;
using System.Collections.Generic;
using Infragistics.Win.UltraWinTree;
using LanviRo.Model.Interfaces;

namespace LanviRo.Desktop.Interfaces
{
	interface ISidebarDeviceView : ISidebarClipboard
	{
		event EventHandler<DeviceEventArgs> DeviceSelected;
		
		event EventHandler DeviceDeselecting;

        event EventHandler ConnectDeviceManually;

        event EventHandler RefreshDevices;

        void Add(IDevice device, ICollection<ISidebarLibraryItem> childItems, bool selectDevice);

        void SetChildren(IDevice device, ICollection<ISidebarLibraryItem> childItems);

        void Remove(IDevice device);

        void RemoveChildren(IDevice device);

        void HighlightFirstDevice();

        void Reset();

        void UpdateDevice(IDevice device);

        bool IsGettingStartedSelected { get; }

        void SelectDevice(IDevice device);

		void SelectDeviceMusicNode(IDevice device);

        UltraTreeNode HoveredDeviceNode(DragEventArgs e);

        void SelectNode(UltraTreeNode node);

	}
}
