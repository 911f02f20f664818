/*
 * Claims item events only for form type "1474000001", returning true for that form type and false
 * otherwise, and does no other work.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.ProcessForce.Application;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.SAP.InventoryCounting;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryCounting
{
    [LogException]
    [CylaLia.Core.UI.Attributes.EnableEvent("1474000001")]
    class InventoryCountingEventHandler : ApplicationItemEvent
    {
        public InventoryCountingEventHandler() { }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The == comparison is exact and case-sensitive, so a form type with extra characters
            // or different casing is not handled.
            bool isHandled = itemEvent.FormTypeEx == "1474000001";

            return isHandled;
        }
    }
}
