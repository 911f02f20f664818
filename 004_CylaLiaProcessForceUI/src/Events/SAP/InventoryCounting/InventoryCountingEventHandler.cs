/*
 * Claims item events for forms of type "1474000001". The handler returns true only when the
 * event's form type matches and does no further work.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryCounting
{
    [EnableEvent("1474000001")]
    internal class InventoryCountingEventHandler : ApplicationItemEvent
    {
        public InventoryCountingEventHandler() : base()
        {
        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Any other form type gives false.
            var result = itemEvent.FormTypeEx == "1474000001";

            return result;
        }
    }
}
