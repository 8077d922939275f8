/*
 * Common base for persisted records, which exposes a read-only integer Id.
 */
namespace Solbenex.PersistentMediaLibrary {
  public interface IBaseData {
    int Id { get; }
  }
}
