namespace Solbenex.Repository
{
	/// <summary>
	/// Represents a location in a Hierarchical-Filesystem.  A location can be either a directory or a file.
	/// </summary>
	public interface INode : IIdHolder
	{
		/// <summary>
		/// Node name, for either a directory or a file.
		/// </summary>
		string Name { get; }

		void Save();
	}
}
