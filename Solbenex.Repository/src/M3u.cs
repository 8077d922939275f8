/*
 * Reads and writes extended playlist text: a header, then optional #EXTINF lines with duration and
 * title, each followed by a path line. Read pairs each path with the latest #EXTINF values, and
 * Write emits the same layout.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Solbenex.Repository
{
  class M3u
  {
    public class Item
    {
      public string FilePath;
      public string EntryName;
      public int Duration;
      public Item( string filePath, string entryName, int duration )
      {
        FilePath = filePath;
        EntryName = entryName;
        Duration = duration;
      }
    }

    public static List<Item> Read( Stream stream )
    {
      List<Item> items = new List<Item>();
      using ( TextReader reader = new StreamReader( stream ) )
      {
        string extm3u = reader.ReadLine();
        // An empty stream gives an empty list; any other first line than #EXTM3U, in any letter
        // case, throws.
        if ( extm3u == null )
        {
          return items;
        }
        if ( extm3u.ToUpper() != "#EXTM3U" )
        {
          throw new Exception();
        }

        string extinf = "#EXTINF:";

        string entryName = "";
        int duration = 0;
        string line = reader.ReadLine();
        while ( line != null )
        {
          line = line.Trim();
          if ( line.Length > 0 )
          {
            if ( line.ToUpper().StartsWith( extinf ) )
            {
              duration = 0;
              entryName = "";

              line = line.Substring( extinf.Length );
              int spot = line.IndexOf( ',' );
              if ( spot >= 0 )
              {
                // Example: "#EXTINF:215,Song" gives duration 215 and name "Song"; without a comma
                // both stay 0 and empty.
                duration = int.Parse( line.Substring( 0, line.IndexOf( ',' ) ) );
                entryName = line.Substring( spot + 1 );
              }
            }
            else
            {
              // Pending values go to one path only, then are cleared.
              items.Add( new Item( line, entryName, duration ) );
              duration = 0;
              entryName = "";
            }
          }
          line = reader.ReadLine();
        }
      }
      return items;
    }

    public static void Write( List<Item> items, System.IO.Stream stream )
    {
      TextWriter writer = new StreamWriter( stream );
      writer.WriteLine( "#EXTM3U" );
      foreach ( Item item in items )
      {
        // Entries with no name get no #EXTINF line, so their duration is not written.
        if ( ( item.EntryName != null ) && ( item.EntryName != "" ) )
        {
          writer.WriteLine( string.Format( "#EXTINF:{0},{1}", item.Duration, item.EntryName ) );
        }
        writer.WriteLine( item.FilePath );
      }
      // Flushed but not disposed, so the caller's stream stays open.
      writer.Flush();
    }
  }
}
