/*
 * Stores string settings as key/value rows through NHibernate, treating Key as the identity of a
 * row, and builds saving and loading of a playlist import state on top of those rows.
 */
using System;
using NHibernate;
using NHibernate.Criterion;

namespace Solbenex.PersistentMediaLibrary
{
	public class DatabaseInfoAccess
	{
		private readonly IPLSessionFactory sessionFactory;

		public DatabaseInfoAccess(IPLSessionFactory sessionFactory)
		{
			this.sessionFactory = sessionFactory;
		}

		public string GetValue(string key)
		{
            using (ISession session = sessionFactory.OpenSession())
			{
				DatabaseInfo databaseinfo = session.CreateCriteria<DatabaseInfo>().Add(Restrictions.Eq("Key", key)).UniqueResult<DatabaseInfo>();
                // A missing key yields null rather than an exception.
                return databaseinfo != null ? databaseinfo.Value : null;
            }
        }

        public void SaveOrUpdate(DatabaseInfo databaseInfo)
        {
            using (IPLTransaction transaction = new PLTransaction(sessionFactory))
            {
                this.SaveOrUpdate(databaseInfo, transaction);
                transaction.Commit();
            }
        }

        public void SaveOrUpdate(DatabaseInfo databaseInfo, IPLTransaction transaction)
        {
			// DatabaseInfoID is not the primary key. Key is.
			DatabaseInfo dbInfoWithKey = transaction.Session.CreateCriteria<DatabaseInfo>().Add(Restrictions.Eq("Key", databaseInfo.Key)).UniqueResult<DatabaseInfo>();
			// When a row with this Key exists, the new Value is copied onto that loaded row and
			// that row is saved instead of the argument, so no second row with the same key is
			// inserted.
			if (dbInfoWithKey != null)
			{
				if (dbInfoWithKey.Value == databaseInfo.Value)
				{
					// already saved. No need to update.
					return;
				}
				dbInfoWithKey.Value = databaseInfo.Value;
				databaseInfo = dbInfoWithKey;
			}
			transaction.Session.SaveOrUpdate(databaseInfo);
		}

		public PlaylistImportState GetPlaylistImportState(string key)
		{
			// With no stored value the state defaults to Init; a stored string that is not a
			// member name makes Enum.Parse throw ArgumentException.
			PlaylistImportState playlistImportState = PlaylistImportState.Init;
			string pliStateString = GetValue(key);
			if (pliStateString != null)
			{
				playlistImportState = (PlaylistImportState)Enum.Parse(typeof(PlaylistImportState), pliStateString);
			}
			return playlistImportState;
		}

		public void SetPlaylistImportState(string key, PlaylistImportState playlistImportState)
		{
			// The state is stored as its enum member name, which GetPlaylistImportState parses
			// back.
			string pliStateString = Enum.GetName(typeof(PlaylistImportState), playlistImportState);
			DatabaseInfo item = new DatabaseInfo { Key = key, Value = pliStateString };
			SaveOrUpdate(item);
		}

		/// <summary>
		/// Same as above, but joins the caller's transaction and leaves committing to it.
		/// </summary>
		public void SetPlaylistImportState(string key, PlaylistImportState playlistImportState, IPLTransaction transaction)
		{
			string pliStateString = Enum.GetName(typeof(PlaylistImportState), playlistImportState);
			DatabaseInfo item = new DatabaseInfo { Key = key, Value = pliStateString };
			SaveOrUpdate(item, transaction);
		}
	}
}
