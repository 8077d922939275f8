/*
 * Holds one persisted key and value pair with its numeric identifier.
 */
namespace Solbenex.Repository {
	public class PropertyRecord {
		virtual public int Id { get; set; }

		virtual public string Key { get; set; }

		virtual public string Value { get; set; }
	}
}
