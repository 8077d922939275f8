/*
 * Adds a read/write Deleted flag that media, node and container update records share.
 */
namespace Solbenex.PersistentMediaLibrary {
  public interface IDeletableData {
    bool Deleted { get; set; }
  }
}
