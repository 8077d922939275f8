/*
 * Names the keyboard commands for playback control and for the player drawer.
 */
namespace LanviRo.Desktop.Interfaces
{
	public enum KeyCommands
	{
		PlayPause,
		Mute,
		Shuffle,
		Repeat,
		TogglePlayerDrawer
	}
}
