// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// A right click as handlers receive it, with the form it happened on.
using SAPbouiCOM;

namespace CylaLia.Core.UI.Events
{
    public partial class PContextMenuInfo
    {
        public PContextMenuInfo(ContextMenuInfo originalEvent)
        {
            OriginalEvent = originalEvent;
        }

        public ContextMenuInfo OriginalEvent { get; private set; }

        public string FormUID => OriginalEvent.FormUID;

        public string ItemUID => OriginalEvent.ItemUID;

        public string ColUID => OriginalEvent.ColUID;

        public int Row => OriginalEvent.Row;

        public BoEventTypes EventType => OriginalEvent.EventType;

        public bool BeforeAction => OriginalEvent.BeforeAction;

        public bool ActionSuccess => OriginalEvent.ActionSuccess;

        public Form CurrentForm => EventForms.Get(FormUID);

        public string FormTypeEx => CurrentForm?.TypeEx;
    }
}
