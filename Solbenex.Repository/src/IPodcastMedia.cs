/*
 * Extends IMedia with episode data: synopsis, integer duration, publication date, thumbnail and
 * source URIs, author and content type. MakeShallow takes a user-initiated flag.
 */
namespace Solbenex.Repository
{
	using System;

	public interface IPodcastMedia : IMedia
	{
		string Synopsis { get; }

		int Duration { get; }

		DateTime PublicationDate { get; }

		string ThumbnailUri { get; }

		string Author { get; }

		string SourceUri { get; }

		string ContentType { get; }

		void MakeShallow(bool isUserInitiated);
	}
}
