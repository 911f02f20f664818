// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo:
// the form the pick order's batch selector calls as RegisterError(message, isError: true, exception: e):
// the error is recorded and, with isError, shown on the status bar.
using System;

namespace CylaLia.Core.Exceptions
{
    public static partial class ExceptionHandler
    {
        public static void RegisterError<TFlag, TException>(string message, TFlag isError, TException exception) where TException : Exception
        {
            RegisterError(message, Convert.ToBoolean(isError), (Exception)exception);
        }
    }
}
