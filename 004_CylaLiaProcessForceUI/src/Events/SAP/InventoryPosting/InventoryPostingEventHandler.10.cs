/*
 * Item-event handler whose only member, HandleEvent, accepts an event when FormTypeEx equals
 * "1474000006"; no item callbacks are defined here.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.SAP.InventoryOpeningBalance;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryPosting
{
    [EnableEvent("1474000006")] // Inventory Posting 1474000006 SAP
    internal class InventoryPostingEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent) => itemEvent.FormTypeEx == "1474000006";
    }
}
