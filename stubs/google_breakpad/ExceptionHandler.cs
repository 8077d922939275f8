// Stand-in for the native google_breakpad::ExceptionHandler (Google Breakpad crash reporter), which
// LanviRo.Breakpad holds by pointer. The crash reporter is not rebuilt: the handler carries no state.
namespace google_breakpad
{
    public struct ExceptionHandler
    {
    }
}
