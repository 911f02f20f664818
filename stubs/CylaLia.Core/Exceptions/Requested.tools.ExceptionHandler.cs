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
    }
}
