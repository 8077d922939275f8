/*
 * Records an update counter for a UPnP container keyed by a string Id, with a Deleted flag; unlike
 * the other records, it does not implement IBaseData.
 */
namespace Solbenex.PersistentMediaLibrary
{
	public class UPnPContainerUpdateData : IUPnPContainerUpdateData, IDeletableData
	{
		#region Public Interface

		public virtual string Id
		{
			get;
			set;
		}

        public virtual int UpdateId
        {
            get;
            set;
        }

        public virtual bool Deleted
        {
            get;
            set;
        }

		#endregion
	}
}
