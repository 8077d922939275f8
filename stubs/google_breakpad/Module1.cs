// Stand-in for the native functions of the Breakpad C++/CLI assembly (decompiled as Module1), here the call
// that asks a google_breakpad::ExceptionHandler to write a minidump for an exception. It sits in the
// google_breakpad namespace so that it does not clash with the global Module1 of the WMDMOLib stand-in.
namespace google_breakpad
{
    public static class Module1
    {
        /// <summary>
        /// Writes the minidump for the given exception through the handler. The stand-in crash reporter
        /// writes no dump: it reads neither pointer, so a null handler or null exception pointers are fine.
        /// </summary>
        public static unsafe void mr(ExceptionHandler* handler, _EXCEPTION_POINTERS* exceptionPointers)
        {
        }
    }
}
