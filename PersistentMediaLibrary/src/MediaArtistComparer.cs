/*
 * Orders media by their Artist metadata using case-sensitive current-culture comparison, treating
 * missing metadata or artist as an empty string so such items sort first; two nulls compare equal,
 * while a single null argument throws ArgumentNullException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;



namespace Solbenex.PersistentMediaLibrary
{
	public class MediaArtistComparer : IComparer<MediaData>
	{
		#region IComparer<MediaData> Members

		public int Compare(MediaData x, MediaData y)
		{
			if (x == null && y == null)
				return 0;
			if (x == null)
				throw new ArgumentNullException("x");
			if (y == null)
				throw new ArgumentNullException("y");
			string a = x.Metadata != null && x.Metadata.Artist != null ? x.Metadata.Artist : String.Empty;
			string b = y.Metadata != null && y.Metadata.Artist != null ? y.Metadata.Artist : String.Empty;
			return String.Compare(a, b, false, CultureInfo.CurrentCulture);
		}

		#endregion
	}
}
