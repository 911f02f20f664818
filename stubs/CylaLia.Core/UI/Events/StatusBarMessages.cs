// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// Shows a message on the client's status bar.
using SAPbouiCOM;

namespace CylaLia.Core.UI.Events
{
    internal static class StatusBarMessages
    {
        internal static void Error(Application application, string text)
        {
            Show(application, text, BoStatusBarMessageType.smt_Error);
        }

        internal static void Show(Application application, string text, BoStatusBarMessageType messageType)
        {
            application?.StatusBar.SetText(text, BoMessageTime.bmt_Short, messageType);
        }
    }
}
