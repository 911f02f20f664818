/*
 * Writes an error message followed by the whole chain of exception messages and stack traces to
 * the Windows event log as one Error entry. AddErrorToEventLog builds the text and writes it,
 * while ExtractExceptionDetails walks the outer exception and then each InnerException in turn,
 * closing every block with a dashed rule. Any failure while building or writing the entry is
 * swallowed, so callers never see an exception from logging.
 */
using System;
using System.Linq;
using System.Text;

namespace CylaLia.ProcessForce.Gantt.ui.Helpers
{
    class ExceptionHanlder
    {
        private static void PrepareEventLog()
        {
        }

        public static void AddErrorToEventLog(string errorMessage, Exception exception)
        {
            try
            {
                // PrepareEventLog has an empty body, so this call changes nothing.
                PrepareEventLog();
                StringBuilder messageBuilder = new StringBuilder();
                messageBuilder.AppendLine(string.Format("Error message: {0}", errorMessage));
                // A null exception throws inside ExtractExceptionDetails; the empty catch swallows
                // it and no entry is written.
                messageBuilder.Append(ExtractExceptionDetails(exception));

                // Writes under the fixed source "CylaLia ProcessForce"; writing can fail if that
                // source is not registered, and that failure is swallowed above.
                System.Diagnostics.EventLog.WriteEntry("CylaLia ProcessForce", messageBuilder.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
            catch (Exception)
            {

            }
        }

        private static string ExtractExceptionDetails(Exception exception)
        {
            StringBuilder messageBuilder = new StringBuilder();

            messageBuilder.AppendLine(string.Format("Exception message: {0}", exception.Message));
            messageBuilder.AppendLine(string.Format("Exception stack trace: {0}", exception.StackTrace));
            messageBuilder.AppendLine();
            messageBuilder.AppendLine("----------------------------------------");
            messageBuilder.AppendLine();

            // Starts at the first inner exception because the outer one is already written; an
            // outer with one inner gives two blocks.
            Exception currentException = exception.InnerException;

            while (currentException != null)
            {
                messageBuilder.AppendLine(string.Format("Exception message: {0}", currentException.Message));
                messageBuilder.AppendLine(string.Format("Exception stack trace: {0}", currentException.StackTrace));
                messageBuilder.AppendLine();
                messageBuilder.AppendLine("----------------------------------------");
                messageBuilder.AppendLine();

                // Stops once an exception has no inner one, so a single exception yields exactly
                // one block.
                currentException = currentException.InnerException;
            }

            return messageBuilder.ToString();
        }
    }
}
