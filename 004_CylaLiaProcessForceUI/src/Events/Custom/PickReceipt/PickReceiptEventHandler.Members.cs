using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    // The class's event attribute stood on its piece .11, which is not built (another version's buttons).
    [EnableEvent("DORBEFEN_PickReceipt")]
    partial class PickReceiptEventHandler
    {
        // The base document column's linked object, kept while its link opens (OnMatrixLinkPressedBefore).
        private BoLinkedObject baseEntryOldLinkedObjectTypeValue;
    }
}
