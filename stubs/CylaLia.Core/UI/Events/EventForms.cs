// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// Looks up the client's form that an event names.
using SAPbouiCOM;

namespace CylaLia.Core.UI.Events
{
    internal static class EventForms
    {
        internal static Form Get(string formUID)
        {
            if (string.IsNullOrEmpty(formUID)) return null;
            return CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(formUID);
        }
    }
}
