/*
 * Drives a slideshow view over a list of media items. Each item's stream is opened, decoded into
 * an Image and passed to the view, and the show advances either on a one-shot three-second timer
 * or on user navigation. Start must run before any navigation, because it subscribes to the view's
 * events and creates the timer. Manual navigation pauses playback, and resuming first advances to
 * the next image, then restarts the timer. Every new image replaces the previous image and stream,
 * which are disposed after the swap; Dispose releases the last pair and closes the timer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Timers;
using System.Windows.Forms;
using Solbenex.Components.Common;
using Solbenex.Repository;
using Timer = System.Timers.Timer;

namespace LanviRo.Desktop.Controls
{
	public sealed class SlideshowController : IDisposable
	{
		private SlideshowMode mode;
		private int currentIndex;
		private Image currentImage;
		private Stream currentStream;
		private Timer timer;

		private readonly ISlideshowView slideshowView;
		private readonly IList<IMedia> mediaItems;

		public event EventHandler<SlideShowEventArgs> Exited = delegate{};
		public event EventHandler<SlideShowEventArgs> MediaPlayed = delegate{};

		public SlideshowController(IList<IMedia> mediaItems, IMedia startingItem)
		{
			if (mediaItems == null)
				throw new ArgumentNullException("mediaItems", "mediaItems cannot be null");
			this.mediaItems = mediaItems;
			slideshowView = new Slideshow();
			// If startingItem is not in the list, IndexOf returns -1 and currentIndex stays at 0.
			var startingIndex = this.mediaItems.IndexOf(startingItem);
			if(startingIndex >= 0)
				currentIndex = startingIndex;
		}

		public void Start()
		{
			// An empty list exits at once, and Exit then reports a null media item.
			if(mediaItems.Count == 0)
			{
				Exit();
				return;
			}
			slideshowView.ShowNavigationButtons(mediaItems.Count > 1);
			slideshowView.NextImage += OnNext;
			slideshowView.Previous += OnPrevious;
			slideshowView.PlayToggle += OnPlayToggle;
			slideshowView.KeyPress += OnKeyPress;
			slideshowView.SlideshowExited += OnExit;
			SetupTimer();
			mode = SlideshowMode.Playing;
			ShowImage(currentIndex);
			slideshowView.ShowForm();
		}

		private void SetupTimer()
		{
			// With AutoReset off, Elapsed fires once per Start. ShowImage restarts the timer after
			// each image while playing, so the interval counts from when each image appears.
			timer = new Timer {Interval = 3000, AutoReset = false};
			// If the view does not implement ISynchronizeInvoke, the cast yields null and Elapsed
			// runs on a thread-pool thread.
			timer.SynchronizingObject = slideshowView as System.ComponentModel.ISynchronizeInvoke;
			timer.Elapsed += OnTimerElapsed;
		}

		private void ShowNext()
		{
			currentIndex = (currentIndex + 1) % mediaItems.Count;
			ShowImage(currentIndex);
		}

		private void ShowPrevious()
		{
			// Adding Count - 1 instead of subtracting 1 keeps the left operand non-negative so %
			// wraps correctly. For example, index 0 of 5 becomes 4.
			currentIndex = (currentIndex + (mediaItems.Count - 1)) % mediaItems.Count;
			ShowImage(currentIndex);
		}

		private void StopSlideshow()
		{
			if(mode == SlideshowMode.Playing)
			{
				mode = SlideshowMode.Paused;
				slideshowView.IsPlaying = false;
			}
		}

		private void StartSlideshow()
		{
			if(mode == SlideshowMode.Paused)
			{
				mode = SlideshowMode.Playing;
				slideshowView.IsPlaying = true;
				timer.Start();
			}
		}

		/// <summary>
		/// Elapsed is marshalled to the view's thread through the timer's SynchronizingObject when
		/// the view supports it.
		/// </summary>
		private void OnTimerElapsed(object sender, ElapsedEventArgs e)
		{
			if(mode == SlideshowMode.Playing)
				ShowNext();
		}

		private void OnKeyPress(object sender, KeyEventArgs e)
		{
			switch(e.KeyCode)
			{
				case Keys.Escape:
					Exit();
					break;
				case Keys.Space:
					TogglePlayPauseMode();
					break;
				case Keys.Right:
				case Keys.J:
					StopSlideshow();
					ShowNext();
					break;
				case Keys.Left:
				case Keys.K:
					StopSlideshow();
					ShowPrevious();
					break;
			}
		}

		private void OnNext(object sender, EventArgs e)
		{
			StopSlideshow();
			ShowNext();
		}

		private void OnPrevious(object sender, EventArgs e)
		{
			StopSlideshow();
			ShowPrevious();
		}

		private void OnPlayToggle(object sender, EventArgs e)
		{
			TogglePlayPauseMode();
		}

		private void OnExit(object sender, EventArgs e)
		{
			if(timer != null)
			{
				timer.Dispose();
				// Clearing the field lets Dispose skip closing a timer that is already disposed.
				timer = null;
			}
			Exit();
		}

		private void TogglePlayPauseMode()
		{
			switch(mode)
			{
				case SlideshowMode.Playing:
					StopSlideshow();
					break;
				case SlideshowMode.Paused:
				{
					// Resuming shows the next image right away instead of waiting a full interval.
					ShowNext();
					StartSlideshow();
					break;
				}
			}
		}

		private void ShowImage(int index)
		{
			// The old image and stream are held here so that the finally block disposes them only
			// after the view has the new image, including when loading fails.
			var localImage = currentImage;
			var localStream = currentStream;
			try
			{
				currentStream = mediaItems[index].OpenRead();
				if(currentStream != null)
				{
					currentImage = Image.FromStream(currentStream);
					slideshowView.ShowImage(currentImage);
				}
			}
			catch(IOException ex)
			{
				// A failed load is logged and the view is blanked, but MediaPlayed still fires and
				// the timer still restarts, so playback moves past the bad item.
				ClearCurrentImage(ex);
			}
			catch(ArgumentException ex)
			{
				ClearCurrentImage(ex);
			}
			catch(OutOfMemoryException ex)
			{
				ClearCurrentImage(ex);
			}
			catch(MissingRealMediaException ex)
			{
				ClearCurrentImage(ex);
			}
			finally
			{
				DisposeOfImage(localImage, localStream);
			}
			MediaPlayed(this, new SlideShowEventArgs(mediaItems[index]));
			if(mode == SlideshowMode.Playing)
				timer.Start();
		}

		private void ClearCurrentImage(Exception ex)
		{
			ErrorLog.Default.WriteError(ex, "Error while playing slideshow!");
			currentStream = null;
			currentImage = null;
			slideshowView.ShowImage(null);
		}

		private void Exit()
		{
			// currentIndex points at a real item only when the list is non-empty, hence the guard.
			var eventArgs = new SlideShowEventArgs(mediaItems.Count > 0 ? mediaItems[currentIndex] : null);
			Exited(this, eventArgs);
			slideshowView.ExitSlideshow();
		}

		private static void DisposeOfImage(Image image, Stream stream)
		{
			if(image != null)
				image.Dispose();
			if(stream != null)
				stream.Dispose();
		}

		public void Dispose()
		{
			if(timer != null)
				timer.Close();
			DisposeOfImage(currentImage, currentStream);
			currentImage = null;
			currentStream = null;
		}
	}
}
