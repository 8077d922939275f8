/*
 * Translates enum values between framework types and serialization types through small lookup
 * tables. TypeConverter defines the table row type and four static Convert overloads. Each
 * overload scans a table in order, takes the first matching row, and falls back to a default the
 * caller supplies. Each sealed subclass owns one table and one default per direction, and wraps
 * the base search in public static Convert methods for single values and for arrays. Conversion
 * toward the framework side falls back to a None value, while conversion toward the serialization
 * side falls back to a concrete value. The two FileFormat-to-encoding converters link
 * serialization types whose rows repeat keys, so row order decides their answers.
 */
using System;
using System.Linq;
using System.Text;
using Solbenex.Components.DeviceRepositories;
using Solbenex.Components.Common;

namespace Solbenex.Components.DeviceAdapters
{
	#region Common type converter base

	/// <summary>
	/// Each converter below names two different enum types. Because of that, overloads that differ
	/// only in which type parameter a parameter uses never collide.
	/// </summary>
	public abstract class TypeConverter<FrameworkType, SerializationType>
	{
		/// <summary>
		/// One table row: value1 holds the framework-side value and value2 the serialization-side
		/// value.
		/// </summary>
		protected struct MapItem
		{
			public FrameworkType value1;
			public SerializationType value2;
			
			public MapItem(FrameworkType value1, SerializationType value2)
			{
				this.value1 = value1;
				this.value2 = value2;
			}
		}

		/// <summary>
		/// The output keeps the input's length and order. An empty array yields an empty array, and
		/// a null array throws when Length is read.
		/// </summary>
		protected static SerializationType[] Convert(MapItem[] typeMap, FrameworkType[] values, SerializationType defaultType)
		{
			SerializationType[] result = new SerializationType[values.Length];
			
			for (int x = 0; x < values.Length; x++)
			{
				// Every slot uses the same default, so one unlisted element changes only its own
				// slot.
				result[x] = Convert(typeMap, values[x], defaultType);
			}
			
			return result;
		}
		
		/// <summary>
		/// Mirrors the overload above for the serialization-to-framework direction.
		/// </summary>
		protected static FrameworkType[] Convert(MapItem[] typeMap, SerializationType[] values, FrameworkType defaultType)
		{
			FrameworkType[] result = new FrameworkType[values.Length];
			
			for (int x = 0; x < values.Length; x++)
			{
				result[x] = Convert(typeMap, values[x], defaultType);
			}
			
			return result;
		}

		/// <summary>
		/// Scans rows from the start and stops at the first row whose value1 equals the input, so
		/// an earlier row shadows later rows with the same key.
		/// </summary>
		protected static SerializationType Convert(MapItem[] typeMap, FrameworkType value, SerializationType defaultValue)
		{
			// Starting from the default means an empty table, or an input found in no row, returns
			// the default unchanged.
			SerializationType result = defaultValue;
			
			foreach (MapItem item in typeMap)
			{
				// Uses Equals rather than ==, because == is not available on unconstrained type
				// parameters.
				if (item.value1.Equals(value))
				{
					result = item.value2;
					// break keeps the first match. Without it the last matching row would win,
					// which would change the results for the repeated keys in the encoding maps.
					break;
				}
			}
			
			return result;
		}

		/// <summary>
		/// Same scan keyed on value2. When several rows share a serialization value, value1 from
		/// the first such row is returned.
		/// </summary>
		protected static FrameworkType Convert(MapItem[] typeMap, SerializationType value, FrameworkType defaultValue)
		{
			FrameworkType result = defaultValue;
			
			foreach (MapItem item in typeMap)
			{
				if (item.value2.Equals(value))
				{
					result = item.value1;
					break;
				}
			}
			
			return result;
		}
	}

	#endregion

	#region actual converters

	#region FileFormat

	public sealed class FileFormatConverter : TypeConverter<Common.FileFormat, FileFormat>
	{
		/// <summary>
		/// The private constructor means the class is reached only through its static Convert
		/// methods, as are the other converters below.
		/// </summary>
		private FileFormatConverter() { }

		/// <summary>
		/// Eleven one-to-one rows, so each listed value round-trips to itself.
		/// </summary>
		private static readonly MapItem[] map = new MapItem[] 
		{
			new MapItem(Common.FileFormat.Asf, FileFormat.Asf),
			new MapItem(Common.FileFormat.Avi, FileFormat.Avi),
			new MapItem(Common.FileFormat.Flv, FileFormat.Flv),
			new MapItem(Common.FileFormat.Mp4, FileFormat.Mp4),
			new MapItem(Common.FileFormat.Mpg, FileFormat.Mpg),
			new MapItem(Common.FileFormat.Psp, FileFormat.Psp),
			new MapItem(Common.FileFormat.Wav, FileFormat.Wav),
			new MapItem(Common.FileFormat.ThreeGp, FileFormat.ThreeGp),
			new MapItem(Common.FileFormat.ThreeG2, FileFormat.ThreeG2),
			new MapItem(Common.FileFormat.Mkv, FileFormat.Mkv),
			new MapItem(Common.FileFormat.Ogg, FileFormat.Ogg),
		};

		/// <summary>
		/// Fallback toward the framework side. A serialization format found in no row, for example
		/// Divx, which the encoding maps below use, becomes Common.FileFormat.None.
		/// </summary>
		private static readonly Common.FileFormat	defaultFrameworkValue	 = Common.FileFormat.None;
		/// <summary>
		/// Fallback toward the serialization side. Common.FileFormat.None becomes Mp4, which
		/// converts back as Common.FileFormat.Mp4, so None does not survive a round trip.
		/// </summary>
		private static readonly FileFormat			defualtSerializationValue = FileFormat.Mp4;

		public static Common.FileFormat Convert(FileFormat value)
		{
			// The argument types select the base overload that searches value2 and returns value1.
			return TypeConverter<Common.FileFormat, FileFormat>.Convert(FileFormatConverter.map, value, FileFormatConverter.defaultFrameworkValue);
		}

		public static FileFormat Convert(Common.FileFormat value)
		{
			// For example, Common.FileFormat.Avi gives FileFormat.Avi, while
			// Common.FileFormat.None matches no row and gives Mp4.
			return TypeConverter<Common.FileFormat, FileFormat>.Convert(FileFormatConverter.map, value, FileFormatConverter.defualtSerializationValue);
		}
		
		public static Common.FileFormat[] Convert(FileFormat[] values)
		{
			return TypeConverter<Common.FileFormat, FileFormat>.Convert(FileFormatConverter.map, values, FileFormatConverter.defaultFrameworkValue);
		}

		public static FileFormat[] Convert(Common.FileFormat[] values)
		{
			return TypeConverter<Common.FileFormat, FileFormat>.Convert(FileFormatConverter.map, values, FileFormatConverter.defualtSerializationValue);
		}
	}

	#endregion

	#region AudioEncoding

	public sealed class AudioEncodingConverter : TypeConverter<Common.AudioEncoding, AudioEncoding>
	{
		private AudioEncodingConverter() { }

		/// <summary>
		/// Ten one-to-one rows whose names match on both sides, so Vorbis maps to Vorbis and back.
		/// </summary>
		private static readonly MapItem[] map = new MapItem[] 
		{
			new MapItem(Common.AudioEncoding.Aac, AudioEncoding.Aac),
			new MapItem(Common.AudioEncoding.Amrnb, AudioEncoding.Amrnb),
			new MapItem(Common.AudioEncoding.Amrwb, AudioEncoding.Amrwb),
			new MapItem(Common.AudioEncoding.DV, AudioEncoding.DV),
			new MapItem(Common.AudioEncoding.Mp3, AudioEncoding.Mp3),
			new MapItem(Common.AudioEncoding.Pcm, AudioEncoding.Pcm),
			new MapItem(Common.AudioEncoding.Wma1, AudioEncoding.Wma1),
			new MapItem(Common.AudioEncoding.Wma2, AudioEncoding.Wma2),
			new MapItem(Common.AudioEncoding.Vorbis, AudioEncoding.Vorbis),
			new MapItem(Common.AudioEncoding.Alac, AudioEncoding.Alac),
		};

		/// <summary>
		/// A serialization encoding found in no row comes back as None.
		/// </summary>
		private static readonly Common.AudioEncoding	defaultFrameworkValue	 = Common.AudioEncoding.None;
		/// <summary>
		/// None, or any unlisted framework encoding, goes out as Mp3 and reads back as Mp3 rather
		/// than None.
		/// </summary>
		private static readonly AudioEncoding			defualtSerializationValue = AudioEncoding.Mp3;

		public static Common.AudioEncoding Convert(AudioEncoding value)
		{
			return TypeConverter<Common.AudioEncoding, AudioEncoding>.Convert(AudioEncodingConverter.map, value, AudioEncodingConverter.defaultFrameworkValue);
		}

		public static AudioEncoding Convert(Common.AudioEncoding value)
		{
			return TypeConverter<Common.AudioEncoding, AudioEncoding>.Convert(AudioEncodingConverter.map, value, AudioEncodingConverter.defualtSerializationValue);
		}
		
		public static Common.AudioEncoding[] Convert(AudioEncoding[] values)
		{
			return TypeConverter<Common.AudioEncoding, AudioEncoding>.Convert(AudioEncodingConverter.map, values, AudioEncodingConverter.defaultFrameworkValue);
		}

		public static AudioEncoding[] Convert(Common.AudioEncoding[] values)
		{
			return TypeConverter<Common.AudioEncoding, AudioEncoding>.Convert(AudioEncodingConverter.map, values, AudioEncodingConverter.defualtSerializationValue);
		}
	}

	#endregion

	#region VideoEncoding

	public sealed class VideoEncodingConverter : TypeConverter<Common.VideoEncoding, VideoEncoding>
	{
		private VideoEncodingConverter() { }

		/// <summary>
		/// One pair differs by name: Common Mp4s matches serialization Mp4, so
		/// Convert(VideoEncoding.Mp4) returns Common.VideoEncoding.Mp4s.
		/// </summary>
		private static readonly MapItem[] map = new MapItem[] 
		{
			new MapItem(Common.VideoEncoding.DV, VideoEncoding.DV),
			new MapItem(Common.VideoEncoding.H263, VideoEncoding.H263),
			new MapItem(Common.VideoEncoding.H263spark, VideoEncoding.H263spark),
			new MapItem(Common.VideoEncoding.H264, VideoEncoding.H264),
			new MapItem(Common.VideoEncoding.Mp4s, VideoEncoding.Mp4),
			new MapItem(Common.VideoEncoding.Mpg1, VideoEncoding.Mpg1),
			new MapItem(Common.VideoEncoding.Mpg2, VideoEncoding.Mpg2),
			new MapItem(Common.VideoEncoding.Vc1, VideoEncoding.Vc1),
			new MapItem(Common.VideoEncoding.Vp6, VideoEncoding.Vp6),
			new MapItem(Common.VideoEncoding.Wmv7, VideoEncoding.Wmv7),
			new MapItem(Common.VideoEncoding.Wmv8, VideoEncoding.Wmv8),
			new MapItem(Common.VideoEncoding.Wmv9, VideoEncoding.Wmv9),
			new MapItem(Common.VideoEncoding.Xvid, VideoEncoding.Xvid),
			new MapItem(Common.VideoEncoding.Theora, VideoEncoding.Theora),
		};

		private static readonly Common.VideoEncoding	defaultFrameworkValue	 = Common.VideoEncoding.None;
		/// <summary>
		/// None goes out as VideoEncoding.Mp4, which then reads back as Common.VideoEncoding.Mp4s.
		/// </summary>
		private static readonly VideoEncoding			defualtSerializationValue = VideoEncoding.Mp4;

		public static Common.VideoEncoding Convert(VideoEncoding value)
		{
			return TypeConverter<Common.VideoEncoding, VideoEncoding>.Convert(VideoEncodingConverter.map, value, VideoEncodingConverter.defaultFrameworkValue);
		}

		public static VideoEncoding Convert(Common.VideoEncoding value)
		{
			return TypeConverter<Common.VideoEncoding, VideoEncoding>.Convert(VideoEncodingConverter.map, value, VideoEncodingConverter.defualtSerializationValue);
		}
		
		public static Common.VideoEncoding[] Convert(VideoEncoding[] values)
		{
			return TypeConverter<Common.VideoEncoding, VideoEncoding>.Convert(VideoEncodingConverter.map, values, VideoEncodingConverter.defaultFrameworkValue);
		}

		public static VideoEncoding[] Convert(Common.VideoEncoding[] values)
		{
			return TypeConverter<Common.VideoEncoding, VideoEncoding>.Convert(VideoEncodingConverter.map, values, VideoEncodingConverter.defualtSerializationValue);
		}
	}

	#endregion

	#region ImageEncoding

	public sealed class ImageEncodingConverter : TypeConverter<Common.ImageEncoding, ImageEncoding>
	{
		private ImageEncodingConverter() { }

		/// <summary>
		/// Four one-to-one rows: Bmp, Gif, Jpg and Png.
		/// </summary>
		private static readonly MapItem[] map = new MapItem[] 
		{
			new MapItem(Common.ImageEncoding.Bmp, ImageEncoding.Bmp),
			new MapItem(Common.ImageEncoding.Gif, ImageEncoding.Gif),
			new MapItem(Common.ImageEncoding.Jpg, ImageEncoding.Jpg),
			new MapItem(Common.ImageEncoding.Png, ImageEncoding.Png),
		};

		private static readonly Common.ImageEncoding	defaultFrameworkValue	 = Common.ImageEncoding.None;
		/// <summary>
		/// None, or any unlisted framework value, goes out as Jpg and reads back as Jpg.
		/// </summary>
		private static readonly ImageEncoding			defualtSerializationValue = ImageEncoding.Jpg;

		public static Common.ImageEncoding Convert(ImageEncoding value)
		{
			return TypeConverter<Common.ImageEncoding, ImageEncoding>.Convert(ImageEncodingConverter.map, value, ImageEncodingConverter.defaultFrameworkValue);
		}

		public static ImageEncoding Convert(Common.ImageEncoding value)
		{
			return TypeConverter<Common.ImageEncoding, ImageEncoding>.Convert(ImageEncodingConverter.map, value, ImageEncodingConverter.defualtSerializationValue);
		}
		
		public static Common.ImageEncoding[] Convert(ImageEncoding[] values)
		{
			return TypeConverter<Common.ImageEncoding, ImageEncoding>.Convert(ImageEncodingConverter.map, values, ImageEncodingConverter.defaultFrameworkValue);
		}

		public static ImageEncoding[] Convert(Common.ImageEncoding[] values)
		{
			return TypeConverter<Common.ImageEncoding, ImageEncoding>.Convert(ImageEncodingConverter.map, values, ImageEncodingConverter.defualtSerializationValue);
		}
	}

	#endregion

	#region ApplicationProtocol

	/// <summary>
	/// Internal, unlike the four converters above, so only code in this assembly can call it.
	/// </summary>
	internal sealed class ProtocolConverter : TypeConverter<ApplicationProtocol, Protocol>
	{
		private ProtocolConverter() { }

		private static readonly MapItem[] map = new MapItem[] 
		{
			new MapItem(ApplicationProtocol.Mtp,	Protocol.Mtp),
			new MapItem(ApplicationProtocol.Msc,	Protocol.Msc),
			new MapItem(ApplicationProtocol.Rapi,	Protocol.Rapi),
			new MapItem(ApplicationProtocol.Nokia,	Protocol.Nokia),
			new MapItem(ApplicationProtocol.Ptp,	Protocol.Ptp),
		};

		/// <summary>
		/// ApplicationProtocol.None goes out as Msc and reads back as ApplicationProtocol.Msc.
		/// </summary>
		private static readonly ApplicationProtocol	defaultFrameworkValue	 = ApplicationProtocol.None;
		private static readonly Protocol			defualtSerializationValue = Protocol.Msc;

		public static ApplicationProtocol Convert(Protocol value)
		{
			return TypeConverter<ApplicationProtocol, Protocol>.Convert(ProtocolConverter.map, value, ProtocolConverter.defaultFrameworkValue);
		}

		public static Protocol Convert(ApplicationProtocol value)
		{
			return TypeConverter<ApplicationProtocol, Protocol>.Convert(ProtocolConverter.map, value, ProtocolConverter.defualtSerializationValue);
		}
		
		public static ApplicationProtocol[] Convert(Protocol[] values)
		{
			return TypeConverter<ApplicationProtocol, Protocol>.Convert(ProtocolConverter.map, values, ProtocolConverter.defaultFrameworkValue);
		}

		public static Protocol[] Convert(ApplicationProtocol[] values)
		{
			return TypeConverter<ApplicationProtocol, Protocol>.Convert(ProtocolConverter.map, values, ProtocolConverter.defualtSerializationValue);
		}
	}

	#endregion

	#region Capitalization

	internal sealed class CapitalizationConverter : TypeConverter<DeviceRepositoryFactory.FolderSpec.CapitalizationType, Capitalization>
	{
		private CapitalizationConverter() { }

		/// <summary>
		/// Only Lower and Upper are listed. Any other Capitalization value reads back as
		/// CapitalizationType.None.
		/// </summary>
		private static readonly MapItem[] map = new MapItem[] 
		{
			new MapItem(DeviceRepositoryFactory.FolderSpec.CapitalizationType.Lower,	Capitalization.Lower),
			new MapItem(DeviceRepositoryFactory.FolderSpec.CapitalizationType.Upper,	Capitalization.Upper),
		};

		private static readonly DeviceRepositoryFactory.FolderSpec.CapitalizationType	defaultFrameworkValue	 = DeviceRepositoryFactory.FolderSpec.CapitalizationType.None;
		private static readonly Capitalization					defualtSerializationValue = Capitalization.Lower;

		public static DeviceRepositoryFactory.FolderSpec.CapitalizationType Convert(Capitalization value)
		{
			return TypeConverter<DeviceRepositoryFactory.FolderSpec.CapitalizationType, Capitalization>.Convert(CapitalizationConverter.map, value, CapitalizationConverter.defaultFrameworkValue);
		}

		public static Capitalization Convert(DeviceRepositoryFactory.FolderSpec.CapitalizationType value)
		{
			// CapitalizationType.Upper gives Capitalization.Upper, and CapitalizationType.None
			// gives Lower.
			return TypeConverter<DeviceRepositoryFactory.FolderSpec.CapitalizationType, Capitalization>.Convert(CapitalizationConverter.map, value, CapitalizationConverter.defualtSerializationValue);
		}
		
		public static DeviceRepositoryFactory.FolderSpec.CapitalizationType[] Convert(Capitalization[] values)
		{
			return TypeConverter<DeviceRepositoryFactory.FolderSpec.CapitalizationType, Capitalization>.Convert(CapitalizationConverter.map, values, CapitalizationConverter.defaultFrameworkValue);
		}

		public static Capitalization[] Convert(DeviceRepositoryFactory.FolderSpec.CapitalizationType[] values)
		{
			return TypeConverter<DeviceRepositoryFactory.FolderSpec.CapitalizationType, Capitalization>.Convert(CapitalizationConverter.map, values, CapitalizationConverter.defualtSerializationValue);
		}
	}

	#endregion

	#region FileFormat to/from AudioEncoding

	/// <summary>
	/// Picks a companion value between a serialization file format and an audio encoding. Rows
	/// repeat on both sides, and the base search stops at the first match, so row order sets each
	/// answer. Asf gives Wma2 and never Wma1, and ThreeGp gives Amrnb. In reverse, Aac gives Divx
	/// because that row comes before Mp4, Mp3 gives Flv, Amrnb gives ThreeGp, and Amrwb gives
	/// ThreeGp. Mp4, Mpg, Psp and ThreeG2 are never returned when converting from an encoding.
	/// </summary>
	internal sealed class FileFormatAudioEncodingConverter : TypeConverter<FileFormat, AudioEncoding>
	{
		private FileFormatAudioEncodingConverter() { }

		// This is much more of a many-to-many relationship

		private static readonly MapItem[] map = new MapItem[] 
		{
			new MapItem(FileFormat.Asf, AudioEncoding.Wma2),
			new MapItem(FileFormat.Asf, AudioEncoding.Wma1),
			new MapItem(FileFormat.Avi, AudioEncoding.DV),
			new MapItem(FileFormat.Divx, AudioEncoding.Aac),
			new MapItem(FileFormat.Flv, AudioEncoding.Mp3),
			new MapItem(FileFormat.Mp4, AudioEncoding.Aac),
			new MapItem(FileFormat.Mpg, AudioEncoding.Mp3),
			new MapItem(FileFormat.Psp, AudioEncoding.Mp3),
			new MapItem(FileFormat.ThreeGp, AudioEncoding.Amrnb),
			new MapItem(FileFormat.ThreeG2, AudioEncoding.Amrnb),
			new MapItem(FileFormat.ThreeGp, AudioEncoding.Amrwb),
			new MapItem(FileFormat.Wav, AudioEncoding.Pcm)
		};

		/// <summary>
		/// An encoding found in no row, such as Vorbis or Alac, gives Mpg.
		/// </summary>
		private static readonly FileFormat	defaultFileFormat  = FileFormat.Mpg;
		/// <summary>
		/// A format found in no row, such as Mkv or Ogg, gives Mp3.
		/// </summary>
		private static readonly AudioEncoding	defaultAudioEncoding = AudioEncoding.Mp3;

		public static FileFormat Convert(AudioEncoding value)
		{
			return TypeConverter<FileFormat, AudioEncoding>.Convert(FileFormatAudioEncodingConverter.map, value, FileFormatAudioEncodingConverter.defaultFileFormat);
		}

		public static AudioEncoding Convert(FileFormat value)
		{
			// For example, Convert(FileFormat.Asf) returns Wma2, from the first Asf row.
			return TypeConverter<FileFormat, AudioEncoding>.Convert(FileFormatAudioEncodingConverter.map, value, FileFormatAudioEncodingConverter.defaultAudioEncoding);
		}
		
		public static FileFormat[] Convert(AudioEncoding[] values)
		{
			return TypeConverter<FileFormat, AudioEncoding>.Convert(FileFormatAudioEncodingConverter.map, values, FileFormatAudioEncodingConverter.defaultFileFormat);
		}

		public static AudioEncoding[] Convert(FileFormat[] values)
		{
			return TypeConverter<FileFormat, AudioEncoding>.Convert(FileFormatAudioEncodingConverter.map, values, FileFormatAudioEncodingConverter.defaultAudioEncoding);
		}
	}

	#endregion

	#region FileFormat to/from VideoEncoding

	/// <summary>
	/// Picks a companion value between a serialization file format and a video encoding, with the
	/// first matching row winning in each direction. Asf gives Wmv8, Flv gives H263spark, Mp4 gives
	/// VideoEncoding.Mp4, and Mpg gives Mpg2. In reverse, VideoEncoding.Mp4 gives FileFormat.Mp4
	/// ahead of Psp, and H263 gives ThreeGp ahead of ThreeG2. Psp and ThreeG2 are therefore never
	/// returned when converting from an encoding.
	/// </summary>
	internal sealed class FileFormatVideoEncodingConverter : TypeConverter<FileFormat, VideoEncoding>
	{
		private FileFormatVideoEncodingConverter() { }

		// This is much more of a many-to-many relationship

		private static readonly MapItem[] map = new MapItem[] 
		{
			new MapItem(FileFormat.Asf, VideoEncoding.Wmv8),
			new MapItem(FileFormat.Asf, VideoEncoding.Wmv7),
			new MapItem(FileFormat.Asf, VideoEncoding.Wmv9),
			new MapItem(FileFormat.Asf, VideoEncoding.Vc1),
			new MapItem(FileFormat.Avi, VideoEncoding.DV),
			new MapItem(FileFormat.Divx, VideoEncoding.Xvid),
			new MapItem(FileFormat.Flv, VideoEncoding.H263spark),
			new MapItem(FileFormat.Flv, VideoEncoding.Vp6),
			new MapItem(FileFormat.Mp4, VideoEncoding.Mp4),
			new MapItem(FileFormat.Mp4, VideoEncoding.H264),
			new MapItem(FileFormat.Mpg, VideoEncoding.Mpg2),
			new MapItem(FileFormat.Mpg, VideoEncoding.Mpg1),
			new MapItem(FileFormat.Psp, VideoEncoding.Mp4),
			new MapItem(FileFormat.ThreeGp, VideoEncoding.H263),
			new MapItem(FileFormat.ThreeG2, VideoEncoding.H263)
		};

		/// <summary>
		/// An encoding found in no row, such as Theora, gives Mp4.
		/// </summary>
		private static readonly FileFormat	defaultFileFormat  = FileFormat.Mp4;
		/// <summary>
		/// A format found in no row, such as Wav, Mkv or Ogg, gives VideoEncoding.Mp4.
		/// </summary>
		private static readonly VideoEncoding	defaultVideoEncoding = VideoEncoding.Mp4;

		public static FileFormat Convert(VideoEncoding value)
		{
			return TypeConverter<FileFormat, VideoEncoding>.Convert(FileFormatVideoEncodingConverter.map, value, FileFormatVideoEncodingConverter.defaultFileFormat);
		}

		public static VideoEncoding Convert(FileFormat value)
		{
			// For example, Convert(FileFormat.Flv) returns H263spark, from the first Flv row, and
			// never Vp6.
			return TypeConverter<FileFormat, VideoEncoding>.Convert(FileFormatVideoEncodingConverter.map, value, FileFormatVideoEncodingConverter.defaultVideoEncoding);
		}
		
		public static FileFormat[] Convert(VideoEncoding[] values)
		{
			return TypeConverter<FileFormat, VideoEncoding>.Convert(FileFormatVideoEncodingConverter.map, values, FileFormatVideoEncodingConverter.defaultFileFormat);
		}

		public static VideoEncoding[] Convert(FileFormat[] values)
		{
			return TypeConverter<FileFormat, VideoEncoding>.Convert(FileFormatVideoEncodingConverter.map, values, FileFormatVideoEncodingConverter.defaultVideoEncoding);
		}
	}

	#endregion

	#endregion
}
