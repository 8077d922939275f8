using System;

namespace LanviRo.Infrastructure.Data
{
    /// <summary>
    /// A failed read or write of the local database, with the database error as its cause.
    /// </summary>
    public class DatabaseException : Exception
    {
        public DatabaseException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
