// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
using SAPbouiCOM;

namespace CylaLia.Core.UI.Events
{
    public abstract partial class ApplicationDataEvent
    {
        /// <summary>The form and business object a Before phase keeps for its After phase (under the names the substitute and counter scheme handlers use).</summary>
        protected Form temporaryForm;

        protected dynamic temporaryUdo;
    }
}
