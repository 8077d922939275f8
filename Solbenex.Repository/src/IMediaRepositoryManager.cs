/*
 * Exposes two events, typed by ArrivedDelegate and DepartedDelegate.
 */
namespace Solbenex.Repository
{
	public interface IMediaRepositoryManager
	{
		event ArrivedDelegate ArrivedEvent;

		event DepartedDelegate DepartedEvent;
	}
}
