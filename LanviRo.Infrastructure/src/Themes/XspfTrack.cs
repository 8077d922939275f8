/*
 * Fills one track's fields from a track element, using the namespace manager its caller built so
 * that the xspf prefix resolves. Parse looks up each child element by name and sets a property
 * only when that element exists. Missing elements leave strings and Uris null and numbers at zero.
 * The location is replaced when its query string carries a URL parameter. Four meta elements,
 * selected by their rel attribute, supply the two identifiers, the genre and the file size.
 * ToString prints only the fields that are set.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.XPath;

namespace LanviRo.Infrastructure.Themes
{
	public class XspfTrack
	{
		#region Constructor
		
		public XspfTrack (XPathNavigator nav, XmlNamespaceManager nsMgr)
		{
			Parse (nav, nsMgr);
		}
		
		#endregion
		
		#region Properties
		
		public string ASIN {
			get ;
			private set;
		}
		
		public string AlbumASIN {
			get;
			private set;
		}

		public string Creator {
			get;
			private set;
		}
		
		public string Album {
			get;
			private set;
		}
		
		public string Genre {
			get;
			private set;
		}
		
		public string Title {
			get;
			private set;
		}

		public Uri Location {
			get;
			private set;
		}
		
		public Uri Image{ 
			get;
			private set;
		}
		
		public uint Duration {
			get;
			private set;
		}

		public uint TrackNumber {
			get;
			private set;
		}
		
		public long FileSize {
			get;
			private set;
		}
		
		#endregion
		
		#region Private Implementation
		
		private void Parse (XPathNavigator nav, XmlNamespaceManager nsMgr)
		{
			XPathNavigator child = nav.SelectSingleNode("xspf:creator", nsMgr);
			if (child != null) {
				this.Creator = child.ToString();
			}
			
			child = nav.SelectSingleNode("xspf:album", nsMgr);
			if (child != null) {
				this.Album = child.ToString();
			}
			
			child = nav.SelectSingleNode("xspf:title", nsMgr);
			if (child != null) {
				this.Title = child.ToString();
			}
			
			child = nav.SelectSingleNode("xspf:location", nsMgr);
			if (child != null) {
				this.Location = new Uri(child.ToString());
				// Query keeps its leading '?', and pairs are split only on '&'. For a query
				// "?a=1&URL=abc%2Fdef", the second pair matches and kv[1] is "abc%2Fdef". The
				// location then becomes the unescaped "abc/def", which new Uri accepts only if it
				// is absolute and otherwise throws UriFormatException. If several pairs start with
				// URL=, the last one wins.
				string[] pairs = this.Location.Query.Split(new char[] { '&' });
				foreach (string p in pairs) {
					if (p.StartsWith("URL=")) {
						string[] kv = p.Split(new char[] { '=' });
						string realUrl = kv[1];
						this.Location = new Uri (Uri.UnescapeDataString(realUrl));
					}
				}
			}

			child = nav.SelectSingleNode("xspf:image", nsMgr);
			if (child != null) {
				this.Image = new Uri(child.ToString());
			}
			
			child = nav.SelectSingleNode("xspf:duration", nsMgr);
			if (child != null) {
				// Convert.ToUInt32 throws on text that is not a non-negative integer within uint
				// range. The exception leaves this constructor and the XspfPlaylist constructor
				// that called it, so the playlist is not built.
				this.Duration = Convert.ToUInt32(child.ToString());
			}
			
			child = nav.SelectSingleNode("xspf:trackNum", nsMgr);
			if (child != null) {
				this.TrackNumber = Convert.ToUInt32(child.ToString());
			}

			// Meta elements are told apart by the value of their rel attribute, not by element
			// name.
			child = nav.SelectSingleNode("xspf:meta[@rel='http://www.amazon.com/dmusic/ASIN']", nsMgr);
			if (child != null) {
				this.ASIN = child.ToString();
			}
			
			child = nav.SelectSingleNode("xspf:meta[@rel='http://www.amazon.com/dmusic/albumASIN']", nsMgr);
			if (child != null) {
				this.AlbumASIN = child.ToString();
			}

			child = nav.SelectSingleNode("xspf:meta[@rel='http://www.amazon.com/dmusic/primaryGenre']", nsMgr);
			if (child != null) {
				this.Genre = child.ToString();
			}

			child = nav.SelectSingleNode("xspf:meta[@rel='http://www.amazon.com/dmusic/fileSize']", nsMgr);
			if (child != null) {
				this.FileSize = Convert.ToInt64(child.ToString());
			}
		}
		
		#endregion
		
		#region System.Object overrides
		
		public override string ToString ()
		{
			StringBuilder builder = new StringBuilder ();
			
			if (Creator != null) {
				builder.AppendFormat ("Creator: {0}" + Environment.NewLine, Creator);
			}
			if (Album != null) {
				builder.AppendFormat ("Album: {0}" + Environment.NewLine, Album);
			}
			if (Title != null) {
				builder.AppendFormat ("Title: {0}" + Environment.NewLine, Title);
			}
			if (Location != null) {
				builder.AppendFormat ("Location: {0}" + Environment.NewLine, Location);
			}
			if (Image != null) {
				builder.AppendFormat ("Image: {0}" + Environment.NewLine, Image);
			}
			// Zero stands for "absent" here, so a duration or track number of 0 read from the
			// document is not printed. ASIN, AlbumASIN, Genre and FileSize are never printed.
			if (Duration != 0) {
				builder.AppendFormat ("Duration: {0}" + Environment.NewLine, Duration);
			}
			if (TrackNumber != 0) {
				builder.AppendFormat ("Number: {0}" + Environment.NewLine, TrackNumber);
			}
			
			return builder.ToString();
		}
		
		#endregion
	}
}
