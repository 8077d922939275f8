using System.Threading;

namespace Solbenex.Components.Common
{
	/// <summary>
	/// Process-wide objects set by the program at startup: the synchronization context of its user
	/// interface thread, and its application object.
	/// </summary>
	public static class DTGlobals
	{
		/// <summary>
		/// Work posted here runs on the user interface thread.
		/// </summary>
		public static SynchronizationContext Context { get; set; }

		/// <summary>
		/// The WPF application. Held as an object so that reading Context doesn't load WPF, which
		/// Mono lacks.
		/// </summary>
		public static System.Windows.Application Application
		{
			get { return (System.Windows.Application)application; }
			set { application = value; }
		}

		private static object application;
	}
}
