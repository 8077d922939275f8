/*
 * Carries the media item a slideshow event concerns; that item may be null.
 */
using System;
using Solbenex.Components.Common;
using Solbenex.Repository;

namespace LanviRo.Desktop.Controls
{
	public class SlideShowEventArgs : EventArgs
	{
		public IMedia Media { get; private set; }

		public SlideShowEventArgs(IMedia media)
		{
			Media = media;
		}
	}
}
