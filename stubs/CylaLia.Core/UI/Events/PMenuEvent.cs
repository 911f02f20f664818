// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// A menu event as handlers receive it, with the form that was active when the menu was clicked.
using SAPbouiCOM;

namespace CylaLia.Core.UI.Events
{
    public partial class PMenuEvent
    {
        public PMenuEvent(MenuEvent originalEvent, Form currentForm)
        {
            OriginalEvent = originalEvent;
            CurrentForm = currentForm;
        }

        public MenuEvent OriginalEvent { get; private set; }

        public string MenuUID => OriginalEvent.MenuUID;

        public bool BeforeAction => OriginalEvent.BeforeAction;

        public bool InnerEvent => OriginalEvent.InnerEvent;

        public Form CurrentForm { get; private set; }

        public Form CurrentDisposableForm => CurrentForm;

        public string FormTypeEx => CurrentForm?.TypeEx;
    }
}
