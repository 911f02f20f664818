// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The flag the handlers set in their constructor or on form load so that the first resize of the
// form (the one the client raises while opening it) is skipped; the resize handler clears it.
namespace CylaLia.Core.UI.Events
{
    public abstract partial class ApplicationItemEvent
    {
        protected bool isInitResizing;
    }
}
