/*
 * Declares a single Update taking the IPodcast to update.
 */
namespace Solbenex.Repository
{
	public interface IPodcastUpdater
	{
		void Update(IPodcast podcast);
	}
}
