// Replacement of the maker's framework (CylaLia.Core), written from its callers: DisplayException as the
// actual yield formula dialog calls it (message, exception, showDialog): recorded and shown on the status bar
// (the stand-in opens no dialog box).
using System;

namespace CylaLia.Core.Exceptions
{
    public static partial class ExceptionHandler
    {
        public static void DisplayException(string message, Exception ex, bool showDialog)
        {
            RegisterError(message, true, ex);
        }
    }
}
