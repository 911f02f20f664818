// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo:
// DisplayException(message, exception[, ShowError]) as the screens' catch blocks call it. The error is
// recorded and its message shown on the status bar, as an error, or as a warning when ShowError is false.
using System;
using CylaLia.Core.Connection;

namespace CylaLia.Core.Exceptions
{
    public static partial class ExceptionHandler
    {
        public static void DisplayException(string message, Exception exception, bool ShowError = true)
        {
            RegisterError(message, false, exception);
            ConnectionHolder.Application?.StatusBar.SetText(message, SAPbouiCOM.BoMessageTime.bmt_Short,
                ShowError ? SAPbouiCOM.BoStatusBarMessageType.smt_Error : SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
        }
    }
}
