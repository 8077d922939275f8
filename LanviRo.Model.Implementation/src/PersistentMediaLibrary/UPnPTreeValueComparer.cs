using System;
using Solbenex.Repository;

namespace LanviRo.Model.Implementation.PersistentMediaLibrary
{
    /// <summary>
    /// Orders the children of a UPnP tree node. Titles compare without regard to case; dates and
    /// track numbers fall back to the title when equal, and containers, having neither, come
    /// first.
    /// </summary>
    public static class UPnPTreeValueComparer
    {
        public static int CompareTitle(FastTreeNode<IUPnPTreeValue> x, FastTreeNode<IUPnPTreeValue> y)
        {
            return string.Compare(x.Value.Title, y.Value.Title, StringComparison.CurrentCultureIgnoreCase);
        }

        public static int CompareDate(FastTreeNode<IUPnPTreeValue> x, FastTreeNode<IUPnPTreeValue> y)
        {
            int result = DateOf(x.Value.Media).CompareTo(DateOf(y.Value.Media));
            return result != 0 ? result : CompareTitle(x, y);
        }

        public static int CompareTrackNumber(FastTreeNode<IUPnPTreeValue> x, FastTreeNode<IUPnPTreeValue> y)
        {
            int result = TrackNumberOf(x.Value.Media).CompareTo(TrackNumberOf(y.Value.Media));
            return result != 0 ? result : CompareTitle(x, y);
        }

        private static DateTime DateOf(IMedia media)
        {
            return media != null ? media.ModificationDate : DateTime.MinValue;
        }

        private static int TrackNumberOf(IMedia media)
        {
            if (media == null || media.Metadata == null || media.Metadata.AudioMetadata == null)
                return 0;
            return media.Metadata.AudioMetadata.TrackNumber;
        }
    }
}
