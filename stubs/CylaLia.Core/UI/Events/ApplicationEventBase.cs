// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// What every event handler class shares: the client it is attached to and the BubbleEvent that
// the framework hands back to the client after calling the handler.
using SAPbouiCOM;

namespace CylaLia.Core.UI.Events
{
    public abstract partial class ApplicationEventBase
    {
        protected Application application;

        private bool bubbleEvent = true;

        protected ApplicationEventBase()
        {
            application = CylaLia.Core.Connection.ConnectionHolder.Application;
        }

        protected ApplicationEventBase(Application application)
        {
            this.application = application ?? CylaLia.Core.Connection.ConnectionHolder.Application;
        }

        /// <summary>The company (DI API) of the connection.</summary>
        protected SAPbobsCOM.Company DICompany => CylaLia.Core.Connection.ConnectionHolder.Company;

        public Application GetApplication()
        {
            return application ?? CylaLia.Core.Connection.ConnectionHolder.Application;
        }

        /// <summary>Stops (false) or lets through (true) the client's own action for the event being handled.</summary>
        public void SetBubbleEvent(bool bubble)
        {
            bubbleEvent = bubble;
        }

        /// <summary>As SetBubbleEvent(bool); a message shows as an error on the status bar.</summary>
        public void SetBubbleEvent(bool bubble, string message)
        {
            bubbleEvent = bubble;
            if (!string.IsNullOrEmpty(message))
            {
                StatusBarMessages.Error(GetApplication(), message);
            }
        }

        public bool GetBubbleEvent()
        {
            return bubbleEvent;
        }

        internal void ResetBubbleEvent()
        {
            bubbleEvent = true;
        }
    }
}
