/*
 * Represents one selectable entry, either a named group with a track count or an album. It exposes
 * a bindable name, description, track count and selection, and raises change notifications only
 * when a value actually changes. Identity is the Id: equality and hashing use only Id, which lets
 * collections find, update and remove entries by Id alone.
 */
using System.Globalization;
using LanviRo.Light.ViewModel.Properties;
using LanviRo.Model.Interfaces;
using GalaSoft.MvvmLight;
using Solbenex.Repository;

namespace LanviRo.Light.ViewModel
{
    public class CategoryItemViewModel : ViewModelBase
    {
        protected const string NamePropertyName = "Name";
        public const string IsSelectedPropertyName = "IsSelected";

        protected CategoryItemViewModel()
        {}

        public CategoryItemViewModel(string itemName, int itemCount)
        {
            // For named entries, the name doubles as the Id.
            id = itemName;
            name = itemName;
            trackCount = itemCount;
        }

        public CategoryItemViewModel(IAlbum album)
        {
            id = album.AlbumId;
            // A null or empty album name is shown as "Unknown Album"; the Id still comes from
            // AlbumId.
            name = string.IsNullOrEmpty(album.Name) ? "Unknown Album" : album.Name;
            desc = album.Artist;
            trackCount = album.TrackCount;
        }

        private string id;
        public virtual string Id
        {
            get { return id; }
        }

        private string name;
        public virtual string Name
        {
            get { return name; }
            set
            {
                if (name == value)
                    return;

                name = value;
                RaisePropertyChanged(NamePropertyName);
            }
        }

        private string desc;
        public virtual string Desc
        {
            get { return desc; }
            set
            {
                if (desc == value)
                    return;

                desc = value;
                RaisePropertyChanged("Desc");
            }
        }

        protected int trackCount;
        public virtual int TrackCount
        {
            get { return trackCount; }
            set
            {
                if (trackCount == value)
                    return;

                trackCount = value;
                RaisePropertyChanged("TrackCount");
                // TrackCountString is derived from the count, so it is announced along with it.
                RaisePropertyChanged("TrackCountString");
            }
        }

        private bool isSelected = false;
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected == value)
                    return;

                isSelected = value;
                RaisePropertyChanged(IsSelectedPropertyName);
            }
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            CategoryItemViewModel vm = obj as CategoryItemViewModel;
            if (vm == null)
                return false;
            return Id == vm.Id;
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Reads the backing field: 1 gives "1 Song", while 0 and 3 give "0 Songs" and "3 Songs".
        /// </summary>
        public virtual string TrackCountString
        {
            get
            {
                string trackText = trackCount == 1 ? "Song" : "Songs";
                return string.Format(CultureInfo.CurrentUICulture, "{0} {1}", trackCount, trackText);
            }
        }

        /// <summary>
        /// Copies the displayed fields through their setters, so only values that differ raise
        /// notifications. This instance keeps its own Id and IsSelected.
        /// </summary>
        internal virtual void Update(CategoryItemViewModel item)
        {
            Name = item.Name;
            Desc = item.Desc;
            TrackCount = item.TrackCount;
        }
    }
}
