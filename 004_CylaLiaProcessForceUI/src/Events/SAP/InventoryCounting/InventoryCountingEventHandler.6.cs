/*
 * Filters item events down to form type 1474000001 and does nothing further with them.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers.Model;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;
using SAPbobsCOM;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryCounting
{
    [CylaLia.Core.UI.Attributes.EnableEvent("1474000001")]
    class InventoryCountingEventHandler : ApplicationItemEvent
    {
        public InventoryCountingEventHandler() : base() { }

        /// <summary>
        /// Returns true only for the matching form type; any other form gets false.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)

        {

            return itemEvent.FormTypeEx == "1474000001";
        }

    }
}
