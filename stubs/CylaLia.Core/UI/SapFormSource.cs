// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The client's forms as the handlers of its screens look them up, and the client's form types.

using SAPbouiCOM;

namespace CylaLia.Core.UI
{
    public static class SapFormSource
    {
        /// <summary>The client's open form of the UID an event names (null for none).</summary>
        public static Form GetForm(string formUID)
        {
            return CylaLia.Core.UI.Events.EventForms.Get(formUID);
        }
    }

    public static class SAP_FormTypesText
    {
        /// <summary>The client's incoming payments screen. No file of the repo names this number (it is the client's own; the
        /// additional journal entries handler's ApplyFilter lists "170" among client screens, unnamed); its one reader
        /// (JournalEntriesUDFFormEventHandler.UpdateAndDeactivate) returns whatever it holds.</summary>
        public const int FORM_TYPE_PAYMENTS_RECEIPTS = 170;
    }
}
