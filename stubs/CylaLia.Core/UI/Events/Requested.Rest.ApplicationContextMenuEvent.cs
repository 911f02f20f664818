// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The form that a handler keeps between the before and after phase of the same menu click
// (the handlers of the client's add/find entries set it before and read it after).
using SAPbouiCOM;

namespace CylaLia.Core.UI.Events
{
    public abstract partial class ApplicationContextMenuEvent
    {
        protected Form mForm;
    }
}
