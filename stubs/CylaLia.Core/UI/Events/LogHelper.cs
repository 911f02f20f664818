// Replacement of the maker's framework (CylaLia.Core), written from its callers: the log of an
// exception caught where no message of its own is given (the item master screen's change
// trackers), written to the error output as the other error logs are.

using System;

namespace CylaLia.Core.UI.Events
{
    public static partial class LogHelper
    {
        public static void Message(Exception exception)
        {
            Error(exception.GetType().Name, exception);
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers: the screens' log of a
// fault caught in a handler (where it was caught and the exception), written to the error output like
// the framework's other error registrations; the caller rethrows or goes on as it chooses.
namespace CylaLia.Core.UI.Events
{
    public static partial class LogHelper
    {
        public static void Error(string message, Exception exception)
        {
            Console.Error.WriteLine("Error: " + (exception == null ? message : message + " (" + exception.Message + ")"));
        }
    }
}
