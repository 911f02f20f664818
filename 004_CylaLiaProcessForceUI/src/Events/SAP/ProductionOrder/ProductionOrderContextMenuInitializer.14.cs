/*
 * Registers a right-click handler for form type 65211 whose before and after hooks both do
 * nothing, so right-clicks on that form pass through unchanged.
 */
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Forms.API.Timesheets;
using CylaLia.ProcessForce.UI.Forms.API.ProductionOrders;
using CylaLia.ProcessForce.UI.Forms.API.ProductionProgress;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.UI.MenuItems.SAP.ProductionOrder;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    [EnableEvent("65211")]
    class ProductionOrderContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// SetBubbleEvent is never called here, so the click is not stopped.
        /// </summary>
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
