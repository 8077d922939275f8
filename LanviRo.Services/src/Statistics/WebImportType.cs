/*
 * Numbers web import media kinds from Audio at 0 to VideoPodcast at 4.
 */
using System;

namespace LanviRo.Services.Statistics
{
	[Flags]
	public enum WebImportType
	{
		Audio = 0,
		Video = 1,
		Image = 2,
		AudioPodcast = 3,
		VideoPodcast = 4,
	}
}
