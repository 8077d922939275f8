using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Solbenex.Repository;
using Solbenex.Components.Common;
using Infragistics.Win.UltraWinTree;

namespace LanviRo.Desktop.Views
{
    /// <summary>
    /// Only UltraTreeNode's own state is written and read back. Playlist and MediaType are not
    /// serialized, so a deserialized node has them null and default.
    /// </summary>
    [Serializable]
    public class DeviceLibraryItem : UltraTreeNode
    {
        #region properties

        public IPlaylist Playlist { get; set; }
        
        public MediaType MediaType { get; set; }
        #endregion

        #region constructor/destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceLibraryItem"/> class.
        /// </summary>
        /// <param name="playlist">The playlist.</param>
        public DeviceLibraryItem(IPlaylist playlist, MediaType mediaType)
        {
            // The playlist is stored as given; null is accepted.
            Playlist = playlist;
            MediaType = mediaType;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceLibraryItem"/> class.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <param name="context">The context.</param>
        protected DeviceLibraryItem(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Populates a <see cref="T:System.Runtime.Serialization.SerializationInfo"/> with the data needed to serialize the target object.
        /// </summary>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> to populate with data.</param>
        /// <param name="context">The destination (see <see cref="T:System.Runtime.Serialization.StreamingContext"/>) for this serialization.</param>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        protected override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Callers must hold the SerializationFormatter permission because of the LinkDemand
            // above.
            base.GetObjectData(info, context);
        }
        #endregion
    }
}
