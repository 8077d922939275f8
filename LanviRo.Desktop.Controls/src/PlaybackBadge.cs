/*
 * Lists three badge states, with None, Pause and Play as other names for Stopped, Paused and
 * Playing.
 */
namespace LanviRo.Desktop.Controls
{
    public enum PlaybackBadge { Stopped, Paused, Playing, None = Stopped, Pause = Paused, Play = Playing };
}
