using Ninject.Core;
using Ninject.Core.Behavior;
using Ninject.Core.Binding;

namespace Solbenex.Components.Common {
	/// <summary>
	/// Here to permit WPF components, in particular, to be flexible
	/// about when the IKernel is set (i.e., after the app class loads,
	/// having to be here to be constructed).
	/// </summary>
	public static class DTInject {
		/// <summary>
		/// Set to true by the setter, even when the value assigned is null; nothing shown here
		/// reads it.
		/// </summary>
		private static bool alreadySet;
		private static IKernel kernel;

		public static IKernel Kernel {
			get {
				return kernel;
			}
			set {
				kernel = value;
				alreadySet = true;
			}

		}
	}
}
