/*
 * Holds one album record as a set of settable properties. Clone copies every value except Id into
 * a new AlbumData.
 */
using System;

namespace Solbenex.PersistentMediaLibrary
{
	public class AlbumData : IAlbumData, IBaseData
	{
		#region Public Interface
		public virtual int Id
		{
			get;
			set;
		}

		public virtual string AlbumId
		{
			get;
			set;
		}

		public virtual string Name
		{
			get;
			set;
		}

		public virtual string Artist
		{
			get;
			set;
		}

		public virtual int TrackCount
		{
			get;
			set;
		}

		public virtual bool IsArtworkEncrypted
		{
			get;
			set;
		}

		public virtual string ArtworkUrl
		{
			get;
			set;
		}

        public virtual DateTime ModificationDate
        {
            get; set;
        }

        public virtual DateTime CreatedDate
        {
            get; set;
        }

		/// <summary>
		/// Id is left out, so the copy's Id is 0. Every copied value is a string, int, bool or
		/// DateTime, so the copy shares nothing with the original that could later change.
		/// </summary>
		public virtual IAlbumData Clone()
		{
			return new AlbumData
			{
				AlbumId = this.AlbumId,
				Name = this.Name,
				Artist = this.Artist,
                CreatedDate = this.CreatedDate,
                ModificationDate = this.ModificationDate,
				ArtworkUrl = this.ArtworkUrl,
				IsArtworkEncrypted = this.IsArtworkEncrypted,
				TrackCount = this.TrackCount,
			};
		}

		#endregion
	}
}
