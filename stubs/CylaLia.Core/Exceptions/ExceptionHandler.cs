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

        /// <summary>The form of RegisterError that the screens call from their catch blocks (message, show it, the exception).</summary>
        public static void RegisterErrorAndDisplay(string errorMessage, bool interactiveInfo = false, Exception exception = null)
        {
            RegisterError(errorMessage, interactiveInfo, exception);
        }
    }
}
