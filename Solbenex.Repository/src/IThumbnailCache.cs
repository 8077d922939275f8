/*
 * Internal cache contract keyed by string: get, add, membership test and invalidation of Thumbnail
 * entries.
 */
using System;
using Solbenex.Components.Common;

namespace Solbenex.Repository
{
	interface IThumbnailCache
	{
		Thumbnail
		Get(String key);

		void
		Add(String key, Thumbnail thumbnail);

		bool
		Contains(String key);

		void
		Invalidate(String key);
	}
}
