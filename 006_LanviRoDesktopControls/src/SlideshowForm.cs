namespace LanviRo.Desktop.Controls
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	
	public enum SlideshowMode { Playing, Paused }

	/// <summary>
	/// The view raises navigation events and the presenter answers with ShowImage or ExitSlideshow.
	/// </summary>
	public interface ISlideshowView
	{
		void ShowForm();
		void ShowImage(Image image);
        void ExitSlideshow();
        void ShowNavigationButtons(bool show);

		bool IsPlaying { get; set; }

		event EventHandler NextImage;
		event EventHandler Previous;
		event EventHandler PlayToggle;
		/// <summary>
		/// This event hides the KeyPress event inherited by any Control subclass that implements
		/// this interface.
		/// </summary>
		event KeyEventHandler KeyPress;

        event EventHandler SlideshowExited;
	}
}
