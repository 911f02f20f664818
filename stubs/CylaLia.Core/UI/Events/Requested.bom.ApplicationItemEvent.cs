// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The client application a handler talks to, under the name some handlers give it (GetApplication()).
namespace CylaLia.Core.UI.Events
{
    public abstract partial class ApplicationItemEvent
    {
        protected SAPbouiCOM.Application UiApplication
        {
            get { return GetApplication(); }
        }
    }
}
