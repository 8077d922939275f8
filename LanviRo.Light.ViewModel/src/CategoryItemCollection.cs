/*
 * Holds the selectable items of one sync category and keeps three values in step with the items'
 * own IsSelected: a three-state "all selected" flag, a header count text and emptiness. Every
 * added item is subscribed to OnItemChanged, which recomputes AllSelected and re-raises selection
 * events. Setting AllSelected from outside in turn pushes a selection onto every item, and the
 * isSelectionUpdating flag stops the two from driving each other in a loop. A list of sync
 * playlists given through ApplySettings marks items selected when their Id matches, both items
 * already present and items added later.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using LanviRo.Light.ViewModel.Properties;
using LanviRo.Model.Interfaces;
using Solbenex.Repository;

namespace LanviRo.Light.ViewModel
{
    /// <summary>
    /// Carries the item whose selection changed.
    /// </summary>
    public class ItemSelectionEventArgs : EventArgs
    {
        public CategoryItemViewModel Item { get; private set;}

        public ItemSelectionEventArgs(CategoryItemViewModel item)
        {
            Item = item;
        }
    }

    public class CategoryItemCollection : ObservableCollection<CategoryItemViewModel>
    {
        public const string IsSelectedPropertyName = "IsSelected";
        public const string ListPositionPropertyName = "ListPosition";
        private const string AllSelectedPropertyName = "AllSelected";
        private const string HeaderCountPropertyName = "HeaderCount";
        private const string IsEmptyPropertyName = "IsEmpty";

        public event EventHandler<ItemSelectionEventArgs> ItemSelectionChanged = delegate { };
        public event EventHandler IsSelectedChanged = delegate { };

        /// <summary>
        /// The last list passed to the public ApplySettings. It stays null until then, and while it
        /// is null new items are not preselected.
        /// </summary>
        private IList<ISyncPlaylist> syncItems;
        /// <summary>
        /// Set while the collection itself is changing selections, so item notifications and
        /// AllSelected do not trigger each other again.
        /// </summary>
        private bool isSelectionUpdating = false;
        private bool isSelected = false;
        private bool anySelected = false;
        private ListPosition listPosition;

        public SyncCategory Key { get; private set; }

        protected CategoryItemCollection(SyncCategory category)
        {
            Key = category;
        }

        public CategoryItemCollection(SyncCategory category, IDictionary<string, int> dict)
            : this(category)
        {
            // Each entry becomes an item whose Id and Name are the key and whose track count is
            // the value. No stored settings are applied here.
            foreach (var kv in dict)
            {
                var vm = new CategoryItemViewModel(kv.Key, kv.Value);
                vm.PropertyChanged += OnItemChanged;
                Add(vm);
            }
        }

        public CategoryItemCollection(IEnumerable<IAlbum> albums)
            : this(SyncCategory.Album)
        {
            foreach (var album in albums)
            {
                var vm = new CategoryItemViewModel(album);
                vm.PropertyChanged += OnItemChanged;
                Add(vm);
            }
        }

        /// <summary>
        /// Items are matched by Id, because CategoryItemViewModel equality compares only Id. On a
        /// match, the new item's name, description and track count are copied into the existing
        /// item, which keeps its selection. Otherwise the new item is subscribed and appended.
        /// </summary>
        public void AddItem(CategoryItemViewModel item)
        {
            // Runs before the handler is attached, so preselecting a new item raises no
            // ItemSelectionChanged and does not recompute AllSelected.
            ApplySettings(item);

            if (!UpdateItem(item))
            {
                item.PropertyChanged += OnItemChanged;
                Add(item);
                OnPropertyChanged(new PropertyChangedEventArgs(IsEmptyPropertyName));
                OnPropertyChanged(new PropertyChangedEventArgs(HeaderCountPropertyName));
            }
        }

        /// <summary>
        /// Handlers are removed before the base clear, so dropped items stop notifying this
        /// collection.
        /// </summary>
        protected override void ClearItems()
        {
            CategoryItemViewModel item = null;
            for (int i = 0; i < this.Count; i++)
            {
                item = this[i];
                if (item != null)
                    item.PropertyChanged -= OnItemChanged;
                item = null;
            }
            base.ClearItems();
        }

        #region Settings
        public void ReplaceItems(IDictionary<string, int> dict)
        {
            // ClearItems detaches every handler and then lets the base class raise the collection
            // reset.
            ClearItems();
            CategoryItemViewModel itemVM = null;

            foreach (var kv in dict)
            {
                itemVM = new CategoryItemViewModel(kv.Key, kv.Value);
                ApplySettings(itemVM);
                itemVM.PropertyChanged += OnItemChanged;
                Add(itemVM);
            }
        } 
        #endregion

        #region Album
        public void ReplaceItems(IEnumerable<IAlbum> albums)
        {
            ClearItems();
            CategoryItemViewModel itemVM = null;

            foreach (var album in albums)
            {
                itemVM = new CategoryItemViewModel(album);
                ApplySettings(itemVM);
                itemVM.PropertyChanged += OnItemChanged;
                Add(itemVM);
            }
        } 
        #endregion

        private bool UpdateItem(CategoryItemViewModel item)
        {
            int index = -1;
            if ((index = IndexOf(item)) > -1)
                this[index].Update(item);

            return index > -1;
        }

        public void RemoveItem(string id)
        {
            // A throwaway item with the same Id serves as the search key, since equality uses Id
            // alone; its count does not matter.
            var cItemVM = new CategoryItemViewModel(id, 0);
            int index = -1;
            if ((index = IndexOf(cItemVM)) > -1)
            {
                this[index].PropertyChanged -= OnItemChanged;
                RemoveAt(index);

                // Once the last item is gone, AllSelected is reset to false. The flag set around
                // it stops the setter from pushing that value onto items.
                if (!isSelectionUpdating && IsEmpty)
                {
                    isSelectionUpdating = true;
                    AllSelected = false;
                    isSelectionUpdating = false;
                }

                OnPropertyChanged(new PropertyChangedEventArgs(IsEmptyPropertyName));
                OnPropertyChanged(new PropertyChangedEventArgs(HeaderCountPropertyName));
            }
        }

        private void OnItemChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == IsSelectedPropertyName)
            {
                if (!isSelectionUpdating)
                {
                    isSelectionUpdating = true;
                    // Three-state result: with 5 items, 2 selected gives null, 5 selected gives
                    // true and 0 selected gives false.
                    int selected = SelectedCount;
                    int total = Count;
                    if (selected < total && selected > 0)
                        AllSelected = null;
                    else
                        AllSelected = selected == total;
                    isSelectionUpdating = false;
                }
                // Raised for every item change, including each one made by ChangeSelection, and
                // followed by a header count refresh.
                ItemSelectionChanged(this, new ItemSelectionEventArgs((CategoryItemViewModel)sender));
                
                OnPropertyChanged(new PropertyChangedEventArgs(HeaderCountPropertyName));
            }
        }

        private void ApplySettings(CategoryItemViewModel viewModel)
        {
            if (syncItems == null) return;
            foreach (var item in syncItems)
            {
                if (item.Id == viewModel.Id) 
                {
                    viewModel.IsSelected = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Only selects: items not in the list keep their current state. The list is stored before
        /// the empty check, so items added later still pick it up. Items selected here are already
        /// subscribed, so each one updates AllSelected and raises ItemSelectionChanged.
        /// </summary>
        public virtual void ApplySettings(IList<ISyncPlaylist> syncItems)
        {
            this.syncItems = syncItems;
            if (Count == 0) return;
            CategoryItemViewModel targetItem;

            foreach (var item in syncItems)
            {
                targetItem = this.FirstOrDefault(x => x.Id == item.Id);
                if (targetItem != null)
                    targetItem.IsSelected = true;
            }
        }

        private void ChangeSelection(bool check)
        {
            isSelectionUpdating = true;
            foreach (CategoryItemViewModel vm in this) vm.IsSelected = check;
            isSelectionUpdating = false;
        }

        public virtual bool IsSelected
        {
            // An empty collection reports false, whatever value is stored.
            get { return !IsEmpty && isSelected; }
            set
            {
                // Selecting an empty collection is ignored. Any accepted change, even to false,
                // sets AnySelected to true.
                if (isSelected == value || (IsEmpty && value == true))
                    return;

                isSelected = value;
                AnySelected = true;
                OnPropertyChanged(new PropertyChangedEventArgs(IsSelectedPropertyName));

                IsSelectedChanged(this, EventArgs.Empty);
            }
        }

        public virtual bool AnySelected
        {
            get { return anySelected; }
            set
            {
                if (anySelected == value)
                    return;

                anySelected = value;
                OnPropertyChanged(new PropertyChangedEventArgs("AnySelected"));
            }
        }

        public ListPosition ListPosition
        {
            get { return listPosition; }
            set
            {
                if (listPosition == value)
                    return;
                listPosition = value;
                OnPropertyChanged(new PropertyChangedEventArgs(ListPositionPropertyName));
            }
        }

        private bool? allSelected = false;

        public bool? AllSelected
        {
            get { return allSelected; }
            set
            {
                if (allSelected == value)
                    return;

                // Outside an internal update, a step from true to null is stored as false, which
                // then clears every item.
                if(!isSelectionUpdating && allSelected == true && value == null)
                    allSelected = false;
                else
                   allSelected = value;

                // Only a definite value set from outside is pushed to the items. Null, or a value
                // computed in OnItemChanged, leaves the items as they are.
                if (!isSelectionUpdating && allSelected != null)
                    ChangeSelection((bool)allSelected);

                OnPropertyChanged(new PropertyChangedEventArgs(AllSelectedPropertyName));
            }
        }

        public virtual bool ShowHeader { get { return true; } }

        public string Header
        {
            get
            {
                string header = null;
                // Categories other than these four give a null header.
                switch (Key)
                {
                    case SyncCategory.Genre:
                        header = Resources.SyncCategoryGenres;
                        break;
                    case SyncCategory.Album:
                        header = Resources.SyncCategoryAlbums;
                        break;
                    case SyncCategory.Artist:
                        header = Resources.SyncCategoryArtists;
                        break;
                    case SyncCategory.Playlist:
                        header = Resources.SyncCategoryPlaylists;
                        break;
                }
                return header;
            }
        }

        public string HeaderCount
        {
            get
            {
                int selectedCount = SelectedCount;
                int totalCount = Count;
                // Worked values: 2 of 5 selected gives "2 of 5", 0 of 5 gives "5", 5 of 5 gives
                // "All 5", and an empty collection gives "None".
                if (selectedCount < totalCount)
                {
                    string selected = selectedCount > 0 ? string.Format(CultureInfo.CurrentUICulture, "{0} of ", selectedCount) : string.Empty;
                    return string.Format(CultureInfo.CurrentUICulture, "{0}{1}", 
                        selected, totalCount);
                }
                
                if(totalCount > 0)
                    return string.Format(CultureInfo.CurrentUICulture, "All {0}", 
                        selectedCount);

                return string.Format(CultureInfo.CurrentUICulture, "None", 
                        selectedCount);
            }
        }

        /// <summary>
        /// Walks every item each time it is read.
        /// </summary>
        private int SelectedCount { get { return this.Where(item => item.IsSelected).ToList().Count; } }

        public bool IsEmpty { get { return Count == 0; } }
    }
}
