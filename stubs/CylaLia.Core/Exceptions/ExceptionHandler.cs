// Replacement of the maker's framework (CylaLia.Core), written from its callers: records an error
// the code caught and goes on from, and shows it on the client's status bar when asked to.

using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;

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

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
namespace CylaLia.Core.Exceptions
{
    public static partial class ExceptionHandler
    {
        /// <summary>Records the error and shows it on the client's status bar.</summary>
        public static void ShowErrorInStatusBar(string message)
        {
            RegisterError(message, true);
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers (004
// src/Forms/Custom/GanttChart/GantDataPreparer.MorMapping.cs: a failed result is recorded and shown).
namespace CylaLia.Core.Exceptions
{
    public static partial class ExceptionHandler
    {
        /// <summary>Records the errors of a failed result and shows them on the status bar.</summary>
        public static void RegisterErrorAndDisplay(Result result)
        {
            RegisterErrorAndDisplay(result.ToString(), true);
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers: RegisterError under the
// parameter names the operation binding screens call it with (showDialog, ex); the item ingredient data
// screen gives the exception alone (ex: ex), not shown.
namespace CylaLia.Core.Exceptions
{
    public static partial class ExceptionHandler
    {
        public static void RegisterError(string message, Exception ex, bool showDialog = false)
        {
            RegisterError(message, showDialog, ex);
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo:
// the form a screen calls as RegisterErrorAndDisplay(message, errorGetFromResource: true, exception: e):
// with errorGetFromResource the message is a key of the program's message resources and its
// translation is what is recorded and shown on the status bar.
namespace CylaLia.Core.Exceptions
{
    public static partial class ExceptionHandler
    {
        public static void RegisterErrorAndDisplay<TFlag, TException>(string message, TFlag errorGetFromResource, TException exception) where TException : Exception
        {
            bool fromResource = Convert.ToBoolean(errorGetFromResource);
            RegisterError(fromResource ? Translation.GetTranslatedMessage(message) : message, true, exception);
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers: RegisterError under the
// parameter names the order recommendation screen calls it with (ignoreMessage: not shown, ex). The flag
// is nullable, as the form (string, bool, Exception) is taken by the other names.
namespace CylaLia.Core.Exceptions
{
    public static partial class ExceptionHandler
    {
        public static void RegisterError(string message, bool? ignoreMessage, Exception ex)
        {
            RegisterError(message, ignoreMessage != true, ex);
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo:
// the form the pick order's batch selector calls as RegisterError(message, isError: true, exception: e):
// the error is recorded and, with isError, shown on the status bar.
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

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: the
// screens' catch blocks call DisplayException(message, exception[, false]); the error is recorded and
// shown, with false on the status bar (their load errors, which must not stop the form), else in a box.
namespace CylaLia.Core.Exceptions
{
    public static partial class ExceptionHandler
    {
        public static void DisplayException(string message, Exception exception, bool messageBox = true)
        {
            RegisterError(message, !messageBox, exception);
            if (messageBox && ConnectionHolder.Application != null)
                ConnectionHolder.Application.MessageBox(message);
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
namespace CylaLia.Core.Exceptions
{
    public static partial class ExceptionHandler
    {
        /// <summary>A result's errors, registered and shown as the message overload shows them.</summary>
        public static void RegisterErrorAndDisplay(Result result, bool show)
        {
            RegisterErrorAndDisplay(result.ToString(), show);
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo:
// the form the screens call as RegisterError(message, throwError: true, exception): the error is
// recorded (and, for RegisterErrorAndDisplay, shown on the status bar), then the exception is
// thrown again when throwError is true.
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

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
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
