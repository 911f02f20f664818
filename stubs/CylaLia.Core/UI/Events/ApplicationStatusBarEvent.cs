// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// Base of the handler of the messages the client shows on its status bar.
using SAPbouiCOM;

namespace CylaLia.Core.UI.Events
{
    public abstract partial class ApplicationStatusBarEvent : ApplicationEventBase
    {
        protected ApplicationStatusBarEvent(Application application) : base(application)
        {
        }

        public virtual void OnStatusBarDisplayed(string text, BoStatusBarMessageType messageType) { }
    }
}
