// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// Base of the right-click handlers of a form type.
using SAPbouiCOM;

namespace CylaLia.Core.UI.Events
{
    public abstract partial class ApplicationRightClickEvent : ApplicationEventBase
    {
        protected ApplicationRightClickEvent()
        {
        }

        protected ApplicationRightClickEvent(Application application) : base(application)
        {
        }

        public virtual void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx) { }

        public virtual void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx) { }
    }
}
