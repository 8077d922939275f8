using System;

namespace LanviRo.Model.Implementation
{
    /// <summary>
    /// The library database on disk belongs to a version of the program this one cannot open.
    /// </summary>
    [Serializable]
    public class IncompatibleDatabaseException : Exception
    {
        public IncompatibleDatabaseException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
