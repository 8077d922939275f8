/*
 * Exposes a read-only string identifier for any implementing object.
 */
namespace Solbenex.Repository
{
	public interface IIdHolder
	{
		string Id { get; }
	}
}
