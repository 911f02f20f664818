// Replacement of the maker's framework (CylaLia.Core), written from its callers: RegisterError under the
// parameter names the operation binding screens call it with (showDialog, ex); the item ingredient data
// screen gives the exception alone (ex: ex), not shown.
using System;

namespace CylaLia.Core.Exceptions
{
    public static partial class ExceptionHandler
    {
        public static void RegisterError(string message, Exception ex, bool showDialog = false)
        {
            RegisterError(message, showDialog, ex);
        }
    }
}
