/*
 * Claims data events for forms of type "1474000001". The handler returns true only when the
 * event's form type matches and does no further work.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryCounting
{
    [EnableEvent("1474000001")]
    internal class InventoryCountingDataEventHandler : ApplicationDataEvent
    {
        public InventoryCountingDataEventHandler() : base()
        {
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Any other form type gives false.
            var result = businessObjectInfo.FormTypeEx == "1474000001";

            return result;
        }
    }
}
