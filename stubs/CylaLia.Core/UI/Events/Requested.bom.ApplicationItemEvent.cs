// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The client application a handler talks to (the one the connection holder attached to).
using CylaLia.Core.Connection;

namespace CylaLia.Core.UI.Events
{
    public abstract partial class ApplicationItemEvent
    {
        protected SAPbouiCOM.Application UiApplication
        {
            get { return ConnectionHolder.Application; }
        }
    }
}
