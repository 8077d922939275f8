/*
 * Declares the AutoPlay event kinds and a source of AutoPlay defaults. The Windows reader maps no
 * registry name to Unknown.
 */
using System.Collections.Generic;

namespace Solbenex.Components.SystemInformation
{
	public enum AutoPlayEvent
	{
		HandleCDBurningOnArrival, 
		ShowPicturesOnArrival,
		PlayMusicFilesOnArrival,
		PlayVideoFilesOnArrival,
		PlayCDAudioOnArrival,
		PlayDVDMovieOnArrival,
		MixedContentOnArrival,
		Unknown
	}
	
	public interface IAutoPlay
	{
		IList<IAutoPlayDefault> Defaults { get; }
	}
}
