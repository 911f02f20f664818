// Replacement of the maker's framework (CylaLia.Core), written from its callers: the print (layout
// key) handlers read and set their BubbleEvent as a property; false stops the client's printing.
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
