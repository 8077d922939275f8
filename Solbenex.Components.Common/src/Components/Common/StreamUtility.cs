using System.IO;

namespace Solbenex.Components.Common
{
	public static class StreamUtility
	{
		private const int BufferSize = 64 * 1024;

		/// <summary>
		/// Copies the source stream from its current position to its end into the sink. The length
		/// is only used to report progress (0 to 1); with a length of 0 or less, the source's own
		/// length is used when it can seek, otherwise no progress is reported.
		/// </summary>
		public static void CopyStream(Stream source, Stream sink, long sourceLength, ProgressDelegate progress)
		{
			if (sourceLength <= 0 && source.CanSeek)
			{
				sourceLength = source.Length - source.Position;
			}

			byte[] buffer = new byte[BufferSize];
			long copied = 0;
			int read;
			while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
			{
				sink.Write(buffer, 0, read);
				copied += read;
				if (progress != null && sourceLength > 0)
				{
					progress(System.Math.Min(1.0, (double)copied / sourceLength));
				}
			}
		}
	}
}
