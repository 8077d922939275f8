/*
 * Defines a shared string constant, musicPlaylistId, whose value is "Music".
 */
namespace Solbenex.Components.iTunes
{
	public class iTunesConstants
	{
		public const string musicPlaylistId = "Music";
	}
}
