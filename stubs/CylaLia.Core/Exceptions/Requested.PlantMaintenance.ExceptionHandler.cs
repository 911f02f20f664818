// Replacement of the maker's framework (CylaLia.Core), written from its callers: the form of
// RegisterError that the screens call from their catch blocks (message, show it, the exception).
using System;

namespace CylaLia.Core.Exceptions
{
    public static partial class ExceptionHandler
    {
        public static void RegisterErrorAndDisplay(string message, bool show, Exception exception)
        {
            RegisterError(message, show, exception);
        }
    }
}
