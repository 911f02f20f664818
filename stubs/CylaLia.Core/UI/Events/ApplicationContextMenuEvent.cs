// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// Base of the handlers of menu entries clicked while a form of the handler's type is active
// (the entries that the right-click handlers add to the context menu).

using SAPbouiCOM;

namespace CylaLia.Core.UI.Events
{
    public abstract partial class ApplicationContextMenuEvent : ApplicationEventBase
    {
        /// <summary>The form a handler keeps between the before and after phase of the same menu click.</summary>
        protected Form mForm;

        protected ApplicationContextMenuEvent()
        {
        }

        protected ApplicationContextMenuEvent(Application application) : base(application)
        {
        }

        public virtual void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent) { }

        public virtual void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent) { }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
namespace CylaLia.Core.UI.Events
{
    public abstract partial class ApplicationContextMenuEvent
    {
        /// <summary>The form a menu handler works on (the global menu handler's user data sources are cleared on it).</summary>
        protected Form _form;
    }
}
