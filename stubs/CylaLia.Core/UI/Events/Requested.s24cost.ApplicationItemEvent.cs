// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo:
// the ids of the controls whose validation a handler watches (it fills and reads the list itself).
using System.Collections.Generic;

namespace CylaLia.Core.UI.Events
{
    public abstract partial class ApplicationItemEvent
    {
        protected List<string> ControlsToValidate;
    }
}
