/*
 * Reports whether a business object (data) event belongs to this handler, returning true only when
 * its FormTypeEx is 1474000001, the same type named in the EnableEvent attribute. No other work is
 * done with the event here.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Attributes;
using System.Collections.Concurrent;
using CylaLia.ProcessForce.UI.Forms.SAP.QualityControl;
using CylaLia.ProcessForce.UI.Forms.SAP.InventoryCounting;
using CylaLia.Core.Connector;
using CylaLia.Core.Database;
using CylaLia.ProcessForce.UI.Forms.SAP.QualityControl.TestProtocol;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryCounting
{
    [EnableEvent("1474000001")]
    class InventoryCountingDataEventHandler : ApplicationDataEvent
    {
        public InventoryCountingDataEventHandler() : base() { }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool retValue = businessObjectInfo.FormTypeEx == "1474000001";

            return retValue;
        }
    }
}
