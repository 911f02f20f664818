// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// What every event handler class shares: the client it is attached to and the BubbleEvent that
// the framework hands back to the client after calling the handler.

using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using System.Linq;
using System.Reflection;
using CylaLia.Core.UI.Attributes;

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

// Replacement of the maker's framework (CylaLia.Core), written from its callers: the item and data
// handlers of a screen with matrices on folders note each matrix's folder and pane here.
namespace CylaLia.Core.UI.Events
{
    public abstract partial class ApplicationEventBase
    {
        protected MatrixAdditionalInformation MtxInfo;
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The client the handler is attached to, as handlers name it (this.Application, or Application
// where the class also imports ConnectionHolder statically).
namespace CylaLia.Core.UI.Events
{
    public abstract partial class ApplicationEventBase
    {
        protected Application Application
        {
            get { return GetApplication(); }
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
namespace CylaLia.Core.UI.Events
{
    public abstract partial class ApplicationEventBase
    {
        /// <summary>The form type the handler is enabled for (the first of its EnableEvent attribute); null when it names none.</summary>
        public string FormType
        {
            get { return GetType().GetCustomAttributes<EnableEventAttribute>(true).SelectMany(p => p.FormTypes ?? new string[0]).FirstOrDefault(); }
        }
    }
}
