/*
 * A named record with an Id and a Deleted flag.
 */
namespace Solbenex.PersistentMediaLibrary {
  public interface INodeData : IBaseData, IDeletableData {
    string Name { get; set; }
  }
}
