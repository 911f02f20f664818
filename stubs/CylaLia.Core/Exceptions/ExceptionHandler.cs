// Replacement of the maker's framework (CylaLia.Core), written from its callers: records an error
// the code caught and goes on from, and shows it on the client's status bar when asked to.
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;

namespace CylaLia.Core.Exceptions
{
    public static partial class ExceptionHandler
    {
        public static List<string> Errors { get; } = new List<string>();

        public static void RegisterError(string message, bool show = false, Exception exception = null)
        {
            string text = exception == null ? message : message + " (" + exception.Message + ")";
            Errors.Add(text);
            Console.Error.WriteLine("Error: " + text);
            if (show && ConnectionHolder.Application != null)
                ConnectionHolder.Application.StatusBar.SetText(message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
        }

        /// <summary>Records the error as RegisterError does and, when asked to, shows it to the user in a message box.</summary>
        public static void RegisterErrorAndDisplay(string message, bool show = false, Exception exception = null)
        {
            RegisterError(message, false, exception);
            if (show && ConnectionHolder.Application != null)
                ConnectionHolder.Application.MessageBox(message);
        }
    }
}
