// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The client application a handler talks to, under the name some handlers give it (GetApplication());
// the form validator the framework runs after each validated item of the handler's forms.
namespace CylaLia.Core.UI.Events
{
    public abstract partial class ApplicationItemEvent
    {
        protected SAPbouiCOM.Application UiApplication
        {
            get { return GetApplication(); }
        }

        /// <summary>The handler's form validator (an IFormValidator, which the handler sets up with its own steps).</summary>
        protected dynamic FrmValidator;
    }
}
