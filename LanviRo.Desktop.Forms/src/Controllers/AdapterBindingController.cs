/*
 * Lets the user bind a specific device adapter to a connected device. At construction it groups
 * phone adapters from the local adapter set by brand, builds tree nodes for each brand, and fills
 * the view's left navigation with one item per node key. Selecting a brand item shows that brand's
 * nodes, and the view's Bind action binds the chosen adapter by its GUID. A confirmation view can
 * instead bind a brand's class adapter or the default adapter, and a reset from the sync view
 * restores the default binding. SetDevice must come before Start and before any bind, since every
 * bind goes through the stored device, and AdapterBound is raised only when the device reports
 * success.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

using Infragistics.Win.UltraWinTree;

using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Views;

using Solbenex.Components.DeviceAdapters;
using Wintellect.PowerCollections;

using LanviRo.Model.Interfaces;
using LanviRo.Desktop.Classes;

using Properties = LanviRo.Desktop.Forms.Properties;

namespace LanviRo.Desktop.Controllers
{
    public class AdapterBindingController : IController
    {
        public event EventHandler AdapterBound = delegate {};

        private readonly IAdapterBindingView adapterBindingView;
        private readonly ISyncDeviceView syncDeviceView;
        private IGenericDeviceConfirmationView deviceConfirmationView;

        private NavListItem selectedListItem;

        private IDevice device;

        /// <summary>
        /// Keyed by brand, or by "Unbranded Phones" for phones without a brand; LoadAdapters
        /// replaces this instance, so the initializer's value is discarded.
        /// </summary>
        private MultiDictionary<string, Adapter> adaptersByPhoneBrand = new MultiDictionary<string, Adapter>(false);
        /// <summary>
        /// Class adapters that have a brand but no manufacturer, one per exact brand string;
        /// OnSelectPhone looks them up by brand name.
        /// </summary>
        private readonly Dictionary<string, Adapter> phoneBrandClassAdapters = new Dictionary<string, Adapter>();
        /// <summary>
        /// Tree nodes per navigation key, built once in the constructor; the keys of this
        /// dictionary, not those of adaptersByPhoneBrand, decide which brand items the navigation
        /// shows.
        /// </summary>
        private readonly Dictionary<string, IEnumerable<UltraTreeNode>> nodesByPhoneBrand;

        [Ninject.Core.Inject]
        public AdapterBindingController(IAdapterBindingView bindingView, ISyncDeviceView deviceView)
        {
            adapterBindingView = bindingView;
            syncDeviceView = deviceView;

            syncDeviceView.ResetAdapterBinding += OnResetAdapterBinding;

            // Order matters: the adapter groups must be filled before the tree nodes are built
            // from them, and the nodes must exist before the navigation is created from their
            // keys.
            LoadAdapters();

            nodesByPhoneBrand = AdapterTreeFactory.GetNodesByPhoneBrand(adaptersByPhoneBrand);

            adapterBindingView.SetLeftNav(CreatePhoneBrandNav());
        }

        public IGenericDeviceConfirmationView DeviceConfirmationView
        {
            get { return deviceConfirmationView; }
            // Each assignment subscribes this controller to the new view; handlers on a previously
            // assigned view stay attached, and assigning the same view twice makes each of its
            // events bind twice.
            set
            {
                deviceConfirmationView = value;
                deviceConfirmationView.KeepGeneric += OnKeepGeneric;
                deviceConfirmationView.SelectPhone += OnSelectPhone;
            }
        }

        private void LoadAdapters()
        {
            adaptersByPhoneBrand = new MultiDictionary<string, Adapter>(false);
            // Lower-cased GUIDs of adapters that an earlier adapter links to; such adapters are
            // skipped. Only adapters later in the list than their linker are skipped: if A links
            // to B and B comes first, B is still loaded.
            List<String> excludedTypes = new List<string>();
            IList<Adapter> adapters = LocalAdapterSet.Instance.Adapters;
            foreach (Adapter adapter in adapters)
            {
                if (excludedTypes.Contains(adapter.Guid.ToLower(CultureInfo.InvariantCulture)))
                    continue;
                if (adapter.Type.Equals(Solbenex.Components.DeviceAdapters.DeviceType.Phone))
                {
                    if (!string.IsNullOrEmpty(adapter.Brand))
                        adaptersByPhoneBrand.Add(adapter.Brand, adapter);
                    else
                        adaptersByPhoneBrand.Add("Unbranded Phones", adapter);

                    // Dictionary.Add throws ArgumentException if two such class adapters carry
                    // exactly the same brand string.
                    if (adapter.IsClass && string.IsNullOrEmpty(adapter.Manufacturer) && !string.IsNullOrEmpty(adapter.Brand))
                        phoneBrandClassAdapters.Add(adapter.Brand, adapter);
                }

                // The link is recorded for every adapter not itself skipped, whatever its type, so
                // a non-phone adapter can still exclude a later phone adapter.
                if (adapter.LinkedAdapter != null && !string.IsNullOrEmpty(adapter.LinkedAdapter.Guid))
                    excludedTypes.Add(adapter.LinkedAdapter.Guid.ToLowerInvariant());
            }
        }

        private NavListItem[] CreatePhoneBrandNav()
        {
            NavListItem[] items = new NavListItem[nodesByPhoneBrand.Keys.Count];

            int index = 0;
            foreach (string brand in nodesByPhoneBrand.Keys)
            {
                // Only the first character is upper-cased, so "nokia" is shown as "Nokia"; the key
                // itself is kept unchanged for lookup. An empty key would make brand[0] throw.
                string capitalizedBrand = brand[0].ToString(CultureInfo.CurrentUICulture).ToUpper(CultureInfo.CurrentUICulture) + brand.Substring(1);
                items[index] = new NavListItem(brand, capitalizedBrand, Properties.Resources.device_generic_cellphone_48x48);
                items[index].ItemSelection += item_ItemSelection;
                index++;
            }

            return items;
        }

        void item_ItemSelection(object sender, EventArgs e)
        {
            //Make sure this is really a new selection (Nav List already checks for this, just being safe)
            if (sender == selectedListItem)
                return;

            // The previous item's highlight is cleared before the new item becomes current.
            if (selectedListItem != null)
                selectedListItem.Selected = false;

            selectedListItem = (NavListItem)sender;
            // The item's key is the brand string it was created with, so this lookup returns that
            // brand's nodes.
            adapterBindingView.UpdateDeviceList(nodesByPhoneBrand[(string)selectedListItem.Key]);
        }

        private void adapterBindingView_Cancel(object sender, EventArgs e)
        {
            adapterBindingView.HideDialog();
        }

        void adapterBindingView_Bind(object sender, EventArgs e)
        {
            // The view returns the selected adapter's GUID; with nothing selected the dialog
            // simply closes without binding.
            string adapterGuid = adapterBindingView.SelectedAdapter;
            if (!string.IsNullOrEmpty(adapterGuid))
                BindAdapter(LocalAdapterSet.Instance.Get(adapterGuid));

            adapterBindingView.HideDialog();
        }

        void OnSelectPhone(object sender, BrandEventArgs e)
        {
            // The event's brand is matched case-insensitively in the current culture, so "NOKIA"
            // finds a class adapter stored under "Nokia". The first match is bound; with no match
            // nothing is bound and AdapterBound is not raised.
            foreach (string brand in phoneBrandClassAdapters.Keys)
            {
                if (brand.Equals(e.Brand, StringComparison.CurrentCultureIgnoreCase))
                {
                    BindAdapter(phoneBrandClassAdapters[brand]);
                    break;
                }
            }
        }

        void OnKeepGeneric(object sender, EventArgs e)
        {
            BindAdapter(LocalAdapterSet.Instance.GetDefaultAdapter);
        }

        void OnResetAdapterBinding(object sender, EventArgs e)
        {
            // A reset that arrives with no device set, such as after Stop, is ignored.
            if (device == null)
                return;
            BindDefaultAdapter();
        }

        #region IController Members
        public void Start()
        {
            // device must have been set through SetDevice, or this throws. For an identifiable
            // device the view preselects its current adapter by brand and GUID.
            if (device.DeviceInformation.Identifiable)
                adapterBindingView.SelectAdapter(device.DeviceInformation.Adapter.Brand, device.DeviceInformation.Adapter.Guid.ToString(CultureInfo.InvariantCulture));

            // Handlers are attached on each Start and removed in Stop, so every Start needs a
            // matching Stop, or a single click binds twice.
            adapterBindingView.Cancel += adapterBindingView_Cancel;
            adapterBindingView.Bind += adapterBindingView_Bind;

            adapterBindingView.ShowDialog();
        }

        public void Stop()
        {
            adapterBindingView.HideDialog();

            adapterBindingView.Cancel -= adapterBindingView_Cancel;
            adapterBindingView.Bind -= adapterBindingView_Bind;
            // After Stop, any bind throws until SetDevice is called again; a reset is ignored.
            device = null;
        }
        #endregion

        public void SetDevice(IDevice boundDevice)
        {
            device = boundDevice;
        }

        /// <summary>
        /// Every bind path ends here; the event is raised only when the device accepts the adapter.
        /// </summary>
        void BindAdapter(Adapter adapter)
        {
            bool success = device.BindAdapter(adapter);
            if (success)
                AdapterBound(this, EventArgs.Empty);
        }

        /// <summary>
        /// Public, so callers can restore the device's default binding directly; the sync view's
        /// reset event also reaches it.
        /// </summary>
        public void BindDefaultAdapter()
        {
            bool success = device.ResetAdapterBinding();
            if (success)
                AdapterBound(this, EventArgs.Empty);
        }
    }
}
