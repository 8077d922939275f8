using System;
using System.IO;

using Solbenex.Components.Common;

namespace Solbenex.Components.Transcode
{
	/// <summary>
	/// What the transcoding server offers over remoting (served by <see cref="RemoteTranscoder"/> in
	/// Transcoder.Server.exe). A progress pointer is the client's GCHandle of its callback, handed back
	/// unchanged through <see cref="IProgress.Update"/>; zero means no callback.
	/// </summary>
	public interface ITranscoder
	{
		IMetadata GetMetadata(Stream inputStream, string extension);

		IMetadata GetMetadata(string inputFilePath, string extension);

		void Transcode(string[] transcodeArgs, IntPtr progress);

		void Transcode(Stream[] srcstreams, string[] transcodeArgs, IntPtr progress);

		void SetLogFile(string filePath);
	}
}
