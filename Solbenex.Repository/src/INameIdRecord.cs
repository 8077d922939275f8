/*
 * Declares a mutable pairing of an integer Id with a string Name.
 */
namespace Solbenex.Repository
{
	public interface INameIdRecord
	{
		int Id
		{
			get;
			set;
		}

		string Name
		{
			get;
			set;
		}
	}
}
