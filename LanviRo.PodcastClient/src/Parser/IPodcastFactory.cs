/*
 * Contract for building podcast data from a stream that holds a feed, together with that feed's
 * URL.
 */
using System;
using System.IO;
using Argotic.Syndication;
using Argotic.Common;
using Solbenex.PersistentMediaLibrary;
using Solbenex.Components.Common;

namespace LanviRo.PodcastClient.Parser
{
	public interface IPodcastFactory
	{
		IPodcastData CreatePodcast(Stream podcastStream, Uri podcastUrl);
	}
}
