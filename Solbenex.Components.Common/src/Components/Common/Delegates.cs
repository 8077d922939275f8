namespace Solbenex.Components.Common
{
	/// <summary>
	/// Reports progress of a long operation, from 0 to 1.
	/// </summary>
	public delegate void ProgressDelegate(double percentComplete);

	/// <summary>
	/// A method without arguments or result.
	/// </summary>
	public delegate void MethodDelegate();

	/// <summary>
	/// A method taking one argument.
	/// </summary>
	public delegate void MethodDelegate<T>(T arg);

	/// <summary>
	/// A method taking two arguments.
	/// </summary>
	public delegate void MethodDelegate<T1, T2>(T1 arg1, T2 arg2);

	/// <summary>
	/// A method taking one argument (name used by the desktop controls).
	/// </summary>
	public delegate void MethodDelegate1<T>(T arg);

	/// <summary>
	/// A method taking two arguments (name used by the desktop controls).
	/// </summary>
	public delegate void MethodDelegate2<T1, T2>(T1 arg1, T2 arg2);

	/// <summary>
	/// Called when the thumbnail of an entity has been made or changed.
	/// </summary>
	public delegate void ThumbnailUpdated<T>(Thumbnail thumbnail, T entity);
}
