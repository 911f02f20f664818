// Replacement of the maker's framework (CylaLia.Core), written from its callers (the add-on's status
// bar handler, 004 src/Events/Global): a status bar message held back to
// be shown later (text, time, type), and cleared once shown.
using SAPbouiCOM;

namespace CylaLia.Core.UI.Events.Helpers
{
    public partial class StatusBarMessageHolder
    {
        public static StatusBarMessageHolder Instance { get; } = new StatusBarMessageHolder();

        public string MessageText { get; set; } = string.Empty;

        public BoMessageTime MessageTime { get; set; } = BoMessageTime.bmt_Short;

        public BoStatusBarMessageType MessageType { get; set; } = BoStatusBarMessageType.smt_Error;

        public void Clear()
        {
            MessageText = string.Empty;
        }
    }
}
