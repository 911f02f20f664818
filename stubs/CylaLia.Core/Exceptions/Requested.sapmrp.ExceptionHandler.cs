// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo:
// the form the screens call as RegisterError(message, throwError: true, exception): the error is
// recorded (and, for RegisterErrorAndDisplay, shown on the status bar), then the exception is
// thrown again when throwError is true.
using System;

namespace CylaLia.Core.Exceptions
{
    public static partial class ExceptionHandler
    {
        public static void RegisterError<TException>(string message, bool throwError, TException exception) where TException : Exception
        {
            RegisterError(message, false, (Exception)exception);
            if (throwError && exception != null)
                throw exception;
        }

        public static void RegisterErrorAndDisplay<TException>(string message, bool throwError, TException exception) where TException : Exception
        {
            RegisterError(message, true, (Exception)exception);
            if (throwError && exception != null)
                throw exception;
        }
    }
}
