/*
 * Lets a caller ask whether a string key is present.
 */
namespace Solbenex.Repository
{
    public interface IContainsKey
    {
        bool ContainsKey(string key);
    }
}
