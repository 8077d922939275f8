using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

namespace Solbenex.Components.Common
{
	/// <summary>
	/// The picture of a media item, album, playlist or person. Clones share one image, which is
	/// disposed when the last of them is disposed (unless it is WeakShared), so a thumbnail can be
	/// handed out to many views cheaply; each holder disposes its own clone.
	/// </summary>
	public class Thumbnail : IDisposable, ICloneable
	{
		/// <summary>
		/// The image with the count of thumbnails showing it.
		/// </summary>
		private sealed class SharedImage
		{
			public Image Image;
			public int References = 1;
		}

		private SharedImage shared;
		private readonly ThumbnailSharing sharing;
		private readonly bool isDefault;

		/// <summary>
		/// Thumbnail of an encoded image (JPEG, PNG, ...).
		/// </summary>
		public Thumbnail(byte[] bytes)
			: this(new MemoryStream(bytes), ThumbnailSharing.Private)
		{
		}

		/// <summary>
		/// Thumbnail of an encoded image read to the end of the stream; the stream is closed.
		/// </summary>
		public Thumbnail(Stream stream, ThumbnailSharing sharing)
			: this(LoadImage(stream), sharing, false)
		{
		}

		public Thumbnail(Image image)
			: this(image, ThumbnailSharing.Private, false)
		{
		}

		/// <summary>
		/// Thumbnail showing the image; the thumbnail takes it over.
		/// </summary>
		/// <param name="isDefault">Whether this is a stand-in picture rather than the item's own.</param>
		public Thumbnail(Image image, ThumbnailSharing sharing, bool isDefault)
		{
			if (image == null)
			{
				throw new ArgumentNullException("image");
			}
			this.shared = new SharedImage { Image = image };
			this.sharing = sharing;
			this.isDefault = isDefault;
		}

		private Thumbnail(Thumbnail original)
		{
			lock (original.shared)
			{
				original.shared.References++;
			}
			this.shared = original.shared;
			this.sharing = original.sharing;
			this.isDefault = original.isDefault;
		}

		/// <summary>
		/// Gets whether this is a stand-in picture rather than the item's own.
		/// </summary>
		public bool IsDefault
		{
			get { return isDefault; }
		}

		public Size Size
		{
			get { return Image.Size; }
		}

		private Image Image
		{
			get
			{
				if (shared == null)
				{
					throw new ObjectDisposedException("Thumbnail");
				}
				return shared.Image;
			}
		}

		/// <summary>
		/// Gets a copy of the image that the caller owns.
		/// </summary>
		public Image ImageCopy()
		{
			lock (shared)
			{
				return new Bitmap(Image);
			}
		}

		/// <summary>
		/// Gets a copy of the image drawn at the given size, which the caller owns.
		/// </summary>
		public Image ImageCopy(Size size)
		{
			lock (shared)
			{
				return Draw(Image, size);
			}
		}

		/// <summary>
		/// Draws the picture scaled into the rectangle.
		/// </summary>
		public void Draw(Graphics graphics, Rectangle rectangle)
		{
			lock (shared)
			{
				graphics.DrawImage(Image, rectangle);
			}
		}

		/// <summary>
		/// Replaces this thumbnail's picture with one drawn at the given size; clones keep theirs.
		/// </summary>
		public void Resize(Size size)
		{
			Image resized;
			lock (shared)
			{
				resized = Draw(Image, size);
			}
			Release();
			shared = new SharedImage { Image = resized };
		}

		/// <summary>
		/// Hands the image over to the caller; the thumbnail is empty afterwards. The caller gets a
		/// copy when clones still show the image.
		/// </summary>
		public Image Detach()
		{
			Image image;
			lock (shared)
			{
				if (shared.References == 1 && sharing != ThumbnailSharing.WeakShared)
				{
					image = shared.Image;
					shared.References = 0;
					shared.Image = null;
				}
				else
				{
					image = new Bitmap(shared.Image);
					shared.References--;
				}
			}
			shared = null;
			return image;
		}

		/// <summary>
		/// Gets whether both thumbnails show the same image (one is a clone of the other).
		/// </summary>
		public bool SameImage(Thumbnail other)
		{
			return other != null && shared != null && ReferenceEquals(shared, other.shared);
		}

		/// <summary>
		/// Encodes the image in the given format.
		/// </summary>
		public byte[] GetBytes(ImageFormat format)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				lock (shared)
				{
					Image.Save(stream, format);
				}
				return stream.ToArray();
			}
		}

		public object Clone()
		{
			return new Thumbnail(this);
		}

		public void Dispose()
		{
			Release();
			GC.SuppressFinalize(this);
		}

		private void Release()
		{
			SharedImage current = shared;
			shared = null;
			if (current != null)
			{
				lock (current)
				{
					current.References--;
					if (current.References == 0 && current.Image != null && sharing != ThumbnailSharing.WeakShared)
					{
						current.Image.Dispose();
						current.Image = null;
					}
				}
			}
		}

		private static Image LoadImage(Stream stream)
		{
			// An image made from a stream needs the stream for its whole life, so a copy that
			// owns its pixels is kept and the stream closed.
			using (stream)
			using (Image loaded = Image.FromStream(stream))
			{
				return new Bitmap(loaded);
			}
		}

		private static Image Draw(Image image, Size size)
		{
			Bitmap result = new Bitmap(size.Width, size.Height);
			using (Graphics g = Graphics.FromImage(result))
			{
				g.InterpolationMode = InterpolationMode.HighQualityBicubic;
				g.DrawImage(image, new Rectangle(Point.Empty, size));
			}
			return result;
		}
	}
}
