using System;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.API.Catalogs
{
    /// <summary>
    /// The product's catalogue of logged exceptions, as the operation input/output property screen's
    /// menu handler calls it (Logging.CTExceptions.LogThrowedException with the details of an exception
    /// it then throws on): the exception is recorded with the module, class and method it came from.
    /// </summary>
    public static class Logging
    {
        /// <summary>Part of the product an exception came from.</summary>
        public enum CTModules
        {
            UI,
        }

        /// <summary>Where an exception was caught and what it was.</summary>
        public class CTExceptionDetails
        {
            public CTModules Module { get; set; }
            public Type ExceptionType { get; set; }
            public Type SourceType { get; set; }
            public string MethodName { get; set; }
            public Exception ErrorContent { get; set; }
        }

        public static class CTExceptions
        {
            /// <summary>Records an exception that the caller throws on after this call (nothing is shown to the user here).</summary>
            public static void LogThrowedException(CTExceptionDetails details)
            {
                string source = details.SourceType == null ? string.Empty : details.SourceType.FullName + "." + details.MethodName;
                string message = string.Format("[{0}] {1}: {2}", details.Module, source,
                    details.ErrorContent == null ? (details.ExceptionType == null ? string.Empty : details.ExceptionType.Name) : details.ErrorContent.Message);
                ExceptionHandler.RegisterError(message, false, details.ErrorContent);
            }
        }
    }
}
