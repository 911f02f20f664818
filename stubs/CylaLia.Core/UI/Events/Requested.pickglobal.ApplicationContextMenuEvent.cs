// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
using SAPbouiCOM;

namespace CylaLia.Core.UI.Events
{
    public abstract partial class ApplicationContextMenuEvent
    {
        /// <summary>The form a menu handler works on (the global menu handler's user data sources are cleared on it).</summary>
        protected Form _form;
    }
}
