/*
 * Accepts a business-object data event only when it comes from form type "1474000001" and declines
 * all others.
 */
#pragma warning disable
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryCounting
{
    [EnableEvent("1474000001")]
    class InventoryCountingDataEventHandler:ApplicationDataEvent
    {
        public InventoryCountingDataEventHandler()
        {

        }
        public override Boolean HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returning false for any other form type leaves that event to other handlers.
            return businessObjectInfo.FormTypeEx == "1474000001";
        }
    }
}
