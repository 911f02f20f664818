// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The print handlers set BubbleEvent by name: it is the value handed back to the client.
namespace CylaLia.Core.UI.Events
{
    public abstract partial class ApplicationLayoutEvent
    {
        protected bool BubbleEvent
        {
            get { return GetBubbleEvent(); }
            set { SetBubbleEvent(value); }
        }
    }
}
