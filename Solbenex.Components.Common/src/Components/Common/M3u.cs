/*
 * Reads and writes extended M3U playlists. Read requires an #EXTM3U header, then pairs the
 * duration and name from each #EXTINF line with the next non-blank line, which becomes the item's
 * path. Write emits the same layout but skips the #EXTINF line for items without a name, so their
 * duration is lost on the way back.
 */
using System.Collections.Generic;
using System.IO;

namespace Solbenex.Components.Common
{
	/// <summary>
	/// M3U file serialization and deserialization.
	/// </summary>
	public class M3u
	{
		/// <summary>
		/// Reads M3U file from stream.
		/// </summary>
		/// <param name="stream">The stream with source data.</param>
		/// <returns>Returns a list of items.</returns>
		public static List<Item> Read(Stream stream)
		{
			List<Item> items = new List<Item>();
			using (TextReader reader = new StreamReader(stream))
			{
				string tmp = reader.ReadLine();
				// An empty stream yields an empty list; any other first line must match the
				// header, ignoring case, or Read throws.
				if (tmp == null)
				{
					return items;
				}

				if (tmp.ToUpper() != "#EXTM3U")
				{
					throw new System.Exception();
				}

				string exInf = "#EXTINF:";
				string entryName = "";
				int duration = 0;

				tmp = reader.ReadLine();
				while (tmp != null)
				{
					tmp = tmp.Trim();
					if (tmp.Length > 0)
					{
						// Any other non-blank line, including other lines starting with '#', is
						// taken as a path.
						if (tmp.ToUpper().StartsWith(exInf))
						{
							duration = 0;
							entryName = "";

							tmp = tmp.Substring(exInf.Length);
							int pos = tmp.IndexOf(',');
							if (pos >= 0)
							{
								// The duration is parsed as a float and truncated:
								// "#EXTINF:123.7,Song" gives 123 and "Song", while a line without
								// a comma leaves 0 and an empty name, and an unparsable duration
								// throws out of Read.
								duration = (int)double.Parse(tmp.Substring(0, pos), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
								entryName = tmp.Substring(pos + 1);
							}
						}
						else
						{
							Item item = new Item(tmp, entryName, duration);
							items.Add(item);

							// Reset so a path with no #EXTINF line before it gets 0 and an empty
							// name.
							duration = 0;
							entryName = "";
						}
					}
					
					tmp = reader.ReadLine();
				}
			}

			return items;
		}

		/// <summary>
		/// Writes M3U file to stream.
		/// </summary>
		/// <param name="items">The items to be serialized.</param>
		/// <param name="stream">The stream to write data to.</param>
		public static void Write(List<Item> items, Stream stream)
		{
			TextWriter writer = new StreamWriter(stream);
			writer.WriteLine("#EXTM3U");
			
			foreach (Item item in items)
			{
				if ((item.EntryName != null) && 
				    (item.EntryName != ""))
				{
					writer.WriteLine(string.Format("#EXTINF:{0},{1}", item.Duration, item.EntryName));
				}
				writer.WriteLine(item.FilePath);
			}

			// The writer is flushed but not disposed, so the stream stays open for the caller.
			writer.Flush();
		}
		
		/// <summary>
		/// The item of serialized list.
		/// </summary>
		public class Item
		{
			/// <summary>
			/// The constructor.
			/// </summary>
			/// <param name="filePath">The path to the file</param>
			/// <param name="entryName">The name of entity.</param>
			/// <param name="duration">The duration of file in seconds.</param>
			public Item(string filePath, string entryName, int duration)
			{
				this.FilePath = filePath;
				this.EntryName = entryName;
				this.Duration = duration;
			}

			/// <summary>
			/// The path to entity file.
			/// </summary>
			public string FilePath;
			
			/// <summary>
			/// The entity name.
			/// </summary>
			public string EntryName;

			/// <summary>
			/// The entity duration (in seconds).
			/// </summary>
			public int Duration;
		}
	}
}
