/*
 * Reads a playlist document through an XPath navigator into a title, a creator and an ordered list
 * of tracks, and renders them as readable text. The constructor creates the track collection
 * before calling Parse, because Parse fills it. Parse finds the first playlist element anywhere in
 * the document and copies its optional title and creator. It then builds one XspfTrack for each
 * track element under trackList, passing each the same namespace manager. ToString lists the
 * header fields, a track count and each track's own text.
 */
using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Xml;
using System.Xml.XPath;

namespace LanviRo.Infrastructure.Themes
{
	public class XspfPlaylist
	{
		
		#region Constructor
		
		public XspfPlaylist(XPathNavigator nav)
		{
			mTracks = new Collection<XspfTrack>();
			Parse(nav);
		}
		
		#endregion
		
		#region Properties
		
		public string Title
		{
			get { return mTitle; }
		}
		
		public string Creator
		{
			get { return mCreator; }
		}
		
		public Collection<XspfTrack> Tracks
		{
			get { return mTracks; }
		}
		
		#endregion
		
		#region Private Implementation
		
		private void Parse(XPathNavigator nav)
		{
			XmlNamespaceManager nsMgr = new XmlNamespaceManager(nav.NameTable);
			nsMgr.AddNamespace("ns5", "http://xspf.org/ns/0/");
			// Every query below uses the xspf prefix, so the document's elements match only if
			// they are in this namespace.
			nsMgr.AddNamespace("xspf", "http://internal.amazon.com/digital/video/ucp");
			
			XPathNavigator node = nav.SelectSingleNode ("//xspf:playlist", nsMgr);
			if (node == null) {
				throw new InvalidXspfPlaylistException ("Xml doc is missing playlist element");
			}
			
			XPathNavigator child = node.SelectSingleNode("xspf:title", nsMgr);
			if (child != null) {
				mTitle = child.ToString();
			}
			
			child = node.SelectSingleNode("xspf:creator", nsMgr);
			if (child != null) {
				mCreator = child.ToString();
			}
			
			XPathNodeIterator children = node.Select("xspf:trackList/xspf:track", nsMgr);
			// Tracks are added in document order. An empty or missing trackList leaves the
			// collection empty without error.
			foreach (XPathNavigator child2 in children) {
				mTracks.Add(new XspfTrack(child2, nsMgr));
			}
		}
		
		#endregion
		
		#region System.Object overrides
		
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			
			if (mTitle != null) {
				builder.AppendFormat ("Title: {0}" + Environment.NewLine, mTitle);
			}
			if (mCreator != null) {
				builder.AppendFormat ("Creator: {0}" + Environment.NewLine, mCreator);
			}
			
			builder.AppendFormat ("Track Count: {0}" + Environment.NewLine, mTracks.Count);
			
			// Tracks are numbered from 1 in the output.
			int trackCount = 1;
			foreach (XspfTrack track in mTracks) {
				builder.AppendFormat ("Track {0}:" + Environment.NewLine, trackCount++);
				builder.Append (track.ToString ());
			}
			
			return builder.ToString();
		}
		
		#endregion
		
		#region Data Members
		
		private string mTitle;
		private string mCreator;
		private readonly Collection<XspfTrack> mTracks;
		
		#endregion
	}
}
