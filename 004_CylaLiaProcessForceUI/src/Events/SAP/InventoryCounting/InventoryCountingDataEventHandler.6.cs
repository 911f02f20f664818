/*
 * Subscribes to business-object data events for form type 1474000001 and accepts only events from
 * that form, with no further handling of its own.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;
using SAPbobsCOM;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryCounting
{
    [EnableEvent("1474000001")]
    class InventoryCountingDataEventHandler : ApplicationDataEvent
    {
        public InventoryCountingDataEventHandler() : base() { }

        /// <summary>
        /// Returns true when the event's form type matches, and false for events from any other
        /// form.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
       return businessObjectInfo.FormTypeEx == "1474000001";
        }
    }
}
