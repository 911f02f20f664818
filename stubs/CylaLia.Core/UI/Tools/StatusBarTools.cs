// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// Messages on the client's status bar, the text looked up as a translation key first.
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.Core.UI.Tools
{
    public static partial class StatusBarTools
    {
        public static void DisplayErrorMessage(string message, params object[] args)
        {
            StatusBarMessages.Show(ConnectionHolder.Application, Translation.GetTranslatedMessage(message, args), BoStatusBarMessageType.smt_Error);
        }

        public static void DisplayMessage(string message, params object[] args)
        {
            StatusBarMessages.Show(ConnectionHolder.Application, Translation.GetTranslatedMessage(message, args), BoStatusBarMessageType.smt_Success);
        }

        /// <summary>The message shown for the time given, as an error when isError, else as a success.</summary>
        public static void DisplayMessage(string message, BoMessageTime time, bool isError = false)
        {
            ConnectionHolder.Application?.StatusBar.SetText(Translation.GetTranslatedMessage(message),
                time, isError ? BoStatusBarMessageType.smt_Error : BoStatusBarMessageType.smt_Success);
        }

        /// <summary>As DisplayMessage; the caller names itself.</summary>
        public static void DisplayMessage(Type caller, string message, params object[] args)
        {
            DisplayMessage(message, args);
        }
    }
}
