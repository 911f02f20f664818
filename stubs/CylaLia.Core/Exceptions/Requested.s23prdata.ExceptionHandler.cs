// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: the
// screens' catch blocks call DisplayException(message, exception[, false]); the error is recorded and
// shown, with false on the status bar (their load errors, which must not stop the form), else in a box.
using System;
using CylaLia.Core.Connection;

namespace CylaLia.Core.Exceptions
{
    public static partial class ExceptionHandler
    {
        public static void DisplayException(string message, Exception exception, bool messageBox = true)
        {
            RegisterError(message, !messageBox, exception);
            if (messageBox && ConnectionHolder.Application != null)
                ConnectionHolder.Application.MessageBox(message);
        }
    }
}
