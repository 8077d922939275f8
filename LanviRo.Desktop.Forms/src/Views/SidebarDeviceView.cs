/*
 * Keeps the devices branch of a sidebar tree in step with the devices the program knows about.
 * Each device gets one child node under the devices node, keyed by its Id and tagged with the
 * device, and its library items become grandchildren keyed by node type plus device Id. Most
 * methods that change the tree check InvokeRequired and re-post themselves through BeginInvoke, so
 * the changes run on the tree's thread. Selection always goes through the private SelectNode, and
 * removal picks a neighbouring device or the getting-started node before deleting, so the active
 * node is moved off the node being deleted. Add hooks each device's NameChanged and
 * AuthenticationChanged events, which rename its node or queue an update command on the thread
 * pool.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Command;
using LanviRo.Desktop.Interfaces;
using LanviRo.Model.Interfaces;
using Infragistics.Win.UltraWinTree;
using System.Windows.Forms;
using Solbenex.Components.Common;

namespace LanviRo.Desktop.Views {
	public class SidebarDeviceView : ISidebarDeviceView, ISidebarClipboard {

        /// <summary>
        /// Each event starts with an empty delegate, so raising it never needs a null check.
        /// </summary>
        public event EventHandler<DeviceEventArgs> DeviceSelected = delegate { };
        public event EventHandler DeviceDeselecting = delegate { };
        public event EventHandler<SidebarDragEventArgs> DragEnterTree = delegate { };
        public event EventHandler<SidebarDragEventArgs> DragOverTree = delegate { };
        public event EventHandler<SidebarDragEventArgs> DragDropTree = delegate { };
        public event EventHandler<SidebarEventArgs> DragLeaveTree = delegate { };
        public event EventHandler ConnectDeviceManually = delegate { };
        public event EventHandler RefreshDevices = delegate { };

        /// <summary>
        /// The getting-started node is looked up with GetNodeByKey and the devices node through the
        /// root Nodes indexer, both once, in the constructor.
        /// </summary>
        const string GettingStartedDeviceNodeKey = "gettingstarteddevicesnodekey";
        const string DevicesNodeKey = "devicesnodekey";

	    readonly UltraTree sideBarTree;
        readonly UltraTreeNode gettingStartedNode;
        readonly UltraTreeNode devicesNode;

        /// <summary>
        /// The tree must already contain both keyed nodes; the cached references are used by later
        /// methods without being looked up again.
        /// </summary>
        public SidebarDeviceView(UltraTree tree) {
            sideBarTree = tree;
            gettingStartedNode = sideBarTree.GetNodeByKey(GettingStartedDeviceNodeKey);
            devicesNode = sideBarTree.Nodes[DevicesNodeKey];
        }

	    public void Add(IDevice device, ICollection<ISidebarLibraryItem> childItems, bool selectDevice) {
	        if (sideBarTree.InvokeRequired) {
	            // Re-posts the same call to the tree's thread and returns, so the rest of the
	            // method only ever runs there.
	            sideBarTree.BeginInvoke(new SideBarDeviceViewAddDelegate(Add), device, childItems, selectDevice);
	            return;
	        }

            // A null list counts as empty, so an existing node with two children gets 2 != 0 below
            // and SetChildren strips them.
            if (childItems == null) {
                childItems = new List<ISidebarLibraryItem>(0);
            }

            UltraTreeNode treeNode = null;
	        if (devicesNode.Nodes.Exists(device.Id)) {
                treeNode = devicesNode.Nodes[device.Id];
	        }
            if (treeNode == null) {
                treeNode = new UltraTreeNode();
            } else {
                // A reused node has its icons cleared so the fresh icon replaces the old one
                // instead of being added next to it.
                treeNode.LeftImages.Clear();
            }
            treeNode.LeftImages.Add(device.GetSmallIcon());
            treeNode.Key = device.Id;
            treeNode.Tag = device;
            treeNode.Text = device.Name;

            // Children are rebuilt only when the counts differ: three existing children and three
            // new items leave the old children in place, even if the items differ.
            if (treeNode.Nodes.Count != childItems.Count) {
                SetChildren(treeNode, device.Id, childItems);
            }

            // AddDeviceNode inserts the node only when its key is not yet present, so calling Add
            // again for a known device just refreshes the node.
            AddDeviceNode(treeNode, selectDevice);
            // Removing each handler before adding it keeps repeated Add calls for the same device
            // from attaching it twice.
            device.NameChanged -= OnDeviceNameChanged;
            device.NameChanged += OnDeviceNameChanged;
            device.AuthenticationChanged -= OnAuthenticationChanged;
            device.AuthenticationChanged += OnAuthenticationChanged;
        }

        public void SelectDevice(IDevice device) {
            if (sideBarTree.InvokeRequired) {
                sideBarTree.BeginInvoke(new SideBarDeviceViewDelegate(SelectDevice), device);
                return;
            }

            var node = FindNode(device);
            if (node != null) {
                // When the node is already active, ActiveNode is cleared first so SelectNode
                // assigns it anew instead of reassigning the same node.
                if (sideBarTree.ActiveNode == node) {
                    sideBarTree.ActiveNode = null;
                }
                SelectNode(node);
            }
	    }

        /// <summary>
        /// Static and touches no tree node: it de-authenticates the device, resolves an
        /// IDeviceUpdateCommand from DTInject.Kernel, and runs Execute on a pool thread so the
        /// handler returns without waiting for the update.
        /// </summary>
        private static void OnAuthenticationChanged(object sender, EventArgs e)
        {
            IDevice newDevice = (IDevice) sender;
            newDevice.DeAuthenticate();
            IDeviceUpdateCommand command = DTInject.Kernel.Get<IDeviceUpdateCommand>();
            command.Device = newDevice;
            System.Threading.ThreadPool.QueueUserWorkItem((state) => command.Execute());
        }

        void OnDeviceNameChanged(object sender, EventArgs e)
        {
            IDevice newDevice = (IDevice) sender;
            SetDeviceName(newDevice.Id, newDevice.Name);
        }

        void SetDeviceName(string deviceId, string deviceName)
        {
            if (sideBarTree.InvokeRequired)
            {
                // A string array converts to object[], so BeginInvoke takes it as the argument
                // list itself and the two strings map to the two parameters.
                sideBarTree.BeginInvoke(new SetDeviceNameHandler(SetDeviceName), new[] { deviceId, deviceName });
                return;
            }
            var devicesNode = sideBarTree.Nodes[DevicesNodeKey];
            if (devicesNode.Nodes.Exists(deviceId))
            {
                var node = devicesNode.Nodes[deviceId];
                node.Text = deviceName;
            }
        }

        /// <summary>
        /// A device without a node is silently ignored; this overload never creates one.
        /// </summary>
        public void SetChildren(IDevice device, ICollection<ISidebarLibraryItem> childItems) {
            if (sideBarTree.InvokeRequired) {
	            sideBarTree.BeginInvoke(new SideBarDeviceViewSetChildrenDelegate(SetChildren), device, childItems);
	            return;
	        }

            var devicesNode = sideBarTree.Nodes[DevicesNodeKey];
            UltraTreeNode deviceNode = null;
            if (devicesNode.Nodes.Exists(device.Id)) {
                deviceNode = devicesNode.Nodes[device.Id];
            }
            if (deviceNode != null) {
                SetChildren(deviceNode, device.Id, childItems);
            }
        }

        static void SetChildren(UltraTreeNode deviceNode, string deviceId, ICollection<ISidebarLibraryItem> childItems) {
            // Existing children are cleared first, so null or empty input leaves the device node
            // with no children.
            deviceNode.Nodes.Clear();

            if (childItems == null || childItems.Count == 0) {
                return;
            }

            List<UltraTreeNode> newChildren = new List<UltraTreeNode>();
            UltraTreeNode child;
            foreach(ISidebarLibraryItem item in childItems) {
                // Each item is cast to UltraTreeNode, so every item passed in must be a tree node
                // itself.
                child = (UltraTreeNode)item;
                // The key is the same concatenation SelectDeviceNode searches with: for
                // LibraryNodeType.Music and Id "abc" it looks for "Musicabc".
                child.Key = item.NodeType + deviceId;
                CommonDesktopFunctions.SetLibraryNodeItemIcon(child);
                newChildren.Add(child);
            }
            deviceNode.Nodes.AddRange(newChildren.ToArray());
            deviceNode.ExpandAll();
        }

        public void SelectDeviceMusicNode(IDevice device) {
            SelectDeviceNode(device, LibraryNodeType.Music);
        }

        /// <summary>
        /// Does not marshal to the tree's thread, so the caller must already be on it; if the
        /// device has no child of that type, the selection stays as it is.
        /// </summary>
        private void SelectDeviceNode(IDevice device, LibraryNodeType nodeType) {
            if (devicesNode.Nodes.Exists(device.Id)) {
                var deviceNode = devicesNode.Nodes[device.Id];
                if (deviceNode != null) {
                    var musicNode = deviceNode.Nodes[nodeType + device.Id];
                    if (musicNode != null) {
                        SelectNode(musicNode);
                    }
                }
            }
        }

        public void RemoveChildren(IDevice device) {
            if (sideBarTree.InvokeRequired) {
                sideBarTree.BeginInvoke(new SideBarDeviceViewDelegate(RemoveChildren), device);
                return;
            }

            var node = FindNode(device);
            if (node != null) {
                var activeNode = ActiveDeviceNode(node);
                // If the active node is the device node or one of its direct children, the
                // selection moves to the device node before the children are cleared, so it never
                // rests on a deleted child.
                if (activeNode == node || (activeNode != null && activeNode.Parent == node)) {
                    sideBarTree.ActiveNode = null;
                    SelectNode(node);
                }
                node.Nodes.Clear();
            }
        }

        public void Remove(IDevice device) {
            if (sideBarTree.InvokeRequired) {
                sideBarTree.BeginInvoke(new SideBarDeviceViewDelegate(Remove), device);
                return;
            }
            
            var node = FindNode(device);
            if (node != null) {
                // The neighbour is chosen before the node is deleted, because
                // NextSelectedDeviceNode needs the node's index and active state.
                var nextNode = NextSelectedDeviceNode(device);
                // Visibility is decided from the count before removal: with two or fewer children
                // under the devices node, the getting-started node is shown.
                gettingStartedNode.Visible = (devicesNode.Nodes.Count <= 2);
                if (nextNode != null) {
                    SelectNode(nextNode);
                } else if (sideBarTree.ActiveNode == node) {
                    SelectNode(gettingStartedNode);
                }
                node.Remove();
            }
        }

        void ISidebarDeviceView.HighlightFirstDevice() {
            var devicesNode = sideBarTree.Nodes[DevicesNodeKey];
            if (devicesNode.Nodes.Count > 0) {
                // All device nodes are collapsed first; SelectNode then expands only the first
                // one.
                devicesNode.CollapseAll();
                SelectNode(devicesNode.Nodes[0]);
            }
        }

	    /// <summary>
	    /// Re-activates the first device node, or direct child of one, that holds the active node;
	    /// ActiveNode is cleared first so the same node is set again. Returns false when no device
	    /// node holds the active node.
	    /// </summary>
	    public bool ReselectCurrentNode() {
	        UltraTreeNode treeNode = null;
	        foreach(UltraTreeNode node in devicesNode.Nodes) {
                treeNode = ActiveDeviceNode(node);
                if (treeNode != null) {
                    break;
                }
	        }
	        if (treeNode != null) {
                sideBarTree.ActiveNode = null;
	            SelectNode(treeNode);
                return true;
	        }
            return false;
	    }

        void ISidebarDeviceView.Reset() {
            var devicesNode = sideBarTree.Nodes[DevicesNodeKey];
            devicesNode.Expanded = true;
        }

        /// <summary>
        /// Refreshes icon, tag and text like Add, but never creates a node, rebuilds children or
        /// subscribes events.
        /// </summary>
        public void UpdateDevice(IDevice device)
        {
            if (sideBarTree.InvokeRequired)
            {
                sideBarTree.BeginInvoke(new SideBarDeviceViewDelegate(UpdateDevice), device);
                return;
            }
            var node = FindNode(device);
            if (node != null)
            {
                node.LeftImages.Clear();
                node.LeftImages.Add(device.GetSmallIcon());
                node.Tag = device;
                node.Text = device.Name;
            }
        }

        UltraTreeNode ISidebarDeviceView.HoveredDeviceNode(DragEventArgs e)
        {
            // Drag coordinates are in screen space and must be converted to the tree's client
            // space before hit-testing.
            var cp = sideBarTree.PointToClient(new Point(e.X, e.Y));
            var n = sideBarTree.GetNodeFromPoint(cp);
            // Root-level nodes, which have no parent, are never a drop target.
            if (n == null || n.Parent == null)
            {
                return null;
            }
            UltraTreeNode hoveredDeviceNode = null;
            // A present device's own node wins; otherwise the node's immediate parent is checked.
            // Hovering a library child of a present device returns the device node, while hovering
            // a device that is not present returns null.
            if (n.Tag != null && n.Tag is IDevice && ((IDevice)n.Tag).Present)
            {
                hoveredDeviceNode = n;
            }
            else if (n.Parent.Tag != null && n.Parent.Tag is IDevice && ((IDevice)n.Parent.Tag).Present)
            {
                hoveredDeviceNode = n.Parent;
            }
            return hoveredDeviceNode;
        }

        /// <summary>
        /// These interface members have empty bodies, so calls through the interfaces change
        /// nothing.
        /// </summary>
        void ISidebarDeviceView.SelectNode(UltraTreeNode node) {
        }

        public bool IsGettingStartedSelected {
            get {
                return sideBarTree.ActiveNode == gettingStartedNode;
            }
        }

        void ISidebarClipboard.HighlightHoveredNode(UltraTreeNode nodeAtPoint) {
        }

        void ISidebarClipboard.ClearHoveredNode() {
        }

        /// <summary>
        /// Each delegate matches the signature of the method it re-posts through BeginInvoke.
        /// </summary>
        private delegate void SideBarDeviceViewSetChildrenDelegate(IDevice device, ICollection<ISidebarLibraryItem> childItems);
        private delegate void SideBarDeviceViewAddDelegate(IDevice device, ICollection<ISidebarLibraryItem> childItems, bool selectDevice);
        private delegate void SideBarDeviceViewDelegate(IDevice device);
        private delegate void AddDeviceNodeDelegate(UltraTreeNode treeNode, bool selectNode);
        private delegate void SetDeviceNameHandler(string deviceId, string deviceName);

        private void AddDeviceNode(UltraTreeNode treeNode, bool selectNode) {
            if (sideBarTree.InvokeRequired) {
                sideBarTree.BeginInvoke(new AddDeviceNodeDelegate(AddDeviceNode), treeNode, selectNode);
                return;
            }

            // Whether getting-started was active is recorded before the insert, so the first
            // device added while it is showing takes the selection even when selectNode is false.
            bool gettingStartedNodeSelected = sideBarTree.ActiveNode == gettingStartedNode;
            var devicesNode = sideBarTree.Nodes[DevicesNodeKey];
	        var nodes = devicesNode.Nodes;
            if (!nodes.Exists(treeNode.Key)) {
                gettingStartedNode.Visible = false;
                nodes.Add(treeNode);
            }
            if (selectNode || gettingStartedNodeSelected) {
                if (sideBarTree.ActiveNode == treeNode) {
                    sideBarTree.ActiveNode = null;
                }
                SelectNode(treeNode);
            }
        }

        /// <summary>
        /// The node must not be null, since the following lines dereference ActiveNode. The tree is
        /// focused first, then the node is activated, selected, fully expanded and scrolled into
        /// view.
        /// </summary>
        private void SelectNode(UltraTreeNode node) {
            sideBarTree.Focus();
            sideBarTree.ActiveNode = node;
            sideBarTree.ActiveNode.Selected = true;
            sideBarTree.ActiveNode.ExpandAll();
            sideBarTree.ActiveNode.BringIntoView(true);
        }

        /// <summary>
        /// Matches by the Id of the tagged device, not by node key, and skips untagged nodes; any
        /// tag present is cast to IDevice.
        /// </summary>
        UltraTreeNode FindNode(IDevice device) {
	        int nodeCount = devicesNode.Nodes.Count;

            if (nodeCount <= 0) {
                return null;
            }

	        foreach(UltraTreeNode node in devicesNode.Nodes) {
	            if (node.Tag != null && device.Id == ((IDevice)node.Tag).Id) {
	                return node;
	            }
	        }

            return null;
	    }

        UltraTreeNode NextSelectedDeviceNode(IDevice device) {
            int nodeCount = devicesNode.Nodes.Count;

            // With one child or none there is no other node to move to, so null is returned.
            if (nodeCount <= 1) { // Don't count getting started node
                return null;
            }
            for (var i = 0; i < nodeCount; i++) {
                var node = devicesNode.Nodes[i];
                if (node.Tag != null && device.Id == ((IDevice)node.Tag).Id) {
                    var activeNode = ActiveDeviceNode(node);
                    // When the device being removed holds the active node, the next sibling is
                    // preferred, then the previous one. With three children, removing index 2
                    // returns index 1, and removing index 0 returns index 1.
                    if (activeNode != null) {
                        if (i < nodeCount - 1) {
                            return devicesNode.Nodes[i + 1];
                        }
                        if (i > 0) {
                            return devicesNode.Nodes[i - 1];
                        }
                        return null;
                    }
                    // When it is not active, the node that already holds the active node is
                    // returned, so the selection stays where it is.
                    UltraTreeNode parentNode = null;
                    foreach(UltraTreeNode testNode in devicesNode.Nodes) {
                       activeNode = ActiveDeviceNode(testNode);
                       if (activeNode != null) {
                           parentNode = testNode;
                           break;
                       }
                    }
                    return parentNode;
                }
            }
            return null;
        }

        /// <summary>
        /// Looks at the node itself and its direct children only; an active grandchild is not
        /// found.
        /// </summary>
        static UltraTreeNode ActiveDeviceNode(UltraTreeNode treeNode) {
             UltraTreeNode activeNode = null;
            if (treeNode.IsActive) {
                activeNode = treeNode;
            } else {
                foreach(UltraTreeNode node in treeNode.Nodes) {
                    if (node.IsActive) {
                        activeNode = node;
                        break;
                    }
                }
            }
            return activeNode;
        }
	}
}
