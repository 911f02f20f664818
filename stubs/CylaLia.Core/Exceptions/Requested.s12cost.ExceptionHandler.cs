// Replacement of the maker's framework (CylaLia.Core), written from its callers: RegisterError under the
// parameter names the order recommendation screen calls it with (ignoreMessage: not shown, ex). Generic,
// as the form (string, bool, Exception) is taken by the other names.
using System;

namespace CylaLia.Core.Exceptions
{
    public static partial class ExceptionHandler
    {
        public static void RegisterError<TFlag, TException>(string message, TFlag ignoreMessage, TException ex)
            where TException : Exception
        {
            RegisterError(message, !System.Convert.ToBoolean(ignoreMessage), ex);
        }
    }
}
