/*
 * Accepts data events only from forms of type 1474000006: HandleEvent returns true for that form
 * type and false for any other, and does nothing else.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbobsCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryPosting
{
    [EnableEvent("1474000006")]
    [ExtremeLogging]
    internal class InventoryPostingDataEventHandler : ApplicationDataEvent
    {
        public InventoryPostingDataEventHandler() : base()
        {
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "1474000006";
        }
    }
}
