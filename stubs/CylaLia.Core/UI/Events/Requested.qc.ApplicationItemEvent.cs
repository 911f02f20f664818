// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The resize state the screens keep between the client's resize events (the form's size from its
// XML file, its size before and after the resize) and the kind of data selector a screen opened;
// the handlers set and read them, the framework only holds them.
namespace CylaLia.Core.UI.Events
{
    public abstract partial class ApplicationItemEvent
    {
        protected int defaultFormHeight;
        protected int defaultFormWidth;
        protected int currentFormHeight;
        protected int currentFormWidth;
        protected int newFormHeight;
        protected int newFormWidth;
        protected string dataSelectorType;
    }
}
