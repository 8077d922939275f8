// Stand-in for the iTunes COM type library (iTunesLib): the application object.
// iTunes is a host program that cannot be had here, and there is no COM. Creating the
// application object fails the way it does on a machine without iTunes: COMException
// REGDB_E_CLASSNOTREG. The code already handles that (ComLibrary wraps it in
// ITunesLaunchException; the XML path lookup gives null). A working managed object would not do:
// the code releases every object with Marshal.(Final)ReleaseComObject, which throws
// ArgumentException for any object that is not a COM object.
using System;
using System.Runtime.InteropServices;

namespace iTunesLib
{
    public interface IiTunes
    {
        string Version { get; }
        string LibraryXMLPath { get; }
        IITSource LibrarySource { get; }
        IITPlaylist CreatePlaylist(string playlistName);
        IITPlaylist CreateFolder(string folderName);
        void GetITObjectPersistentIDs(ref object iObject, out int highID, out int lowID);
    }

    public class iTunesAppClass : IiTunes
    {
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        public iTunesAppClass()
        {
            throw NotRegistered();
        }

        public string Version
        {
            get { throw NotRegistered(); }
        }

        public string LibraryXMLPath
        {
            get { throw NotRegistered(); }
        }

        public IITSource LibrarySource
        {
            get { throw NotRegistered(); }
        }

        public IITPlaylist CreatePlaylist(string playlistName)
        {
            throw NotRegistered();
        }

        public IITPlaylist CreateFolder(string folderName)
        {
            throw NotRegistered();
        }

        public void GetITObjectPersistentIDs(ref object iObject, out int highID, out int lowID)
        {
            throw NotRegistered();
        }

        private static COMException NotRegistered()
        {
            return new COMException("Class not registered: iTunes (iTunes.Application) is not installed on this machine.", REGDB_E_CLASSNOTREG);
        }
    }
}
