namespace Solbenex.Repository {
	using System.Windows.Forms;
	
	using Solbenex.Components.Common;
	using Solbenex.Repository;
	
	/// <summary>
	/// Helper class for utility methods associated with iPod repository
	/// </summary>
	public static class iPodRepositoryUtil {
		/// <summary>
		/// Checks and returns true if the repository corresponds to an iPod
		/// </summary>
		public static bool IsiPodRepository(IMediaRepository mediaRepository) {
			// True only for an iPodRepository instance; null gives false.
			return mediaRepository is iPodRepository;
		}
	}
}
