// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The item event can be read as the choose-from-list event it carries (handlers cast it so).
using SAPbouiCOM;

namespace CylaLia.Core.UI.Events
{
    public partial class PItemEvent : ChooseFromListEvent
    {
        public string ChooseFromListUID => CFL_Event?.ChooseFromListUID;

        public DataTable SelectedObjects => CFL_Event?.SelectedObjects;
    }
}
