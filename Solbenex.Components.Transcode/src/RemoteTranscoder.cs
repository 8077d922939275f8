/*
 * Translates between the native integer codes for media type, file format, video encoding and
 * audio encoding and the managed enums in Solbenex.Components.Common. It does this with four
 * lookup tables that the static constructor fills once, before any member of the class is used.
 * The private enums give each native code a name, and every table is keyed by an enum value cast
 * to int, so a raw integer from native code can be looked up directly. The class derives from
 * MarshalByRefObject, so callers in another application domain reach an instance through a proxy
 * rather than a copy.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Security.Permissions;

namespace Solbenex.Components.Transcode
{
	public partial class RemoteTranscoder : MarshalByRefObject, ITranscoder, IDisposable
	{
		/// <summary>
		/// Values are explicit so each name stays tied to its native integer. Through
		/// sMediaTypeMap, code 1 becomes MediaType.AudioVideo and code 2 becomes MediaType.Audio.
		/// </summary>
		private enum PocketDVDMediaType
		{
			kMediaType_Video      = 0,
			kMediaType_AudioVideo = 1,
			kMediaType_Audio      = 2
		}

		/// <summary>
		/// Native codes 0 through 8, each with its own entry in sFileFormatMap; for example, code 5
		/// is looked up as FileFormat.MKV.
		/// </summary>
		private enum PocketDVDFileFormat
		{
			kFileFormat_AVI = 0,
			kFileFormat_SVI = 1,
			kFileFormat_WMV = 2,
			kFileFormat_OGM = 3,
			kFileFormat_MPG = 4,
			kFileFormat_MKV = 5,
			kFileFormat_MP3 = 6,
			kFileFormat_OGG = 7,
			kFileFormat_WMA = 8
		}

		/// <summary>
		/// Native codes 0 through 14; Unknown at 14 is mapped as well, so a native unknown value
		/// still has a managed counterpart.
		/// </summary>
		private enum PocketDVDVideoEncoding
		{
			kVideoEncoding_MPEG1       = 0,
			kVideoEncoding_MPEG2       = 1,
			kVideoEncoding_MPEG4       = 2,
			kVideoEncoding_DIVX        = 3,
			kVideoEncoding_XVID        = 4,
			kVideoEncoding_MJPEG       = 5,
			kVideoEncoding_RV30        = 6,
			kVideoEncoding_RV40        = 7,
			kVideoEncoding_MP43        = 8,
			kVideoEncoding_H264        = 9,
			kVideoEncoding_H263        = 10,
			kVideoEncoding_WMV         = 11,
			kVideoEncoding_Picture_JPG = 12,
			kVideoEncoding_Picture_PNG = 13,
			kVideoEncoding_Unknown     = 14
		}

		/// <summary>
		/// Native codes 0 through 11, with Unknown at 11 mapped like the others, so every declared
		/// code has an entry in sAudioEncodingMap.
		/// </summary>
		private enum PocketDVDAudioEncoding
		{
			kAudioEncoding_DTS       = 0,
			kAudioEncoding_AC3       = 1,
			kAudioEncoding_MPEG_L2   = 2,
			kAudioEncoding_MPEG_L3   = 3,
			kAudioEncoding_OggVorbis = 4,
			kAudioEncoding_LPCM      = 5,
			kAudioEncoding_FLAC      = 6,
			kAudioEncoding_AAC       = 7,
			kAudioEncoding_ADPCM     = 8,
			kAudioEncoding_WMA       = 9,
			kAudioEncoding_AMR       = 10,
			kAudioEncoding_Unknown   = 11
		}

		// Helpers to map Managed <==> Native types.
		private static Dictionary<int, Solbenex.Components.Common.MediaType> sMediaTypeMap;
		/// <summary>
		/// Each table is written only by the static constructor and only read afterwards; an
		/// integer outside a table's declared codes, such as 9 for file formats, has no entry.
		/// </summary>
		private static Dictionary<int, Solbenex.Components.Common.FileFormat> sFileFormatMap;
		private static Dictionary<int, Solbenex.Components.Common.VideoEncoding> sVideoEncodingMap;
		private static Dictionary<int, Solbenex.Components.Common.AudioEncoding> sAudioEncodingMap;

		/// <summary>
		/// The runtime runs this once per application domain, before the type is first used, so the
		/// tables are full before any instance or static member reads them. Indexer assignment
		/// replaces an existing value, so a repeated key would keep the later line's mapping; every
		/// key below is distinct.
		/// </summary>
		static RemoteTranscoder()
		{
			sMediaTypeMap = new Dictionary<int, Solbenex.Components.Common.MediaType>();
			sFileFormatMap = new Dictionary<int, Solbenex.Components.Common.FileFormat>();
			sVideoEncodingMap = new Dictionary<int, Solbenex.Components.Common.VideoEncoding>();
			sAudioEncodingMap = new Dictionary<int, Solbenex.Components.Common.AudioEncoding>();

			// The order of these lines does not matter, because each key is the cast enum value
			// rather than a position; Audio (2) is added before AudioVideo (1) with no effect on
			// lookups.
			sMediaTypeMap[(int)PocketDVDMediaType.kMediaType_Video           ] = Solbenex.Components.Common.MediaType.Video;
			sMediaTypeMap[(int)PocketDVDMediaType.kMediaType_Audio           ] = Solbenex.Components.Common.MediaType.Audio;
			sMediaTypeMap[(int)PocketDVDMediaType.kMediaType_AudioVideo      ] = Solbenex.Components.Common.MediaType.AudioVideo;

			sFileFormatMap[(int)PocketDVDFileFormat.kFileFormat_AVI          ] = Solbenex.Components.Common.FileFormat.AVI;
			sFileFormatMap[(int)PocketDVDFileFormat.kFileFormat_SVI          ] = Solbenex.Components.Common.FileFormat.SVI;
			sFileFormatMap[(int)PocketDVDFileFormat.kFileFormat_WMV          ] = Solbenex.Components.Common.FileFormat.WMV;
			sFileFormatMap[(int)PocketDVDFileFormat.kFileFormat_OGM          ] = Solbenex.Components.Common.FileFormat.OGM;
			sFileFormatMap[(int)PocketDVDFileFormat.kFileFormat_MPG          ] = Solbenex.Components.Common.FileFormat.MPG;
			sFileFormatMap[(int)PocketDVDFileFormat.kFileFormat_MKV          ] = Solbenex.Components.Common.FileFormat.MKV;
			sFileFormatMap[(int)PocketDVDFileFormat.kFileFormat_MP3          ] = Solbenex.Components.Common.FileFormat.MP3;
			sFileFormatMap[(int)PocketDVDFileFormat.kFileFormat_OGG          ] = Solbenex.Components.Common.FileFormat.OGG;
			sFileFormatMap[(int)PocketDVDFileFormat.kFileFormat_WMA          ] = Solbenex.Components.Common.FileFormat.WMA;

			sVideoEncodingMap[(int)PocketDVDVideoEncoding.kVideoEncoding_MPEG1     ] = Solbenex.Components.Common.VideoEncoding.MPEG1;
			sVideoEncodingMap[(int)PocketDVDVideoEncoding.kVideoEncoding_MPEG2     ] = Solbenex.Components.Common.VideoEncoding.MPEG2;
			sVideoEncodingMap[(int)PocketDVDVideoEncoding.kVideoEncoding_MPEG4     ] = Solbenex.Components.Common.VideoEncoding.MPEG4;
			sVideoEncodingMap[(int)PocketDVDVideoEncoding.kVideoEncoding_DIVX      ] = Solbenex.Components.Common.VideoEncoding.DIVX;
			sVideoEncodingMap[(int)PocketDVDVideoEncoding.kVideoEncoding_XVID      ] = Solbenex.Components.Common.VideoEncoding.XVID;
			sVideoEncodingMap[(int)PocketDVDVideoEncoding.kVideoEncoding_MJPEG     ] = Solbenex.Components.Common.VideoEncoding.MJPEG;
			sVideoEncodingMap[(int)PocketDVDVideoEncoding.kVideoEncoding_RV30      ] = Solbenex.Components.Common.VideoEncoding.RV30;
			sVideoEncodingMap[(int)PocketDVDVideoEncoding.kVideoEncoding_RV40      ] = Solbenex.Components.Common.VideoEncoding.RV40;
			sVideoEncodingMap[(int)PocketDVDVideoEncoding.kVideoEncoding_MP43      ] = Solbenex.Components.Common.VideoEncoding.MP43;
			sVideoEncodingMap[(int)PocketDVDVideoEncoding.kVideoEncoding_H264      ] = Solbenex.Components.Common.VideoEncoding.H264;
			sVideoEncodingMap[(int)PocketDVDVideoEncoding.kVideoEncoding_H263      ] = Solbenex.Components.Common.VideoEncoding.H263;
			sVideoEncodingMap[(int)PocketDVDVideoEncoding.kVideoEncoding_WMV       ] = Solbenex.Components.Common.VideoEncoding.WMV;
			sVideoEncodingMap[(int)PocketDVDVideoEncoding.kVideoEncoding_Picture_JPG                        ] = Solbenex.Components.Common.VideoEncoding.Picture_JPG;
			sVideoEncodingMap[(int)PocketDVDVideoEncoding.kVideoEncoding_Picture_PNG                        ] = Solbenex.Components.Common.VideoEncoding.Picture_PNG;
			sVideoEncodingMap[(int)PocketDVDVideoEncoding.kVideoEncoding_Unknown                            ] = Solbenex.Components.Common.VideoEncoding.Unknown;

			sAudioEncodingMap[(int)PocketDVDAudioEncoding.kAudioEncoding_DTS                       ] = Solbenex.Components.Common.AudioEncoding.DTS;
			sAudioEncodingMap[(int)PocketDVDAudioEncoding.kAudioEncoding_AC3                       ] = Solbenex.Components.Common.AudioEncoding.AC3;
			sAudioEncodingMap[(int)PocketDVDAudioEncoding.kAudioEncoding_MPEG_L2                   ] = Solbenex.Components.Common.AudioEncoding.MPEG_L2;
			sAudioEncodingMap[(int)PocketDVDAudioEncoding.kAudioEncoding_MPEG_L3                   ] = Solbenex.Components.Common.AudioEncoding.MPEG_L3;
			sAudioEncodingMap[(int)PocketDVDAudioEncoding.kAudioEncoding_OggVorbis                 ] = Solbenex.Components.Common.AudioEncoding.OggVorbis;
			sAudioEncodingMap[(int)PocketDVDAudioEncoding.kAudioEncoding_LPCM                      ] = Solbenex.Components.Common.AudioEncoding.LPCM;
			sAudioEncodingMap[(int)PocketDVDAudioEncoding.kAudioEncoding_FLAC                      ] = Solbenex.Components.Common.AudioEncoding.FLAC;
			sAudioEncodingMap[(int)PocketDVDAudioEncoding.kAudioEncoding_AAC                       ] = Solbenex.Components.Common.AudioEncoding.AAC;
			sAudioEncodingMap[(int)PocketDVDAudioEncoding.kAudioEncoding_ADPCM                     ] = Solbenex.Components.Common.AudioEncoding.ADPCM;
			sAudioEncodingMap[(int)PocketDVDAudioEncoding.kAudioEncoding_WMA                       ] = Solbenex.Components.Common.AudioEncoding.WMA;
			sAudioEncodingMap[(int)PocketDVDAudioEncoding.kAudioEncoding_AMR                       ] = Solbenex.Components.Common.AudioEncoding.AMR;
			sAudioEncodingMap[(int)PocketDVDAudioEncoding.kAudioEncoding_Unknown                   ] = Solbenex.Components.Common.AudioEncoding.Unknown;
		}

		/// <summary>
		/// Holds no per-instance state; all mapping data is static and shared by every instance in
		/// the application domain.
		/// </summary>
		public RemoteTranscoder()
		{
		}

		private void ReleaseResources()
		{
		}

		/// <summary>
		/// Transcodes without source streams.
		/// </summary>
		/// <param name="transcodeArgs"></param>
		/// <param name="progress"></param>
		public virtual void Transcode(string[] transcodeArgs, IntPtr progress)
		{
			// Casting null to Stream[] makes the call resolve to the overload whose first
			// parameter is a Stream array, and the arguments and progress pointer are passed
			// through unchanged.
			Transcode(/*srcstreams*/ (Stream[])null, transcodeArgs, progress);
		}

		/// <summary>
		/// Releases resources when called from Dispose.
		/// </summary>
		/// <param name="disposing"></param>
		protected virtual void Dispose(bool disposing)
		{
			// With disposing false, nothing is released, so ReleaseResources runs only when
			// disposing is true.
			if (disposing)
			{
				ReleaseResources();
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
			// Passing true sends the call through the virtual Dispose(bool), so a derived class
			// that overrides it takes part in the cleanup.
			Dispose(true);
			// Tells the garbage collector not to run a finalizer for this object, since cleanup
			// has already been done through Dispose(true).
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
