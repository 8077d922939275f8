/*
 * Resolves relative paths, separated by slashes or backslashes, against a device folder tree one
 * component at a time. GetFolder and CreateFolder share the same walk and differ only in whether
 * each step looks up or creates the child. GetFile resolves the directory part and then looks up
 * the file name. The Exists helpers test for a null result, and DeleteFolder removes a whole tree
 * depth-first.
 */
using System;
using System.IO;

using Solbenex.Components.Common;
using Solbenex.Components.Device;

namespace Solbenex.Components.DeviceUtilities
{
    public static class DevicePath
    {
        public static IFile GetFile(IFolder rootFolder, string relativePath)
        {
            IFile file = null;
            IFolder folder = GetFolder(rootFolder, Path.GetDirectoryName(relativePath));
            if (folder != null)
                file = folder.GetFile(Path.GetFileName(relativePath));
            return file;
        }

        public static bool FileExists(IFolder rootFolder, string relativePath)
        {
            return GetFile(rootFolder, relativePath) != null;
        }

        public static IFolder GetFolder(IFolder rootFolder, string relativePath)
        {
            IFolder folder = rootFolder;
            string[] pathComponents = GetPathComponents(relativePath);
            // The walk stops as soon as a component is missing and returns null. Empty components,
            // such as those from a leading, trailing or doubled separator, are skipped, so an
            // empty path resolves to the root folder itself.
            for (int i = 0; (i < pathComponents.Length) && (folder != null); ++i)
            {
                if (!string.IsNullOrEmpty(pathComponents[i]))
                    folder = folder.GetFolder(pathComponents[i]);
            }
            return folder;
        }

        public static bool FolderExists(IFolder rootFolder, string relativePath)
        {
            return GetFolder(rootFolder, relativePath) != null;
        }

        public static IFolder CreateFolder(IFolder rootFolder, string relativePath)
        {
            IFolder folder = rootFolder;
            string[] pathComponents = GetPathComponents(relativePath);
            for (int i = 0; (i < pathComponents.Length) && (folder != null); ++i)
            {
                if (!string.IsNullOrEmpty(pathComponents[i]))
                    folder = folder.CreateFolder(pathComponents[i]);
            }
            return folder;
        }

        public static void DeleteFolder(IFolder folder)
        {
            // Children are removed before the folder itself: subfolders first, then files.
            foreach (IFolder subFolder in folder.GetFolders())
                DeleteFolder(subFolder);

            foreach (IFile file in folder.GetFiles())
                file.Delete();

            folder.Delete();
        }

        public static string[] GetPathComponents(string path)
        {
            // The separator choice applies to the whole path, so "a\\b/c" yields "a\\b" and "c".
            if (path.Contains("/"))
                return path.Split('/');
            else
                return path.Split('\\');
        }
    }
}
