// Replacement of the maker's framework (CylaLia.Core), written from its callers: RegisterError under the
// parameter names the order recommendation screen calls it with (ignoreMessage: not shown, ex). The flag
// is nullable, as the form (string, bool, Exception) is taken by the other names.
using System;

namespace CylaLia.Core.Exceptions
{
    public static partial class ExceptionHandler
    {
        public static void RegisterError(string message, bool? ignoreMessage, Exception ex)
        {
            RegisterError(message, ignoreMessage != true, ex);
        }
    }
}
