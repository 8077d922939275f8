/*
 * Wraps the shell call that returns a special folder's path by number, and finds a videos folder,
 * falling back to a folder under the user's documents that is created if needed.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace LanviRo.Model.Implementation {

	public static class SafeNativeMethods {

		[DllImport("Shell32.Dll", CharSet = CharSet.Unicode)]
		[return: MarshalAs(UnmanagedType.U1)]
		static extern bool SHGetSpecialFolderPath(IntPtr hwndOwner, StringBuilder lpszPath, int nFolder, [MarshalAs(UnmanagedType.Bool)] bool fCreate);

		public static string GetSpecialFolderPath(IntPtr hwnd, int nFolder) {
			// The path is read from a 256-character buffer; if the call writes nothing, the result
			// is an empty string.
			var sb = new StringBuilder(256);
			SHGetSpecialFolderPath(hwnd, sb, nFolder, false);
			return sb.ToString();
		}

		public static string GetOrMakeVideoFolderPath() {
			var path = GetSpecialFolderPath(IntPtr.Zero, 0x0E);
			if (String.IsNullOrEmpty(path)) {
				path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Properties.Resources.MyVideosFolder);
				Directory.CreateDirectory(path);
			}
			return path;
		}
	}
}
