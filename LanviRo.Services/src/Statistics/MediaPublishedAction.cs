/*
 * Declares publish targets and a statistics action, named "media-published", that keeps its type
 * and file count as strings in the inherited ParamaterData dictionary.
 */
using System;

namespace LanviRo.Services.Statistics
{
	[Flags]
	public enum MediaPublishedType
	{
		YouTube = 0,
		Flickr = 1,
		Facebook = 2,
		Twitter = 3,
		Photo = 4,
		Video = 5,
	}

	public class MediaPublishedAction : StatisticsAction
	{
		public MediaPublishedType MediaType
		{
			get
			{
				if (!this.ParamaterData.ContainsKey("type") ||
				    this.ParamaterData["type"] == null)
					return MediaPublishedType.YouTube;
				// The stored text is the enum's integer, so "2" reads back as Facebook, and
				// non-numeric text makes int.Parse throw.
				return (MediaPublishedType)int.Parse(ParamaterData["type"]);
			}
			set { this.ParamaterData["type"] = ((int)value).ToString(); }
		}
		public long FileCount
		{
			get
			{
				if (!this.ParamaterData.ContainsKey("count") ||
				    this.ParamaterData["count"] == null)
					return 0;
				return long.Parse(ParamaterData["count"]);
			}
			set { this.ParamaterData["count"] = value.ToString(); }
		}

		internal override string Name { get { return "media-published"; } }
	}
}
