/*
 * Reads and writes a UTF-16 text playlist that starts with a "PLP PLAYLIST" header. Only lines
 * starting with "HARP," carry file paths. Read skips the version line and blank line that Write
 * emits, because those lines lack the prefix.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
namespace Solbenex.Repository {
	internal class Pla{
		public class Item
		{
			public string FilePath;
			public Item(string filePath)
			{
				this.FilePath = filePath;
			}
		}
		static public List<Item> Read(Stream stream)
		{
			List<Item> songFilePaths = new List<Item>();
			// Disposing the reader also closes the caller's stream.
			using (TextReader reader = new StreamReader(stream, Encoding.Unicode)) {
				string versionLine = reader.ReadLine(); //PLP PLAYLIST
				// An empty stream makes ReadLine return null, so ToUpper throws; a wrong header
				// throws a bare Exception.
				if (versionLine.ToUpper() != "PLP PLAYLIST") {throw new Exception();}
				string playlistPrefix = "HARP,";
				string lineContents = reader.ReadLine();
				while (lineContents != null) {
					lineContents = lineContents.Trim();
					// The prefix match ignores case, and all other lines are skipped.
					if (lineContents.Length > 0 && lineContents.ToUpper().StartsWith(playlistPrefix)) {
						// For example, "HARP, \Music\a.wma" yields "\Music\a.wma".
						string filePath = lineContents.Substring(playlistPrefix.Length).Trim();
						songFilePaths.Add(new Item(filePath));
					}
					lineContents = reader.ReadLine();
				}
			}
			return songFilePaths;
		}

		
		static public void Write(List<Item> items, Stream stream)
		{
			// The writer is never disposed, so the stream stays open for the caller.
			TextWriter writer = new StreamWriter(stream, Encoding.Unicode);
			writer.WriteLine("PLP PLAYLIST");
			writer.WriteLine("VERSION 1.20");
			writer.WriteLine("");
			foreach(Item s in items){
				writer.WriteLine("HARP, " + s.FilePath);
			}
			// Without this flush, buffered lines might never reach the stream.
			writer.Flush();
		}
	}
}
