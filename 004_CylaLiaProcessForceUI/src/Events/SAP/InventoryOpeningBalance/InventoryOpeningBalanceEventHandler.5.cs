/*
 * Claims item events for one form type by accepting an item event only when its extended form type
 * matches the EnableEvent attribute.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using PostSharp;
using PostSharp.Aspects;
using PostSharp.Extensibility;
using PostSharp.Reflection;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce;
using CylaLia.ProcessForce.UI.Events.Common;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryOpeningBalance
{
    [EnableEvent("1474000005")]
    internal class InventoryOpeningBalanceEventHandler : ApplicationItemEvent
    {
        public InventoryOpeningBalanceEventHandler()
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The comparison is exact and case-sensitive, so every other value returns false.
            return itemEvent.FormTypeEx == "1474000005";
        }
    }

}
