/*
 * Single Start taking a session factory and two data-access objects, returning a bool.
 */
namespace Solbenex.Repository
{
	using Solbenex.PersistentMediaLibrary;
	
	public interface IUpgradeDb
	{
		bool Start(PLSessionFactory plSessionFactory, IMediaDataAccess mediaDataAccess, AlbumDataAccess albumDataAccess);
	}
}
