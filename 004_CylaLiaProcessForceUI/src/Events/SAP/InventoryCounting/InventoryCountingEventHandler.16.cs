/*
 * Item-event handler whose only member, HandleEvent, accepts an event when FormTypeEx equals
 * "1474000001"; it defines no item callbacks here.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.ItemFilterForm;
using CylaLia.ProcessForce.UI.Forms.SAP.InventoryCounting;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryCounting
{
    [EnableEvent("1474000001")] // Inventory Counting 1474000001 SAP
    internal class InventoryCountingEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent) => itemEvent.FormTypeEx == "1474000001";
    }
}
