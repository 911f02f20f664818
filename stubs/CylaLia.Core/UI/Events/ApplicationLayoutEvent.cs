// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// Base of the handlers of the layout key asked for when a form of the handler's type is printed.
using SAPbouiCOM;

namespace CylaLia.Core.UI.Events
{
    public abstract partial class ApplicationLayoutEvent : ApplicationEventBase
    {
        /// <summary>The value handed back to the client (the print handlers set it by name).</summary>
        protected bool BubbleEvent
        {
            get { return GetBubbleEvent(); }
            set { SetBubbleEvent(value); }
        }

        protected ApplicationLayoutEvent()
        {
        }

        protected ApplicationLayoutEvent(Application application) : base(application)
        {
        }

        public virtual bool HandleEvent(ref LayoutKeyInfo eventInfo)
        {
            return true;
        }

        public virtual void OnBeforeLayoutKeyPressed(ref LayoutKeyInfo eventInfo) { }

        public virtual void OnAfterLayoutKeyPressed(ref LayoutKeyInfo eventInfo) { }
    }
}
