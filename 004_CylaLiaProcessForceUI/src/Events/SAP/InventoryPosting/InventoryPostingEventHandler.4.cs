/*
 * Accepts item events only when the form type equals "1474000006". The handler's whole result is
 * this one string comparison.
 */
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryPosting
{
    [EnableEvent("1474000006")]
    class InventoryPostingEventHandler : ApplicationItemEvent
    {

        public InventoryPostingEventHandler()
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "1474000006";
        }
    }
}
