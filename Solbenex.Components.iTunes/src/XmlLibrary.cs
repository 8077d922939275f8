/*
 * Reads an iTunes library XML file (a property-list document) into nested dictionaries and exposes
 * it through ILibrary, IPlaylist and ITrack. The static XmlLibraryFilePath must be set before an
 * XmlLibrary is constructed, because the constructor parses that file at once. The parser is
 * recursive descent: ParseDictionary, ParseArray and ParseValue call one another, and each Parse
 * method leaves the XmlReader on the first node after the element it consumed. Values become long,
 * bool, string, DateTime, nested dictionaries or ArrayLists, or null for unrecognised tags.
 * Playlists and tracks are thin wrappers that read the parsed dictionaries, with defaults for
 * absent keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Web;
using Solbenex.Components.Common;

namespace Solbenex.Components.iTunes
{
	/// <summary>
	/// Type-safe Interface for accessing the iTunes xml library
	/// </summary>
	public class XmlLibrary : ILibrary
	{
        #region Member Variabnles

        /// <summary>
        /// Set only when parsing throws; a missing file leaves it false and only leaves mLibrary
        /// null.
        /// </summary>
        readonly bool mLoadError;
        /// <summary>
        /// Parsed top-level plist dictionary, or null when the file was missing or could not be
        /// loaded; GetPlaylists and Version read from it.
        /// </summary>
        readonly DictionaryHelper mLibrary;
        /// <summary>
        /// Static, so one path is shared by every instance; the constructor reads it and clears it
        /// again on a load failure.
        /// </summary>
        static string mXmlLibraryFilePath;

		#endregion

		#region Construction

		/// <summary>
		/// The path comes from the static field, so XmlLibraryFilePath has to be assigned before
		/// this runs; with no file present the instance ends up neither installed nor in error.
		/// </summary>
		public XmlLibrary()
		{
            try
            {
                // A second XmlException from the sanitized retry inside this call propagates up to
                // the catch below.
                IDictionary<string, object> library = GetLibraryXmlAsDictionary();

                if (library != null)
                {
                    mLibrary = new DictionaryHelper(library);
                }
            }
            catch (Exception e)
            {
                // Resets the shared static path as well, so instances created afterwards see no
                // file until XmlLibraryFilePath is assigned again.
                mLoadError = true;
                ErrorLog.Default.WriteError(e, "Solbenex.Components.iTunes.XmlLibrary.XmlLibrary(), error loading iTunes.XML: '"+
                    mXmlLibraryFilePath + "'");
                mXmlLibraryFilePath = String.Empty;
                mLibrary = null;
            }
		}
		/// <summary>
		/// Method called before constructor to specify where to find iTunes XML Library (iTunesLibrary.xml)
		/// </summary>
        static public string XmlLibraryFilePath
        {
            get
            {
                return mXmlLibraryFilePath;
            }

            set
            {
                mXmlLibraryFilePath = value;
            }
        }

		/// <summary>
        /// Gets the default path where iTunes will save its XML Library file
        /// </summary>
        static public string DefaultXmlLibraryFilePath
        {
            get
            {
				// Example: a MyMusic folder of "D:\Music" gives "D:\Music\iTunes\iTunes Music
				// Library.xml".
				String myMusicPath = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
				return Path.Combine(Path.Combine(myMusicPath, "iTunes"), "iTunes Music Library.xml");
            }
        }

        /// <summary>
        /// Get the current path to the XML library as iTunes sees it.
        /// </summary>
        /// <returns>The XML Library file path iTunes specifies in its preferences</returns>
        public static string GetXmlLibraryFilePathFromITunes()
        {
            // Creates the iTunes COM application object; the finally block releases the runtime
            // callable wrapper even when reading LibraryXMLPath throws.
            iTunesLib.IiTunes theiTunes = new iTunesLib.iTunesAppClass();
            try
            {
                return theiTunes.LibraryXMLPath;
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(theiTunes);
            }
        }

		#endregion
        #region Properties

        /// <summary>
        /// Determines whether the iTunes library is installed (even if there are is no content), or if
        /// there is a problem parsing the XML
        /// </summary>
        public bool Installed
        {
            get
            {
                // Both conditions are checked on each call, so a library that parsed but whose
                // file was later removed reports false.
                return mLibrary != null && File.Exists(mXmlLibraryFilePath);
            }
        }

        /// <summary>
        /// Determines if there an error loading iTunes.  This is relatively rare and is generally
        /// caused by a situation where the iTunes library is corrupt
        /// </summary>
        public bool LoadError
        {
            get
            {
                return mLoadError;
            }
        }

        /// <summary>
        /// Retrieves the iTunes version number
        /// </summary>
        public string Version
        {
            get
            {
                // Reads the "Application Version" entry of the top-level dictionary, with an empty
                // string as the default.
                return mLibrary.Get<string>("Application Version", "");
            }
        }

        /// <summary>
		/// Retrieves the fully qualified XML path for the iTunes library
		/// </summary>
        public string LibraryXmlPath
        {
            get
            {
                return mXmlLibraryFilePath;
            }
        }

		#endregion
		#region Public Methods

	    /// <summary>
	    /// Retrieves the iTunes master playlist (the collection of all tracks)
	    /// </summary>
	    /// <returns>An IPlaylist instance representing the master playlist</returns>
	    public IPlaylist GetMasterPlaylist()
	    {
			// Always finds a playlist when GetPlaylists succeeds, because GetPlaylists appends a
			// synthetic master when the file flags none.
			return GetPlaylists().Find(delegate(IPlaylist playlist) { return playlist.IsMaster; });
	    }

	    /// <summary>
	    /// Retrieves the iTunes purchased music playlist
	    /// </summary>
	    /// <returns>An IPlaylist instance representing the purchased music playlist, or null if it doesn't exist</returns>
	    public IPlaylist GetPurchasedPlaylist()
	    {
			// List.Find returns null when no playlist carries the "Purchased Music" flag.
			return GetPlaylists().Find(delegate(IPlaylist playlist) { return playlist.IsPurchasedMusic; });
	    }

	    /// <summary>
	    /// Retrieves the iTunes Podcasts playlist
	    /// </summary>
	    /// <returns>The Podcasts playlist.  This value is never null, unless there is an error loading iTunes 
	    /// or the library file could not be read</returns>
        public IPlaylist GetPodcastPlaylist()
        {
			// Like the purchased lookup, this yields null when no playlist is flagged as
			// "Podcasts".
			return GetPlaylists().Find(delegate(IPlaylist pl) { return pl.IsPodcasts; });
        }

        /// <summary>
		/// Retrieves the complete list of playlists, including both user-defined playlists and internal playlists
		/// (music, videos, movies etc.).  The master playlist is always guaranteed to exist, but other
		/// playlists may not be included.
		/// </summary>
		/// <returns></returns>
	    public List<IPlaylist> GetPlaylists()
	    {
	        // A new list of new wrapper objects is built on every call, so the track cache of an
	        // XmlPlaylist lasts only as long as the caller keeps that instance.
	        List<IPlaylist> playlists = new List<IPlaylist>();
	        IList playlistData = mLibrary.Require<IList>("Playlists");

            // Every playlist receives the same "Tracks" dictionary, keyed by track ID text, and
            // resolves its "Playlist Items" entries against it.
            IDictionary<string, object> trackData = mLibrary.Require<IDictionary<string, object>>("Tracks");
	        bool hasMaster = false;
            foreach (IDictionary<string, object> data in playlistData) {
                XmlExceptionHelper.ThrowIf(data == null, "XmlLibrary.GetPlaylists(): playlist was null!");
                XmlPlaylist playlist = new XmlPlaylist(data, trackData);
                playlists.Add(playlist);
                if (playlist.IsMaster)
                {
                    hasMaster = true;
                }
            }
            // The synthetic master is appended after the parsed playlists and holds every entry in
            // "Tracks", in dictionary enumeration order.
            if (!hasMaster)
            {
                playlists.Add(new XMLMasterPlaylist(trackData));
            }
                
	        return playlists;
	    }

        /// <summary>
        /// Not implemented
        /// </summary>
        /// <param name="name"></param>
        /// <param name="folder"></param>
        /// <returns></returns>
        public IPlaylist CreatePlaylist(string name, string folder)
        {
            throw new NotImplementedException();
        }

	    /// <summary>
	    /// Retrieves a specific playlist by its persistent ID (not supported on MAC OS X)
	    /// </summary>
	    /// <param name="id">A valid playlist ID</param>
	    /// <returns>An IPlaylist instance representing the playlist with the specified id, or null if it doesn't exist
	    /// in the library</returns>
        public IPlaylist GetPlaylistByPersistentID(string id) 
        {
            // Only XmlPlaylist instances are compared, so the synthetic master with persistent ID
            // "0" never matches; the result is null when no playlist matches.
            return GetPlaylists().Find(delegate(IPlaylist playlist)
            {
                XmlPlaylist xmlPlaylist = playlist as XmlPlaylist;
                return xmlPlaylist != null && xmlPlaylist.PersistentID == id;
            });
        }

		#endregion
		#region Protected Methods

        /// <summary>
        /// Loads the iTunes library xml
        /// </summary>
        /// <returns>A dictionary containing the parsed iTunes library, or null if
        /// there was a problem or the file doesn't exist</returns>
        protected IDictionary<string, object> GetLibraryXmlAsDictionary()
        {
            IDictionary<string, object> library = null;
            // Returns the static path that was set before construction.
            String path = LibraryXmlPath;
            if (File.Exists(path))
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                // The DOCTYPE declaration at the top of the plist is skipped instead of processed,
                // and with a null XmlResolver no external resource is fetched.
                settings.DtdProcessing = DtdProcessing.Ignore; ;
                settings.XmlResolver = null;
                try
                {
                    using (XmlReader reader = XmlReader.Create(path, settings))
                    {
                        library = ParseIntoDictionary(reader);
                    }
                }
                catch (XmlException exception)
                {
                    // The first attempt is logged, then the file is opened again and read through
                    // XmlSanitizingStream, which is handed to XmlReader in place of the raw file
                    // stream.
                    ErrorLog.Default.WriteError(exception, "Problems parsing unsanitized itunes library file: " + path);
                    using (StreamReader sr = new XmlSanitizingStream(new FileStream(path, FileMode.Open)))
                    {
                        using (XmlReader reader = XmlReader.Create(sr, settings))
                        {
                            library = ParseIntoDictionary(reader);
                        }
                    }
                }
            }
            // Null here means the file did not exist; a parse failure surfaces as an exception
            // rather than as null.
            return library;
        }

        /// <summary>
        /// Expects the document shape plist, then dict, and hands the reader to ParseDictionary
        /// positioned on that dict start tag.
        /// </summary>
        private IDictionary<string, object> ParseIntoDictionary(XmlReader reader)
        {
            // MoveToContent steps over the XML declaration, the ignored DOCTYPE and whitespace to
            // reach the root element.
            reader.MoveToContent();
            XmlExceptionHelper.ThrowIfNot(reader.NodeType == XmlNodeType.Element && reader.Name == "plist",
                "XmlLibrary.ParseKey(): Expected plist element, but got '" + reader.Name + "'");
            reader.Read();
            reader.MoveToContent();

            XmlExceptionHelper.ThrowIfNot(reader.NodeType == XmlNodeType.Element && reader.Name == "dict",
                "XmlLibrary.ParseKey(): Expected 'dict' element, but got '" + reader.Name + "'");

            return ParseDictionary(reader);
        }

	    /// <summary>
	    /// Parses the next key element, making sure to move past the end of the key's element
	    /// </summary>
	    /// <param name="reader"></param>
	    /// <returns></returns>
	    protected string ParseKey(XmlReader reader)
	    {
			// Example: for "<key>Tracks</key><dict>", the reader moves to the text "Tracks",
			// ReadContentAsString returns it and stops on "</key>", and the last move lands on
			// "<dict>", ready for ParseValue. An empty "<key></key>" fails the text check.
			XmlExceptionHelper.ThrowIfNot(reader.NodeType == XmlNodeType.Element && reader.Name == "key",
                "XmlLibrary.ParseKey(): Expected 'key' element, but got '" + reader.Name + "'");
	        MoveToNextContent(reader);
            XmlExceptionHelper.ThrowIfNot(reader.NodeType == XmlNodeType.Text,
                "XmlLibrary.ParseKey(): Unexpected content!");
            string key = reader.ReadContentAsString();

            XmlExceptionHelper.ThrowIfNot(reader.NodeType == XmlNodeType.EndElement && reader.Name == "key",
                "XmlLibrary.ParseKey(): Expected 'key' element, but got '" + reader.Name + "'");
	        MoveToNextContent(reader);

	        return key;
	    }

	    /// <summary>
	    /// Parses the next Xml Node, which should have already been positioned at the beginning
	    /// of the value.  This method stops at the first node after the value.
	    /// </summary>
	    /// <param name="reader"></param>
	    /// <returns></returns>
	    protected object ParseValue(XmlReader reader)
	    {
	        // Dispatches on the element name; each branch consumes the whole value element, so the
	        // caller's reader lands on the next key, value or closing tag.
	        object value = null;
            XmlExceptionHelper.ThrowIfNot(reader.NodeType == XmlNodeType.Element,
                "XmlLibrary.ParseValue(): Unexpected node type: '" + reader.NodeType + "'");
	        string name = reader.Name;

            switch (name)
	        {
		        case "integer":
			        value = ParseInteger(reader);
			        break; 
		        case "true":
		        case "false":
			        value = ParseBoolean(reader);
			        break;
		        case "string":
			        value = ParseString(reader);
			        break;
                case "date":
                    value = ParseDate(reader);
                    break;
                case "dict":
                    value = ParseDictionary(reader);
                    break;
                // The data element's text is kept as an undecoded string, exactly as written in
                // the file.
                case "data":
                    value = ParseString(reader);
                    break;
                case "array":
                    value = ParseArray(reader);
                    break;
                default:
                    // Unrecognised tags are skipped and stored as null. Example:
                    // "<real>1.5</real>" takes three moves, from the start tag to the text, to the
                    // end tag, to the next node. This assumes a start tag, one text node and an
                    // end tag.
                    MoveToNextContent(reader);
                    MoveToNextContent(reader);
                    MoveToNextContent(reader);
                    break;
	        }
	        return value;
	    }

	    /// <summary>
	    /// Reads a 64-bit integer from an XML source, making sure to move past
	    /// the end of the integer element
	    /// </summary>
	    /// <param name="reader"></param>
	    /// <returns></returns>
	    protected long ParseInteger(XmlReader reader)
	    {
	        // Stays 0 when the element has no text. Example: for "<integer>42</integer>",
	        // ReadContentAsLong returns 42 and leaves the reader on the end tag, which is checked
	        // and then stepped past.
	        long value = 0;
			XmlExceptionHelper.ThrowIfNot(reader.NodeType == XmlNodeType.Element && reader.Name == "integer",
                "XmlLibrary.ParseInteger(): Unexpected tag!");
			MoveToNextContent(reader);
	        if (reader.NodeType != XmlNodeType.EndElement)
	        {
                value = reader.ReadContentAsLong();
	        }
		    XmlExceptionHelper.ThrowIfNot(reader.NodeType == XmlNodeType.EndElement && reader.Name == "integer",
				"XmlLibrary.ParseInteger(): Missing end tag!");
			MoveToNextContent(reader);

	        return value;
	    }

	    /// <summary>
	    /// Parses a boolean value from an iTunes library XML file
	    /// </summary>
	    /// <param name="reader"></param>
	    /// <returns></returns>
	    protected bool ParseBoolean(XmlReader reader)
	    {
			// Booleans are empty elements such as "<true/>", so a single move passes the whole
			// value.
			XmlExceptionHelper.ThrowIfNot(reader.NodeType == XmlNodeType.Element && (reader.Name == "true" || reader.Name == "false"),
				"XmlLibrary.ParseBoolean(): Unexpected tag!");

	        bool value;

            if (reader.Name == "true")
            {
                value = true;
            }
            else if (reader.Name == "false")
            {
                value = false;
            }
            else
            {
                value = true;
            }

			MoveToNextContent(reader);

	        return value;
	    }

	    /// <summary>
	    ///  Reads a string from the XML cource, making sure to move past the end of the string element
	    /// </summary>
	    /// <param name="reader"></param>
	    /// <returns></returns>
        protected string ParseString(XmlReader reader) 
	    {
            // Any XmlException from the checks or from the read is logged, and the value becomes
            // empty. The reader stays where the failure happened, and the caller continues from
            // that position.
            string str = string.Empty;

            try
            {
                XmlExceptionHelper.ThrowIfNot(reader.NodeType == XmlNodeType.Element && (reader.Name == "string" || reader.Name == "data"),
                    "XmlLibrary.ParseString(): Unexpected tag!");
                MoveToNextContent(reader);
                // An empty "<string></string>" puts the reader directly on the end tag, so the
                // read is skipped and the value stays empty.
                if (reader.NodeType != XmlNodeType.EndElement)
                {
                    str = reader.ReadContentAsString();
                }
                XmlExceptionHelper.ThrowIfNot(reader.NodeType == XmlNodeType.EndElement && (reader.Name == "string" || reader.Name == "data"),
                     "XmlLibrary.ParseString(): Missing end tag!");
                MoveToNextContent(reader);
            }
            catch (XmlException exception)
            {
                ErrorLog.Default.WriteError(exception, "Solbenex.Components.iTunes.XmlLibrary.ParseString(), unexpected XML");
                str = string.Empty;
            }

	        return str;
	    }

        /// <summary>
        /// Reads a date from the XML source, making sure to move past the end of the date element
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        protected DateTime ParseDate(XmlReader reader)
        {
            // Ticks of 0 (DateTime.MinValue) is what an empty date element yields; otherwise
            // ReadContentAsDateTime parses the element text.
            DateTime value = new DateTime(0);
            XmlExceptionHelper.ThrowIfNot(reader.NodeType == XmlNodeType.Element && reader.Name == "date",
                "XmlLibrary.ParseDate(): Unexpected tag!");
            MoveToNextContent(reader);
            if (reader.NodeType != XmlNodeType.EndElement)
            {
                value = reader.ReadContentAsDateTime();
            }
            XmlExceptionHelper.ThrowIfNot(reader.NodeType == XmlNodeType.EndElement && reader.Name == "date",
                "XmlLibrary.ParseDate(): Missing end tag!");
            MoveToNextContent(reader);

            return value;
        }

        protected IList ParseArray(XmlReader reader)
        {
            // Items are stored in document order as they were parsed, including null for skipped
            // unknown tags.
            ArrayList array = new ArrayList();
            XmlExceptionHelper.ThrowIfNot(reader.NodeType == XmlNodeType.Element && reader.Name == "array",
                "XmlLibrary.ParseArray(): Unexpected tag!");

            // Each ParseValue call consumes one item and leaves the reader on the next item or on
            // the closing tag. The final move steps past that closing tag.
            MoveToNextContent(reader);
            while (reader.NodeType != XmlNodeType.EndElement && reader.Name != "array")
            {
                object value = ParseValue(reader);
                array.Add(value);
            }
            MoveToNextContent(reader);

            return array;
        }

        protected IDictionary<string, object> ParseDictionary(XmlReader reader)
        {
            // Entries alternate key, then value. After each pair, the reader sits on the next
            // "<key>" or on "</dict>", and the end element stops the loop.
            Dictionary<string, object> dictionary = new Dictionary<string, object>();

            XmlExceptionHelper.ThrowIfNot(reader.NodeType == XmlNodeType.Element && reader.Name == "dict",
                "XmlLibrary.ParseDictionary(): Unexpected tag!");

            MoveToNextContent(reader);

            while (reader.NodeType != XmlNodeType.EndElement && reader.Name != "dict")
            {
                string key = ParseKey(reader);
                object value = ParseValue(reader);
                // Dictionary.Add throws ArgumentException if a key appears twice in the same dict.
                dictionary.Add(key, value);
            }
            MoveToNextContent(reader);

            return dictionary;
        }

        #region XmlReader Helpers

        /// <summary>
        /// Moves to the next element and skips any whitespace or formatting
        /// </summary>
        /// <param name="reader"></param>
        protected void MoveToNextContent(XmlReader reader)
        {
            // Read advances one node, and MoveToContent then skips whitespace, comments and
            // processing instructions, so the parse methods see only elements, text and end tags.
            reader.Read();
            reader.MoveToContent();
        }

        #endregion
		#endregion
	}

    /// <summary>
    /// Stands in for the master playlist when the file flags none. It reports the fixed name and ID
    /// "Library", a persistent ID of "0", and IsMaster as the only true flag.
    /// </summary>
    internal class XMLMasterPlaylist : IPlaylist
    {
        readonly List<ITrack> allTracks;
        /// <summary>
        /// Takes each entry of the "Tracks" dictionary and casts its value to a dictionary; a value
        /// of another type makes the cast throw InvalidCastException.
        /// </summary>
        public XMLMasterPlaylist(IEnumerable<KeyValuePair<String, Object>> tracks)
        {
            allTracks = new List<ITrack>();
            foreach (KeyValuePair<String, Object> track in tracks)
            {
                allTracks.Add(new XmlTrack((IDictionary<String, Object>)track.Value));
            }
        }
        #region IPlaylist Members

        public List<ITrack> GetTracks()
        {
            // Returns the list built in the constructor itself, so changes a caller makes to it
            // show up in later calls.
            return allTracks;
        }

        public void SetTracks(List<ITrack> tracks)
        {
            throw new NotImplementedException();
        }

        public ITrack AddFile(string filePath)
        {
            throw new NotImplementedException();
        }

        public void Delete()
        {
            throw new NotImplementedException();
        }

        #endregion
        public String Name
        {
            get { return "Library"; }
        }

        public String ID
        {
            get { return "Library"; }
        }

        public bool IsMaster
        {
            get { return true; }
        }

        public bool IsMusic
        {
            get { return false; }
        }

        public bool IsFolder
        {
            get { return false; }
        }

        public bool IsSmart
        {
            get { return false; }
        }

        public bool IsPurchasedMusic
        {
            get { return false; }
        }

        public bool IsPodcasts
        {
            get { return false; }
        }


        public string PersistentID
        {
            get { return "0"; }
        }
    }

    /// <summary>
    /// Wraps one entry of the "Playlists" array. Flags and names are read from that entry on each
    /// access, and member tracks are resolved against the shared "Tracks" dictionary.
    /// </summary>
    internal class XmlPlaylist : IPlaylist
    {
        private DictionaryHelper mPlaylist;
        private DictionaryHelper mTracks;
        /// <summary>
        /// Null until the first GetTracks call, which fills it; later calls return the same list
        /// instance.
        /// </summary>
        private List<ITrack> mCachedTracks;
		public XmlPlaylist(IDictionary<String, Object> playlist, IDictionary<String, Object> tracks)
		{
            mPlaylist = new DictionaryHelper(playlist);
		    mTracks = new DictionaryHelper(tracks);
		}
        
	    #region IPlaylist Members

	    public List<ITrack> GetTracks()
	    {
	        if (mCachedTracks != null)
            {
                return mCachedTracks;
            }

            mCachedTracks = new List<ITrack>();

            ArrayList playlistTracks;
            if (mPlaylist.TryGet("Playlist Items", out playlistTracks))
            {
                // Each item is a small dictionary holding a "Track ID". Items with no ID, or with
                // an ID absent from "Tracks", are skipped silently.
                foreach (IDictionary<String, Object> dictionary in playlistTracks)
                {
                    Object trackIdObject;
                    if (dictionary.TryGetValue("Track ID", out trackIdObject))
                    {
                        // The ID was parsed as a long, while "Tracks" is keyed by the key text.
                        // Example: 1234 becomes "1234" and matches the key "1234".
                        string trackId = trackIdObject.ToString();

                        IDictionary<String, Object> trackData = mTracks.Get<IDictionary<String, Object>>(trackId, null);
                        if (trackData != null)
                        {
                            mCachedTracks.Add(new XmlTrack(trackData));
                        }
                    }
                }
            }

	        return mCachedTracks;
	    }

	    public void SetTracks(List<ITrack> tracks)
	    {
	        throw new NotImplementedException();
	    }

	    public ITrack AddFile(string filePath)
	    {
	        throw new NotImplementedException();
	    }

	    public void Delete()
	    {
	        throw new NotImplementedException();
	    }

	    #endregion

	    public String Name
	    {
            get { return mPlaylist.Get<String>("Name", ""); }
	    }

	    public String ID
	    {
            // Uses the persistent ID, so the two IDs are equal and both are empty when the entry
            // has no "Playlist Persistent ID".
            get { return PersistentID; }
	    }

	    public bool IsMaster
	    {
            get { return mPlaylist.Get<Boolean>("Master", false); }
	    }

	    public bool IsMusic
	    {
            get { return mPlaylist.Get<Boolean>("Music", false); }
	    }

	    public bool IsFolder
	    {
            get { return mPlaylist.Get<Boolean>("Folder", false); }
	    }

	    public bool IsSmart
	    {
            // A missing key defaults to -1 and gives false. Example: a "Distinguished Kind" of 4
            // gives true, and so does any value of 0 or more.
            get { return mPlaylist.Get<Int64>("Distinguished Kind", -1) >= 0; }
	    }

	    public bool IsPurchasedMusic
	    {
            get { return mPlaylist.Get<Boolean>("Purchased Music", false); }
	    }

	    public bool IsPodcasts
	    {
            get { return mPlaylist.Get<Boolean>("Podcasts", false); }
	    }

	    public string PersistentID
	    {
            get { return mPlaylist.Get<String>("Playlist Persistent ID", ""); }
	    }
    }

    /// <summary>
    /// Read-only view over one track dictionary. Each property looks up one key, with 0, empty
    /// string, false or a default DateTime when the key is missing.
    /// </summary>
    internal class XmlTrack : ITrack
    {
        readonly DictionaryHelper mTrack;
        public XmlTrack(IDictionary<String, Object> track) 
        {
            mTrack = new DictionaryHelper(track);
        }
	    #region ITrack Members

	    public string ID
	    {
			// The integer ID is converted to text; a missing key gives "0".
			get { return mTrack.Get<Int64>("Track ID", 0).ToString(); }
	    }

	    public string PersistentID
	    {
			get { return mTrack.Get<String>("Persistent ID", String.Empty); }
	    }

	    public string Name
	    {
            get { return mTrack.Get<String>("Name", String.Empty); }
	    }

	    public DateTime ModificationDate
	    {
			// new DateTime() equals ticks 0, so an absent key reads as DateTime.MinValue.
			get { return mTrack.Get<DateTime>("Date Modified", new DateTime()); }
	    }

        public DateTime AddedDate
        {
			get { return mTrack.Get<DateTime>("Date Added", new DateTime()); }
        }

        public Int64 Size
        {
			get { return mTrack.Get<Int64>("Size", 0); }
        }

	    public string Artist
	    {
			get { return mTrack.Get<String>("Artist", String.Empty); }
	    }

	    public string Album
	    {
			get { return mTrack.Get<String>("Album", String.Empty); }
	    }

	    public string Genre
	    {
			get { return mTrack.Get<String>("Genre", String.Empty); }
	    }

	    public string AlbumArtist
	    {
			get { return mTrack.Get<String>("Album Artist", String.Empty); }
	    }

	    public Int64 Bitrate
	    {
			get { return mTrack.Get<Int64>("Bit Rate", 0); }
	    }

	    public int AlbumTrackCount
	    {
            // The stored value is a long. Casting it to int keeps only its low 32 bits when the
            // value lies outside the int range and the cast is unchecked.
            get { return (int)mTrack.Get<Int64>("Track Count", 0);}
	    }

	    public int PlayCount
	    {
            get { return (int)mTrack.Get<Int64>("Play Count", 0);}
	        // Values come only from the parsed file, so assigning them throws
	        // NotSupportedException; this applies to PlayCount, Rating and PlayDate.
	        set { throw new NotSupportedException(); }
	    }

	    public int SkipCount
	    {
            get { return (int)mTrack.Get<Int64>("Skip Count", 0);}
	    }

        public int Rating
        {
            get { return (int)mTrack.Get<Int64>("Rating", 0);}
            set { throw new NotSupportedException(); }
        }

	    public DateTime PlayDate
	    {
			// Reads the "Play Date UTC" key, so the value is the time as stored in the file, with
			// no conversion applied here.
			get { return mTrack.Get<DateTime>("Play Date UTC", new DateTime()); }
            set { throw new NotSupportedException(); }
	    }

	    public int TrackNumber
	    {
            get { return (int)mTrack.Get<Int64>("Track Number", 0);}
	    }

	    public string Composer
	    {
            get { return mTrack.Get<String>("Composer", String.Empty); }
	    }

	    public int DiscNumber
	    {
            get { return (int)mTrack.Get<Int64>("Disc Number", 0); }
	    }

	    public int DiscCount
	    {
            get { return (int)mTrack.Get<Int64>("Disc Count", 0); }
        }

	    public int Year
	    {
            get { return (int)mTrack.Get<Int64>("Year", 0); }
	    }

	    public int BPM
	    {
            get { return (int)mTrack.Get<Int64>("BPM", 0);}
	    }

	    public bool Compilation 
	    {
            get { return mTrack.Get<Boolean>("Compilation", false);}
        }

        public bool Gapless
        {
            get { return mTrack.Get<Boolean>("Part Of Gapless Album", false);}
        }

	    public string Location
	    {
            get
            {
                string loc = mTrack.Get<String>("Location", String.Empty).Replace("localhost", String.Empty);
                loc = HttpUtility.HtmlDecode(loc);
                try
                {
                    Uri locUri = new Uri(loc);
                    // Only file URIs are checked against the disk. Example: a LocalPath of
                    // "C:\Music\a.mp3" that no longer exists yields an empty string, while URIs
                    // with other schemes are returned as decoded.
                    if (locUri.Scheme == Uri.UriSchemeFile)
                    {
                        if (!File.Exists(locUri.LocalPath))
                        {
                            loc = String.Empty;
                        }
                    }
                }
                catch (UriFormatException exception)
                {
                    // Text that Uri cannot parse is logged, and an empty location is returned
                    // instead of an exception.
                    ErrorLog.Default.WriteError(exception, String.Format("Solbenex.Components.iTunes.XmlTrack.get_Location(), unexpected location: '{0}'", loc));
                    loc = String.Empty;
                }
                return loc;
            }
	    }

	    public bool Protected
	    {
			get { return mTrack.Get<Boolean>("Protected", false); }
	    }

	    public void Delete() 
        {
			throw new System.NotSupportedException();
        }

	    #endregion
        #region ITrackVideo Members

        public string Kind
        {
            get { return mTrack.Get<String>("Kind", String.Empty); }
        }

        public Int64 FrameWidth
        {
			get { return mTrack.Get<Int64>("Video Width", 0); }
        }

        public Int64 FrameHeight
        {
			get { return mTrack.Get<Int64>("Video Height", 0); }
        }

        public Int64 Duration
        {
			get { return mTrack.Get<Int64>("Total Time", 0); }
        }

        public Int64 SampleRate
        {
			get { return mTrack.Get<Int64>("Sample Rate", 0); }
        }

		public VideoKind VideoKind
		{
			get 
			{
                // Checks only whether each key is present and ignores its value. The order sets
                // precedence, so a track having both "TV Show" and "Has Video" reports TVShow, and
                // a track with none of the three reports None.
                VideoKind kind = VideoKind.None; 
                if (mTrack.ContainsKey("Music Video")) 
                {
                    kind = VideoKind.MusicVideo;
                }
                else if (mTrack.ContainsKey("TV Show"))
				{
					kind = VideoKind.TVShow;
				}
                else if (mTrack.ContainsKey("Has Video"))
                {
                    kind = VideoKind.Movie;
                } 
                return kind;
            }
		}

        #endregion
    }
}
