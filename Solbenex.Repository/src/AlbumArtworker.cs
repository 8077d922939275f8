/*
 * Runs album-artwork jobs on a LinkedListWorkThread created at below-normal priority and exposed
 * as a lazily built singleton. Each queued item carries its own work and cancel logic, which
 * DoWork and DoCancel only forward to.
 */
using System;
using System.Threading;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;
using Solbenex.Components.Device;

namespace Solbenex.Repository {
	public class AlbumArtworker : LinkedListWorkThread<IAlbumArtworkerInfo>
    {
		private AlbumArtworker() :
            base(true, ThreadPriority.BelowNormal)
        {
		}
        
        #region Singleton management
        public static AlbumArtworker Instance
        {
            get { return Nested.instance; }
            
        }
        
        /// <summary>
        /// The holder class delays building the instance until Instance is first read, relying on
        /// the runtime's thread-safe static initialisation.
        /// </summary>
        class Nested
        {
            internal readonly static AlbumArtworker instance = new AlbumArtworker();
            
        }
        #endregion
        
        #region WorkThread implementation
        protected override void DoWork(IAlbumArtworkerInfo data)
        {
            data.DoWork();
        }
        
        protected override bool DoCancel(IAlbumArtworkerInfo data)
        {
            return data.DoCancel();
        }
        #endregion
        
        #region Properties
        internal static ThumbnailCache Cache = new ThumbnailCache("ArtThumbnails", true);
        #endregion

    	#region IDisposable implementation
    	protected override void Dispose (bool disposing)
    	{
    		// Cache is static, so disposing clears it for the whole process; the null check keeps
    		// a second dispose from touching it again.
    		if(Cache != null)
    		{
    			Cache.Dispose();
    			Cache = null;
    		}
    	}
    	#endregion
        
    }
}
