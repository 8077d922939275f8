namespace Solbenex.Components.Common
{
	/// <summary>
	/// Who else holds the image of a <see cref="Thumbnail"/>. A WeakShared image belongs to
	/// someone else (a resource or a cache) and is never disposed by the thumbnails showing it.
	/// </summary>
	public enum ThumbnailSharing
	{
		Private,
		Individual,
		User,
		Shared,
		WeakShared,
	}
}
