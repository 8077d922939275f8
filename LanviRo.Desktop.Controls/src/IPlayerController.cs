/*
 * Declares one member, StopPlayback, which takes no arguments and returns nothing.
 */
namespace LanviRo.Desktop.Controls
{
    public interface IPlayerController
    {
        void StopPlayback();
    }
}
