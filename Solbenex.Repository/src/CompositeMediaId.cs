namespace Solbenex.Repository
{
    public struct CompositeMediaId
    {
		public CompositeMediaId(IMedia media)
		{
			this.id = media.Id;
			this.mediaType = media.GetType().ToString();
			this.size = media.Size;
		}

		/// <summary>
		/// Unlike Equals, this also compares type and size, so it can be false where Equals is
		/// true.
		/// </summary>
		public static bool operator ==(CompositeMediaId x, CompositeMediaId y)
		{
			return x.id == y.id && x.mediaType == y.mediaType && x.size == y.size;
		}

		public static bool operator !=(CompositeMediaId x, CompositeMediaId y)
		{
			return !(x == y);
		}

		public bool Equals(CompositeMediaId other)
		{
			// only match on the id.
			// we don't want to be picky on the media type, since if we play a track
			// on one computer then it becomes a pod track, which we want to be
			// counted as the same.
			return other.id == this.id;
		}
		
		public override bool Equals(System.Object obj)
		{
			if (System.Object.ReferenceEquals(null, obj)) return false;
			if (obj.GetType() != typeof(CompositeMediaId)) return false;
			return Equals((CompositeMediaId) obj);
		}
		
		/// <summary>
		/// Hashes only the id, matching Equals.
		/// </summary>
		public override int GetHashCode()
		{
			return this.id.GetHashCode();
		}
		
		/// <summary>
		/// Only a key with exactly one '$' yields a result: "a$b" gives "b", "a$b$c" gives null.
		/// </summary>
		public static string MediaIdFromCompositeId(string id)
		{
			string[] split = id.Split('$');
			if (split.Length == 2)
			{
				return split[1];
			}
			else
			{
				return null;
			}
		}
		
		private readonly string id;
		private readonly string mediaType;
		private readonly ulong size;
	}
}
