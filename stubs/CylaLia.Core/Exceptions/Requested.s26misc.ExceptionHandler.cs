using System;

namespace CylaLia.Core.Exceptions
{
    public static partial class ExceptionHandler
    {
        /// <summary>Logs the error with its exception (callers name it ex).</summary>
        public static void RegisterError(string message, Exception ex)
        {
            RegisterError(message, false, ex);
        }
    }
}
