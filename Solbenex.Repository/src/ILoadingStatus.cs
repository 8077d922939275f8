/*
 * Callback that receives the loading state, the current item, a percentage and library statistics.
 */
namespace Solbenex.Repository
{
    public interface ILoadingStatus
    {
        void LoadingStatus( LoadingState state, string item, int percent, LibraryStatistics stats);
    }
}
