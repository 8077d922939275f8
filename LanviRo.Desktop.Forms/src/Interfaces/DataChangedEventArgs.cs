/*
 * Event data carrying the integer id of the metadata item whose data changed; the id is fixed at
 * construction and read-only afterwards.
 */
using System;

namespace LanviRo.Desktop.Interfaces
{
    public class DataChangedEventArgs : EventArgs
    {
        #region Member Fields
        private readonly int metadataId;
        #endregion

        #region Properties
        public int MetadataId
        {
            get
            {
                return metadataId;
            }
        }
        #endregion

        #region Constructors
        public DataChangedEventArgs(int metadataId)
        {
            this.metadataId = metadataId;
        }
        #endregion
    }
}
