// Replacement of the maker's framework (CylaLia.Core), written from its callers: RegisterError under the
// parameter names the operation binding screens call it with (showDialog, ex).
using System;

namespace CylaLia.Core.Exceptions
{
    public static partial class ExceptionHandler
    {
        public static void RegisterError(string message, Exception ex, bool showDialog)
        {
            RegisterError(message, showDialog, ex);
        }
    }
}
