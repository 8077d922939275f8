using System;
using System.Collections.Generic;
using Infragistics.Win.UltraWinTree;
using LanviRo.Desktop.Classes;

namespace LanviRo.Desktop.Interfaces
{
    /// <summary>
    /// The dialog where the user picks the phone model (adapter) of a device: brands on the left,
    /// that brand's models on the right.
    /// </summary>
    public interface IAdapterBindingView
    {
        /// <summary>
        /// The Guid of the adapter picked in the model list, or null.
        /// </summary>
        string SelectedAdapter { get; }

        void SetLeftNav(NavListItem[] items);

        void UpdateDeviceList(IEnumerable<UltraTreeNode> nodes);

        void SelectAdapter(string brand, string adapterGuid);

        void ShowDialog();

        void HideDialog();

        event EventHandler Bind;

        event EventHandler Cancel;
    }
}
