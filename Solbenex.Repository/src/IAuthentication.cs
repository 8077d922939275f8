/*
 * Repository login contract: whether a login is needed, whether it succeeded, and the token it
 * keeps.
 */
namespace Solbenex.Repository
{
	public interface IAuthentication
	{
		bool RequiresAuthentication { get; }
		bool IsAuthenticated { get; }
		void Authenticate(string username, string password);
		string AuthToken { get; set; }
	}
}
