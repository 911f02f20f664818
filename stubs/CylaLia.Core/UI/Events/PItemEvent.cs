// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// An item event as handlers receive it: the client's event plus the form it happened on.

using SAPbouiCOM;

namespace CylaLia.Core.UI.Events
{
    public partial class PItemEvent
    {
        public PItemEvent(string formUID, ItemEvent originalEvent)
        {
            FormUID = formUID ?? originalEvent.FormUID;
            OriginalEvent = originalEvent;
        }

        public ItemEvent OriginalEvent { get; private set; }

        public string FormUID { get; private set; }

        public string FormTypeEx => OriginalEvent.FormTypeEx;

        public int FormType => OriginalEvent.FormType;

        public int FormMode => OriginalEvent.FormMode;

        public string ItemUID => OriginalEvent.ItemUID;

        public string ColUID => OriginalEvent.ColUID;

        public int Row => OriginalEvent.Row;

        public BoEventTypes EventType => OriginalEvent.EventType;

        public bool BeforeAction => OriginalEvent.BeforeAction;

        public bool ActionSuccess => OriginalEvent.ActionSuccess;

        public bool InnerEvent => OriginalEvent.InnerEvent;

        public bool ItemChanged => OriginalEvent.ItemChanged;

        public int PopUpIndicator => OriginalEvent.PopUpIndicator;

        public int CharPressed => OriginalEvent.CharPressed;

        public BoModifiersEnum Modifiers => OriginalEvent.Modifiers;

        /// <summary>The choose-from-list part of the event (null for other events).</summary>
        public ChooseFromListEvent CFL_Event => OriginalEvent as ChooseFromListEvent;

        /// <summary>What the handler leaves on the event for later handlers of the same event.</summary>
        public object CustomData { get; set; }

        public bool BubbleEvent { get; set; } = true;

        public Form CurrentForm => EventForms.Get(FormUID);

        public Form CurrentDisposableForm => CurrentForm;
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The item event can be read as the choose-from-list event it carries (handlers cast it so).
namespace CylaLia.Core.UI.Events
{
    public partial class PItemEvent : ChooseFromListEvent
    {
        public string ChooseFromListUID => CFL_Event?.ChooseFromListUID;

        public DataTable SelectedObjects => CFL_Event?.SelectedObjects;
    }
}
