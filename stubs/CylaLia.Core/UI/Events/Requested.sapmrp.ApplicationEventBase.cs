// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The client the handler is attached to, as handlers name it (this.Application, or Application
// where the class also imports ConnectionHolder statically).
using SAPbouiCOM;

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
