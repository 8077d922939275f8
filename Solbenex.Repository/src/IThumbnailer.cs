namespace Solbenex.Repository
{
	using Solbenex.Components.Common;
	
	/// <summary>
	/// Provides an interface for a component that generates thumbnails for <see cref="IMedia"/>.
	/// </summary>
	public interface IThumbnailer
	{
		/// <summary>
		/// Gets a thumbnail for a particular media type.
		/// </summary>
		Thumbnail GetThumbnail(IMedia media, ThumbnailUpdated<IMedia> thumbnailUpdated);

		/// <summary>
		/// GenerateThumbnail takes no callback, unlike GetThumbnail which reports later updates.
		/// </summary>
		Thumbnail GenerateThumbnail(IMedia media);

		Thumbnail GetDefaultForMedia(MediaType mediaType);
	}
}
