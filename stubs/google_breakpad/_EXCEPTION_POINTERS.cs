// Stand-in for the native Windows _EXCEPTION_POINTERS structure (winnt.h) that LanviRo.Breakpad hands to
// the Breakpad handler. It is only passed on by pointer and never read, so it declares no fields.
public struct _EXCEPTION_POINTERS
{
}
