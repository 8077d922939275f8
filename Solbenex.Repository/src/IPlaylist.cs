namespace Solbenex.Repository
{
	using System;
	using System.Collections.Generic;
	using Solbenex.Components.Common;

	/// <summary>
	/// Represents a collection of <see cref="IMedia"/> objects.
	/// </summary>
	/// <remarks>
	/// <para>
	/// A playlist is a collection of media arranged in a particular order.  It exposes a
	/// variety of properties including a collection of <see cref="IMedia"/> objects 
	/// and a name.
	/// </para>
	/// </remarks>
	public interface IPlaylist : IIdHolder
	{
		/// <summary>
		/// Hides the inherited Name and adds a setter.
		/// </summary>
		new string Name { get; set; }

		DateTime CreatedDate { get; }

		DateTime ModifiedDate { get; }

		MediaCollectionType CollectionType { get; set; } 

		void Delete();

		/// <summary>
		/// Contains the media referenced by this playlist.
		/// </summary>
		IList<IMedia> Media { get; set; }

		/// <summary>
		/// Computes the thumbnail to be associated with a playlist of a given type.
		/// </summary>
		Thumbnail GetThumbnail(ThumbnailUpdated<IPlaylist> thumbnailUpdated);

		/// <summary>
		/// Sets the thumbnail that GetThumbnail otherwise computes.
		/// </summary>
		void SetThumbnail(Thumbnail t);

		/// <summary>
		/// Gets the number of media that still haven't been played.
		/// </summary>
		int UnplayedMediaCount { get; }

		/// <summary>
		/// Signature is the key used by GetPlaylistsBySignature on the repository.
		/// </summary>
		string Signature { get; }
		
		void Save();
	}
}
