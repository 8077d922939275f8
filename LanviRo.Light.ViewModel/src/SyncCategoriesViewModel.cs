/*
 * Keeps an ordered list of sync category groups for display, and exactly one group at a time can
 * be selected. Each added group has its selection-change event hooked, so a change in one group
 * updates the IsSelected and AnySelected flags of the others. Adding a group first removes any
 * group with the same Key, then recomputes every group's ListPosition. MediaCount is a separate
 * value that raises a property change only when it changes.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Solbenex.Components.Common;
using Solbenex.Repository;

namespace LanviRo.Light.ViewModel
{
    public class SyncCategoriesViewModel : ObservableCollection<CategoryItemCollection>
    {
        #region Class Members
        int mediaCount;       // the # of media to sync
        #endregion // Class Members

        #region Public Methods

        /// <summary>
        /// Runs when a group's IsSelected flips. Selecting a group clears IsSelected on every other
        /// group and marks them AnySelected. Deselecting scans for any group still selected and
        /// copies that single result into every group's AnySelected.
        /// </summary>
        void OnIsSelectedChanged(Object sender, EventArgs e) {
            var item = (CategoryItemCollection)sender;
            if(item.IsSelected) {
                foreach(var c in this) {
                    if(c != sender) {
                        c.IsSelected = false;
                        c.AnySelected = true;
                    }
                }
            } else {
                var anySelected = false;
                foreach(var c in this) {
                    // Overwritten on each pass, so the value after the loop is true only if the
                    // break fired on a selected group.
                    anySelected = c.IsSelected;
                    if(anySelected) break;
                }

                foreach(var c in this)
                    c.AnySelected = anySelected;
            }
        }

        public void AddCollection(CategoryItemCollection collection) {
            if(collection == null)
                return;
            // Replaces rather than duplicates: a group with the same Key is unhooked and dropped
            // before the new one is appended at the end.
            RemoveCollection(collection.Key);
            if(collection != null) {
                // Hooked here and unhooked in RemoveCollection, so removed groups stop driving the
                // selection logic.
                collection.IsSelectedChanged += OnIsSelectedChanged;
                Add(collection);
                UpdateListPositions();
            }
        }

        void RemoveCollection(SyncCategory category) {
            var collection = Get(category);
            if(collection != null) {
                collection.IsSelectedChanged -= OnIsSelectedChanged;
                Remove(collection);
            }
        }

        /// <summary>
        /// Linear search by Key; returns the first match or null when no group has that category.
        /// </summary>
        public CategoryItemCollection Get(SyncCategory category) {
            foreach (var collection in this)
            {
                if(collection.Key == category)
                    return collection;
            }
            return null;
        }

        // display header decorator for Back and Front headers depending on where the header is positioned on the list
        void UpdateListPositions() {
            // A single group is both first and last, so it gets both flags. With 0 groups the loop
            // below does nothing; with 3 groups the result is Front, InBetween, Back.
            if(Count == 1) {
                this[0].ListPosition = ListPosition.Front | ListPosition.Back;
            } else {
                for (var i = 0; i < Count; i++)
                {
                    var position = ListPosition.InBetween;
                    if(i == 0)
                        position = ListPosition.Front;
                    else if(i == Count-1)
                        position = ListPosition.Back;

                    this[i].ListPosition = position;
                }
            }
        }

        #endregion // Public Methods

        #region Public Properties

        public int MediaCount {
            get { return mediaCount; }
            set {
                if (value != mediaCount) {
                    mediaCount = value;

                    // Raised through the collection's own PropertyChanged, and only when the value
                    // actually changes.
                    OnPropertyChanged(new PropertyChangedEventArgs("MediaCount"));
                }
            }
        }

        /// <summary>
        /// True as soon as any group holds at least one item; false for an empty list or when every
        /// group is empty.
        /// </summary>
        public Boolean HasAnyItems
        {
            get
            {
                foreach (CategoryItemCollection collection in this)
                    if (collection.Count > 0)
                        return true;

                return false;
            }
        }
        #endregion // Public Properties

        public void Unselect()
        {
            foreach (CategoryItemCollection collection in this)
                collection.IsSelected = false;
        }
    }
}
