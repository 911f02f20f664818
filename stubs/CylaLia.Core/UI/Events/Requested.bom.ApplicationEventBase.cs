// Replacement of the maker's framework (CylaLia.Core), written from its callers: the item and data
// handlers of a screen with matrices on folders note each matrix's folder and pane here.
using CylaLia.Core.UI.Tools;

namespace CylaLia.Core.UI.Events
{
    public abstract partial class ApplicationEventBase
    {
        protected MatrixAdditionalInformation MtxInfo;
    }
}
