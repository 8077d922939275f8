/*
 * Pairs a string container Id with an integer UpdateId, plus a Deleted flag.
 */
namespace Solbenex.PersistentMediaLibrary {
  public interface IUPnPContainerUpdateData : IDeletableData {
    string Id { get; set; }
    int UpdateId { get; set; }
  }
}
