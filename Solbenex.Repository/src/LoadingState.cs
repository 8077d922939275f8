/*
 * Members have no explicit values, so each takes its position, Init 0 through Done 5.
 */
namespace Solbenex.Repository
{
    public enum LoadingState
    {
        Init,
        Loading,
        LoadingDone,
        ScanningLibraries,
        ImportingFileSystem,
        Done,
    }
}
