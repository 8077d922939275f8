/*
 * Declares a controller with a no-argument constructor that does nothing; it has no other members.
 */
using System.Windows.Forms;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Views;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using Solbenex.Repository;

namespace LanviRo.Desktop
{
    internal class VideoPlayerController
    {
        public VideoPlayerController()
        {
        }

    }
}
