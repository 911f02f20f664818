/*
 * Handles data events for form type "1474000006" by returning true when the business object's form
 * type matches and false otherwise, with no other work.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryPosting
{
    [EnableEvent("1474000006")]
    internal class InventoryPostingDataEventHandler : ApplicationDataEvent
    {
        public InventoryPostingDataEventHandler()
        {
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool bubbleEvent = businessObjectInfo.FormTypeEx == "1474000006";
            return bubbleEvent;
        }
    }
}
