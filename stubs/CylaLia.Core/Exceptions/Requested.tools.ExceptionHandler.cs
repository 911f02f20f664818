// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
using System;

namespace CylaLia.Core.Exceptions
{
    public static partial class ExceptionHandler
    {
        /// <summary>Writes a message to the program's event log (standard error here); it is no error and is not shown.</summary>
        public static void RegisterMessageInEventLog(string message)
        {
            Console.Error.WriteLine("Event log: " + message);
        }

        /// <summary>RegisterErrorAndDisplay as the about screen calls it (showDialog: ..., ex: ...).</summary>
        public static void RegisterErrorAndDisplay(string message, bool? showDialog, Exception ex)
        {
            RegisterErrorAndDisplay(message, showDialog == true, ex);
        }

        /// <summary>Logs an error the code goes on from, without adding it to the errors list (Errors).</summary>
        public static void RegisterErrorWithoutIncludeItIntoErrorsList(string message, Exception exception = null)
        {
            Console.Error.WriteLine("Error: " + (exception == null ? message : message + " (" + exception.Message + ")"));
        }
    }
}
