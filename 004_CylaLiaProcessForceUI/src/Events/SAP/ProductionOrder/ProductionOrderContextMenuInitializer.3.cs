/*
 * Subscribes to right-click events for form type "65211"; both the before and after hooks leave
 * the event info and bubbling untouched.
 */
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    using CylaLia.Core.UI.Attributes;

    using CylaLia.Core.UI.Events;

    [EnableEvent("65211")]
    internal class ProductionOrderContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
