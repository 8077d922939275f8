/*
 * A persisted string key/value pair with an integer Id.
 */
namespace Solbenex.PersistentMediaLibrary {
  public interface IDatabaseInfo : IBaseData {
    string Key { get; set; }
    string Value { get; set; }
  }
}
