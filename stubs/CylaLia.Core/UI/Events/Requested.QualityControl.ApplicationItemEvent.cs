// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// Requested by the quality control screens: the list of item UIDs whose validate events a handler
// acts on (the handlers fill it in their constructors and test itemEvent.ItemUID against it).
using System.Collections.Generic;

namespace CylaLia.Core.UI.Events
{
    public abstract partial class ApplicationItemEvent
    {
        protected List<string> validatingControls;
    }
}
